/*
 * A plain holder for free days, free time ranges, the last appointment day and ranges grouped by
 * date; the collections start null until a caller assigns them.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalbeDex.UploadMeterData
{
    public class FreeDateTimeService: IFreeDateTimeService
    {
		public HashSet<DateTime> FreeDays { get; set; } = null;
		public HashSet<DateTimeRange> FreeTimes { get; set; } = null;
		public DateTime LastAppointmentDay { get; set; }
		public List<IGrouping<DateTime, DateTimeRange>> Dates { get; set; } = null;

    }
}
