/*
 * Shared record decoding for most protocols: field 0 holds the test time, field 1 the value and
 * field 2 a control mark, with default glucose limits 9 and 601 and no sub-limits.
 */
using System;
using ZalbeDex.UploadMeterData.Protocol;
using ZalbeDex.UploadMeterData.Util.File;
using ZalbeDex.UploadMeterData.Util.Time;

namespace ZalbeDex.UploadMeterData.Device.Protocol.ProtocolType
{
    /// <summary>
    /// 基础规则，其他类型基于此处展开
    /// </summary>
    abstract class ProtocolCommonBase : ProtocolBase
    {
        /// <summary>
        /// These integers hide ProtocolBase's HI and LO strings within this class and its
        /// subclasses.
        /// </summary>
        public static readonly int HI = 601;
        public static readonly int LO = 9;
        public ProtocolCommonBase() : base(LO, HI, 0, 0)
        {
        }
        public ProtocolCommonBase(int lo, int hi,int subLo = 0, int subHi = 0) : base(lo, hi, subLo,subHi)
        {
        }

        /// <summary>
        /// Field 0 is read by position: characters 0–1 month, 2–3 day, 4–5 a two-digit year
        /// prefixed with "20", 6–7 hour, and 8–9 minute, with seconds set to 0. Shorter text or
        /// impossible values throw.
        /// </summary>
        protected override string BuildDateTime(string[] fields)
        {
            string dateTime = fields[0];
            string month = dateTime.Substring(0, 2);
            string day = dateTime.Substring(2, 2);
            string year ="20" + dateTime.Substring(4, 2);
            string hour = dateTime.Substring(6, 2);
            string minute = dateTime.Substring(8, 2);

            System.DateTime result = new System.DateTime(int.Parse(year), int.Parse(month), int.Parse(day),int.Parse(hour),int.Parse(minute),0);
            return result.ToString(TimeUtil.FormatCommonYYYYMMDDHHMM);
        }

        protected override byte FindMark(string[] fields)
        {
            return byte.Parse(fields[2]);
        }

        protected override int FindValue(string[] fields)
        {
            return int.Parse(fields[1]);
        }

        /// <summary>
        /// A record counts as a control when bit 0x08 of the mark is set: mark 12 gives true, and 4
        /// gives false.
        /// </summary>
        protected override bool CheckControl(byte mark)
        {
            return (mark & 0x08) == 0x08;
        }
    }
}
