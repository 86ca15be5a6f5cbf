/*
 * Holds the audit and identity fields shared by ConceptNumericUnit and UnitName. Dates and the
 * voided state are kept as plain strings, so nothing here parses or checks them.
 */
namespace ZalbeDex.UploadMeterData.Server.Model;

public class ConceptNumericUnitBase
{
    public string uuid { get; set; }
    public string dateCreated { get; set; }
    public int creatorId { get; set; }
    public string changedBy { get; set; }
    public string dateChanged { get; set; }
    public string voided { get; set; }
    public string voidedBy { get; set; }
    public string dateVoided { get; set; }
    public string voidReason { get; set; }
    public int conceptId { get; set; }
}
