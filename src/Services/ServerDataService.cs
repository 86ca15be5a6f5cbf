/*
 * Server-backed data for glucose records. Units and measurement periods start from bundled example
 * data, so lookups work before any server contact. SynchronizeServerdata replaces both lists with
 * the server's. UploadRecords sends records as simple observations for the current user. The
 * static GetTestPeriod maps a time of day to a period.
 */
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Server;
using ZalbeDex.UploadMeterData.Server.Model;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;
using ZalbeDex.UploadMeterData.Util.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZalbeDex.UploadMeterData.Services {
    public class ServerDataService : IServerDataService {
        private static readonly int UnitMMConceptId = 1;
        private static readonly int UnitMgConceptId = 2;
        private List<Concept> _units;
        private List<PeriodItem> _periods;


        public ServerDataService() {
            // Seeding from the examples keeps _units and _periods non-null, so GetTestPeriod and
            // UnitMg work before the first sync.
            _units = ResponseUnitProperties.GetExample().data;
            _periods = ResponseBgmProperties.GetExample().data;
        }
        /// <summary>
        /// Returns null when no unit has the mg concept id.
        /// </summary>
        public Concept UnitMg => _units.FirstOrDefault(item => item.conceptId == UnitMgConceptId);
        public PeriodItem GetTestPeriod(TimeSpan compareTime) {
            return GetTestPeriod(_periods, compareTime);
        }
        public async Task SynchronizeServerdata() {
            // The two calls run one after the other. Periods are requested for ServerManager's
            // current UserId, which is -1 before login. A null data field from the server replaces
            // the seeded list as well.
            _units = await ServerManager.Instance.GetUnitProperties();
            _periods = await ServerManager.Instance.GetUserBgmProperties(ServerManager.Instance.UserId, true);
        }

        public async Task<bool> UploadRecords(string meterSn, List<IGluTestResultModel> records) {
            return await UploadRecordsV2(meterSn, records);
        }
        private async Task<bool> UploadRecordsV2(string meterSn, List<IGluTestResultModel> records) {
            // Each record becomes one SimpleObs carrying the result, the given meter serial and
            // the test time converted to a UTC string. All records go in one request, with no
            // splitting into batches.
            var uploadData = new RequestUploadSimpleRecords() {
                userId = ServerManager.Instance.UserId,
                obsList = records.Select(item => {
                    return new SimpleObs() {
                        value = item.Result,
                        meter = meterSn,
                        obsDatetime = TimeUtil.ConvertUtcString(item.TestTime),
                    };
                }).ToList(),
            };
            return await ServerManager.Instance.UploadSimpleRecords(uploadData);
        }

        private async Task<bool> UploadRecordsV1(string meterSn, List<IGluTestResultModel> records) {
            int userId = ServerManager.Instance.UserId;
            var uploadData = new RequestUploadRecords() {

                obs = records.Select(item => {
                    // The concept comes from the period whose range contains the test's time of
                    // day, parsed with the invariant culture.
                    int conceptId = GetTestPeriod(TimeUtil.forceParseByInvariantCulture(item.TestTime).TimeOfDay).concept.conceptId;
                    return new ObsItem() {
                        unitId = userId,
                        value = item.Result,
                        conceptId = conceptId,
                        orderConceptId = null,
                        orderId = null,
                        meter = meterSn,
                        obsDatetime = TimeUtil.ConvertUtcString(item.TestTime),
                        userId = userId
                    };
                }).ToList()
            };
            return await ServerManager.Instance.UploadRecords(uploadData);
        }
        public static PeriodItem GetNowTestPeriod(List<PeriodItem> periodList) {
            return GetTestPeriod(periodList, DateTime.Now.TimeOfDay);
        }
        /// <summary>
        /// The loop returns the first period whose range contains compareTime. The entry with
        /// concept id 1009 is never range-tested and serves as the fallback; if several have that
        /// id, the last one wins. With no match and no such entry, index 0 is used. Example: for [A
        /// 06:00–10:00, B 1009, C 10:00–14:00], 10:00 gives A, since the end is inclusive, and
        /// 06:00 gives B, since the start is exclusive. An empty list throws.
        /// </summary>
        public static PeriodItem GetTestPeriod(List<PeriodItem> periodList, TimeSpan compareTime) {
            int defaultIndex = 0;
            int findIndex = -1;
            for (int i = 0; i < periodList.Count; i++) {
                var item = periodList[i];
                if (item.concept.conceptId == 1009) {
                    defaultIndex = i;
                    continue;
                }
                TimeRange timeRange = new TimeRange(item.startTime, item.endTime);
                if (timeRange.IsBetween(compareTime)) {
                    findIndex = i;
                    break;
                }
            }
            findIndex = findIndex == -1 ? defaultIndex : findIndex;
            return periodList[findIndex];
        }
    }
}
