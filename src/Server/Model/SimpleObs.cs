/*
 * Holds a minimal observation: a value, a meter and a date-time, all kept as strings.
 */
namespace ZalbeDex.UploadMeterData.Server.Model
{
    public class SimpleObs
    {
        public string value { set; get; }
        public string meter { set; get; }

        public string obsDatetime { set; get; }
    }
}
