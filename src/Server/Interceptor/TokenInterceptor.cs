/*
 * Adds the current token from ServerManager as the Authorization header, then passes the request
 * on to the header and logging handlers.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZalbeDex.UploadMeterData.Server.Interceptor;

public class TokenInterceptor : HeaderInterceptor
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        // The token is read at send time, so a token replaced in ServerManager is used by the next
        // request.
        request.Headers.Add(Constant.KeyHeaderAuthorization, ServerManager.Instance.Token);
        return await base.SendAsync(request, cancellationToken);
    }
}
