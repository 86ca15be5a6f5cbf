using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Mvvm;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Services;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Views;

namespace ZalbeDex.UploadMeterData.Tests;

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture> {
}

/// <summary>Base of the tests on the running program: each starts with no recorded message and answers OK.</summary>
public abstract class AppTests {
    protected readonly AppFixture _app;

    protected AppTests(AppFixture app) {
        _app = app;
        _app.Messages.Clear();
        _app.Messages.Answer = MessageResult.OK;
    }
}

/// <summary>
/// Starts the program as Main does (config and server set up, services registered, the main window
/// on an STA thread with its message loop), beside the cloud stand-in, with a recording message box;
/// stops the stand-in at the end.
/// </summary>
public class AppFixture : IDisposable {
    public static readonly string RepoRoot = FindRepoRoot();
    private readonly Process _cloud;

    public AppFixture() {
        int port = FreePort();
        CloudUrl = "http://127.0.0.1:" + port;
        _cloud = StartCloud(port, WriteCloudData());
        WriteConfig(CloudUrl);
        SerialHost.MonoSerialEvents.Apply();
        InvoiceHelper.Initialize().Wait();

        var shown = new ManualResetEventSlim();
        var ui = new Thread(() => {
            Program.RegisterServices();
            ServiceContainer.Default.RegisterService(Messages);
            MainWindow = new MainView();
            ViewManager.Instance.SetMainWindow(MainWindow);
            MainWindow.Shown += (sender, e) => shown.Set();
            Application.Run(MainWindow);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.IsBackground = true;
        ui.Start();
        Assert.True(shown.Wait(TimeSpan.FromSeconds(60)), "main window shown");
    }

    public string CloudUrl { get; }
    public MainView MainWindow { get; private set; }
    public RecordingMessageBoxService Messages { get; } = new RecordingMessageBoxService();
    public ILoginService LoginService => ServiceContainer.Default.GetService<ILoginService>();

    public T Ui<T>(Func<T> func) => (T)MainWindow.Invoke(func);
    public void Ui(Action action) => MainWindow.Invoke(action);

    public static void WaitUntil(Func<bool> condition, string what, int seconds = 15) {
        var watch = Stopwatch.StartNew();
        while (!condition()) {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(seconds), "timed out waiting for " + what);
            Thread.Sleep(50);
        }
    }

    /// <summary>The view of type T in the flyout opened last, or null.</summary>
    public T OpenView<T>() where T : Control => Ui(() => Application.OpenForms.Cast<Form>()
        .Select(form => form.Controls.OfType<T>().FirstOrDefault()).LastOrDefault(view => view != null && view.Visible));

    /// <summary>The sign-in view that is open, else one opened as LoginService.Login(name) opens it.</summary>
    public LoginView LoginView(bool startPage = false) {
        LoginView view = OpenView<LoginView>();
        if (view != null && (!startPage || view.ViewModel.IsInStartPage)) return view;
        if (view != null) Close(view);
        if (startPage) {
            var session = ServiceContainer.Default.GetService<ISecuredObjectSpaceService>();
            if (session != null) ServiceContainer.Default.UnregisterService(session);
        }
        MainWindow.BeginInvoke(new Action(() => LoginService.Login(Properties.Settings.Default.UserName)));
        WaitUntil(() => (view = OpenView<LoginView>()) != null, "sign-in view");
        return view;
    }

    /// <summary>Closes the flyout showing view as its user would, and waits until it is gone.</summary>
    public void Close(Control view) {
        Form form = Ui(() => view.FindForm());
        Ui(() => form.Close());
        WaitUntil(() => !Ui(() => form.Visible), "flyout closed");
    }

    /// <summary>
    /// Config/AppConfig.json of the default meters, the server at url and short device timeouts; the
    /// delay before each meter command stays a second, as the meter check's decode passes need it.
    /// </summary>
    public static void WriteConfig(string url) {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "AppConfig.json");
        File.Delete(path);
        AppConfig.Instance.Initialize();
        var config = AppConfig.Instance.Config;
        config.ServerConfig.AuthUrl = config.ServerConfig.DataUrl = url;
        config.ServerConfig.NetAccessTimeout = 5;
        config.TransmissionConfig.ResponseTimeout = 2;
        config.TransmissionConfig.RecordsResponseTimeout = 8;
        File.WriteAllText(path, JsonConvertUtil.ToJsonString(config));
    }

    /// <summary>The stand-in's example data with one more user whose tokens last a second.</summary>
    private static string WriteCloudData() {
        JObject data = JObject.Parse(File.ReadAllText(Path.Combine(RepoRoot, "stubs", "CloudServer", "data.json")));
        var shortUser = (JObject)data["users"][0].DeepClone();
        shortUser["username"] = "short@example.com";
        shortUser["userId"] = 302;
        shortUser["expiresIn"] = 1;
        ((JArray)data["users"]).Add(shortUser);
        string path = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(path, data.ToString());
        return path;
    }

    /// <summary>The cloud stand-in on 127.0.0.1:port with that data file, once it listens.</summary>
    public static Process StartCloud(int port, string dataFile) {
        Process cloud = StartProcess("dotnet", Path.Combine(RepoRoot, "stubs", "CloudServer", "bin", "Debug", "net10.0", "CloudServer.dll"),
            port.ToString(), dataFile);
        WaitForLine(cloud, "listening");
        return cloud;
    }

    public static Process StartProcess(string file, params string[] args) {
        var info = new ProcessStartInfo(file, string.Join(" ", args.Select(arg => "\"" + arg + "\""))) {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true
        };
        return Process.Start(info);
    }

    public static void WaitForLine(Process process, string text) {
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains(text)) {
        }
        Assert.NotNull(line);
    }

    public static int FreePort() {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static string FindRepoRoot() {
        var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(folder.FullName, "ZalbeDex.UploadMeterData.slnx"))) folder = folder.Parent;
        return folder.FullName;
    }

    public void Dispose() {
        if (!_cloud.HasExited) _cloud.Kill();
    }
}

/// <summary>Records each message instead of showing a modal box; answers with Answer.</summary>
public class RecordingMessageBoxService : IMessageBoxService {
    private readonly List<string> _messages = new List<string>();

    public MessageResult Answer { get; set; } = MessageResult.OK;

    public MessageResult ShowMessage(string messageBoxText, string caption, MessageButton button, MessageIcon icon = MessageIcon.None) {
        lock (_messages) _messages.Add(messageBoxText);
        return Answer;
    }

    public List<string> Messages {
        get { lock (_messages) return _messages.ToList(); }
    }

    public void Clear() {
        lock (_messages) _messages.Clear();
    }

    public void WaitFor(string text, int seconds = 15) {
        var watch = Stopwatch.StartNew();
        while (!Messages.Contains(text)) {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(seconds), "no message " + text + "; shown: " + string.Join(" | ", Messages));
            Thread.Sleep(50);
        }
    }
}
