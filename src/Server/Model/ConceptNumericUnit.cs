/*
 * Holds the full unit record nested under ConceptNumeric.units, adding class, code, localized
 * names and id to the audit fields of ConceptNumericUnitBase. In the samples conceptId and id are
 * both 2 and names is empty.
 */
using System.Collections.Generic;

namespace ZalbeDex.UploadMeterData.Server.Model;

public class ConceptNumericUnit : ConceptNumericUnitBase
{
    public int classId { get; set; }
    public string conceptCode { get; set; }
    public string description { get; set; }
    public string setType { get; set; }
    public string datatype { get; set; }
    public List<UnitName> names { get; set; }
    public string conceptSets { get; set; }
    public string conceptNumeric { get; set; }
    public int id { get; set; }
    public string numeric { get; set; }
}
