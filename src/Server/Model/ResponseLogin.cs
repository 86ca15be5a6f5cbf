/*
 * Holds the token reply of the login call: the access and refresh tokens, their type, the user and
 * their authorities, and the time fields. It also builds a sample of the reply from literal JSON.
 */
using System.Collections.Generic;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;

namespace ZalbeDex.UploadMeterData.Server.Model;

public class ResponseLogin
{
    public string sub { get; set; }
    public string clientId { get; set; }
    public string iss { get; set; }
    public string token_type { get; set; }
    /// <summary>
    /// authorities and aud are JSON arrays, and each has one entry in the sample.
    /// </summary>
    public List<string> authorities { get; set; }
    public string access_token { get; set; }
    public string refresh_token { get; set; }
    public List<string> aud { get; set; }
    public string license { get; set; }
    /// <summary>
    /// nbf, exp and iat are doubles so their fractional part is kept. In the sample, exp minus iat
    /// is 7200, while expires_in is 7199.
    /// </summary>
    public double nbf { get; set; }
    public int user_id { get; set; }
    public double exp { get; set; }
    public int expires_in { get; set; }
    public double iat { get; set; }
    public string username { get; set; }

    /// <summary>
    /// Deserializes the literal below through JsonConvertUtil. In the sample, token_type is Bearer
    /// and sub and username hold the same value.
    /// </summary>
    public static ResponseLogin GetExample()
    {
        return JsonConvertUtil.ToModel<ResponseLogin>("""
                                                      {
                                                          "sub": "sample_user_0001",
                                                          "clientId": "sample-app",
                                                          "iss": "http://auth.example:8082",
                                                          "token_type": "Bearer",
                                                          "authorities": [
                                                              "ROLE_User"
                                                          ],
                                                          "access_token": "<ACCESS_TOKEN>",
                                                          "refresh_token": "<REFRESH_TOKEN>",
                                                          "aud": [
                                                              "sample-app"
                                                          ],
                                                          "license": "https://portal.example",
                                                          "nbf": 1728622098.344988547,
                                                          "user_id": 300,
                                                          "exp": 1728629298.344988547,
                                                          "expires_in": 7199,
                                                          "iat": 1728622098.344988547,
                                                          "username": "sample_user_0001"
                                                      }
                                                      """);
    }
}
