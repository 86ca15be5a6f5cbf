/*
 * Builds command frames for the meter on top of GluMeterProtocol, using that base's Protocol,
 * crcSplit and REAR members. Each command is a four-byte prefix (0x26, a protocol byte, a command
 * byte, a space), then crcSplit, the ASCII CRC16 of the covered bytes, and REAR; the set-time
 * command puts the current time between the prefix and the CRC. The command and protocol byte
 * values repeat those declared in ProtocolBase.
 */
using System.Collections.Generic;
using System.Linq;
using ZalbeDex.UploadMeterData.Protocol;

namespace ZalbeDex.UploadMeterData.Device.Protocol
{
    public class GluMeterProtocolEx : GluMeterProtocol
    {
        public static readonly byte CMD_SN = 0x42;
        public static readonly byte CMD_NAME = 0x78;
        public static readonly byte CMD_TIME = 0x43;
        public static readonly byte CMD_ALL_RECORDS = 0x5A;

        public static readonly byte PROTOCAL_D = 0x44;
        public static readonly byte PROTOCAL_A = 0x41;
        public static readonly byte PROTOCAL_G = 0x47;

        /// <summary>
        /// The prefix arrays start with this byte at index 1, but each builder overwrites index 1
        /// with the instance's Protocol before use; because the arrays are static, that write is
        /// seen by every instance.
        /// </summary>
        public static readonly byte DEFAULT_PROTOCAL = PROTOCAL_D;
        public static readonly byte[] GET_NAME_PRE = new byte[] { 0x26, DEFAULT_PROTOCAL, CMD_NAME, 0x20 };
        public static readonly byte[] GET_SN_PRE = new byte[] { 0x26, DEFAULT_PROTOCAL, CMD_SN, 0x20 };
        public static readonly byte[] GET_SET_TIME_PRE = new byte[] { 0x26, DEFAULT_PROTOCAL, CMD_TIME, 0x20 };
        public static readonly byte[] GET_ALL_RECORDS_PRE = new byte[] { 0x26, DEFAULT_PROTOCAL, CMD_ALL_RECORDS, 0x20 };

        /// <summary>
        /// The CRC covers only the four prefix bytes, since this command carries no data.
        /// </summary>
        public byte[] BuildGetAllRecords()
        {
            List<byte> bytes = new List<byte>();
            GET_ALL_RECORDS_PRE[1] = this.Protocol;
            bytes.AddRange(GET_ALL_RECORDS_PRE);
            bytes.Add(crcSplit);
            bytes.AddRange(CRC.AscIICRC16(GET_ALL_RECORDS_PRE));
            bytes.Add(REAR);
            return bytes.ToArray();
        }

        public byte[] BuildGetNameCmd()
        {
            List<byte> bytes = new List<byte>();
            GET_NAME_PRE[1] = this.Protocol;
            bytes.AddRange(GET_NAME_PRE);
            bytes.Add(crcSplit);
            bytes.AddRange(CRC.AscIICRC16(GET_NAME_PRE));
            bytes.Add(REAR);
            return bytes.ToArray();
        }

        public byte[] BuildGetSnCmd()
        {
            List<byte> bytes = new List<byte>();
            GET_SN_PRE[1] = this.Protocol;
            bytes.AddRange(GET_SN_PRE);
            bytes.Add(crcSplit);
            bytes.AddRange(CRC.AscIICRC16(GET_SN_PRE));
            bytes.Add(REAR);
            return bytes.ToArray();
        }

        public byte[] BuildSetTimeCmd()
        {
            List<byte> bytes = new List<byte>();
            GET_SET_TIME_PRE[1] = this.Protocol;
            bytes.AddRange(GET_SET_TIME_PRE);
            // Appends five two-digit ASCII fields, each followed by a space: year minus 2000,
            // month, day, hour and minute. The CRC then covers the prefix and the time together.
            GetTimeAscIIBytes(System.DateTime.Now)
                .ForEach(item => {
                    bytes.AddRange(item);
                });
            byte[] testCrc = CRC.AscIICRC16(bytes.ToArray());
            bytes.Add(crcSplit);
            bytes.AddRange(testCrc);
            bytes.Add(REAR);
            return bytes.ToArray();
        }
        /// <summary>
        /// Each number is formatted with D2 and every character is reduced to its low byte, which
        /// for digits is the ASCII code; month 3 gives '0', '3', 0x20. A year past 2099 would give
        /// three digits.
        /// </summary>
        private List<byte[]> GetTimeAscIIBytes(System.DateTime dateTime)
        {
            return new List<int>()
            {
                dateTime.Year - 2000,
                dateTime.Month,
                dateTime.Day,
                dateTime.Hour,
                dateTime.Minute,
            }.Select(i =>
            {
                List<byte> source = new List<byte>();
                source.AddRange(i.ToString("D2").Select(item => System.BitConverter.GetBytes(item)[0]).ToArray());
                source.Add(0x20);

                return source.ToArray();
            }).ToList();
        }
        /// <summary>
        /// True only for the exact string "1"; data must not be null, since Equals is called on it.
        /// </summary>
        public bool Success(string data)
        {
            return data.Equals("1");
        }
    }
}
