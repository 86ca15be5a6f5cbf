using ZalbeDex.UploadMeterData.Server.Model;
using RestEase;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalbeDex.UploadMeterData.Server.Api {
    /// <summary>
    /// Sign-in service (AuthUrl): a password grant posted as a form returns the token reply.
    /// </summary>
    public interface IAuthApi {
        [Post("oauth2/token")]
        Task<ResponseLogin> Login([Body(BodySerializationMethod.UrlEncoded)] Dictionary<string, string> form);
    }
}
