/*
 * ProtocolPlus variant that changes only the code reported by GetCode, to "PlusII".
 */
namespace ZalbeDex.UploadMeterData.Device.Protocol.Impl
{
    class ProtocolPlusII : ProtocolPlus
    {
        public static readonly string Code = "PlusII";

        public override string GetCode()
        {
            return Code;
        }
    }
}
