/*
 * Holds one process-wide unit string, null until some code sets it.
 */
namespace ZalbeDex.UploadMeterData.Protocol
{
    public static class Meter
    {
        public static string CurrentUnit { get; set; }

    }
}
