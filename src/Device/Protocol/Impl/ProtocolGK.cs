/*
 * ProtocolD with sub-limits 0 and 81 for non-glucose results; it reports code "GK" and marks a
 * record as KET when field 4 has bit 4096 set.
 */
using ZalbeDex.UploadMeterData.Model;

namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    /// <summary>
    /// GK: code for KET
    /// </summary>
    class ProtocolGK : ProtocolD
    {
        public static readonly string Code = "GK";
        public static readonly int SubHI = 81;
        public static readonly int SubLO = 0;
        /// <summary>
        /// LO and HI resolve to ProtocolCommonBase's integers 9 and 601, which hide ProtocolBase's
        /// string constants of the same names.
        /// </summary>
        public ProtocolGK() : base(LO, HI, SubLO, SubHI)
        {
        }
        public override string GetCode()
        {
            return Code;
        }

        /// <summary>
        /// Fewer than five fields means glucose. Otherwise fields[4] must parse as an integer:
        /// "4097" gives KET and "4095" gives GLU. With sub-limits 0 and 81, a KET value of 81 or
        /// more shows HI, and 0 or less shows LO.
        /// </summary>
        protected override TestType GetTestType(string[] fields)
        {
            if (fields == null || fields.Length <= 4)
            {
                return TestType.GLU;
            }
            else
            {
                if ((int.Parse(fields[4]) & 4096) == 4096) //KET标识
                {
                    return TestType.KET;
                }
                else
                {
                    return TestType.GLU;
                }
            }

        }
    }
}
