/*
 * Checks the meter protocol parsers and command builders against frames built in ASCII by hand.
 * Frame and Wrap produce the wire layout: an '&' header with protocol letter, command 'Z' and
 * record count, then records split by 0x1E, then 0x06, the ASCII CRC16 of everything before it,
 * and 0x0D. The parse tests read back results, control flags, times, ids and test types. Further
 * tests cover a missing trailing separator, checksum and command rejection, and frame extraction
 * from a circular buffer. The last test takes built commands apart and checks the same layout, so
 * building and parsing must agree on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SuperProtocol.Analyzer.Common.Buffer;
using Xunit;
using ZalbeDex.UploadMeterData.Device.Protocol;
using ZalbeDex.UploadMeterData.Device.Protocol.Impl;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Protocol;

namespace ZalbeDex.UploadMeterData.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void ParsesSureRecords()
        {
            // Sure records start with MMddyyHHmm; the five records probe the upper and lower
            // result limits and a control flag.
            var models = new ProtocolSure().ParseToModel(Frame('D',
                "0315241430 120 0 0 0", "0316240805 601 8 0 0", "0101250000 600 7 0 0",
                "1231232359 10 0 0 0", "0315241430 9 0 0 0"));
            // 601 reads as HI and 9 as LO, while 600 and 10 are kept as numbers, so both limits
            // are inclusive.
            Assert.Equal(new[] { "120", "HI", "600", "10", "LO" }, models.Select(m => m.Result));
            // Of the second fields here, 8 marks a control reading and 7 and 0 do not.
            Assert.Equal(new[] { false, true, false, false, false }, models.Select(m => m.Control));
            Assert.Equal("2024-03-15 14:30", models[0].TestTime);
            Assert.Equal("2023-12-31 23:59", models[3].TestTime);
            // The record ID is the ticks of the parsed test time as a decimal string.
            Assert.Equal(new DateTime(2024, 3, 15, 14, 30, 0).Ticks.ToString(), models[0].ID);
            Assert.All(models, m => Assert.Equal(TestType.GLU, m.TestType));
        }

        [Fact]
        public void GkKetoneRecordsUseSubCutOffs()
        {
            // A last field of 4096 or 4097 marks a ketone record, and 0 marks glucose.
            var models = new ProtocolGK().ParseToModel(Frame('D',
                "0315241430 81 0 0 4096", "0315241430 80 0 0 4096", "0315241430 0 0 0 4097",
                "0315241430 90 0 0 0", "0315241430 601 0 0 0"));
            Assert.Equal(new[] { TestType.KET, TestType.KET, TestType.KET, TestType.GLU, TestType.GLU },
                models.Select(m => m.TestType).ToArray());
            // Ketone values run on their own limits: 81 is HI, 80 is kept, and 0 under 4097 is LO.
            // The glucose records still use 601 for HI.
            Assert.Equal(new[] { "HI", "80", "LO", "90", "HI" }, models.Select(m => m.Result));
        }

        [Fact]
        public void ParsesPlusRecords()
        {
            // Plus records space out their date and time fields, with the value and then a flag
            // after them.
            var models = new ProtocolPlus().ParseToModel(Frame('A',
                "03 15 24 14 30 600 2", "12 31 23 23 59 599 8", "01 02 25 08 05 21 3", "01 02 25 08 05 20 0"));
            // 600 is HI, 599 and 21 are kept, and 20 is LO.
            Assert.Equal(new[] { "HI", "599", "21", "LO" }, models.Select(m => m.Result));
            // Flags 2 and 3 mark control readings; 8 and 0 do not.
            Assert.Equal(new[] { true, false, true, false }, models.Select(m => m.Control));
            Assert.Equal(new[] { "2024-03-15 14:30", "2023-12-31 23:59", "2025-01-02 08:05", "2025-01-02 08:05" },
                models.Select(m => m.TestTime));
        }

        [Fact]
        public void LastRecordWithoutSeparatorIsKept()
        {
            // Written out by hand so the second record has no 0x1E after it, unlike the output of
            // Frame.
            byte[] frame = Wrap(Encoding.ASCII.GetBytes("&DZ 2 \u001E0315241430 120 0 0 0\u001E0316240805 130 0 0 0"));
            Assert.Equal(new[] { "120", "130" }, new ProtocolSure().ParseToModel(frame).Select(m => m.Result));
            // GluMeterProtocol must keep the last record too and parse the same times.
            Assert.Equal(new[] { "2024-03-15 14:30", "2024-03-16 08:05" }, new GluMeterProtocol().ParseToModel(frame).Select(m => m.TestTime));
        }

        [Fact]
        public void RejectsBadChecksumAndOtherCommand()
        {
            byte[] bad = Frame('D', "0315241430 120 0 0 0");
            bad[bad.Length - 2] ^= 1; // last checksum digit changed
            // A changed checksum digit must fail with the CrcError message.
            Assert.Equal(StringId.CrcError, Assert.Throws<Exception>(() => new ProtocolSure().ParseToModel(bad)).Message);

            // 'B' in place of 'Z' is a different command; its checksum is valid, so the CmdError
            // comes from the command byte.
            byte[] sn = Wrap(Encoding.ASCII.GetBytes("&DB 12345"));
            Assert.Equal(StringId.CmdError, Assert.Throws<Exception>(() => new ProtocolSure().ParseToModel(sn)).Message);
        }

        [Fact]
        public void TakesWholeFramesFromBuffer()
        {
            var protocol = new ProtocolSure();
            byte[] frame = Frame('D', "0315241430 120 0 0 0");
            var queue = new CircularBuffer<byte>(200);
            // Leading bytes that are not a frame start have to be skipped before the frame is
            // found.
            queue.TryEnqueue(new byte[] { 0x00, 0x41, 0x1E }, 0, 3);
            queue.TryEnqueue(frame, 0, frame.Length);
            Assert.Equal(frame, protocol.TryTakeFrameFromBuffer(queue));
            // The garbage and the whole frame are both consumed.
            Assert.Equal(0, queue.Count);

            queue.TryEnqueue(frame, 0, 10);
            // With only 10 bytes there is no 0x0D yet, so no frame comes out; the bytes must stay
            // queued, as the next take returns the full frame.
            Assert.Null(protocol.TryTakeFrameFromBuffer(queue));
            queue.TryEnqueue(frame, 10, frame.Length - 10);
            Assert.Equal(frame, protocol.TryTakeFrameFromBuffer(queue));
        }

        [Fact]
        public void BuildsCommandsWithProtocolCommandAndChecksum()
        {
            var cases = new (ProtocolBase Protocol, byte Type)[] { (new ProtocolSure(), (byte)'D'), (new ProtocolPlus(), (byte)'A') };
            foreach (var c in cases)
            {
                var commands = new (byte[] Bytes, byte Cmd)[]
                {
                    (c.Protocol.BuildGetSnCmd(), 0x42), (c.Protocol.BuildGetNameCmd(), 0x78),
                    (c.Protocol.BuildSetTimeCmd(), 0x43), (c.Protocol.BuildGetAllRecords(), 0x5A),
                };
                foreach (var (bytes, cmd) in commands)
                {
                    // The first 0x06 splits header and arguments from the checksum; the ASCII
                    // content holds no 0x06.
                    int split = Array.IndexOf(bytes, (byte)0x06);
                    Assert.Equal(new byte[] { 0x26, c.Type, cmd, 0x20 }, bytes.Take(4));
                    Assert.Equal(0x0D, bytes.Last());
                    // The bytes between 0x06 and the final 0x0D must equal the CRC of everything
                    // before 0x06.
                    Assert.Equal(CRC.AscIICRC16(bytes.Take(split).ToArray()), bytes.Skip(split + 1).Take(bytes.Length - split - 2));
                    Assert.True(c.Protocol.CheckCRC(bytes));
                    string args = Encoding.ASCII.GetString(bytes, 4, split - 4);
                    // Only set-time (0x43) carries arguments: five two-digit fields, each followed
                    // by a space. The other commands carry none.
                    Assert.Matches(cmd == 0x43 ? @"^(\d\d ){5}$" : "^$", args);
                }
            }
        }

        /// <summary>
        /// The record count in the header comes from the number of records. A 0x1E follows the
        /// header and each record.
        /// </summary>
        internal static byte[] Frame(char protocol, params string[] records)
        {
            var body = new List<byte>(Encoding.ASCII.GetBytes("&" + protocol + "Z " + records.Length + " ")) { 0x1E };
            foreach (string record in records)
            {
                body.AddRange(Encoding.ASCII.GetBytes(record));
                body.Add(0x1E);
            }
            return Wrap(body.ToArray());
        }

        /// <summary>
        /// Appends 0x06, the ASCII CRC16 of the payload and 0x0D.
        /// </summary>
        private static byte[] Wrap(byte[] payload)
        {
            var bytes = new List<byte>(payload) { 0x06 };
            bytes.AddRange(CRC.AscIICRC16(payload));
            bytes.Add(0x0D);
            return bytes.ToArray();
        }
    }
}
