/*
 * Builds a login request from Username, Password and GrantType, offered either as a dictionary or
 * as form content. Both getters build a new object on each call.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace ZalbeDex.UploadMeterData.Server.Model;

public class RequestLogin : Account
{
    public RequestLogin()
    {
    }

    public string GrantType { get; set; }

    public Dictionary<string, string> UrlEncoded
    {
        get
        {
            // Holds the same three keys as HttpContent below, in a different order, for callers
            // that need plain pairs.
            return new Dictionary<string, string>
            {
                { Constant.KeyGrantType, GrantType },
                { Constant.KeyUserName, Username },
                { Constant.KeyPassword, Password }
            };
        }
    }

    public FormUrlEncodedContent HttpContent
    {
        get
        {
            // Form encoding keeps the password out of the debug log, because LogInterceptor writes
            // a fixed note in place of any FormUrlEncodedContent body.
            return new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>(Constant.KeyUserName, Username),
                new KeyValuePair<string, string>(Constant.KeyPassword, Password),
                new KeyValuePair<string, string>(Constant.KeyGrantType, GrantType)
            }!);
        }
    }
}
