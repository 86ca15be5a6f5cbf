/*
 * Login entry points for the UI. The constructor subscribes to ServerManager.TokenExpired, and
 * each signal triggers a fresh login for the saved user name one second later, on the main
 * window's thread. Login(name, …) builds a LoginViewModel and, unless simulate mode is on or
 * showView is false, shows it as a flyout document. The async overload performs the actual server
 * login and caches the response.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Utils.MVVM;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Server;
using ZalbeDex.UploadMeterData.Server.Model;
using ZalbeDex.UploadMeterData.Util.observable;
using ZalbeDex.UploadMeterData.ViewModels;
using ZalbeDex.UploadMeterData.Views;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace ZalbeDex.UploadMeterData.Services {
    public class LoginService : ILoginService {
        private Action _onTokenExpired;
        private ResponseLogin _responseLogin;
        public LoginService() {
            LoginSuccessed = new Subject<bool>();
            ServerManager.Instance.TokenExpired.Subscribe(data => {
                // Delay plus ActionDisposable moves the re-login off the signal's thread onto the
                // UI thread, and the subscription is released after it runs.
                ObservableUtil.ActionDisposable(Observable.Return(true).Delay(TimeSpan.FromSeconds(1)), res => {
                    Login(Properties.Settings.Default.UserName);
                });
            });
        }
        public bool Login(string name = "", bool showView = true, bool fromUpload = false) {
            FromUpload = fromUpload;
            var vm = ViewModelSource.Create(() => new LoginViewModel());
            vm.UserName = name;
            // The result starts from this service's own cached response, not ServerManager's, so
            // it is true only after Login(account, password) has succeeded here.
            vm.LoginResult = _responseLogin != null;
            if (AppSettings.GetConfig().Config.Simulate) {
                vm.LoginResult = true;
                return vm.LoginResult;
            }
            // With showView false, no window opens and the caller just gets the cached login
            // state.
            if (showView) {
                MVVMContext.GetService<IDocumentManagerService>(vm, "Flyout")
                                     .CreateDocument(nameof(LoginView), vm)
                                     .Show();
            }
            return vm.LoginResult;
        }

        public bool IsDefaultPassword(string name) {
            return false;
        }

        public async Task<bool> Login(string account, string password) {
            var requestLogin = new RequestLogin() { Username = account, Password = password, GrantType = "password" };
            // The request uses grant type "password". A failed call throws out of the await, so a
            // normal return means the server answered.
            _responseLogin = await ServerManager.Instance.Login(requestLogin);
            return true;
        }

        public Action OnTokenExpired { get; set; }

        public bool FromUpload { get; set; }
        public Subject<bool> LoginSuccessed { get; set; }
    }
}
