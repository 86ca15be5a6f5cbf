/*
 * ProtocolD that reports the code "Extra" from GetCode and otherwise behaves as ProtocolD.
 */
namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolExtra : ProtocolD
    {
        public static readonly string Code = "Extra"; 

        public override string GetCode()
        {
            return Code;
        }
    }
}
