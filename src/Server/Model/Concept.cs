/*
 * Holds a named concept as received in JSON, with optional numeric limits; the property names
 * follow the lower-camel JSON keys of the samples.
 */
namespace ZalbeDex.UploadMeterData.Server.Model;

public class Concept
{
    public int conceptId { get; set; }
    public string description { get; set; }
    public string name { get; set; }
    public ConceptNumeric conceptNumeric { get; set; }
    public string uuid { get; set; }
}
