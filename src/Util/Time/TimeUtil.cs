/*
 * Converts between DateTime values and the program's two text formats: a UTC form with
 * milliseconds and a literal Z, and a local "yyyy-MM-dd HH:mm[:ss]" form. Local strings are parsed
 * with the invariant culture, converted to UTC and written in the UTC form; UTC strings go the
 * other way and are written with the current culture.
 */
using log4net;
using ZalbeDex.UploadMeterData.Util.File;
using System;
using System.Globalization;

namespace ZalbeDex.UploadMeterData.Util.Time
{
    public class TimeUtil
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(TimeUtil));


        /// <summary>
        /// The Z is quoted, so it is read and written as plain text, not as a zone designator.
        /// </summary>
        public static readonly string FormatUtc = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
        public static readonly string FormatCommonYYYYMMDDHHMM = "yyyy-MM-dd HH:mm";
        public static readonly string FormatCommon = FormatCommonYYYYMMDDHHMM + ":ss";

     
        public static string FormatUtcString(DateTime utcDateTime) {
            return utcDateTime.ToString(FormatUtc, CultureInfo.InvariantCulture);
        }

        public static string ConvertUtcString(DateTime currentCultureDateTime)
        {
            // ConvertTimeToUtc treats Local and Unspecified values as local time and returns Utc
            // values unchanged.
            return FormatUtcString(TimeZoneInfo.ConvertTimeToUtc(currentCultureDateTime));
        }
        public static string ConvertUtcString(string currentCultureDateTime)
        {
            return FormatUtcString(TimeZoneInfo.ConvertTimeToUtc(forceParseByInvariantCulture(currentCultureDateTime)));
        }


        public static DateTime GetUtcTime(string utcString) {
            // Without AdjustToUniversal, AssumeUniversal hands back the value converted to local
            // time; on text that doesn't fit FormatUtc, res is DateTime.MinValue, which is logged
            // and returned rather than thrown.
            if (DateTime.TryParseExact(utcString, FormatUtc, CultureInfo.InvariantCulture,  DateTimeStyles.AssumeUniversal, out var res)) {
                return res;
            }

            LogUtil.Error(logger, null, "GetUtcTime格式转换异常");
            return res;
        }

        public static string ConvertCurrentCultureString(string utcString)
        {
            return GetUtcTime(utcString).ToString(TimeUtil.FormatCommon, CultureInfo.CurrentCulture);
        }

        public static string GetNowFormatUtc() {
            return FormatUtcString(DateTime.UtcNow);
        }


        /// <summary>
        /// ParseExact throws FormatException unless the text is exactly this minute-precision form,
        /// so a string with seconds fails.
        /// </summary>
        public static DateTime forceParseByInvariantCulture(string yyyymmddhhmmTime) {
            return DateTime.ParseExact(yyyymmddhhmmTime, FormatCommonYYYYMMDDHHMM, CultureInfo.InvariantCulture);
        }
    }
}
