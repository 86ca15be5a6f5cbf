/*
 * Concrete protocol that stores the protocol byte passed in, returns it from GetProtocolType for
 * command building, and classes each record as glucose unless a subclass overrides GetTestType.
 * The one-argument constructor takes the base's default limits 9 and 601; the other passes
 * explicit limits and optional sub-limits.
 */
using ZalbeDex.UploadMeterData.Device.Protocol.ProtocolType;
using ZalbeDex.UploadMeterData.Model;

namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolCommon : ProtocolCommonBase
    {
        private byte protocol;

        public ProtocolCommon(byte protocol) : base()
        {
            this.protocol = protocol;
        }

        public ProtocolCommon(byte protocol, int lo, int hi,int subLo = 0, int subHi = 0) : base(lo, hi,subLo, subHi)
        {

            this.protocol = protocol;
        }

        protected override byte GetProtocolType()
        {
            return this.protocol;
        }

        protected override TestType GetTestType(string[] fields)
        {
            return TestType.GLU;
        }
    }
}
