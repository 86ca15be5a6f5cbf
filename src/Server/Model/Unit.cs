/*
 * Holds a unit as nested in PeriodItem and UserUnitItem. It has the same keys as Concept, but
 * conceptNumeric is a string and is null in the samples.
 */
namespace ZalbeDex.UploadMeterData.Server.Model;

public class Unit
{
    public int conceptId { get; set; }
    public string description { get; set; }
    public string name { get; set; }
    public string conceptNumeric { get; set; }
    public string uuid { get; set; }
}
