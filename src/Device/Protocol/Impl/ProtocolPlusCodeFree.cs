/*
 * ProtocolPlus variant that changes only the code reported by GetCode, to "PlusCF".
 */
namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolPlusCodeFree : ProtocolPlus
    {
        public static readonly string Code = "PlusCF"; 

        public override string GetCode()
        {
            return Code;
        }
    }
}
