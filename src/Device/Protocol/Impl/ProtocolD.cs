/*
 * ProtocolCommon with the protocol byte fixed to ProtocolBase.PROTOCAL_D, optionally given range
 * limits.
 */
namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolD : ProtocolCommon
    {
        
        public ProtocolD():base(ProtocolBase.PROTOCAL_D)
        {
        }
        public ProtocolD(int lo, int hi,
            int subLo = 0, int subHi = 0) :
            base(ProtocolBase.PROTOCAL_D, lo,hi, subLo, subHi)
        {

        }
    }
}
