/*
 * ProtocolD for records that may carry UA results: sub-limits 177 and 1191 apply to them, GetCode
 * returns "GU", and bit 4096 of field 4 selects UA over glucose.
 */
using ZalbeDex.UploadMeterData.Model;

namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    /// <summary>
    /// GU: code for UA
    /// </summary>
    class ProtocolGU : ProtocolD
    {
        public static readonly string Code = "GU";
        public static readonly int SubHI = 1191;
        public static readonly int SubLO = 177;
        /// <summary>
        /// LO and HI here are ProtocolCommonBase's glucose limits 9 and 601, not ProtocolBase's
        /// strings.
        /// </summary>
        public ProtocolGU() : base(LO, HI, SubLO, SubHI)
        {

        }
        public override string GetCode()
        {
            return Code;
        }

        /// <summary>
        /// Fewer than five fields means glucose. Otherwise fields[4] must parse as an integer:
        /// "4096" gives UA and "100" gives GLU. A UA value of 1191 or above shows HI, and 177 or
        /// below shows LO.
        /// </summary>
        protected override TestType GetTestType(string[] fields)
        {
            if (fields == null || fields.Length <= 4)
            {
                return TestType.GLU;
            }
            else
            {
                if ((int.Parse(fields[4]) & 4096) == 4096) //UA标识
                {
                    return TestType.UA;
                }
                else
                {
                    return TestType.GLU;
                }
            }
           
        }
    }
}
