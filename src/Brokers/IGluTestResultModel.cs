using ZalbeDex.UploadMeterData.Model;

namespace ZalbeDex.UploadMeterData.Brokers
{
    /// <summary>
    /// One record read from a glucose meter.
    /// </summary>
    public interface IGluTestResultModel
    {
        string ID { get; set; }
        string Result { get; set; }
        string TestTime { get; set; }
        string Period { get; }
        string Unit { get; }
        bool Control { get; set; }
        TestType TestType { get; set; }
    }
}
