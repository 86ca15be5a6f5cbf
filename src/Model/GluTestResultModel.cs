/*
 * A blood glucose reading whose unit and period labels are looked up on each read from an
 * IServerDataService taken from the DevExpress service container.
 */
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Services;
using ZalbeDex.UploadMeterData.Util.Time;


namespace ZalbeDex.UploadMeterData.Model
{
	public class GluTestResultModel : IGluTestResultModel
	{
        public string ID { get; set; }        // 序号
        public string Result { get; set; }     // 血糖
        public string TestTime { get; set; }    //检测时间
        public string Unit {
            // This reports the server's mg unit name whatever the reading is.
            get { return ServerDataService.UnitMg.name; }
        }
        public string Period
        {
            // It parses TestTime with invariant culture and keeps only the time of day, then
            // returns the concept name of the test period the server service maps it to.
            get { return ServerDataService.GetTestPeriod(TimeUtil.forceParseByInvariantCulture(this.TestTime).TimeOfDay) .concept.name; }
        }
        public static IServerDataService ServerDataService {
            // GetService runs again on every access, so a service registered after this object was
            // made is still found.
            get { return DevExpress.Mvvm.ServiceContainer.Default.GetService<IServerDataService>(); }

		}
        public bool Control { get; set; }  // 是否是质控数据
        public TestType TestType { get; set; }
    }
}
