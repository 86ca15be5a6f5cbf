/*
 * ProtocolCommon with its own protocol byte 0x47 and the default range limits.
 */
namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolG : ProtocolCommon
    {
        public static readonly byte PROTOCAL_G = 0x47;
        public ProtocolG():base(PROTOCAL_G)
        {
        }
    }
}
