/*
 * Drives the upload module with a simulated meter the way its buttons do. Module shows
 * UploadMeterList and selects a meter by code, Next clicks Next and waits for the step, and
 * Downloaded also clicks Download and waits for the download step. UI calls go through _app.Ui.
 * Actions that open a modal dialog or view are posted with BeginInvoke so the test thread can
 * answer them. Tests then check grid rows, shown messages, the exported workbook or the records
 * stored on the server. Tests that change shared state, the batch size or the login service's
 * private field, restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using Xunit;
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Channel;
using ZalbeDex.UploadMeterData.Controller;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Device.Channel;
using ZalbeDex.UploadMeterData.Device.Model;
using ZalbeDex.UploadMeterData.Device.Protocol.Impl;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Properties;
using ZalbeDex.UploadMeterData.Server;
using ZalbeDex.UploadMeterData.Server.Model;
using ZalbeDex.UploadMeterData.Services;
using ZalbeDex.UploadMeterData.View;
using ZalbeDex.UploadMeterData.ViewModels.Mudule;
using ZalbeDex.UploadMeterData.Views.Modules;

namespace ZalbeDex.UploadMeterData.Tests;

/// <summary>Connect, download, unit, export and upload with a simulated meter, driven as the upload module's buttons drive them.</summary>
[Collection("App")]
public class MeterTests : AppTests {
    /// <summary>
    /// Each entry is date, time, value, mark and flags. The expected grid shows the rows with flags
    /// 4096 as KET in mmol/L, for example 15 as 1.5. Value 700 shows as HI, 5 shows as LO, and mark
    /// 8 puts a tick in Control.
    /// </summary>
    private static readonly string[] GkRecords = {
        "2024-03-15 07:30 120 0 0", "2024-03-15 08:00 15 0 4096", "2024-03-15 09:00 700 0 0",
        "2024-03-15 10:00 5 0 0", "2024-03-15 11:00 100 8 0", "2024-03-15 12:00 90 0 4096"
    };
    public MeterTests(AppFixture app) : base(app) {
    }

    /// <summary>
    /// The row is chosen by the Code of the MeterInformation in its Tag. Single throws unless
    /// exactly one row has that code.
    /// </summary>
    private UploadMeterList Module(string code) {
        _app.Ui(() => _app.MainWindow.ShowModule("UploadMeterList"));
        var module = (UploadMeterList)_app.MainWindow.CurrentModule;
        _app.Ui(() => module.MeterList.Items.Cast<System.Windows.Forms.ListViewItem>().Single(item => ((MeterInformation)item.Tag).Code == code).Selected = true);
        return module;
    }

    private void Next(UploadMeterList module, int step) {
        _app.Ui(() => module.ViewModel.OnNext());
        // The timeout text lists the messages shown so far, so a failed wait tells why the step
        // was not reached.
        AppFixture.WaitUntil(() => module.ViewModel.StepIndex == step, "step " + step + "; shown: " + string.Join(" | ", _app.Messages.Messages));
    }

    /// <summary>Connects the meter and clicks Download.</summary>
    private void StartDownload(UploadMeterList module) {
        Next(module, (int)DownLoadStep.StepDeviceConnected);
        _app.Ui(() => module.ViewModel.OnDownload());
    }

    private UploadMeterList Downloaded(UploadMeterList module) {
        StartDownload(module);
        AppFixture.WaitUntil(() => module.ViewModel.StepIndex == (int)DownLoadStep.StepDataDownloadSucceeded, "download");
        return module;
    }

    /// <summary>
    /// Each row is flattened to ID;Value;Time;Period;Unit;TestType;Control on the UI thread. The
    /// export test compares the sheet against this same format.
    /// </summary>
    private List<string> Rows(UploadMeterList module) => _app.Ui(() => module.ViewModel.GridControlDataSource
        .Select(r => string.Join(";", r.ID, r.Value, r.Time, r.Period, r.Unit, r.TestType, r.Control)).ToList());

    /// <summary>
    /// Expected periods come from the same service the program uses, so the grid tests do not
    /// hard-code period names.
    /// </summary>
    private static string Period(string time) => ServiceContainer.Default.GetService<IServerDataService>()
        .GetTestPeriod(TimeSpan.Parse(time)).concept.name;

    [Theory]
    [InlineData("Sure", "On Call Sure", "D")]
    [InlineData("Plus", "On Call Plus", "A")]
    public void NextConnectsTheSelectedModel(string code, string name, string family) {
        using (var meter = new MeterRig(name, family, new string[0])) {
            UploadMeterList module = Module(code);
            Next(module, (int)DownLoadStep.StepDeviceConnected);
            // The connected OnCallMeterAction is held in the private field _onCallMeter and is
            // read by reflection; renaming that field breaks this test.
            var action = (OnCallMeterAction)typeof(ModuleStepProgressBarViewModel)
                .GetField("_onCallMeter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(module.ViewModel);
            Assert.Equal(meter.Sn, action.SN);
            Assert.Equal(name, action.MeterName);
            Assert.Equal(code, action.Protocol.GetCode());
        }
    }

    [Fact]
    public void AnotherModelThanSelectedIsRefused() {
        // A meter named On Call Plus with family D, while Sure is selected, must leave the module
        // on step 0 with the wrong-meter message.
        using (new MeterRig("On Call Plus", "D", new string[0])) {
            UploadMeterList module = Module("Sure");
            _app.Ui(() => module.ViewModel.OnNext());
            _app.Messages.WaitFor(StringId.SelectWrongMeter);
            Assert.Equal(0, module.ViewModel.StepIndex);
        }
    }

    [Fact]
    public void NoMeterPortOrASilentMeterIsNotFound() {
        // Removing the registry entry leaves no port to find. Later, a rig started with --silent
        // has a port that never answers. Both cases must end in the not-found message, with Next
        // enabled again.
        MeterRig.RemovePort();
        UploadMeterList module = Module("Sure");
        _app.Ui(() => module.ViewModel.OnNext());
        _app.Messages.WaitFor(StringId.NotFindMeter);

        // Clearing first makes the second WaitFor match only the message caused by the silent
        // meter.
        _app.Messages.Clear();
        using (new MeterRig("On Call Sure", "D", new string[0], "--silent")) {
            _app.Ui(() => module.ViewModel.OnNext());
            _app.Messages.WaitFor(StringId.NotFindMeter);
            AppFixture.WaitUntil(() => !module.ViewModel.ShowWait && _app.OpenView<Views.WaitView>() == null, "wait view closed");
            Assert.Equal(0, module.ViewModel.StepIndex);
            Assert.True(module.ViewModel.EnableNext);
        }
    }

    /// <summary>
    /// Sure's entry from the loaded configuration, which the tests calling the meter action
    /// directly pass to CheckOnCallMeter.
    /// </summary>
    private static MeterInformation Sure => AppConfig.Instance.Config.SuppertMeters.Single(meter => meter.Code == "Sure");

    [Fact]
    public async Task CheckAfterTheMeterIsGoneIsAConnectError() {
        // One action instance is checked before and after Unplug, so ErrorConnect comes from the
        // lost port on an action that had already connected.
        var action = new OnCallMeterAction();
        using (var meter = new MeterRig("On Call Sure", "D", new string[0])) {
            Assert.Equal(CheckResult.OK, await action.CheckOnCallMeter(Sure));
            meter.Unplug();
            Assert.Equal(CheckResult.ErrorConnect, await action.CheckOnCallMeter(Sure));
        }
    }

    [Fact]
    public async Task CheckTimingOutOnAPartReplyStopsDecoding() {
        // A bare pty pair with no meter process; the test itself answers on SimPort.
        using (var rig = new MeterRig())
        using (SerialPort meter = rig.OpenSim()) {
            Task<CheckResult> check = new OnCallMeterAction().CheckOnCallMeter(Sure);
            // Bytes are discarded until the carriage return that ends the action's request, and
            // only then is the partial reply written.
            while (meter.ReadByte() != 0x0D) {
            }
            meter.Write("&DB 12"); // the start of the SN reply, without its end
            Assert.Equal(CheckResult.ErrorSn, await check);
            // CPU time over the next second must grow by less than 500 ms; more would mean
            // decoding of the partial reply kept running after the check returned.
            TimeSpan busy = System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime;
            await Task.Delay(1000);
            Assert.True(System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime - busy < TimeSpan.FromMilliseconds(500), "a decode pass goes on");
        }
    }

    [Fact]
    public void TransferReadsAHeaderSplitOverPausedReadsAndStartsOnce() {
        var view = new CountingTransferringView();
        var totals = new List<int>();
        List<IGluTestResultModel> records = null;
        Exception error = null;
        var events = new TransferringEvent();
        // Every progress total, the completed list and any error are collected, so the asserts can
        // tell whether the transfer ended once with a steady total.
        events.TransferringProcessHandler += (sender, e) => totals.Add(((Process<IGluTestResultModel>)e.NewObject).Total);
        events.TransferringCompletedEventHandler += (sender, e) => records = (List<IGluTestResultModel>)e.NewObject;
        events.TransferringErrorEventHandler += (sender, e) => error = e.GetException();
        using (var rig = new MeterRig())
        using (SerialPort meter = rig.OpenSim()) {
            var logger = log4net.LogManager.GetLogger(typeof(MeterTests));
            // The controller is built directly over a serial channel on the meter port. Its
            // counting view records how often Start is called.
            var transfer = new TransferringController(new SerialPortChannel(rig.MeterPort, logger), new FormGluModelView(), view, logger) {
                TransferringEventHandler = events
            };
            transfer.SetProtocol(new ProtocolSure());
            transfer.Start();
            // The frame holds two records, 120 and 130, which must come back in that order even
            // though the header arrives over separate reads.
            byte[] frame = ProtocolTests.Frame('D', "0315241430 120 0 0 0", "0316240805 130 0 0 0");
            // "&DZ", " 2" and the rest, each read alone while the meter pauses.
            foreach (var (offset, count) in new[] { (0, 3), (3, 2), (5, frame.Length - 5) }) {
                meter.Write(frame, offset, count);
                Thread.Sleep(300);
            }
            AppFixture.WaitUntil(() => records != null || error != null, "transfer end");
            Assert.Null(error);
            Assert.Equal(new[] { "120", "130" }, records.Select(record => record.Result));
            // Distinct yields one value only if every progress event reported a total of 2. Starts
            // equal to 1 shows the split header did not start the transfer twice.
            Assert.Equal(new[] { 2 }, totals.Distinct());
            Assert.Equal(1, view.Starts);
        }
    }

    /// <summary>
    /// Counts Start calls; the other callbacks are left empty.
    /// </summary>
    private class CountingTransferringView : ITransferringView {
        public int Starts;
        public void Start() => Starts++;
        public void Transferring(int count) {
        }
        public void Finish(bool error) {
        }
    }

    [Fact]
    public void DownloadFillsTheGridWithProgress() {
        using (var meter = new MeterRig("On Call GK Dual", "D", GkRecords)) {
            UploadMeterList module = Module("GK");
            var captions = new List<string>();
            // A caption is captured on every property change of the wait model. At least one
            // ending in % shows that progress was reported during the download.
            module.ViewModel.WaitLoadingViewModel.PropertyChanged += (sender, e) => captions.Add(module.ViewModel.WaitLoadingViewModel.Caption);
            Downloaded(module);

            Assert.Equal(new[] {
                "1;120;2024-03-15 07:30;" + Period("07:30") + ";mg/dL;GLU:;",
                "2;1.5;2024-03-15 08:00;" + Period("08:00") + ";mmol/L;KET:;",
                "3;HI;2024-03-15 09:00;" + Period("09:00") + ";mg/dL;GLU:;",
                "4;LO;2024-03-15 10:00;" + Period("10:00") + ";mg/dL;GLU:;",
                "5;100;2024-03-15 11:00;" + Period("11:00") + ";mg/dL;GLU:;√",
                "6;HI;2024-03-15 12:00;" + Period("12:00") + ";mmol/L;KET:;"
            }, Rows(module));
            Assert.Contains(captions, caption => caption != null && caption.EndsWith("%"));
            AppFixture.WaitUntil(() => _app.OpenView<Views.WaitView>() == null, "wait view closed");
        }
    }

    [Fact]
    public void GuMeterGivesUricAcid() {
        // A GU meter record with flags 4096 is expected as a uric acid row in μmol/L that keeps
        // the raw value 400.
        using (var meter = new MeterRig("On Call GU Dual", "D", new[] { "2024-03-15 07:30 400 0 4096" })) {
            UploadMeterList module = Downloaded(Module("GU"));
            Assert.Equal("1;400;2024-03-15 07:30;" + Period("07:30") + ";μmol/L;UA:;", Rows(module).Single());
        }
    }

    [Fact]
    public void MeterWithoutRecordsTellsNoData() {
        using (new MeterRig("On Call Sure", "D", new string[0])) {
            UploadMeterList module = Module("Sure");
            StartDownload(module);
            _app.Messages.WaitFor(StringId.NoData);
            Assert.Equal((int)DownLoadStep.StepDeviceConnected, module.ViewModel.StepIndex);
        }
    }

    [Fact]
    public void WrongChecksumIsAnErrorAndClosesTheWaitView() {
        // With --bad-crc, the download must show the checksum message, leave the grid empty and
        // close the wait view instead of leaving it up.
        using (new MeterRig("On Call Sure", "D", new[] { "2024-03-15 07:30 120 0" }, "--bad-crc")) {
            UploadMeterList module = Module("Sure");
            StartDownload(module);
            _app.Messages.WaitFor(StringId.CrcError);
            AppFixture.WaitUntil(() => !module.ViewModel.ShowWait && _app.OpenView<Views.WaitView>() == null, "wait view closed");
            Assert.Empty(Rows(module));
        }
    }

    [Fact]
    public void MmolShowsGlucoseDividedBy18() {
        using (var meter = new MeterRig("On Call GK Dual", "D", GkRecords)) {
            UploadMeterList module = Downloaded(Module("GK"));
            // Switching to mmol/L converts glucose rows: 120/18 = 6.67 shows as 6.7 and 100/18 =
            // 5.56 shows as 5.6. Ketone rows stay 1.5 and HI, and LO stays text.
            _app.Ui(() => module.GlucoseUnitEdit.SelectedItem = StringId.MmolL);
            Assert.Equal(new[] { "6.7;mmol/L", "1.5;mmol/L", "HI;mmol/L", "LO;mmol/L", "5.6;mmol/L", "HI;mmol/L" },
                _app.Ui(() => module.ViewModel.GridControlDataSource.Select(r => r.Value + ";" + r.Unit).ToList()));
        }
    }

    /// <summary>Answers the save dialog of Windows Forms (Mono's own) as a user would: a file name, then Save or Cancel.</summary>
    private void AnswerSaveDialog(string path) {
        System.Windows.Forms.Form dialog = null;
        // The dialog is found by its class name among open forms. The test thread polls while the
        // UI thread sits inside the modal dialog.
        AppFixture.WaitUntil(() => (dialog = _app.Ui(() => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>()
            .LastOrDefault(form => form.GetType().Name == "DialogForm"))) != null, "save dialog");
        _app.Ui(() => {
            List<System.Windows.Forms.Control> controls = dialog.Controls.Cast<System.Windows.Forms.Control>().ToList();
            if (path != null) {
                // The file name box is matched as an exact ComboBox that is editable, which skips
                // ComboBox subclasses and non-editable lists.
                controls.OfType<System.Windows.Forms.ComboBox>().First(box => box.GetType() == typeof(System.Windows.Forms.ComboBox)
                    && box.DropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDownList).Text = path;
            }
            // A path clicks Save, and a null path clicks Cancel.
            controls.OfType<System.Windows.Forms.Button>().First(button => button.Text == (path != null ? "Save" : "Cancel")).PerformClick();
        });
    }

    [Fact]
    public void ExportWritesTheGridRowsUnlessCancelled() {
        using (var meter = new MeterRig("On Call Sure", "D", new[] { "2024-03-15 07:30 120 0", "2024-03-15 09:00 650 8" })) {
            UploadMeterList module = Downloaded(Module("Sure"));
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".xlsx");
            // The save dialog is modal, so the export is posted as the Export button posts it.
            _app.MainWindow.BeginInvoke(new Action(() => module.ViewModel.OnExportDatas(module.GridView)));
            AnswerSaveDialog(path);
            _app.Messages.WaitFor(StringId.ExportSuccess);
            // useHeaderRow turns the first row into keys, so the values are compared with Rows and
            // the keys with the column captions.
            var sheet = MiniExcelLibs.MiniExcel.Query(path, useHeaderRow: true).Cast<IDictionary<string, object>>().ToList();
            Assert.Equal(Rows(module), sheet.Select(row => string.Join(";", row.Values)));
            Assert.Equal(new[] { StringId.ID, StringId.Value, StringId.Time, StringId.Period, StringId.Unit, StringId.TestType, StringId.Control },
                sheet.First().Keys);

            // A second export answered with Cancel must report cancellation rather than success.
            _app.MainWindow.BeginInvoke(new Action(() => module.ViewModel.OnExportDatas(module.GridView)));
            AnswerSaveDialog(null);
            _app.Messages.WaitFor(StringId.ExportCancelled);
        }
    }

    [Fact]
    public async Task UploadSendsOnlyQualifyingRecordsInBatches() {
        await _app.LoginService.Login("bob@example.com", "bob-pass");
        int batch = AppConfig.Instance.Config.ServerConfig.BatchUploadCount;
        // A batch size of 2 makes the qualifying records need more than one batch. The original
        // value is restored in finally because AppConfig is shared.
        AppConfig.Instance.Config.ServerConfig.BatchUploadCount = 2;
        try {
            // Of the six records, only 120, 140 and 150 are expected on the server. The 130 record
            // with mark 8, and the 700 and 5 records, must be left out.
            using (var meter = new MeterRig("On Call Sure", "D", new[] {
                "2025-02-10 07:30 120 0", "2025-02-10 08:00 130 8", "2025-02-10 09:00 700 0",
                "2025-02-10 10:00 5 0", "2025-02-10 11:00 140 0", "2025-02-10 23:00 150 0" })) {
                UploadMeterList module = Downloaded(Module("Sure"));
                Next(module, (int)DownLoadStep.StepQualifiedData);
                _app.Ui(() => module.ViewModel.OnUpload());
                _app.Messages.WaitFor(StringId.UploadSuccess);

                var stored = new List<ObsDetailItem>();
                // Both concept ids are queried, so a record sent under either one would be
                // counted.
                foreach (int concept in new[] { 1003, 1009 }) {
                    stored.AddRange(await ServerManager.Instance.GetRecords(new RequestRecords {
                        UserId = 301, ConceptId = concept, BeginTime = "2025-02-10T00:00:00.000Z", EndTime = "2025-02-10T23:59:59.000Z"
                    }));
                }
                // Ordering by time keeps the comparison independent of which query returned which
                // record.
                Assert.Equal(new[] { "120", "140", "150" }, stored.OrderBy(item => item.obsDatetime).Select(item => item.obsValue));
                Assert.All(stored, item => Assert.Equal(meter.Sn, item.meter));
            }
        } finally {
            AppConfig.Instance.Config.ServerConfig.BatchUploadCount = batch;
        }
    }

    [Fact]
    public async Task UploadWithoutSignInAsksForItAndSendsNothing() {
        var loginService = (LoginService)_app.LoginService;
        await loginService.Login("bob@example.com", "bob-pass");
        // Clearing the private _responseLogin field makes the upload see no sign-in. The saved
        // value is put back in finally so later tests stay signed in.
        FieldInfo signedIn = typeof(LoginService).GetField("_responseLogin", BindingFlags.Instance | BindingFlags.NonPublic);
        object response = signedIn.GetValue(loginService);
        signedIn.SetValue(loginService, null);
        try {
            using (var meter = new MeterRig("On Call Sure", "D", new[] { "2025-02-11 07:30 120 0" })) {
                UploadMeterList module = Downloaded(Module("Sure"));
                Next(module, (int)DownLoadStep.StepQualifiedData);
                // The sign-in view it opens is modal, so the click is posted rather than waited for.
                _app.MainWindow.BeginInvoke(new Action(() => module.ViewModel.OnUpload()));
                _app.Messages.WaitFor(Resources.upload_guide_tip_loginFrist);
                Views.LoginView view = null;
                AppFixture.WaitUntil(() => (view = _app.OpenView<Views.LoginView>()) != null, "sign-in view");
                _app.Close(view);
                // The pause gives any upload started after the view closed time to reach the
                // server before checking that none did.
                await Task.Delay(500);
                Assert.DoesNotContain(StringId.UploadSuccess, _app.Messages.Messages);
                Assert.Empty(await ServerManager.Instance.GetRecords(new RequestRecords {
                    UserId = 301, ConceptId = 1003, BeginTime = "2025-02-11T00:00:00.000Z", EndTime = "2025-02-11T23:59:59.000Z"
                }));
            }
        } finally {
            signedIn.SetValue(loginService, response);
        }
    }
}
