/*
 * Computes a CRC-16 with the reflected 0xA001 polynomial, a 0xFFFF start value and no final XOR
 * (the Modbus variant). The result comes back as a number, as two bytes high first, or as ASCII
 * decimal digits. GluMeterProtocol.CheckCRC compares the digit form with the checksum text in a
 * meter frame.
 */
using System;
using System.Linq;
using System.Text;

namespace ZalbeDex.UploadMeterData.Protocol
{
    public static class CRC
    {
        public static byte[] CRC16(byte[] data)
        {
            int len = data.Length;
            if (len > 0)
            {
                ushort crc = 0xFFFF;

                for (int i = 0; i < len; i++)
                {
                    crc = (ushort)(crc ^ (data[i]));
                    for (int j = 0; j < 8; j++)
                    {
                        crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                    }
                }
                byte hi = (byte)((crc & 0xFF00) >> 8);  //高位置
                byte lo = (byte)(crc & 0x00FF);         //低位置

                return new byte[] { hi, lo };
            }
            // Empty input yields two zero bytes, not the untouched 0xFFFF start value.
            return new byte[2];
        }
        public static ushort CRC16_Short(byte[] data)
        {
            int len = data.Length;
            if (len > 0)
            {
                ushort crc = 0xFFFF;

                for (int i = 0; i < len; i++)
                {
                    crc = (ushort)(crc ^ (data[i]));
                    for (int j = 0; j < 8; j++)
                    {
                        crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                    }
                }
                return crc;
            }
            return 0;
        }

        public static Byte[] AscIICRC16(byte[] data)
        {
            byte[] crcs = CRC16(data);
            Array.Reverse(crcs);
            // Reversing to low-high and reading with BitConverter gives back the CRC value on a
            // little-endian machine; e.g. 0x1234 becomes "4660", then the bytes '4','6','6','0'.
            // Empty data gives the single digit '0'.
            string crcstr = BitConverter.ToUInt16(crcs, 0).ToString();
            byte[] bytestr = crcstr.Select(c => BitConverter.GetBytes(c)[0]).ToArray();
            return bytestr;
        }
    }
}
