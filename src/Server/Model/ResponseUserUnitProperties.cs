/*
 * Holds a response whose data is a list of UserUnitItem entries; unlike the other responses, it
 * offers no sample.
 */
using System.Collections.Generic;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;

namespace ZalbeDex.UploadMeterData.Server.Model;

public class ResponseUserUnitProperties : ResponseBase<List<UserUnitItem>>
{
    public ResponseUserUnitProperties()
    {
    }
}
