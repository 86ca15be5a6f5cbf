/*
 * ProtocolD that reports the code "Vivid" and otherwise behaves as ProtocolD.
 */
namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolVivid : ProtocolD
    {
        public static readonly string Code = "Vivid"; 

        public override string GetCode()
        {
            return Code;
        }
    }
}
