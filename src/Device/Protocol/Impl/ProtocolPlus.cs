/*
 * Protocol that reports the code "Plus" and takes its parsing and command behaviour from
 * ProtocolTypeABase.
 */
using ZalbeDex.UploadMeterData.Device.Protocol.ProtocolType;

namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolPlus : ProtocolTypeABase
    {
        public static readonly string Code = "Plus"; 

        public override string GetCode()
        {
            return Code;
        }
    }
}
