/*
 * ProtocolD that reports the code "Sure" and otherwise behaves as ProtocolD.
 */
namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolSure : ProtocolD
    {
        public static readonly string Code = "Sure";
        public override string GetCode()
        {
            return Code;
        }
    }
}
