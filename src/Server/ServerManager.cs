/*
 * Process-wide gateway to the auth and data services. Initialize must run first: it builds one
 * HTTP client per service from the app config and wraps each in a RestEase proxy. Login caches the
 * login response, and Token and UserId are derived from that cache. The remaining methods call the
 * data API with the v1 path segment and return the response data. TokenExpired is a subject that
 * other components subscribe to; this class only creates it.
 */
using log4net;
using ZalbeDex.UploadMeterData.Server.Api;
using ZalbeDex.UploadMeterData.Server.Interceptor;
using ZalbeDex.UploadMeterData.Server.Model;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;
using RestEase;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace ZalbeDex.UploadMeterData.Server {
    public class ServerManager {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ServerManager));
        /// <summary>
        /// volatile together with the second null check under syncLock stops two threads from both
        /// creating an instance, or from seeing one that is only partly built.
        /// </summary>
        private static volatile ServerManager _instance;
        private static readonly object syncLock = new object();
        private IAuthApi _authApi;
        private IDataApi _dataApi;
        private ResponseLogin _responseLogin;
        private ServerManager() {
            TokenExpired = new Subject<bool>();
        }
        public void Initialize() {
            // This sets TLS 1.2 for the whole process, not only for these two clients, and must
            // happen before either client sends a request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Auth and data calls go to different base addresses and through different message
            // handlers, so each has its own HttpClient with the same configured timeout in
            // seconds.
            var authHttpClient = new HttpClient(new AuthExceptionInterceptor()) {
                BaseAddress = new System.Uri(Data.AppConfig.Instance.Config.ServerConfig.AuthUrl),
                Timeout = TimeSpan.FromSeconds(Data.AppConfig.Instance.Config.ServerConfig.NetAccessTimeout)
            };
            _authApi = RestClient.For<IAuthApi>(authHttpClient);

            var dataHttpClient = new HttpClient(new ExceptionInterceptor()) {
                BaseAddress = new Uri(Data.AppConfig.Instance.Config.ServerConfig.DataUrl),
                Timeout = TimeSpan.FromSeconds(Data.AppConfig.Instance.Config.ServerConfig.NetAccessTimeout)
            };
            _dataApi = RestClient.For<IDataApi>(dataHttpClient);
        }
        public static ServerManager Instance {
            get {
                if (_instance == null) {
                    lock (syncLock) {
                        if (_instance == null)
                            _instance = new ServerManager();
                    }
                }
                return _instance;
            }
        }
        public Subject<bool> TokenExpired { get; private set; }
        public string Token { get { return GetToken(); } }
        public int UserId { get { return GetUserId(); } }
        /// <summary>
        /// In simulate mode a fixed bearer string is returned without any login. Otherwise the
        /// result is empty before Login, and afterwards token_type, a space, then access_token.
        /// </summary>
        private string GetToken() {
            if (Data.AppSettings.GetConfig().Config.Simulate) {
                return "Bearer SIMULATED_ACCESS_TOKEN";
            }
            if (_responseLogin == null) {
                return "";
            } else {
                return _responseLogin.token_type + " " + _responseLogin.access_token;
            }
        }
        /// <summary>
        /// Returns 4 in simulate mode and -1 before any login, so data calls made too early carry
        /// -1 as the user id.
        /// </summary>
        private int GetUserId() {
            if (Data.AppSettings.GetConfig().Config.Simulate) {
                return 4;
            }
            if (_responseLogin == null) {
                return -1;
            } else {
                return _responseLogin.user_id;
            }
        }
        /// <summary>
        /// The response replaces the cached login, so every later Token and UserId read uses the
        /// latest login. If the call throws, the earlier cached value stays.
        /// </summary>
        public async Task<ResponseLogin> Login(RequestLogin requestLogin) {
            _responseLogin = await _authApi.Login(requestLogin.UrlEncoded);
            return _responseLogin;
        }
        public async Task<List<PeriodItem>> GetUserBgmProperties(int userId, bool rawData) {
            var response = await _dataApi.GetUserBgmProperties(Constant.PathV1, userId, rawData);
            return response.data;
        }
        public async Task<List<UserUnitItem>> GetUserUnitProperties(int userId) {
            var response = await _dataApi.GetUserUnitProperties(Constant.PathV1, userId);
            return response.data;
        }
        public async Task<List<Concept>> GetUnitProperties() {
            var response = await _dataApi.GetUnitProperties(Constant.PathV1);
            return response.data;
        }
        public async Task<bool> UploadRecords(RequestUploadRecords records) {
            LogUtil.Info(_logger, JsonConvertUtil.ToJsonString(records, false));
            var response = await _dataApi.UploadRecords(Constant.PathV1, records);
            // The comparison is case-sensitive; a response with a null msg throws here instead of
            // returning false.
            bool result = response.msg.Equals(Constant.ErrMsgSuccess);
            LogUtil.Info(_logger, result.ToString());
            return result;
        }
        public async Task<bool> UploadSimpleRecords(RequestUploadSimpleRecords records) {
            LogUtil.Info(_logger, JsonConvertUtil.ToJsonString(records, false));
            var response = await _dataApi.UploadSimpleRecords(Constant.PathV1, records);
            bool result = response.msg.Equals(Constant.ErrMsgSuccess);
            LogUtil.Info(_logger, result.ToString());
            return result;
        }
        public async Task<List<ObsDetailItem>> GetRecords(RequestRecords requestRecords) {
            // Begin and end times are passed through as strings, so their format must be whatever
            // the data API expects.
            var response = await _dataApi.GetRecords(Constant.PathV1, requestRecords.UserId, requestRecords.ConceptId, requestRecords.RawData, requestRecords.BeginTime, requestRecords.EndTime);
            return response.data;
        }
    }
}
