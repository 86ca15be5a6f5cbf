/*
 * Drives a step-by-step wizard that reads meter records over a serial port and sends them to the
 * server. Every StepIndex assignment goes through UpdateValue, which derives the enabled buttons,
 * the illustration and the data area from the step and cancels any pending download timeout. Back
 * and Next move one step at a time; leaving device selection first checks the attached meter.
 * Transfer events fill the record lists and grid after a download. Qualifying records can then be
 * uploaded in batches, or the grid exported.
 */
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Mvvm;
using log4net;
using Microsoft.Win32;
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Channel;
using ZalbeDex.UploadMeterData.Controller;
using ZalbeDex.UploadMeterData.Device.Channel;
using ZalbeDex.UploadMeterData.Device.Model;
using ZalbeDex.UploadMeterData.Device.Protocol;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Properties;
using ZalbeDex.UploadMeterData.Services;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;
using ZalbeDex.UploadMeterData.Util.observable;
using ZalbeDex.UploadMeterData.Util.Time;
using ZalbeDex.UploadMeterData.View;
using ZalbeDex.UploadMeterData.ViewModels.Base;
using ZalbeDex.UploadMeterData.Views.Modules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Views;

namespace ZalbeDex.UploadMeterData.ViewModels.Mudule
{
    public class ModuleStepProgressBarViewModel : ControlViewModeBase, ISupportParameter, IDisposable
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ModuleStepProgressBarViewModel));
        /// <summary>
        /// Backing field for StepIndex; UpdateValue writes it directly, so InitValue sets the first
        /// step without raising a change.
        /// </summary>
        private int _stepIndex = 0;
        /// <summary>
        /// Created by SetupAutoSwitchImage and released by Dispose.
        /// </summary>
        private Timer _timer;

        //数据下载类
        private OnCallMeterAction _onCallMeter;

        #region 上传条件 
        /// <summary>
        /// All records from the last completed download.
        /// </summary>
        private List<IGluTestResultModel> _records;        
        /// <summary>
        /// The records OnUpload sends: glucose results that are not control tests and not HI or LO
        /// readings.
        /// </summary>
        private List<IGluTestResultModel> _uploadRecords;        
        /// <summary>
        /// The rows shown in the grid and exported, which is the full download.
        /// </summary>
        private List<IGluTestResultModel> _exportRecords;        
        #endregion

        /// <summary>
        /// Progress of the running upload, counted in batches rather than records.
        /// </summary>
        private Device.Model.Process<object> _currentUploadProcess;

        #region 底部数据上传与下载 开始
        #region 状态
        public virtual int StepIndex
        {
            get { return _stepIndex; }
            set
            {
                // Each assignment, even of the current value, re-derives the UI state and cancels
                // the download timeout.
                this.UpdateValue(value);
                RaisePropertyChanged(() => this.StepIndex);
            }
        }


        /// <summary>
        /// Set to the step number by UpdateValue, then moved forward by the rotation timer when
        /// that runs.
        /// </summary>
        public virtual int ImageIndex { get; protected set; }
        public virtual bool ExpandDatasArea { get; protected set; }
        public virtual bool EnableExportDatas { get; protected set; }
        public virtual bool EnableBack { get; protected set; }
        public virtual bool EnableNext { get; protected set; }
        public virtual bool EnableUpload { get; protected set; }
        public virtual bool EnableDownload { get; protected set; }
        #endregion
        public BindingList<Record> GridControlDataSource { get; protected set; }

        public IServerDataService ServerDataService => ServiceContainer.GetService<IServerDataService>();


        public ILoginService LoginService => ServiceContainer.GetService<ILoginService>();


        public MeterInformation CurrentSelectMeter { get; set; }

        /// <summary>
        /// Sets both the unit shown for glucose rows and whether GetResult converts their values.
        /// </summary>
        public string SelectedGlucoseUnit { get; set; } = StringId.MgDl;

        public ModuleStepProgressBarViewModel()
        {
            this.InitValue();
        }

        public void InitValue()
        {            
            // The meter helper detects the meter and later supplies its port, protocol, name and
            // SN; the grid must exist before UpdateValue, which reads its row count.
            this._onCallMeter = new OnCallMeterAction();
            this.GridControlDataSource = new BindingList<Record>();
            this.UpdateValue((int)DownLoadStep.StepSelectDevice);
        }
        #endregion 底部数据上传与下载 完成


        // 更新状态
        private void UpdateValue(int stepIndex)
        {
            this._stepIndex = stepIndex;
            this.ImageIndex = stepIndex; 

            this.EnableBack = stepIndex != (int)DownLoadStep.StepSelectDevice;
            // Next is enabled on device selection, where it triggers the meter check, and after a
            // successful download.
            this.EnableNext = stepIndex == (int)DownLoadStep.StepSelectDevice || stepIndex == (int)DownLoadStep.StepDataDownloadSucceeded;

            this.EnableDownload = stepIndex == (int)DownLoadStep.StepDeviceConnected;
            this.EnableUpload = stepIndex == (int)DownLoadStep.StepQualifiedData;
            
            // Relies on step numbers rising along the wizard, so each step from download-succeeded
            // onward shows the data area.
            this.ExpandDatasArea = stepIndex >= (int)DownLoadStep.StepDataDownloadSucceeded;
            // Export needs at least one grid row, so the grid has to be filled before the step is
            // set.
            this.EnableExportDatas = this.ExpandDatasArea && this.GridControlDataSource.Count > 0;

            // Any step change, including reaching download-succeeded, disposes the timeout that
            // OnDownload schedules.
            this.CancelDownloadTask();
        }


        #region Event
        /**
         * 返回
         */
        public void OnBack()
        {
            // The prefix decrement already goes through the setter, and the assignment runs it
            // again with the same value, so the step drops by exactly one.
            this.StepIndex = --this.StepIndex;
        }

        /**
         * 下一步
         */
        public void OnNext()
        {
            // From device selection the step advances only after CheckOnCallMeter confirms the
            // meter.
            if (this.StepIndex == (int)DownLoadStep.StepSelectDevice)
            {
                this.CheckOnCallMeter();
            } 
            else
                this.StepIndex = ++this.StepIndex;
        }
        

        /**
         * 鉴定设备类型是否是选定的
         */
        private void CheckOnCallMeter()
        {
            Waiting();

            ObservableUtil.ActionDisposable(Observable.FromAsync(
                    async () =>
                    {
                        return await _onCallMeter.CheckOnCallMeter(CurrentSelectMeter);
                    }),
                (CheckResult res) =>
                {
                    // Driver, connection, serial number, name and time errors all show the same
                    // not-found message; otherwise a meter whose name fails the selected model's
                    // NameMatch pattern is rejected, and only a match advances the step.
                    if (res == CheckResult.ErrorDriver)
                        Error = StringId.NotFindMeter;
                    else if (res == CheckResult.ErrorConnect || res == CheckResult.ErrorSn || res == CheckResult.ErrorName || res == CheckResult.ErrorTime)
                        Error = StringId.NotFindMeter;
                    else
                        if (!Regex.IsMatch(_onCallMeter.MeterName, this.CurrentSelectMeter.NameMatch))
                        Error = StringId.SelectWrongMeter;
                    else
                        this.StepIndex = ++this.StepIndex;
                },
                (error) =>
                {
                    Error = error.Message;
                },
                () =>
                {
                    CloseWaitLoading();
                });
        }


        /**
         * 打开驱动程序
         */
        private void OpenDirectory()
        {
            try
            {
                // Opens the configured driver folder in Windows Explorer; a failure to start is
                // logged and shown as an error.
                Process process = new Process();
                process.StartInfo.FileName = "explorer.exe";
                process.StartInfo.Arguments = AppConfig.Instance.DriverPath;
                process.Start();
            }
            catch (Exception error)
            {
                LogUtil.Error(_logger, error);
                Error = error.Message;
            }
        }

        private IDisposable downloadTask;
        public void OnDownload()
        {
            // Uses the port found during the meter check, so a download depends on
            // CheckOnCallMeter having succeeded.
            SerialPortChannel channel = new SerialPortChannel(this._onCallMeter.PortName, _logger);
            TransferringController transferring = new TransferringController(channel, new FormGluModelView(), new FormTransmitting(), _logger);
            transferring.SetProtocol(this._onCallMeter.Protocol);

            TransferringEvent transferringEvent = new TransferringEvent();
            // Progress events update the overlay text, errors close it and show the message, and
            // completion fills the record lists.
            transferringEvent.TransferringCompletedEventHandler +=
                new TransferringEvent.CompletedEventHandler(Transferring_dataReceivedCompletedEventHandler);
            transferringEvent.TransferringErrorEventHandler += TransferringEvent_TransferringErrorEventHandler;
            transferringEvent.TransferringProcessHandler += TransferringEvent_TransferringProcessHandler;
            transferring.TransferringEventHandler = transferringEvent;
            Waiting();
            // The records arrive later through the completed event, not as a return value of
            // GetAll.
            transferring.Start();
            transferring.GetAll();


            // One-shot timeout: after RecordsResponseTimeout seconds it fires unless a step change
            // has disposed it first.
            downloadTask = ObservableUtil.Action(
                Observable.Delay(
                   Observable.Start(() => {
                            return true;
                    }), TimeSpan.FromSeconds(AppConfig.Instance.Config.TransmissionConfig.RecordsResponseTimeout))
                , (res) =>
                {

                    // Acts only when the download has not succeeded and the overlay is still
                    // showing, meaning neither completion nor an error has closed it.
                    if(this.StepIndex != (int)DownLoadStep.StepDataDownloadSucceeded && this.ShowWait)
                    {
                        this.CancelDownloadTask();
                        transferring.Stop();                        
                        CloseWaitLoading();

                        Error = StringId.DeviceResponseTimeout;
                    }
                });
        }

        
        private void CancelDownloadTask()
        {
            if (this.downloadTask != null)
            {
                this.downloadTask.Dispose();
                this.downloadTask = null;
            }
        }

        private void TransferringEvent_TransferringProcessHandler(object sender, ProcessNewObjectEventArgs e)
        {
            // The event carries a progress object typed for glucose records; its text becomes the
            // overlay caption.
            var process = (Device.Model.Process<IGluTestResultModel>)e.NewObject;

            ShowWaitLoading(new WaitInformation(process.ToString(), StringId.PleaseWait));
        }

        private void TransferringEvent_TransferringErrorEventHandler(object sender, System.IO.ErrorEventArgs e)
        {
            LogUtil.Error(_logger, e.GetException());


            // Closing the overlay also stops the pending timeout from reporting, because the
            // timeout checks ShowWait.
            CloseWaitLoading();
            SetMessage(e.GetException().Message);
        }

        private void Transferring_dataReceivedCompletedEventHandler(object sender, ProcessNewObjectEventArgs e)
        {
            _records = (List<IGluTestResultModel>)e.NewObject;

            _uploadRecords = _records.FindAll((IGluTestResultModel item) => {
                return (item.TestType == Model.TestType.GLU) && (!item.Control)
                 && !item.Result.Equals(ProtocolBase.HI) && !item.Result.Equals(ProtocolBase.LO);
            });
            _exportRecords = _records;

            // UI updates are queued to the main window's thread, because the grid's BindingList is
            // bound to controls.
            ViewManager.Instance.MainWindow.BeginInvoke((Action)delegate ()
            {
                // The grid is refilled before the step changes, so UpdateValue sees its row count
                // when it enables export.
                this.updateTableData();
                CloseWaitLoading();

                // An empty download shows a tip and leaves the step unchanged.
                if (_exportRecords.Count() == 0)
                    SetMessage(StringId.NoData, false);
                else
                this.StepIndex = (int)DownLoadStep.StepDataDownloadSucceeded;
            });
        }

        public void updateTableData()
        {
            this.GridControlDataSource.Clear();
            for (int i = 0; i < _exportRecords.Count; i++)
            {
                IGluTestResultModel record = _exportRecords[i];
                // Rows are numbered from 1, and values pass through the unit and type conversions
                // below, so the grid holds display text rather than raw results.
                this.GridControlDataSource.Add(new Record(i + 1, this.GetResult(record.TestType,record.Result), record.TestTime, record.Period,
                    this.GetUnit(record.TestType), GetTestTypeName(record.TestType), this.GetControlDisplayText(record.Control)));
            }
        }
        private string GetControlDisplayText(bool controlValue)
        {
            if (!controlValue)
                return "";
            return "√";
        }
        #endregion 事件完成


        public void OnUpload()
        {
            // Stops here when the saved user can't log in silently and has been sent to the login
            // view.
            if (!CheckLoginState())
            {
                return;
            }

            Waiting();
            // Total counts batches of BatchUploadCount records, not records.
            var splitRecords = DataUtil.SplitList(this._uploadRecords, AppConfig.Instance.BatchUploadCount);

            // Current starts at 0 and is raised after each finished batch.
            this._currentUploadProcess = new Device.Model.Process<object>()
            {
                Current = 0,
                Total = splitRecords.Count
            };

            ObservableUtil.ActionDisposable(
                Observable.CombineLatest(
                        splitRecords.Select((item, index) =>
                        {
                            return Observable.FromAsync(
                                    async () =>
                                    {
                                        // Exceptions become a failed ServerResult so that one
                                        // failing batch doesn't end the combined stream before the
                                        // others report.
                                        try
                                        {
                                            

                                            await ServerDataService.UploadRecords(this._onCallMeter.SN, item);

                                            this._currentUploadProcess.Current += 1;
                                            ShowWaitLoading(new WaitInformation(this._currentUploadProcess.ToString(), StringId.PleaseWait));
                                            return new ServerResult() { Result = true, Error = null };
                                        }
                                        catch (Exception ex)
                                        {
                                            return new ServerResult() { Result = false, Error = ex };
                                        }
                                    });
                        })
                        .ToArray()), (res) =>
                {
                    // The first failed batch's message is shown and the success tip is skipped;
                    // later failures are not reported.
                    foreach (var item in res)
                    {
                        if (!item.Result)
                        {
                            this.Error = item.Error.Message;
                            return;
                        }
                    }

                    this.Tip = StringId.UploadSuccess;


                }, (error) =>
                {
                    this.Error = error.Message;
                }, () =>
                {
                    this.CloseWaitLoading();
                    // No batch means no qualifying record, and nothing else is shown.
                    if (splitRecords.Count == 0) this.Tip = StringId.NoData;
                });
        }

        private bool CheckLoginState()
        {
            // Tries a silent login with the saved user name, without opening any view.
            var lastLoginState = LoginService.Login(Settings.Default.UserName, fromUpload: false, showView: false);

            if (lastLoginState == false)
            {
                var dialogResult = this.MessageBoxService.ShowMessage(Resources.upload_guide_tip_loginFrist,
                    Resources.component_messageDialog_title_tip, MessageButton.OK, MessageIcon.Information);
                // Once the user confirms, the login view opens and the upload is abandoned, so it
                // has to be started again after logging in; any other dialog result falls through
                // to true.
                if(dialogResult == MessageResult.OK)
                {
                    LoginService.Login(Settings.Default.UserName, fromUpload: true, showView: true);
                    return false;
                }
            }

            return true;
        }

        /**
         * 导出数据到excel
         */
        public void OnExportDatas(GridView gridView)
        {
            try
            {
                // A false result from ExportXlsx is reported as a cancelled export; only
                // exceptions count as failures.
                bool result = FileUtil.ExportXlsx(gridView);
                if (result)
                {
                    this.Tip = StringId.ExportSuccess;
                }
                else
                {
                    this.Tip = StringId.ExportCancelled;
                }

            }
            catch (Exception error)
            {
                Error = StringId.ExportFailed + ": " + error.Message;
            }
        }

        public object Parameter { get; set; }

        // 自动轮换图片
        public void SetupAutoSwitchImage()
        {
            // A Windows Forms timer, so Tick runs on the UI thread every three seconds.
            this._timer = new Timer();
            this._timer.Interval = 3000; // 3秒
            this._timer.Tick += this.SwitchImageIndex();
            this._timer.Start();
        }
        /// <summary>
        /// The handler moves ImageIndex forward one image per tick and wraps from ImageCompleted
        /// back to ImageDefault.
        /// </summary>
        private EventHandler SwitchImageIndex()
        {
            return (sender, e) =>
            {
                if (this.ImageIndex == (int)OnCallMeterImageType.ImageCompleted)
                {
                    this.ImageIndex = (int)OnCallMeterImageType.ImageDefault;
                }
                else
                {
                    this.ImageIndex = ++this.ImageIndex;
                }
            };
        }
        public void Dispose()
        {
            // Nothing to release when SetupAutoSwitchImage was never called or Dispose has already
            // run.
            if (this._timer == null) return;

            this._timer.Stop();
            this._timer.Tick -= this.SwitchImageIndex();
            this._timer.Dispose();
            this._timer = null;
        }

        // 界面名称数据转换
        private string GetTestTypeName(TestType testType)
        {
            // Unknown test types are labelled as glucose.
            switch (testType)
            {
                case TestType.GLU:
                    return StringId.Glu;
                case TestType.KET:
                    return StringId.Ket;
                case TestType.UA:
                    return StringId.Ua;
                default:
                    return StringId.Glu;
            }
        }
        private string GetUnit(TestType testType)
        {
            // Ketone and uric acid have fixed units; glucose and any other type use the selected
            // glucose unit.
            switch (testType)
            {
                case TestType.KET:
                    return StringId.MmolL;
                case TestType.UA:
                    return "μmol/L";
                case TestType.GLU:
                default:
                    return this.SelectedGlucoseUnit;
            }
        }
        private string GetResult(TestType testType, string value)
        {
            // HI and LO markers are returned unchanged, since they are not numbers.
            if (value.Equals(ProtocolBase.HI) || value.Equals(ProtocolBase.LO))
            {
                return value;
            }

            switch (testType)
            {
                case TestType.GLU:
                    // Raw glucose is taken as mg/dL; any other selected unit divides by 18 and
                    // keeps one decimal, so "126" gives "7.0" and "100" gives "5.6".
                    if (!this.SelectedGlucoseUnit.Equals(StringId.MgDl))
                    {
                        return Math.Round(int.Parse(value) / 18.0, 1).ToString("F1");
                    }
                    return value;
                case TestType.KET:
                    // Raw ketone values are tenths, so "15" becomes "1.5"; int.Parse throws on
                    // non-integer text.
                    return Math.Round(int.Parse(value) / 10.0, 1).ToString("F1");
                default:
                    return value;
            }
        }
    }
}
