/*
 * Parses meter frames received as bytes. A frame starts with 0x26, holds a command byte at index
 * 2, then record data, a 0x06 separator, the CRC as ASCII decimal digits, and ends with 0x0D.
 * tryTakeFrameFromBuffer cuts one such frame out of a receive buffer. ParseToModel then checks the
 * CRC, accepts only the all-records command, splits the data on 0x1E and turns each record into an
 * IGluTestResultModel. The Protocol property, set before parsing, picks between two record
 * layouts, and parse failures surface as exceptions carrying StringId messages.
 */
using Newtonsoft.Json.Linq;
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Device.Protocol;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Util.File;
using ZalbeDex.UploadMeterData.Util.Time;
using SuperProtocol.Analyzer.Common.Buffer;
using SuperProtocol.Analyzer.Common.Converter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalbeDex.UploadMeterData.Protocol
{
    public class GluMeterProtocol
    {
        /// <summary>
        /// Frame start, frame end and record separator bytes, fixed by the constructor.
        /// </summary>
        public readonly byte START;
        public readonly byte REAR;
        public readonly byte SPLITE;

        HexConverter hexConverter = null;
        public byte[] OGM_ACON1_STOP_RECEIVE = { 0x26, 0x44, 0x31, 0x20, 0x31, 0x20, 0x06, 0x32, 0x37, 0x38, 0x38, 0x34, 0x0D };
        public byte[] GET_ALL_RECORDS = { 0x26, 0x47, 0x5A, 0x20, 0x06, 0x33, 0x38, 0x34, 0x0D };
        /// <summary>
        /// Separates the checksummed part of a frame from its CRC digits; the first 0x06 found in a
        /// frame is the one used.
        /// </summary>
        protected readonly byte crcSplit = 0x06;

        /// <summary>
        /// Separates fields inside one record (the space character).
        /// </summary>
        private char recordsplit = (char)0x20;

        public GluMeterProtocol()
        {
            this.START = 0x26;
            this.REAR = 0x0D;
            this.SPLITE = 0x1E;        //RS  信号分隔符 ASCII 为（30D）16进制为1E

            this.hexConverter = new HexConverter();
        }

        /// <summary>
        /// Compared with GluMeterProtocolEx.PROTOCAL_A in ResolveOnePackage to pick the record
        /// layout; any other value, including the default 0, uses the packed-date layout.
        /// </summary>
        public byte Protocol { get; set; }

        /// <summary>
        /// 尝试 从队里头部 获取一条完整数据
        /// </summary>
        /// <param name="queue"></param>
        /// <returns></returns>
        public byte[] tryTakeFrameFromBuffer(CircularBuffer<byte> queue)
        {
            byte[] buff = null;
            if (queue.Count <= 0)
            {
                return null;
            }
            // Positions are relative to the queue head. If either the start or end byte is
            // missing, the queue is left untouched and null is returned, so the caller can retry
            // after more bytes arrive.
            int head = this.SearchMark(queue, START);
            if (head < 0)
            {
                return null;
            }

            int tail = this.SearchMark(queue, REAR);
            if (tail < 0)
            {
                return null;
            }
            // Bytes before the start byte are dropped first, so the next dequeue takes the frame
            // from 0x26 through the first 0x0D; e.g. head 2, tail 9 drops 2 bytes, then takes 8.
            if (head > 0)
            {
                byte[] discarded = null;
                queue.TryDequeue(head, ref discarded);
                int length = tail - head + 1;
                queue.TryDequeue(length, ref buff);
                return buff;
            }
            else
            {
                int length = tail - head + 1;
                queue.TryDequeue(length, ref buff);
                return buff;
            }

        }

        /// <summary>
        /// 寻找 标志位
        /// </summary>
        /// <param name="queue"></param>
        /// <param name="mark">标志位</param>
        /// <returns></returns>
        private int SearchMark(CircularBuffer<byte> queue, int mark)
        {
            int count = queue.Count;
            // Linear scan by index from the queue head, returning the first match or -1.
            for (int i = 0; i < count; i++)
            {
                if (queue[i] == mark)
                {
                    return i;
                }
            }
            return -1;
        }



        internal List<IGluTestResultModel> ParseToModel(byte[] frame)
        {
            // A failed checksum throws before the command byte is read.
            if (!CheckCRC(frame))
            {
                throw new Exception(StringId.CrcError);
            }

            if (frame[2] == GluMeterProtocolEx.CMD_ALL_RECORDS)
            {
                // Bytes from the 0x06 onward (CRC digits and 0x0D) are cut off before the data is
                // split into records.
                int crcindex = SearchCRCIndex(frame, this.crcSplit);
                byte[] dataframe = frame.Take(crcindex).ToArray();
                return ResolvePackage(dataframe);
            }
            else
            {
                throw new Exception(StringId.CmdError);
            }
        }

        private List<IGluTestResultModel> ResolvePackage(byte[] datafram)
        {
            List<IGluTestResultModel> gluTestResultModels = new List<IGluTestResultModel>();
            List<byte[]> subframs = SplitFrame(datafram);
            // Entry 0 is the part before the first 0x1E separator and is skipped; bytes after the
            // last separator make the final part.
            for (int i = 1; i < subframs.Count; i++)
            {
                gluTestResultModels.Add(ResolveOnePackageByte(subframs[i]));
            }
            return gluTestResultModels;
        }
        /// <summary>
        /// Same split and skip as ResolvePackage; the layout choice is made per record in
        /// ResolveOnePackage.
        /// </summary>
        private List<IGluTestResultModel> ResolvePackageForProtocolA(byte[] datafram)
        {
            List<IGluTestResultModel> gluTestResultModels = new List<IGluTestResultModel>();
            List<byte[]> subframs = SplitFrame(datafram);
            for (int i = 1; i < subframs.Count; i++)
            {
                gluTestResultModels.Add(ResolveOnePackageByte(subframs[i]));
            }
            return gluTestResultModels;
        }
        private IGluTestResultModel ResolveOnePackageByte(byte[] source)
        {
            // Each record is decoded as ASCII before its fields are split.
            return ResolveOnePackage(Encoding.ASCII.GetString(source));
        }

        private List<byte[]> SplitFrame(byte[] dataframe)
        {
            List<byte[]> subpackages = new List<byte[]>();
            // Scratch buffer of 8192 bytes holding the current record's bytes.
            CircularBuffer<byte> buffer = new CircularBuffer<byte>(1024 * 8);
            for (int i = 0; i < dataframe.Length; i++)
            {
                buffer.TryEnqueue(dataframe[i]);
                if (dataframe[i] == SPLITE)
                {
                    byte[] subframe = null;
                    // Count - 1 leaves the separator in the buffer, and Reset then discards it, so
                    // no part contains 0x1E. E.g. bytes A,0x1E,B,C give parts [A] and [B,C]; a
                    // trailing separator adds no empty last part.
                    buffer.TryDequeue(buffer.Count - 1, ref subframe);
                    subpackages.Add(subframe);
                    buffer.Reset();
                }
                else
                {
                    // The last byte ends the final part when no separator follows it.
                    if (i == dataframe.Length - 1)
                    {
                        byte[] subframe = null;
                        buffer.TryDequeue(buffer.Count, ref subframe);
                        subpackages.Add(subframe);
                        break;
                    }
                }
            }
            return subpackages;
        }

        /// <summary>
        /// 解析一条记录
        /// </summary>
        /// <param name="frame"></param>
        private IGluTestResultModel ResolveOnePackage(string frame)
        {
            if (this.Protocol == GluMeterProtocolEx.PROTOCAL_A)
            {
                return ResolveOnePackageForProtocolA(frame);
            }
            IGluTestResultModel testResult = new GluTestResultModel();

            // Packed layout: field 0 is MMddyyHHmm and serves as both the ID text and the time
            // source, and field 1 is the result.
            string[] fields = frame.Split(recordsplit);
            testResult.ID = fields[0];
            testResult.TestTime = TryParseToDateTime(fields[0]);
            testResult.Result = TryParseToValue(fields[1]);
            return testResult;
        }



        private IGluTestResultModel ResolveOnePackageForProtocolA(string frame)
        {
            IGluTestResultModel testResult = new GluTestResultModel();

            string[] fields = frame.Split(recordsplit);
            // Protocol A layout: fields 0 to 4 are month, day, two-digit year, hour and minute,
            // and field 5 is the result.
            testResult.TestTime = TryParseToDateTimeForProtocolA(fields);
            testResult.Result = TryParseToValue(fields[5]);
            // The ID is the Ticks of the DateTime that TimeUtil.forceParseByInvariantCulture gives
            // for the formatted time string.
            testResult.ID = TimeUtil.forceParseByInvariantCulture(testResult.TestTime).Ticks.ToString();
            return testResult;
        }



        private string TryParseToValue(string field)
        {
            // Passed through as text, with no numeric check or unit conversion.
            return  field;
        }

        private string TryParseToDateTime(string field)
        {
            string month = field.Substring(0, 2);//月
            string day = field.Substring(2, 2);//日
            // Two-digit years fall in 2000 to 2099; e.g. "0315241430" gives 2024-03-15 14:30.
            // Short input makes Substring throw, and int.Parse or the DateTime constructor throw
            // on non-digits or impossible dates.
            string year = "20" + field.Substring(4, 2);
            string hour = field.Substring(6, 2);//时
            string minute = field.Substring(8, 2);//分
            DateTime dateTime = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day), int.Parse(hour), int.Parse(minute), 0);
            return dateTime.ToString("yyyy-MM-dd HH:mm");
        }
        private string TryParseToDateTimeForProtocolA(string[] fields)
        {
            string month = fields[0];//月
            string day = fields[1];//日
            string year = "20" + fields[2];
            string hour = fields[3];//时
            string minute = fields[4];//分
            // Same bounds as TryParseToDateTime: a bad number or an impossible date throws.
            DateTime dateTime = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day), int.Parse(hour), int.Parse(minute), 0);
            return dateTime.ToString("yyyy-MM-dd HH:mm");
        }
        /// <summary>
        /// 验证校验码
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public bool CheckCRC(byte[] frame)
        {
            int crcindex = SearchCRCIndex(frame, this.crcSplit);
            if (crcindex < 0)
            {
                return false;
            }
            // CRC digits lie between the separator and the last byte, the 0x0D end mark; e.g. with
            // 0x06 at index 10 of a 17-byte frame, bytes 11 to 15 are read. The expected value
            // covers everything before the separator, including the start byte and the command.
            int crclen = frame.Length - 1 - (crcindex + 1);
            byte[] crcbytes = frame.Skip(crcindex + 1).Take(crclen).ToArray();
            byte[] caucrc = CRC.AscIICRC16(frame.Take(crcindex).ToArray());
            // Both sides are compared as hex text, so the received digits must match the ASCII
            // decimal form byte for byte.
            string crcs = hexConverter.ByteToHexString(crcbytes);
            string crcS = hexConverter.ByteToHexString(caucrc);

            LogUtil.Debug(_logger, "orginCrcs:" + crcs + ";crcS:" + crcS);
            if (crcS != crcs)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 取 出 标题数据 
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public byte[] GetDataParts(byte[] frame)
        {
            int crcindex = SearchCRCIndex(frame, this.crcSplit);
            // Takes from index 3 up to two bytes before the separator; e.g. a separator at index
            // 10 gives bytes 3 to 8. A frame without 0x06 gives a negative count, which Take
            // treats as none.
            return frame.Skip(3).Take(crcindex - 3 - 1).ToArray();
        }

        /// <summary>
        /// 取 出 命令
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public byte GetCmdParts(byte[] frame)
        {
            // Index 2 is the command byte; a frame shorter than 3 bytes makes the array lookup
            // throw.
            return frame.Skip(2).Take(1).ToArray()[0];
        }

        /// <summary>
        /// 寻找 CRC 分割位
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="crcSplit">标志位</param>
        /// <returns></returns>
        private int SearchCRCIndex(byte[] frame, int crcSplit)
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
        /// Receives the CRC comparison trace from CheckCRC at debug level.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(GluMeterProtocol));
    }


}
