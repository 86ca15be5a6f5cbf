/*
 * Observation sent in a full upload: the base observation fields plus a value string and a user
 * id.
 */
namespace ZalbeDex.UploadMeterData.Server.Model {
    public class ObsItem : ObsBase {
        public string value { get; set; }
        public int userId { get; set; }
    }
}
