/*
 * Type A meter protocol. It fixes the protocol letter to 'A', defaults the limits to 20 and 600,
 * and reads a record from split text fields as month, day, two-digit year, hour, minute, value and
 * mark.
 */
using System;
using System.Text;

using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Util.Time;


namespace ZalbeDex.UploadMeterData.Device.Protocol.ProtocolType
{
    class ProtocolTypeABase : ProtocolBase
    {
        public static readonly int HI = 600;
        public static readonly int LO = 20;

        public static readonly byte PROTOCAL_A = (byte)'A';
        public static readonly string PROTOCAL_A_STR = Encoding.ASCII.GetString(new byte[] { PROTOCAL_A });

        public ProtocolTypeABase() : this(LO, HI)
        {
        }

        public ProtocolTypeABase(int lo, int hi, int subLo = 0, int subHi = 0) : base(lo, hi, subLo, subHi)
        {
        }

        protected override byte GetProtocolType()
        {
            return PROTOCAL_A;
        }

        protected override string BuildDateTime(string[] fields)
        {
            string month = fields[0];
            string day = fields[1];
            // The two-digit year gets a 20 prefix, so it always falls in the 2000s. Non-numeric or
            // out-of-range fields make int.Parse or the DateTime constructor throw.
            string year = "20" + fields[2];
            string hour = fields[3];
            string minute = fields[4];
            DateTime dt = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day), int.Parse(hour), int.Parse(minute), 0);
            return dt.ToString(TimeUtil.FormatCommonYYYYMMDDHHMM);
        }

        protected override byte FindMark(string[] fields)
        {
            return byte.Parse(fields[6]);
        }

        protected override int FindValue(string[] fields)
        {
            return int.Parse(fields[5]);
        }

        protected override bool CheckControl(byte mark)
        {
            // Bit 0x02 of the mark flags a control reading: mark 6 gives 6 & 2 = 2, so true; mark
            // 5 gives 0, so false.
            return (mark & 0x02) == 0x02;
        }

        protected override TestType GetTestType(string[] fields)
        {
            // Every type A record is reported as GLU.
            return TestType.GLU;
        }

    }
}
