/*
 * Builds the sign-in form in code and ties it to LoginViewModel through DevExpress MVVM. The
 * constructor lays out the fields and attaches the validation rules and the button handler, but
 * the fluent API over the view model is only taken in OnLoad. There Init runs and the three
 * controls are bound to UserName, Password and RememberMe, so the button acts on the view model
 * that OnLoad bound.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.DXErrorProvider;
using ZalbeDex.UploadMeterData.Util.observable;
using ZalbeDex.UploadMeterData.Util.Validation;
using ZalbeDex.UploadMeterData.ViewModels;
using ZalbeDex.UploadMeterData.Views.Mudule;

namespace ZalbeDex.UploadMeterData.Views;

/// <summary>
/// The sign-in view, shown as a flyout; the account must be an e-mail and both fields pass their
/// length rules before LoginViewModel.Login is called.
/// </summary>
public class LoginView : TutorialControlBase<LoginViewModel> {
    private readonly TextBox _userNameEdit = new TextBox { Width = 280 };
    private readonly TextBox _passwordEdit = new TextBox { Width = 280, UseSystemPasswordChar = true };
    private readonly CheckBox _rememberMeCheck = new CheckBox { Text = StringId.RememberMe, AutoSize = true };
    private readonly Button _loginButton = new Button { Text = StringId.Login, Width = 280, Height = 32 };

    public LoginView() {
        Size = new System.Drawing.Size(340, 300);
        mvvmContext.ViewModelType = typeof(LoginViewModel);
        var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(24) };
        layout.Controls.Add(new Label { Text = StringId.EnterYourAccount, AutoSize = true });
        layout.Controls.Add(new Label { Text = StringId.UserName, AutoSize = true });
        layout.Controls.Add(_userNameEdit);
        layout.Controls.Add(new Label { Text = StringId.Password, AutoSize = true });
        layout.Controls.Add(_passwordEdit);
        layout.Controls.Add(_rememberMeCheck);
        layout.Controls.Add(_loginButton);
        Controls.Add(layout);

        ValidationProvider = new DXValidationProvider();
        // The account edit gets a single RegexValidation that carries two rules: the e-mail
        // pattern, and the first rule of a LengthRegexValidation built from the e-mail length
        // bounds.
        ValidationProvider.SetValidationRule(_userNameEdit, new RegexValidation {
            ValidationParam = new[] {
                new ValidationParam { Regex = Constant.VerifyEmail, ErrorText = StringId.EmailError },
                new LengthRegexValidation(Constant.LimitEmailMinLength, Constant.LimitEmailMaxLength).ValidationParam[0]
            }
        });
        // The password has only a length rule, between the password minimum and maximum constants.
        ValidationProvider.SetValidationRule(_passwordEdit, new LengthRegexValidation(Constant.LimitPasswordMinLength, Constant.LimitPasswordMaxLength));
        ObservableUtil.BindThrottleClick(_loginButton, () => {
            // Validate checks the rules of both edits, and a failure on either one keeps Login
            // from being called.
            if (ValidationProvider.Validate()) fluentAPI.ViewModel.Login();
        });
    }

    public DXValidationProvider ValidationProvider { get; }

    public LoginViewModel ViewModel => fluentAPI.ViewModel;

    /// <summary>Binds once the document service has handed over the view model.</summary>
    protected override void OnLoad(EventArgs e) {
        base.OnLoad(e);
        fluentAPI = mvvmContext.OfType<LoginViewModel>();
        Init();
        fluentAPI.SetBinding(_userNameEdit, c => c.Text, x => x.UserName);
        fluentAPI.SetBinding(_passwordEdit, c => c.Text, x => x.Password);
        fluentAPI.SetBinding(_rememberMeCheck, c => c.Checked, x => x.RememberMe);
    }
}
