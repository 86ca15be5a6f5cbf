/*
 * Holds a response whose data is a list of PeriodItem entries, each a named time window of the day
 * with a normal range, and builds a fixed sample of it from literal JSON. The sample has nine
 * periods, for concepts 1001 to 1009, all in the mg/dL unit with conceptId 2, and they are not
 * listed in time order. Each period's own hiNormal and lowNormal repeat the values in its
 * concept's conceptNumeric, so both places give the same range in the sample.
 */
using System.Collections.Generic;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;

namespace ZalbeDex.UploadMeterData.Server.Model;

/// <summary>
/// Only the payload type is fixed here; code, msg and data come from ResponseBase, so this class
/// reads the same envelope as the other responses.
/// </summary>
public class ResponseBgmProperties : ResponseBase<List<PeriodItem>>
{
    /// <summary>
    /// Builds the sample by deserializing the literal below through JsonConvertUtil. Traced through
    /// the literal, concept 1009 spans 00:00 to 24:00 with a normal range of 70 to 200, while the
    /// shorter windows use 70 to 110 or 70 to 140. The hours from 02:00 to 04:00 and from 15:00 to
    /// 17:00 fall only inside that full-day window. Adjacent windows share their boundary times;
    /// for example, 08:00 ends concept 1002 and starts concept 1003.
    /// </summary>
    public static ResponseBgmProperties GetExample()
    {
        // The full unit object is repeated for each concept. Each concept's limits are lowAbsolute
        // 11, lowCritical 40, lowNormal 70, hiCritical 400 and hiAbsolute 600, around a hiNormal
        // of 110 for concepts 1001, 1002, 1004, 1006 and 1008, 140 for concepts 1003, 1005 and
        // 1007, and 200 for concept 1009.
        return JsonConvertUtil.ToModel<ResponseBgmProperties>(
            """
            {
                "code": 0,
                "msg": "success",
                "data": [{
                    "concept": {
                        "conceptId": 1008,
                        "description": "睡前",
                        "name": "睡前",
                        "conceptNumeric": {
                            "conceptId": 1008,
                            "hiAbsolute": 600,
                            "hiCritical": 400,
                            "hiNormal": 110,
                            "lowCritical": 40,
                            "lowNormal": 70,
                            "lowAbsolute": 11,
                            "checkRange": true,
                            "unitId": 2,
                            "units": {
                                "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584",
                                "dateCreated": "2024-02-02T15:08:42.000Z",
                                "creatorId": 1,
                                "changedBy": null,
                                "dateChanged": null,
                                "voided": false,
                                "voidedBy": null,
                                "dateVoided": null,
                                "voidReason": null,
                                "conceptId": 2,
                                "classId": 10,
                                "conceptCode": "Unit2",
                                "description": "mg/dL",
                                "setType": false,
                                "datatype": "NA",
                                "names": [],
                                "conceptSets": null,
                                "conceptNumeric": null,
                                "id": 2,
                                "numeric": false
                            },
                            "displayPrecision": 0
                        },
                        "uuid": "AAA11008-c19a-11ee-a20d-1c1b0dac2584"
                    },
                    "hiNormal": 110,
                    "lowNormal": 70,
                    "startTime": "21:00",
                    "endTime": "23:00",
                    "unit": {
                        "conceptId": 2,
                        "description": "mg/dL",
                        "name": "mg/dL",
                        "conceptNumeric": null,
                        "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                    }
                }, {
                    "concept": {
                        "conceptId": 1009,
                        "description": "随机",
                        "name": "随机",
                        "conceptNumeric": {
                            "conceptId": 1009,
                            "hiAbsolute": 600,
                            "hiCritical": 400,
                            "hiNormal": 200,
                            "lowCritical": 40,
                            "lowNormal": 70,
                            "lowAbsolute": 11,
                            "checkRange": true,
                            "unitId": 2,
                            "units": {
                                "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584",
                                "dateCreated": "2024-02-02T15:08:42.000Z",
                                "creatorId": 1,
                                "changedBy": null,
                                "dateChanged": null,
                                "voided": false,
                                "voidedBy": null,
                                "dateVoided": null,
                                "voidReason": null,
                                "conceptId": 2,
                                "classId": 10,
                                "conceptCode": "Unit2",
                                "description": "mg/dL",
                                "setType": false,
                                "datatype": "NA",
                                "names": [],
                                "conceptSets": null,
                                "conceptNumeric": null,
                                "id": 2,
                                "numeric": false
                            },
                            "displayPrecision": 0
                        },
                        "uuid": "AAA11009-c19a-11ee-a20d-1c1b0dac2584"
                    },
                    "hiNormal": 200,
                    "lowNormal": 70,
                    "startTime": "00:00",
                    "endTime": "24:00",
                    "unit": {
                        "conceptId": 2,
                        "description": "mg/dL",
                        "name": "mg/dL",
                        "conceptNumeric": null,
                        "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                    }
                }, {
                    "concept": {
                        "conceptId": 1001,
                        "description": "凌晨",
                        "name": "凌晨",
                        "conceptNumeric": {
                            "conceptId": 1001,
                            "hiAbsolute": 600,
                            "hiCritical": 400,
                            "hiNormal": 110,
                            "lowCritical": 40,
                            "lowNormal": 70,
                            "lowAbsolute": 11,
                            "checkRange": true,
                            "unitId": 2,
                            "units": {
                                "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584",
                                "dateCreated": "2024-02-02T15:08:42.000Z",
                                "creatorId": 1,
                                "changedBy": null,
                                "dateChanged": null,
                                "voided": false,
                                "voidedBy": null,
                                "dateVoided": null,
                                "voidReason": null,
                                "conceptId": 2,
                                "classId": 10,
                                "conceptCode": "Unit2",
                                "description": "mg/dL",
                                "setType": false,
                                "datatype": "NA",
                                "names": [],
                                "conceptSets": null,
                                "conceptNumeric": null,
                                "id": 2,
                                "numeric": false
                            },
                            "displayPrecision": 0
                        },
                        "uuid": "AAA11001-c19a-11ee-a20d-1c1b0dac2584"
                    },
                    "hiNormal": 110,
                    "lowNormal": 70,
                    "startTime": "23:00",
                    "endTime": "02:00",
                    "unit": {
                        "conceptId": 2,
                        "description": "mg/dL",
                        "name": "mg/dL",
                        "conceptNumeric": null,
                        "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                    }
                }, {
                    "concept": {
                        "conceptId": 1002,
                        "description": "空腹",
                        "name": "空腹",
                        "conceptNumeric": {
                            "conceptId": 1002,
                            "hiAbsolute": 600,
                            "hiCritical": 400,
                            "hiNormal": 110,
                            "lowCritical": 40,
                            "lowNormal": 70,
                            "lowAbsolute": 11,
                            "checkRange": true,
                            "unitId": 2,
                            "units": {
                                "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584",
                                "dateCreated": "2024-02-02T15:08:42.000Z",
                                "creatorId": 1,
                                "changedBy": null,
                                "dateChanged": null,
                                "voided": false,
                                "voidedBy": null,
                                "dateVoided": null,
                                "voidReason": null,
                                "conceptId": 2,
                                "classId": 10,
                                "conceptCode": "Unit2",
                                "description": "mg/dL",
                                "setType": false,
                                "datatype": "NA",
                                "names": [],
                                "conceptSets": null,
                                "conceptNumeric": null,
                                "id": 2,
                                "numeric": false
                            },
                            "displayPrecision": 0
                        },
                        "uuid": "AAA11002-c19a-11ee-a20d-1c1b0dac2584"
                    },
                    "hiNormal": 110,
                    "lowNormal": 70,
                    "startTime": "04:00",
                    "endTime": "08:00",
                    "unit": {
                        "conceptId": 2,
                        "description": "mg/dL",
                        "name": "mg/dL",
                        "conceptNumeric": null,
                        "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                    }
                }, {
                    "concept": {
                        "conceptId": 1003,
                        "description": "早餐后",
                        "name": "早餐后",
                        "conceptNumeric": {
                            "conceptId": 1003,
                            "hiAbsolute": 600,
                            "hiCritical": 400,
                            "hiNormal": 140,
                            "lowCritical": 40,
                            "lowNormal": 70,
                            "lowAbsolute": 11,
                            "checkRange": true,
                            "unitId": 2,
                            "units": {
                                "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584",
                                "dateCreated": "2024-02-02T15:08:42.000Z",
                                "creatorId": 1,
                                "changedBy": null,
                                "dateChanged": null,
                                "voided": false,
                                "voidedBy": null,
                                "dateVoided": null,
                                "voidReason": null,
                                "conceptId": 2,
                                "classId": 10,
                                "conceptCode": "Unit2",
                                "description": "mg/dL",
                                "setType": false,
                                "datatype": "NA",
                                "names": [],
                                "conceptSets": null,
                                "conceptNumeric": null,
                                "id": 2,
                                "numeric": false
                            },
                            "displayPrecision": 0
                        },
                        "uuid": "AAA11003-c19a-11ee-a20d-1c1b0dac2584"
                    },
                    "hiNormal": 140,
                    "lowNormal": 70,
                    "startTime": "08:00",
                    "endTime": "11:00",
                    "unit": {
                        "conceptId": 2,
                        "description": "mg/dL",
                        "name": "mg/dL",
                        "conceptNumeric": null,
                        "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                    }
                }, {
                    "concept": {
                        "conceptId": 1004,
                        "description": "午餐前",
                        "name": "午餐前",
                        "conceptNumeric": {
                            "conceptId": 1004,
                            "hiAbsolute": 600,
                            "hiCritical": 400,
                            "hiNormal": 110,
                            "lowCritical": 40,
                            "lowNormal": 70,
                            "lowAbsolute": 11,
                            "checkRange": true,
                            "unitId": 2,
                            "units": {
                                "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584",
                                "dateCreated": "2024-02-02T15:08:42.000Z",
                                "creatorId": 1,
                                "changedBy": null,
                                "dateChanged": null,
                                "voided": false,
                                "voidedBy": null,
                                "dateVoided": null,
                                "voidReason": null,
                                "conceptId": 2,
                                "classId": 10,
                                "conceptCode": "Unit2",
                                "description": "mg/dL",
                                "setType": false,
                                "datatype": "NA",
                                "names": [],
                                "conceptSets": null,
                                "conceptNumeric": null,
                                "id": 2,
                                "numeric": false
                            },
                            "displayPrecision": 0
                        },
                        "uuid": "AAA11004-c19a-11ee-a20d-1c1b0dac2584"
                    },
                    "hiNormal": 110,
                    "lowNormal": 70,
                    "startTime": "11:00",
                    "endTime": "13:00",
                    "unit": {
                        "conceptId": 2,
                        "description": "mg/dL",
                        "name": "mg/dL",
                        "conceptNumeric": null,
                        "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                    }
                }, {
                    "concept": {
                        "conceptId": 1005,
                        "description": "午餐后",
                        "name": "午餐后",
                        "conceptNumeric": {
                            "conceptId": 1005,
                            "hiAbsolute": 600,
                            "hiCritical": 400,
                            "hiNormal": 140,
                            "lowCritical": 40,
                            "lowNormal": 70,
                            "lowAbsolute": 11,
                            "checkRange": true,
                            "unitId": 2,
                            "units": {
                                "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584",
                                "dateCreated": "2024-02-02T15:08:42.000Z",
                                "creatorId": 1,
                                "changedBy": null,
                                "dateChanged": null,
                                "voided": false,
                                "voidedBy": null,
                                "dateVoided": null,
                                "voidReason": null,
                                "conceptId": 2,
                                "classId": 10,
                                "conceptCode": "Unit2",
                                "description": "mg/dL",
                                "setType": false,
                                "datatype": "NA",
                                "names": [],
                                "conceptSets": null,
                                "conceptNumeric": null,
                                "id": 2,
                                "numeric": false
                            },
                            "displayPrecision": 0
                        },
                        "uuid": "AAA11005-c19a-11ee-a20d-1c1b0dac2584"
                    },
                    "hiNormal": 140,
                    "lowNormal": 70,
                    "startTime": "13:00",
                    "endTime": "15:00",
                    "unit": {
                        "conceptId": 2,
                        "description": "mg/dL",
                        "name": "mg/dL",
                        "conceptNumeric": null,
                        "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                    }
                }, {
                    "concept": {
                        "conceptId": 1006,
                        "description": "晚餐前",
                        "name": "晚餐前",
                        "conceptNumeric": {
                            "conceptId": 1006,
                            "hiAbsolute": 600,
                            "hiCritical": 400,
                            "hiNormal": 110,
                            "lowCritical": 40,
                            "lowNormal": 70,
                            "lowAbsolute": 11,
                            "checkRange": true,
                            "unitId": 2,
                            "units": {
                                "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584",
                                "dateCreated": "2024-02-02T15:08:42.000Z",
                                "creatorId": 1,
                                "changedBy": null,
                                "dateChanged": null,
                                "voided": false,
                                "voidedBy": null,
                                "dateVoided": null,
                                "voidReason": null,
                                "conceptId": 2,
                                "classId": 10,
                                "conceptCode": "Unit2",
                                "description": "mg/dL",
                                "setType": false,
                                "datatype": "NA",
                                "names": [],
                                "conceptSets": null,
                                "conceptNumeric": null,
                                "id": 2,
                                "numeric": false
                            },
                            "displayPrecision": 0
                        },
                        "uuid": "AAA11006-c19a-11ee-a20d-1c1b0dac2584"
                    },
                    "hiNormal": 110,
                    "lowNormal": 70,
                    "startTime": "17:00",
                    "endTime": "18:00",
                    "unit": {
                        "conceptId": 2,
                        "description": "mg/dL",
                        "name": "mg/dL",
                        "conceptNumeric": null,
                        "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                    }
                }, {
                    "concept": {
                        "conceptId": 1007,
                        "description": "晚餐后",
                        "name": "晚餐后",
                        "conceptNumeric": {
                            "conceptId": 1007,
                            "hiAbsolute": 600,
                            "hiCritical": 400,
                            "hiNormal": 140,
                            "lowCritical": 40,
                            "lowNormal": 70,
                            "lowAbsolute": 11,
                            "checkRange": true,
                            "unitId": 2,
                            "units": {
                                "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584",
                                "dateCreated": "2024-02-02T15:08:42.000Z",
                                "creatorId": 1,
                                "changedBy": null,
                                "dateChanged": null,
                                "voided": false,
                                "voidedBy": null,
                                "dateVoided": null,
                                "voidReason": null,
                                "conceptId": 2,
                                "classId": 10,
                                "conceptCode": "Unit2",
                                "description": "mg/dL",
                                "setType": false,
                                "datatype": "NA",
                                "names": [],
                                "conceptSets": null,
                                "conceptNumeric": null,
                                "id": 2,
                                "numeric": false
                            },
                            "displayPrecision": 0
                        },
                        "uuid": "AAA11007-c19a-11ee-a20d-1c1b0dac2584"
                    },
                    "hiNormal": 140,
                    "lowNormal": 70,
                    "startTime": "18:00",
                    "endTime": "21:00",
                    "unit": {
                        "conceptId": 2,
                        "description": "mg/dL",
                        "name": "mg/dL",
                        "conceptNumeric": null,
                        "uuid": "AAA10002-c19a-11ee-a20d-1c1b0dac2584"
                    }
                }]
            }
            """);
    }
}
