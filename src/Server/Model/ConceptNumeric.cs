/*
 * Holds the numeric limits attached to a concept; every limit is nullable, so an absent one stays
 * null. In the samples the limits nest as lowAbsolute 11, lowCritical 40, lowNormal 70, then
 * hiNormal between 110 and 200, hiCritical 400 and hiAbsolute 600.
 */
namespace ZalbeDex.UploadMeterData.Server.Model;

public class ConceptNumeric
{
    public int conceptId { get; set; }
    public float? hiAbsolute { get; set; }
    public float? hiCritical { get; set; }
    public float? hiNormal { get; set; }
    public float? lowCritical { get; set; }
    public float? lowNormal { get; set; }
    public float? lowAbsolute { get; set; }
    public string checkRange { get; set; }
    public int unitId { get; set; }
    public ConceptNumericUnit units { get; set; }
    public int displayPrecision { get; set; }
}
