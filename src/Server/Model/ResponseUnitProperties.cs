/*
 * Holds a response whose data is a list of Concept entries used as units, and builds a sample of
 * the list from literal JSON. The sample has eight units with conceptId 1 to 8: mmol/L, mg/dL,
 * mmHg, %, bpm, cm, kg and lbs. In each one the name equals the description and conceptNumeric is
 * null.
 */
using System.Collections.Generic;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;

namespace ZalbeDex.UploadMeterData.Server.Model;

/// <summary>
/// The payload reuses Concept rather than Unit. The two share the same keys, so a null
/// conceptNumeric fits either the object-typed field here or the string field in Unit.
/// </summary>
public class ResponseUnitProperties : ResponseBase<List<Concept>>
{
    /// <summary>
    /// Deserializes the literal below through JsonConvertUtil. The entry with conceptId 2 has the
    /// same mg/dL name and uuid as the unit object in every ResponseBgmProperties period, so those
    /// periods can be matched to this list by conceptId or uuid.
    /// </summary>
    public static ResponseUnitProperties GetExample()
    {
        // The ids follow list order, so in this sample the entry at index i has conceptId i + 1;
        // for example, index 1 is mg/dL with conceptId 2.
        return JsonConvertUtil.ToModel<ResponseUnitProperties>("""
                                                               {
                                                                   "code": 0,
                                                                   "msg": "success",
                                                                   "data": [
                                                                       {
                                                                           "conceptId": 1,
                                                                           "description": "mmol/L",
                                                                           "name": "mmol/L",
                                                                           "conceptNumeric": null,
                                                                           "uuid": "AAA10001-c19a-11ee-a20d-1c1b0dac2584"
                                                                       },
                                                                       {
                                                                           "conceptId": 2,
                                                                           "description": "mg/dL",
                                                                           "name": "mg/dL",
                                                                           "conceptNumeric": null,
                                                                           "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                                                                       },
                                                                       {
                                                                           "conceptId": 3,
                                                                           "description": "mmHg",
                                                                           "name": "mmHg",
                                                                           "conceptNumeric": null,
                                                                           "uuid": "AAA10003-c19a-11ee-a20d-1c1b0dac2584"
                                                                       },
                                                                       {
                                                                           "conceptId": 4,
                                                                           "description": "%",
                                                                           "name": "%",
                                                                           "conceptNumeric": null,
                                                                           "uuid": "AAA10004-c19a-11ee-a20d-1c1b0dac2584"
                                                                       },
                                                                       {
                                                                           "conceptId": 5,
                                                                           "description": "bpm",
                                                                           "name": "bpm",
                                                                           "conceptNumeric": null,
                                                                           "uuid": "AAA10005-c19a-11ee-a20d-1c1b0dac2584"
                                                                       },
                                                                       {
                                                                           "conceptId": 6,
                                                                           "description": "cm",
                                                                           "name": "cm",
                                                                           "conceptNumeric": null,
                                                                           "uuid": "AAA10006-c19a-11ee-a20d-1c1b0dac2584"
                                                                       },
                                                                       {
                                                                           "conceptId": 7,
                                                                           "description": "kg",
                                                                           "name": "kg",
                                                                           "conceptNumeric": null,
                                                                           "uuid": "AAA10007-c19a-11ee-a20d-1c1b0dac2584"
                                                                       },
                                                                       {
                                                                           "conceptId": 8,
                                                                           "description": "lbs",
                                                                           "name": "lbs",
                                                                           "conceptNumeric": null,
                                                                           "uuid": "AAA10008-c19a-11ee-a20d-1c1b0dac2584"
                                                                       }
                                                                   ]
                                                               }
                                                               """);
    }
}
