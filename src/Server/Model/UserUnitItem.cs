/*
 * Links a user and person to a concept and the unit chosen for it, with conceptId repeated beside
 * the nested concept.
 */
namespace ZalbeDex.UploadMeterData.Server.Model;

public class UserUnitItem
{
    public UserUnitItem()
    {
    }

    public int userId { get; set; }
    public int personId { get; set; }
    public int conceptId { get; set; }
    public Concept concept { get; set; }
    public Unit unit { get; set; }
}
