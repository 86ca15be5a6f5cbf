/*
 * Observation models. The uuid is rebuilt from the meter and UTC time on every read, so it does
 * not depend on any stored id.
 */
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
        /// <summary>
        /// The id packs up to 11 UTF-8 bytes of the meter, zero-padded, then year minus 2000,
        /// month, day, hour and minute. Seconds are dropped, so two readings from one meter in the
        /// same minute get the same id, and so do meters whose first 11 bytes match. A null meter
        /// throws in GetBytes.
        /// </summary>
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
            // A Guid takes 16 bytes: the meter's first 11 bytes, zero-padded, then the 5 time bytes.
            byte[] allBytes = new byte[16];
            Buffer.BlockCopy(meterBytes, 0, allBytes, 0, Math.Min(meterBytes.Length, 11));
            Buffer.BlockCopy(dateTimeBytes, 0, allBytes, 11, dateTimeBytes.Length);
            // Guid(byte[]) reads its first 8 bytes as little-endian fields, so the string does not
            // list the bytes in array order.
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
