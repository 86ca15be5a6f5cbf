/*
 * Adds the local time zone and a fixed English language header to each request, then passes it on
 * to the logging handler.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace ZalbeDex.UploadMeterData.Server.Interceptor;

public class HeaderInterceptor : LogInterceptor
{
    private static readonly ILog _logger = LogManager.GetLogger(typeof(HeaderInterceptor));

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        // The Windows zone id of this machine is mapped to an IANA name, with territory 001
        // selecting the default mapping; for example, China Standard Time becomes Asia/Shanghai.
        request.Headers.Add(Constant.KeyHeaderTimeZone,
            TimeZoneConverter.TZConvert.WindowsToIana(TimeZoneInfo.Local.Id, "001"));
        request.Headers.Add(Constant.KeyHeaderLanguage, Constant.LanguageEn);
        return await base.SendAsync(request, cancellationToken);
    }
}
