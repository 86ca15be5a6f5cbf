/*
 * Query for fetching records; ServerManager.GetRecords passes each property as its own argument,
 * in this order.
 */
namespace ZalbeDex.UploadMeterData.Server.Model {
    public class RequestRecords {
        public RequestRecords() { }
        public int UserId { get; set; }
        public int ConceptId { get; set; }
        public bool RawData { get; set; }
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
    }
}
