/*
 * Shared constants for the server API: form-field and header names, the API path segment, response
 * keys and the success text, language codes, base addresses, and numeric limits. Every field is
 * static readonly, so the initializers run in textual order. Url is set from the production
 * address declared above it, and AuthUrl and DataUrl add ports 8286 and 8081 to Url. Moving Url
 * above the field it copies would leave it null.
 */
namespace ZalbeDex.UploadMeterData.Server {
    public class Constant {
        public static readonly string KeyUserName = "username";
        public static readonly string KeyPassword = "password";
        public static readonly string KeyGrantType = "grant_type";
        public static readonly string KeyHeaderAuthorization = "Authorization";
        public static readonly string KeyHeaderTimeZone = "Accept-TimeZone";
        public static readonly string KeyHeaderLanguage = "Accept-Language";

        /// <summary>
        /// ServerManager passes this segment as the first argument of every IDataApi call.
        /// </summary>
        public static readonly string PathV1 = "v1";
        /// <summary>
        /// ServerManager's upload methods count a call as successful only when the response msg
        /// equals this text exactly.
        /// </summary>
        public static readonly string ErrMsgSuccess = "success";

        public static readonly string LanguageEn = "en";
        public static readonly string LanguageCn = "zh-CN";
        /// <summary>
        /// 响应体中 Code 标识
        /// </summary>
        public static readonly string ResponseKeyCode = "code";
        public static readonly string ResponseKeyMsg = "msg";
        /// <summary>
        /// 响应体中 code 等于该值时, Token 已过期
        /// </summary>
        public static readonly int ResponseCodeTokenExpired = 424;

        /// <summary>
        /// 测试地址
        /// </summary>
        public static readonly string TestUrlChina = "http://test-cn.example";
        public static readonly string TestUrlAbroad = "http://test-intl.example";
        /// <summary>
        /// 生产地址
        /// </summary>
        public static readonly string ProductUrlAbroad = "https://api.example";

        /// <summary>
        /// 提供后台网络访问的Url
        /// </summary>
        public static readonly string Url = ProductUrlAbroad;
        /// <summary>
        /// 授权 Url
        /// </summary>
        public static readonly string AuthUrl = Url + ":8286";
        /// <summary>
        /// 数据 Url
        /// </summary>
        public static readonly string DataUrl = Url + ":8081";

        public static readonly int NetAccessTimeout = 15;

        public static readonly int BatchUploadCount = 100;
    }
}
