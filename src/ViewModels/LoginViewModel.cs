/*
 * Collects credentials for the login form and runs the login asynchronously. On success it saves
 * or clears the remembered user name, registers the secured session service for the user, closes
 * its own document and then signals LoginSuccessed. On failure it shows the error message. Closing
 * the form asks for confirmation only when it is the start page.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Forms;
using DevExpress.Mvvm;
using log4net;
using ZalbeDex.UploadMeterData.Properties;
using ZalbeDex.UploadMeterData.Services;
using ZalbeDex.UploadMeterData.Util.File;
using ZalbeDex.UploadMeterData.Util.observable;
using ZalbeDex.UploadMeterData.ViewModels.Base;
using Resources = ZalbeDex.UploadMeterData.Properties.Resources;

namespace ZalbeDex.UploadMeterData.ViewModels
{
    public class LoginViewModel : ControlViewModeBase, IDocumentContent
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(LoginViewModel));
        
        public LoginViewModel()
        {
            // The form counts as the start page when no ISecuredObjectSpaceService can be found.
            IsInStartPage = SessionProvider == null;
            // The success path stores the name only when RememberMe is on, so a saved name
            // restores the checkbox.
            RememberMe = !String.IsNullOrEmpty(Settings.Default.UserName);
        }

        public virtual string UserName { get; set; }

        public virtual string Password { get; set; }

        public virtual bool IsInStartPage{ get; set; }


        public virtual bool IsDefaultPassword { get; set; }
        public virtual bool RememberMe { get; set; }

        /// <summary>
        /// In a DevExpress POCO view model this runs after UserName changes; an empty name clears
        /// IsDefaultPassword without asking the service.
        /// </summary>
        protected void OnUserNameChanged() {

            IsDefaultPassword = !String.IsNullOrEmpty(UserName) && LoginService.IsDefaultPassword(UserName);
        }

        private ISecuredObjectSpaceService SessionProvider => GetService<ISecuredObjectSpaceService>();


        /// <summary>
        /// Looks up the login service under an empty key, preferring the local container.
        /// </summary>
        private ILoginService LoginService => ServiceContainer.GetService(typeof(ILoginService), "", ServiceSearchMode.PreferLocal) as ILoginService;

        private IServerDataService DataService => ServiceContainer.GetService<IServerDataService>();


        public bool LoginResult { get; set; }

        public void Login() {
            // Both fields are required; the hint goes to Tip and no wait overlay is shown.
            if (String.IsNullOrEmpty(UserName) || String.IsNullOrEmpty(Password)) {
                Tip = StringId.AccountNotEmpty;
                return;
            }

            Waiting();
            ObservableUtil.ActionDisposable(
                Observable.FromAsync(async () =>
                {
                    await LoginService.Login(UserName, Password);
                    return true;
                }),
                (bool res) =>
                {
                    LoginResult = true;
                    // Storing an empty string clears any previously remembered name when
                    // RememberMe is off.
                    Settings.Default.UserName = RememberMe ? UserName : "";
                    Settings.Default.Save();


                    SecuredObjectSpaceService.RegisterService(UserName);
                    ((IDocumentContent)this).DocumentOwner.Close(this, true);
                    // Subscribers are notified last, after the session service is registered and
                    // the document is closed.
                    LoginService.LoginSuccessed.OnNext(true);
                },
                (error) =>
                {
                    LoginResult = false;

                    Error = error.Message;
                },
                () =>
                {
                    CloseWaitLoading();
                });
        }

        #region IDocumentContent
        IDocumentOwner IDocumentContent.DocumentOwner { get; set; }
        object IDocumentContent.Title { get { return String.Empty; } }

        void IDocumentContent.OnClose(CancelEventArgs e)
        {
            // Away from the start page the form closes without asking; on it, answering No cancels
            // the close.
            if (!this.IsInStartPage) return;
            if (this.MessageBoxService.ShowMessage(StringId.ExitMessage, StringId.Tip,
                        MessageButton.YesNo) == MessageResult.No)
                e.Cancel = true;
        }

        void IDocumentContent.OnDestroy() { }
        #endregion
    }
}
