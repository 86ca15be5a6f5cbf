/*
 * Drives the running application through the shared AppFixture: the main window and its
 * navigation, the login view's empty-password check, the exit prompt on the start page, and which
 * upload buttons are enabled at each step. Work on controls goes through _app.Ui, and message
 * boxes are observed or answered through _app.Messages.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.Mvvm;
using Xunit;
using ZalbeDex.UploadMeterData.Views.Modules;

namespace ZalbeDex.UploadMeterData.Tests;

/// <summary>
/// The "App" collection shares one fixture, so these tests run one after another against a single
/// application instance.
/// </summary>
[Collection("App")]
public class StartTests : AppTests {
    public StartTests(AppFixture app) : base(app) {
    }

    [Fact]
    public void MainWindowShowsBothModules() {
        Assert.Equal(StringId.ApplicationNameWithVersion, _app.Ui(() => _app.MainWindow.Text));
        // The navigation elements are tagged with their module names, in this order.
        Assert.Equal(new object[] { "UploadMeterList", "AboutControl" }, _app.MainWindow.NavigationBar.Elements.Select(element => element.Tag));
        _app.Ui(() => _app.MainWindow.NavigationBar.SelectElement(_app.MainWindow.NavigationBar.Elements[0]));
        Assert.IsType<UploadMeterList>(_app.MainWindow.CurrentModule);

        _app.Ui(() => _app.MainWindow.NavigationBar.SelectElement(_app.MainWindow.NavigationBar.Elements[1]));
        var about = Assert.IsType<AboutControl>(_app.MainWindow.CurrentModule);
        // The about module's first child control must hold a control showing the application name
        // and version.
        Assert.Contains(StringId.ApplicationNameWithVersion, _app.Ui(() => about.Controls[0].Controls.Cast<Control>().Select(c => c.Text).ToList()));
    }

    [Fact]
    public void SignInWithEmptyPasswordAsksForBoth() {
        var view = _app.LoginView();
        _app.Ui(() => {
            view.ViewModel.UserName = "alice@example.com";
            view.ViewModel.Password = "";
            view.ViewModel.Login();
        });
        // The message is awaited rather than checked at once, since it may appear after Login
        // returns.
        _app.Messages.WaitFor(StringId.AccountNotEmpty);
        Assert.False(view.ViewModel.ShowWait);
        Assert.False(view.ViewModel.LoginResult);
        // A failed sign-in leaves the same login view open.
        Assert.Same(view, _app.OpenView<ZalbeDex.UploadMeterData.Views.LoginView>());
    }

    [Fact]
    public void ClosingStartPageAndAnsweringNoKeepsIt() {
        var view = _app.LoginView(startPage: true);
        // Answering No to the exit prompt must cancel the close.
        _app.Messages.Answer = MessageResult.No;
        _app.Ui(() => view.FindForm().Close());
        _app.Messages.WaitFor(StringId.ExitMessage);
        Assert.True(_app.Ui(() => view.FindForm().Visible));
    }

    [Fact]
    public void UploadButtonsFollowTheStep() {
        _app.Ui(() => _app.MainWindow.ShowModule("UploadMeterList"));
        var module = (UploadMeterList)_app.MainWindow.CurrentModule;
        // A flyout open over the window disables it, and every button with it; the buttons' own state is read.
        string Enabled() => _app.Ui(() => {
            _app.MainWindow.Enabled = true;
            // Enabled button texts are joined in a fixed order, so each expected string also pins
            // the order.
            return string.Join(",", new[] { module.BackButton, module.NextButton, module.DownloadButton, module.UploadButton, module.ExportButton }
                .Where(button => button.Enabled).Select(button => button.Text));
        });

        // At the first step only Next is enabled.
        Assert.Equal(StringId.Next, Enabled());
        _app.Ui(() => module.ViewModel.StepIndex = (int)DownLoadStep.StepDeviceConnected);
        Assert.Equal(StringId.Back + "," + StringId.Download, Enabled());
        _app.Ui(() => module.ViewModel.StepIndex = (int)DownLoadStep.StepDataDownloadSucceeded);
        Assert.Equal(StringId.Back + "," + StringId.Next, Enabled());
        // Advancing from the download-succeeded step swaps Next for Upload.
        _app.Ui(() => module.ViewModel.OnNext());
        Assert.Equal(StringId.Back + "," + StringId.Upload, Enabled());
    }
}
