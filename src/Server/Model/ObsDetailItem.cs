using System;

namespace ZalbeDex.UploadMeterData.Server.Model {
    public class ObsBase {
        public int conceptId { get; set; }
        public int? orderConceptId { get; set; }
        public string orderId { get; set; }
        public string meter { get; set; }
        public string obsDatetime { get; set; }
        public string uuid { get { return GenerateUuid(meter, obsDatetime); } }
        public int unitId { get; set; }
        private String GenerateUuid(string meter, string utcTime) {
            byte[] meterBytes = System.Text.Encoding.UTF8.GetBytes(meter);
            DateTime dateTimeUtc = Util.Time.TimeUtil.GetUtcTime(utcTime);
            byte[] dateTimeBytes = new byte[] {
                (byte)(dateTimeUtc.Year - 2000),
                (byte)(dateTimeUtc.Month),
                (byte)(dateTimeUtc.Day),
                (byte)(dateTimeUtc.Hour),
                (byte)(dateTimeUtc.Minute),
            };
            byte[] allBytes = new byte[meterBytes.Length + dateTimeBytes.Length];
            Buffer.BlockCopy(meterBytes, 0, allBytes, 0, meterBytes.Length);
            Buffer.BlockCopy(dateTimeBytes, 0, allBytes, meterBytes.Length, dateTimeBytes.Length);
            return new Guid(allBytes).ToString();
        }
    }
    public class ObsDetailItem : ObsBase {
        public int obsId { get; set; }
        public Concept concept { get; set; }
        public int personId { get; set; }
        public string obsValue { get; set; }
        public float valueNumeric { get; set; }
        public string unit { get; set; }
    }
}
