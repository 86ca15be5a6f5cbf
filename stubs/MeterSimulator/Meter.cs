// Stand-in for a physical glucose meter on a serial port, used for local runs and tests.
// The meter file (JSON) that says what the simulated meter reports.
using System.Globalization;

namespace MeterSimulator
{
    public class Meter
    {
        public string Name { get; set; }
        public string Sn { get; set; }
        /// <summary>"D" or "A": the record layout of the all-records reply.</summary>
        public string Family { get; set; } = "D";
        public List<Record> Records { get; set; } = new List<Record>();
    }

    public class Record
    {
        /// <summary>"yyyy-MM-dd HH:mm"</summary>
        public string Time { get; set; }
        public int Value { get; set; }
        public int Mark { get; set; }
        /// <summary>D family only: bit 4096 marks KET (GK) or UA (GU).</summary>
        public int Flags { get; set; }

        public string Format(string family)
        {
            var t = DateTime.ParseExact(Time, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            return family == "A"
                ? $"{t:MM dd yy HH mm} {Value} {Mark}"          // MM DD YY hh mm value mark
                : $"{t:MMddyyHHmm} {Value} {Mark} 0 {Flags}";  // MMDDYYhhmm value mark x flags
        }
    }
}
