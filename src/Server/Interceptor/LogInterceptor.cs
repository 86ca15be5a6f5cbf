/*
 * Forms the base of the handler chain: it logs each outgoing request's URL, headers and body at
 * debug level, then hands the request to HttpClientHandler for sending. Subclasses call
 * ConvertJson to read a response body as a JObject, and a parse error is logged with the raw text.
 * Form-encoded bodies, such as the login form, are replaced by a fixed note in the log, and the
 * Authorization header is left out of the header dump.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json.Linq;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;
using RestEase;

namespace ZalbeDex.UploadMeterData.Server.Interceptor;

public class LogInterceptor : HttpClientHandler
{
    private static readonly ILog _logger = LogManager.GetLogger(typeof(LogInterceptor));

    public LogInterceptor()
    {
        // This is a RestEase request modifier that logs the URL and body the same way SendAsync
        // does, writing a fixed note in place of form content.
        LogRequest = async (request, cancellationToken) =>
        {
            var url = request.RequestUri!.AbsoluteUri;
            var body = request.Content is FormUrlEncodedContent
                ? "[form content omitted]"
                : await request.Content!.ReadAsStringAsync();
            LogUtil.Debug(_logger, "request:", url, body);
        };
    }

    public RequestModifier LogRequest { get; }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        // Headers are flattened to one Key:value line per value, so a header with two values gives
        // two lines. Authorization is filtered out first so the token stays out of the log.
        LogUtil.Debug(_logger, "request:Headers ",
            request.RequestUri!.AbsoluteUri,
            string.Join("\n", request.Headers.Where(header => header.Key != Constant.KeyHeaderAuthorization)
                .SelectMany(header => header.Value, (header, value) =>
                new
                {
                    Key = header.Key,
                    Value = value
                }).Select(h => h.Key + ":" + string.Join(", ", h.Value)).ToList()));
        // Requests without a body skip the body log.
        if (request.Content != null)
        {
            var url = request.RequestUri!.AbsoluteUri;
            var body = request.Content is FormUrlEncodedContent
                ? "[form content omitted]"
                : await request.Content!.ReadAsStringAsync();
            LogUtil.Debug(_logger, "request:Content ", url, body);
        }

        return await base.SendAsync(request, cancellationToken);
    }

    /// <summary>
    /// Returns the parsed body as a JObject. The raw text is kept outside the try so that a parse
    /// failure is logged with exactly what the server sent, before the exception is rethrown.
    /// </summary>
    protected async Task<JObject?> ConvertJson(HttpResponseMessage response)
    {
        var resString = string.Empty;
        try
        {
            resString = await response.Content.ReadAsStringAsync();
            return JsonConvertUtil.ToModel<JObject>(resString);
        }
        catch (Exception e)
        {
            LogUtil.Error(_logger, e, "response", resString);
            throw e;
        }
    }
}
