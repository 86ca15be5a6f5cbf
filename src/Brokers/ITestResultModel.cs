/*
 * Declares one test record in which every field, the values as well as ID, DateTime and Unit, is a
 * settable string.
 */
namespace ZalbeDex.UploadMeterData.Brokers
{
    /// <summary>
    /// One lipid test result.
    /// </summary>
    public interface ITestResultModel
    {
        string ID { get; set; }
        string Chol { get; set; }
        string Hdl { get; set; }
        string Trig { get; set; }
        string Ldl { get; set; }
        string CholHdl { get; set; }
        string Chd { get; set; }
        string DateTime { get; set; }
        string Unit { get; set; }
    }
}
