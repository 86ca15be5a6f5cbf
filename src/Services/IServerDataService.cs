/*
 * Declares server data access: a sync, the mg unit concept, the test period for a TimeSpan, and
 * uploading records under a meter serial.
 */
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Server.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalbeDex.UploadMeterData.Services {
    public interface IServerDataService {
        Concept UnitMg { get; }
        PeriodItem GetTestPeriod(TimeSpan compareTime);
        Task SynchronizeServerdata();
        Task<bool> UploadRecords(string meterSn, List<IGluTestResultModel> _records);
    }
}
