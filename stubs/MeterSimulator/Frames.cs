// Stand-in for a physical glucose meter on a serial port, used for local runs and tests.
// Frame layout: '&' protocol command ' ' payload 0x06 checksum-digits 0x0D, where the checksum is
// a Modbus CRC16 (poly 0xA001, init 0xFFFF) over the bytes before 0x06, written in decimal ASCII.
using System.Globalization;
using System.Text;

namespace MeterSimulator
{
    public static class Frames
    {
        public const byte Start = 0x26, End = 0x0D, CrcSplit = 0x06, RecordSplit = 0x1E;

        public static string Checksum(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int j = 0; j < 8; j++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return data.Length == 0 ? "0" : crc.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The reply to one request frame, or null when the frame is dropped.</summary>
        public static byte[] Answer(byte[] frame, Meter meter, bool badCrc)
        {
            int split = Array.IndexOf(frame, CrcSplit);
            if (split < 3)
            {
                Log("dropped a frame without checksum");
                return null;
            }
            byte[] body = frame.Take(split).ToArray();
            string crc = Encoding.ASCII.GetString(frame, split + 1, frame.Length - split - 2);
            if (crc != Checksum(body))
            {
                Log($"dropped a frame with a wrong checksum ({crc})");
                return null;
            }
            byte protocol = frame[1], command = frame[2];
            var reply = new List<byte> { Start, protocol, command, (byte)' ' };
            switch ((char)command)
            {
                case 'B': reply.AddRange(Encoding.ASCII.GetBytes(meter.Sn + " ")); break;
                case 'x': reply.AddRange(Encoding.ASCII.GetBytes(meter.Name + " ")); break;
                case 'C': reply.AddRange(Encoding.ASCII.GetBytes("1 ")); break;
                case 'Z':
                    reply.AddRange(Encoding.ASCII.GetBytes(meter.Records.Count + " "));
                    reply.Add(RecordSplit); // ends the header piece, which holds the count
                    foreach (var record in meter.Records)
                    {
                        reply.AddRange(Encoding.ASCII.GetBytes(record.Format(meter.Family)));
                        reply.Add(RecordSplit);
                    }
                    break;
                default:
                    Log($"ignored command 0x{command:X2}");
                    return null;
            }
            string sum = Checksum(reply.ToArray());
            if (badCrc && command == 'Z')
            {
                sum = ((ushort)(ushort.Parse(sum) + 1)).ToString(CultureInfo.InvariantCulture);
            }
            reply.Add(CrcSplit);
            reply.AddRange(Encoding.ASCII.GetBytes(sum));
            reply.Add(End);
            return reply.ToArray();
        }

        public static void Log(string text) => Console.Error.WriteLine("MeterSimulator: " + text);
    }
}
