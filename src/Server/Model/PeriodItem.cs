/*
 * Holds one time window of a day with its normal range and unit. Start and end are HH:mm strings
 * and may cross midnight, as 23:00 to 02:00 does in the sample.
 */
namespace ZalbeDex.UploadMeterData.Server.Model;

public class PeriodItem
{
    public Concept concept { get; set; }
    public float hiNormal { get; set; }

    public float lowNormal { get; set; }

    public string startTime { get; set; }

    public string endTime { get; set; }
    public Unit unit { get; set; }
}
