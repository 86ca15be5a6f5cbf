/*
 * Request bodies for the two upload calls: a user id with simple observations, or a list of full
 * ObsItem observations.
 */
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Util.Time;
using System.Collections.Generic;

namespace ZalbeDex.UploadMeterData.Server.Model {
    public class RequestUploadSimpleRecords {
        public int userId { get; set; }
        public List<SimpleObs> obsList { get; set; }
    }
    public class RequestUploadRecords {
        public List<ObsItem> obs { get; set; }
    }
}
