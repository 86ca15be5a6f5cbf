/*
 * Sends an authorized request through the token, header and logging handlers, then turns the
 * server's answer into success or an exception. A 200 response passes only when its JSON code
 * field parses to 0; otherwise the pretty-printed body is logged and its msg field becomes the
 * exception message. The token-expired status pushes true into ServerManager's TokenExpired stream
 * before throwing, so listeners there can react to it. Any other status is returned unchanged,
 * with its body unread.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json.Linq;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;

namespace ZalbeDex.UploadMeterData.Server.Interceptor;

public class ExceptionInterceptor : TokenInterceptor
{
    private static readonly ILog _logger = LogManager.GetLogger(typeof(ExceptionInterceptor));

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        try
        {
            var response = await base.SendAsync(request, cancellationToken);
            // Only the statuses read below need a JSON body.
            var result = response.StatusCode == HttpStatusCode.OK || (int)response.StatusCode == Constant.ResponseCodeTokenExpired ? await ConvertJson(response) : null;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // A missing code field or a non-integer value makes this line throw, and the catch
                // below logs that like any other failure.
                if (int.Parse(result![Constant.ResponseKeyCode]!.ToString()) == 0)
                {
                    return response;
                }

                LogUtil.Error(_logger, null, JsonConvertUtil.ToJsonString(result, true));
                throw new Exception(result[Constant.ResponseKeyMsg]!.ToString());
            }

            if ((int)response.StatusCode == Constant.ResponseCodeTokenExpired)
            {
                // The signal is sent before the throw so subscribers learn of the expiry even
                // though this call fails.
                ServerManager.Instance.TokenExpired.OnNext(true);
                throw new Exception(result[Constant.ResponseKeyMsg]!.ToString());
            }

            return response;
        }
        catch (Exception e)
        {
            LogUtil.Error(_logger, e);
            throw e;
        }
    }
}
