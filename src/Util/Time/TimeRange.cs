/*
 * A time-of-day range that may wrap past midnight. It is built from TimeSpans or parsed strings,
 * formatted as hh:mm, and tested for containment.
 */
using System;

namespace ZalbeDex.UploadMeterData.Util.Time {
    public class TimeRange {
        private TimeSpan start;
        private TimeSpan end;

        public TimeSpan Start {
            get { return start; }
            set { start = value; }
        }
        public string FormatStart() {
            return start.ToString(@"hh\:mm");
        }
        public TimeSpan End {
            get { return end; }
            set { end = value; }
        }
        public string FormatEnd() {
            return end.ToString(@"hh\:mm");
        }
        public TimeRange(TimeSpan start, TimeSpan end) {
            Start = start;
            End = end;
        }
        public TimeRange(string start, string end) {

            // This constructor parses with the "g" TimeSpan format under the current culture,
            // while SetTimeRange(string, string) needs exactly hh:mm under the invariant culture,
            // so the two accept different inputs.
            Start = TimeSpan.ParseExact(start, "g", System.Globalization.CultureInfo.CurrentCulture);
            End = TimeSpan.ParseExact(end, "g", System.Globalization.CultureInfo.CurrentCulture);

        }

        public void SetTimeRange(TimeSpan start, TimeSpan end) {
            Start = start;
            End = end;
        }
        public void SetTimeRange(string start, string end) {

            Start = TimeSpan.ParseExact(start, @"hh\:mm", System.Globalization.CultureInfo.InvariantCulture);
            End = TimeSpan.ParseExact(end, @"hh\:mm", System.Globalization.CultureInfo.InvariantCulture);

        }
        /// <summary>
        /// 判断timeRange 是否包含 localTime
        /// </summary>
        /// <returns>bool</returns>
        /// <param name="localTime">compare time.</param>
        public bool IsBetween(TimeSpan localTime) {
            // When end is before start, the range wraps midnight. With start 22:00 and end 06:00,
            // 23:00 and 06:00 are inside, while 22:00 and 12:00 are not.
            if (end < start) {
                return (start < localTime || end >= localTime);
            }
            // The start is exclusive and the end inclusive, so a range with start equal to end
            // contains no time.
            return (start < localTime && end >= localTime);
        }
        public override string ToString() {
            return string.Format("{0} - {1}", start, end);
        }
    }
}
