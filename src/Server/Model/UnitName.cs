/*
 * Holds a unit's name for one locale, with the audit fields of ConceptNumericUnitBase; the names
 * lists in the samples are empty.
 */
namespace ZalbeDex.UploadMeterData.Server.Model;

public class UnitName : ConceptNumericUnitBase
{
    public int conceptNameId { get; set; }
    public string name { get; set; }
    public string locale { get; set; }
    public int id { get; set; }
}
