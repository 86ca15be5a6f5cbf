/*
 * ProtocolD that reports the code "Sharp" and otherwise behaves as ProtocolD.
 */
namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolSharp : ProtocolD
    {
        public static readonly string Code = "Sharp"; 

        public override string GetCode()
        {
            return Code;
        }
    }
}
