/*
 * Declares the RestEase calls to the data service: reads of a user's bgm and unit properties, of
 * the unit list and of stored records, plus a full and a simple upload. Every route begins with a
 * version segment the caller supplies, and the per-user routes also carry the numeric user id in
 * the path.
 */
using ZalbeDex.UploadMeterData.Server.Model;
using RestEase;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalbeDex.UploadMeterData.Server.Api {
    /// <summary>
    /// Data service (DataUrl); every reply is the code, msg and data envelope of ResponseBase.
    /// </summary>
    public interface IDataApi {
        [Get("{version}/users/{userId}/bgm-properties")]
        Task<ResponseBgmProperties> GetUserBgmProperties([Path] string version, [Path] int userId, [Query] bool rawData);

        [Get("{version}/users/{userId}/unit-properties")]
        Task<ResponseUserUnitProperties> GetUserUnitProperties([Path] string version, [Path] int userId);

        [Get("{version}/units")]
        Task<ResponseUnitProperties> GetUnitProperties([Path] string version);

        [Post("{version}/obs")]
        Task<ResponseBase<object>> UploadRecords([Path] string version, [Body] RequestUploadRecords records);

        [Post("{version}/obs/simple")]
        Task<ResponseBase<object>> UploadSimpleRecords([Path] string version, [Body] RequestUploadSimpleRecords records);

        /// <summary>
        /// beginTime and endTime go out as plain query strings, so their format is up to the
        /// caller.
        /// </summary>
        [Get("{version}/users/{userId}/obs")]
        Task<ResponseBase<List<ObsDetailItem>>> GetRecords([Path] string version, [Path] int userId, [Query] int conceptId, [Query] bool rawData, [Query] string beginTime, [Query] string endTime);
    }
}
