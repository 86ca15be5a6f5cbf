/*
 * A test result whose ID, date, unit and six measurement values are all plain settable strings,
 * with no parsing or checks.
 */
using System;
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Util.Time;

namespace ZalbeDex.UploadMeterData.Model
{
    public class TestResultModel : ITestResultModel
    {
        public string ID { get; set; }        // 序号
        public string Chol { get; set; }
        public string Hdl { get; set; }
        public string Trig { get; set; }
        public string Ldl { get; set; }
        public string CholHdl { get; set; }
        public string Chd { get; set; }
        public string DateTime { get; set; }
        public string Unit { get; set; }
    }
}
