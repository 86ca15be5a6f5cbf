/*
 * Holds settable free days, free time ranges, a last appointment day, and those ranges grouped
 * under a DateTime key.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalbeDex.UploadMeterData
{
    public interface IFreeDateTimeService
    {
        HashSet<DateTime> FreeDays { get; set; }
        HashSet<DateTimeRange> FreeTimes { get; set; }
        DateTime LastAppointmentDay { get; set; }
        List<IGrouping<DateTime, DateTimeRange>> Dates { get; set; }
    }
}
