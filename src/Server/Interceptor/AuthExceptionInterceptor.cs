/*
 * Sends a request through the header and logging handlers without adding the Authorization header,
 * then fails any response whose status is not 200. The body of every response is parsed as JSON
 * first, so if parsing throws, the call fails even when the status is 200. The exception message
 * comes from the error_description field when the body has one.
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

public class AuthExceptionInterceptor : HeaderInterceptor
{
    private static readonly ILog _logger = LogManager.GetLogger(typeof(AuthExceptionInterceptor));

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        try
        {
            // The base handlers add the time zone and language headers and log the request before
            // it goes out.
            var response = await base.SendAsync(request, cancellationToken);
            var result = await ConvertJson(response);
            // An error body without error_description is reported by its status.
            if (response.StatusCode != HttpStatusCode.OK) throw new Exception(result?["error_description"]?.ToString() ?? response.StatusCode.ToString());
            return response;
        }
        catch (Exception e)
        {
            // Every failure, including the status error thrown above, is logged here before it
            // reaches the caller.
            LogUtil.Error(_logger, e);
            throw e;
        }
    }
}
