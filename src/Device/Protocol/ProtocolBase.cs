/*
 * Abstract framing and parsing for the meter's serial protocol, plus builders for request frames.
 * Incoming bytes are cut into frames from the first 0x26 start byte to the first 0x0D end byte.
 * Each frame is checked against an ASCII CRC16 placed after the 0x06 separator and, for the
 * all-records command, split on 0x1E into records whose space-separated fields the subclasses
 * decode into time, value, control mark and test type. Values become HI/LO text using the glucose
 * limits or, for other test types, the sub-limits, and outgoing commands reuse static prefix
 * arrays whose protocol byte is overwritten from GetProtocolType before each build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Protocol;
using ZalbeDex.UploadMeterData.Util.File;
using ZalbeDex.UploadMeterData.Util.Time;
using SuperProtocol.Analyzer.Common.Buffer;
using SuperProtocol.Analyzer.Common.Converter;
using log4net;

namespace ZalbeDex.UploadMeterData.Device.Protocol
{
    public abstract class ProtocolBase
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ProtocolBase));

        /// <summary>
        /// Frame delimiters: a frame runs from Start to Rear, records inside an all-records reply
        /// are divided by Splite, and CrcSplit precedes the CRC characters.
        /// </summary>
        public static readonly byte Start = 0x26;
        public static readonly byte Rear = 0x0D;
        public static readonly byte Splite = 0x1E;
        public static readonly byte CrcSplit = 0x06;
        private static readonly char Recordsplit = ' ';

        public static readonly byte CMD_SN = 0x42;
        public static readonly byte CMD_NAME = 0x78;
        public static readonly byte CMD_TIME = 0x43;
        public static readonly byte CMD_ALL_RECORDS = 0x5A;

        public static readonly byte PROTOCAL_D = 0x44;
        public static readonly string PROTOCAL_D_STR = Encoding.ASCII.GetString(new byte[] { PROTOCAL_D });

        public static readonly byte DEFAULT_PROTOCAL = ProtocolBase.PROTOCAL_D;
        /// <summary>
        /// Shared four-byte prefixes of start, protocol byte, command and space. Each builder
        /// rewrites index 1, so all instances share whatever was written last.
        /// </summary>
        public static readonly byte[] GET_NAME_PRE = new byte[] { Start, DEFAULT_PROTOCAL, CMD_NAME, 0x20 };
        public static readonly byte[] GET_SN_PRE = new byte[] { Start, DEFAULT_PROTOCAL, CMD_SN, 0x20 };
        public static readonly byte[] GET_SET_TIME_PRE = new byte[] { Start, DEFAULT_PROTOCAL, CMD_TIME, 0x20 };
        public static readonly byte[] GET_ALL_RECORDS_PRE = new byte[] { Start, DEFAULT_PROTOCAL, CMD_ALL_RECORDS, 0x20 };
 
        /// <summary>
        /// Text returned instead of a number when a value reaches a limit.
        /// </summary>
        public static readonly string HI = "HI";
        public static readonly string LO = "LO";


        /// <summary>
        /// Hooks for subclasses: CheckControl judges the mark that FindMark extracts, FindValue and
        /// BuildDateTime read a record's fields, GetProtocolType supplies the byte put into command
        /// prefixes, and GetTestType classifies a record.
        /// </summary>
        protected abstract bool CheckControl(byte mark);

        protected abstract byte FindMark(string[] fields);

        protected abstract int FindValue(string[] fields);

        protected abstract string BuildDateTime(string[] fields);

        protected abstract byte GetProtocolType();

        protected abstract TestType GetTestType(string[] fields);

        private HexConverter hexConverter;


        /// <summary>
        /// Glucose limits; when both are 0, values are reported without HI/LO substitution.
        /// </summary>
        protected int hi;
        protected int lo;

        /// <summary>
        /// Limits for non-glucose test types, with the same both-zero rule.
        /// </summary>
        protected int subHi;
        protected int subLo;

        /// <summary>
        /// Parameterless construction sets all limits to 0, so values are reported as plain
        /// numbers.
        /// </summary>
        public ProtocolBase():this(0,0,0,0)
        {
        }

        public ProtocolBase(int lo, int hi,int subLo = 0, int subHi = 0)
        {
            this.hi = hi;
            this.lo = lo;

            this.subHi = subHi;
            this.subLo = subLo;

            this.hexConverter = new HexConverter();

        }

        /// <summary>
        /// Removes and returns one frame running from the first Start byte through the first Rear
        /// byte, or returns null and leaves the queue untouched when either byte is missing. Bytes
        /// before the start are dropped first; for example, with Start at index 2 and Rear at index
        /// 9, two bytes are discarded and the next eight form the frame. ProcessReceivedBytes calls
        /// this repeatedly until it returns null.
        /// </summary>
        public byte[] TryTakeFrameFromBuffer(CircularBuffer<byte> queue)
        {
            byte[] frame = null;
            if (queue.Count == 0)
            {
                return null;
            }
            int startIndex = this.SearchMark(queue, Start);
            if (startIndex < 0)
            {
                return null;
            }

            int tailIndex = this.SearchMark(queue, Rear);

            if (tailIndex < 0)
            {
                return null;
            }

            if (startIndex > 0)
            {
                byte[] discarded = null;
                queue.TryDequeue(startIndex, ref discarded);
                // Both indices were found before anything was removed, so their difference still
                // gives the frame length after the leading bytes are dropped.
                int length = tailIndex - startIndex + 1;
                queue.TryDequeue(length, ref frame);
            }
            else
            {
                int length = tailIndex - startIndex + 1;
                queue.TryDequeue(length, ref frame);
            }

            return frame;
        }

        /// <summary>
        /// Linear scan from the front of the queue; returns the first index holding mark, or -1.
        /// </summary>
        private int SearchMark(CircularBuffer<byte> queue, int mark)
        {
            int size = queue.Count;
            for (int i = 0; i < size; i++)
            {
                if (queue[i] == mark)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Checks the CRC, then accepts only the all-records command at byte 2, after the start and
        /// protocol bytes; any other command throws StringId.CmdError. The part passed on is
        /// everything before the first CrcSplit, including the frame's own prefix.
        /// </summary>
        internal List<IGluTestResultModel> ParseToModel(byte[] frame)
        {
            if (!this.CheckCRC(frame))
            {
                throw new Exception(StringId.CrcError);
            }

            List<IGluTestResultModel> models;
            if (frame[2] == CMD_ALL_RECORDS)
            {
                int crcIndex = SearchCRCIndex(frame, CrcSplit);
                byte[] dataAndCrcs = frame.Take(crcIndex).ToArray();

                models = ResolvePackage(dataAndCrcs);
            }

            else
            {
                throw new Exception(StringId.CmdError);
            }
            return models;
        }

        /// <summary>
        /// Chunk 0 of the split holds the prefix and any header before the first Splite, so it is
        /// skipped, and each later chunk becomes one model. A frame without any Splite therefore
        /// yields no models.
        /// </summary>
        private List<IGluTestResultModel> ResolvePackage(byte[] datafram)
        {
            List<IGluTestResultModel> models = new List<IGluTestResultModel>();

            List<byte[]> framebytes = SplitFrame(datafram);

            for (int i = 1; i < framebytes.Count; i++)
            {
                models.Add(ResolveOnePackageByte(framebytes[i]));
            }

            return models;
        }

        private IGluTestResultModel ResolveOnePackageByte(byte[] source)
        {
            string frame = Encoding.ASCII.GetString(source);
            return ResolveOnePackage(frame);
        }

        /// <summary>
        /// Splits on Splite and drops the separators. At each separator, the bytes gathered so far
        /// minus the separator are taken and the buffer is reset; at the last byte, the remainder
        /// is taken. For example, A, B, 0x1E, C gives [A, B] and [C], and a trailing separator adds
        /// no empty chunk.
        /// </summary>
        private List<byte[]> SplitFrame(byte[] dataframe)
        {
            List<byte[]> temps = new List<byte[]>();

            CircularBuffer<byte> temp = new CircularBuffer<byte>(8*1024);

            for (int i = 0; i < dataframe.Length; i++)
            {
                temp.TryEnqueue(dataframe[i]);
                if (dataframe[i] == ProtocolBase.Splite)
                {                    
                    byte[] bytes = null;
                    temp.TryDequeue(temp.Count - 1, ref bytes);
                    temps.Add(bytes);

                    temp.Reset();
                }
                else if (i == dataframe.Length - 1)
                {
                    byte[] bytes = null;
                    temp.TryDequeue(temp.Count, ref bytes);
                    temps.Add(bytes);
                    break;
                }
            }

            return temps;
        }

        /// <summary>
        /// Fields are separated by single spaces. The ID is the tick count of the parsed TestTime,
        /// so records with equal TestTime strings share an ID. GetTestType runs here and again
        /// inside BuildValue on the same fields.
        /// </summary>
        private IGluTestResultModel ResolveOnePackage(string frame)
        {
            IGluTestResultModel model = new GluTestResultModel();
            string[] fields = frame.Split(ProtocolBase.Recordsplit);
            model.TestTime = BuildDateTime(fields);
            model.Result = BuildValue(fields);
            model.ID = TimeUtil.forceParseByInvariantCulture(model.TestTime).Ticks.ToString();
            model.Control = BuildControl(fields);
            model.TestType = GetTestType(fields);
            return model;
        }

        /// <summary>
        /// Chooses the limits by test type: glucose uses lo/hi, and every other type uses
        /// subLo/subHi.
        /// </summary>
        protected string BuildValue(string[] fields)
        {
            int value = FindValue(fields);
            var testType = GetTestType(fields);
            if (testType == TestType.GLU)
            {
                return BuildGlucoseValue(value);
            }
            else
            {
                return BuildNonGlucoseValue(value, testType);
            }
        }

        /// <summary>
        /// With both limits 0 the raw number is returned. Otherwise the limits are inclusive, so
        /// with lo 9 and hi 601 a value of 601 gives HI, 9 gives LO, and 120 gives "120".
        /// </summary>
        private string BuildGlucoseValue(int value)
        {
            if (hi == 0 && lo == 0)
            {
                return value.ToString();
            }
            else
            {
                if (value >= hi)
                {
                    return ProtocolBase.HI;
                }
                else if (value <= lo)
                {
                    return ProtocolBase.LO;
                }
                else
                {
                    return value.ToString();
                }
            }
        }

        /// <summary>
        /// Same rule with the sub-limits; for example, with subLo 177 and subHi 1191, 1191 gives HI
        /// and 177 gives LO.
        /// </summary>
        private string BuildNonGlucoseValue(int value, TestType testType)
        {
            if (subHi == 0 && subLo == 0)
            {
                return FormatValueByType(value, testType);
            }
            else
            {
                if (value >= subHi)
                {
                    return ProtocolBase.HI;
                }
                else if (value <= subLo)
                {
                    return ProtocolBase.LO;
                }
                else
                {
                    return FormatValueByType(value, testType);
                }
            }
        }

        /// <summary>
        /// Every test type is formatted as a plain integer string.
        /// </summary>
        private string FormatValueByType(int value, TestType testType)
        {
            return value.ToString();
        }

        /// <summary>
        /// 根据开关标识位比较
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        protected bool BuildControl(string[] fields)
        {
            byte mark = FindMark(fields);
            return CheckControl(mark);
        }

        public virtual string GetCode()
        {
            return "";
        }
        /// <summary>
        /// Uses the first CrcSplit in the frame. The CRC is computed over the bytes before it and
        /// compared, as hex text, with the bytes between it and the last byte, which is excluded.
        /// For a 20-byte frame with CrcSplit at 14, bytes 0–13 are checked against bytes 15–18, and
        /// a frame without CrcSplit fails.
        /// </summary>
        public bool CheckCRC(byte[] frame)
        {
            int crcIndex = SearchCRCIndex(frame, CrcSplit);
            if (crcIndex < 0)
            {
                return false;
            }

            int crcsLength = frame.Length - 1 - (crcIndex + 1);

            byte[] orginCrcs = frame.Skip(crcIndex + 1).Take(crcsLength).ToArray();
            byte[] crcS = CRC.AscIICRC16(frame.Take(crcIndex).ToArray());

            string crcString = hexConverter.ByteToHexString(orginCrcs);
            string crcSString = hexConverter.ByteToHexString(crcS);
            LogUtil.Debug(_logger, "orginCrcs:" + crcString + ";crcS:" + crcSString);

            if (crcSString != crcString)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns bytes from index 3 up to two before the CrcSplit, so with CrcSplit at 14 it
        /// returns bytes 3–12; bytes 0–2 are start, protocol and command. Without CrcSplit the
        /// count is negative and the result is empty.
        /// </summary>
        public byte[] GetDataParts(byte[] frame)
        {
            int crcIndex = SearchCRCIndex(frame, CrcSplit);

            return frame.Skip(3).Take(crcIndex - 3 - 1).ToArray();

        }

        /// <summary>
        /// Command byte at index 2; a frame shorter than three bytes throws.
        /// </summary>
        public byte GetCmdParts(byte[] frame)
        {
            return frame.Skip(2).Take(1).ToArray()[0];
        }

        private int SearchCRCIndex(byte[] frame,int crcSplit)
        {
            for (int i = 0; i < frame.Length; i++)
            {
                if (frame[i] == crcSplit)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// All-records request: the prefix with this protocol's type, CrcSplit, the CRC of the four
        /// prefix bytes, and Rear. TransferringController.GetAll sends this.
        /// </summary>
        public byte[] BuildGetAllRecords()
        {
            List<byte> bytes = new List<byte>();
            GET_ALL_RECORDS_PRE[1] = GetProtocolType();
            bytes.AddRange(GET_ALL_RECORDS_PRE);
            bytes.Add(CrcSplit);
            bytes.AddRange(CRC.AscIICRC16(GET_ALL_RECORDS_PRE));
            bytes.Add(Rear);
            return bytes.ToArray();
        }

        public byte[] BuildGetNameCmd()
        {
            List<byte> bytes = new List<byte>();
            GET_NAME_PRE[1] = GetProtocolType();
            bytes.AddRange(GET_NAME_PRE);
            bytes.Add(CrcSplit);
            bytes.AddRange(CRC.AscIICRC16(GET_NAME_PRE));
            bytes.Add(Rear);
            return bytes.ToArray();
        }

        public byte[] BuildGetSnCmd()
        {
            List<byte> bytes = new List<byte>();
            GET_SN_PRE[1] = GetProtocolType();
            bytes.AddRange(GET_SN_PRE);
            bytes.Add(CrcSplit);
            bytes.AddRange(CRC.AscIICRC16(GET_SN_PRE));
            bytes.Add(Rear);
            return bytes.ToArray();
        }

        /// <summary>
        /// The time fields follow the prefix and are included in the CRC, whereas the other
        /// builders' CRC covers only the prefix.
        /// </summary>
        public byte[] BuildSetTimeCmd()
        {
            List<byte> bytes = new List<byte>();
            GET_SET_TIME_PRE[1] = GetProtocolType();
            bytes.AddRange(GET_SET_TIME_PRE);
            GetTimeAscIIBytes(System.DateTime.Now)
                .ForEach(item => {
                     bytes.AddRange(item);
                });
            byte[] testCrc = CRC.AscIICRC16(bytes.ToArray());
            bytes.Add(CrcSplit);
            bytes.AddRange(testCrc);
            bytes.Add(Rear);
            return bytes.ToArray();
        }
        /// <summary>
        /// Five fields formatted with D2, each followed by a space; hour 7 gives '0', '7', 0x20,
        /// because a digit's low char byte is its ASCII code.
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
        /// True only for exactly "1"; a null argument throws.
        /// </summary>
        public bool Success(string data)
        {
            return data.Equals("1");
        }
    }
}
