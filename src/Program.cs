/*
 * Starts the desktop program in a fixed order: log4net is configured, InvoiceHelper.Initialize is
 * waited on synchronously, the services are registered, and the main window runs the message loop.
 * The window reaches ViewManager only after registration, which works because the message-box and
 * flyout services take lambdas that read ViewManager.Instance.MainWindow each time they need it.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Forms;
using DevExpress.Mvvm;
using DevExpress.Utils.MVVM.Services;
using log4net.Config;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Services;
using ZalbeDex.UploadMeterData.Util.observable;
using ZalbeDex.UploadMeterData.Views;

namespace ZalbeDex.UploadMeterData;

public static class Program {
    [STAThread]
    public static void Main() {
        XmlConfigurator.Configure(AppConfig.Instance.LogConfig);
        InvoiceHelper.Initialize().Wait();
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        RegisterServices();
        var mainView = new MainView();
        ViewManager.Instance.SetMainWindow(mainView);
        Application.Run(mainView);
    }

    /// <summary>
    /// The services every view model looks up; the server's units and periods are fetched after each sign-in.
    /// </summary>
    public static void RegisterServices() {
        var serverDataService = new ServerDataService();
        var loginService = new LoginService();
        ServiceContainer.Default.RegisterService(serverDataService);
        ServiceContainer.Default.RegisterService(loginService);
        ServiceContainer.Default.RegisterService(new MessageBoxService(() => ViewManager.Instance.MainWindow));
        ServiceContainer.Default.RegisterService("Flyout", new FlyoutDocumentManagerService(() => ViewManager.Instance.MainWindow));
        // The bool from LoginSuccessed is ignored, so every emission, not only the first, wraps a
        // fresh SynchronizeServerdata call in Observable.FromAsync, and the empty handler drops
        // its result.
        loginService.LoginSuccessed.Subscribe(_ =>
            ObservableUtil.ActionDisposable(Observable.FromAsync(() => serverDataService.SynchronizeServerdata()), res => { }));
    }
}
