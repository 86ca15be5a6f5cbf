/*
 * Checks a connected meter over the serial port. It finds the single matching port, opens it and
 * picks a protocol for the selected meter, then sends the SN, name and set-time commands in turn,
 * waiting for a decoded reply to each. DataReceived events push bytes into a circular buffer and,
 * through a subject, start a background decode loop that completes the TaskCompletionSource the
 * current WaitResponse is awaiting. The event thread, decode thread and caller share _queue,
 * _cache, _tcs, _loop and _currentProtocol, and CleanupResources releases the port after every
 * check once the port has been found.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using log4net;
using ZalbeDex.UploadMeterData.Channel;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Util.observable;
using System.Collections.Generic;
using ZalbeDex.UploadMeterData.Device.Protocol;
using SuperProtocol.Analyzer.Common.Buffer;
using System.Linq;
using ZalbeDex.UploadMeterData.Device.Protocol.Impl;
using ZalbeDex.UploadMeterData.Protocol;
using System.Threading;
using ZalbeDex.UploadMeterData.Util.File;
using ZalbeDex.UploadMeterData.Data;

namespace ZalbeDex.UploadMeterData.Device.Channel
{
    public  class OnCallMeterAction
    {
        /// <summary>
        /// Written as the default RecordsResponseTimeout when AppConfig generates its file. Like
        /// ResponseTimeout and ActionDelay, it is in seconds.
        /// </summary>
        public static readonly int MaxResponseTimeout = 60; //丢弃前面历史记录
        public static readonly int ResponseTimeout = 3; //等待响应时长 秒
        public static readonly int ActionDelay = 1;     //动作延迟 秒
        /// <summary>
        /// Sizes both the circular receive buffer and the per-command read cache, so one Read takes
        /// at most 100 bytes.
        /// </summary>
        public static readonly int Capacity = 100;

        private static readonly ILog _logger = LogManager.GetLogger(typeof(OnCallMeterAction));
        private SerialPortChannel _serialPortChannel;
        private CancellationTokenSource _cancellationTokenSource;
        private TaskCompletionSource<bool> _tcs;
        private CircularBuffer<byte> _queue;
        private byte[] _cache;
        private Subject<bool> _decodeSubject;
        public string PortName { get; private set; }

        private List<ProtocolBase> _protocolList;
        private ProtocolBase _currentProtocol;

        //外接异步读取数据 发送 SerialDataReceivedEventHandler.此类可能当一个新的线程 数据积累后再次调用执行读取。当DecodeBuff方法堵塞时
        //需要阻塞异步读取数据 发送 SerialDataReceivedEventHandler
        private bool _loop;

        public ProtocolBase Protocol
        {
            get
            {
                return _currentProtocol;
            }
        }

        public string SN { get; private set; }


        public string MeterName { get; private set; }

        public OnCallMeterAction()
        {
            _protocolList = new List<ProtocolBase>()
            {
                new ProtocolSure(),
                new ProtocolExtra(),
                new ProtocolPlus(),
                new ProtocolPlusII(),
                new ProtocolPlusCodeFree(),
                new ProtocolVivid(),
                new ProtocolSharp(),
                new ProtocolGK(),
                new ProtocolGU()
            };
            _queue = new CircularBuffer<byte>(Capacity);
            _decodeSubject = new Subject<bool>();
            // Decode() is called once, and its handler serves every OnNext. Each notification
            // starts its own background decode loop, and the bool value is not used.
            _decodeSubject.Subscribe(Decode());
        }

        public async Task<CheckResult> CheckOnCallMeter()
        {
            // Checks the first meter in the configuration, so AppConfig.Initialize must have run
            // first. With the generated default file, this is the Extra meter.
            return await CheckOnCallMeter(AppConfig.Instance.Config.SuppertMeters[0]);
        }

        /// <summary>
        /// 检查设备是否匹配
        /// </summary>
        /// <returns></returns>
        public async Task<CheckResult> CheckOnCallMeter(MeterInformation selectMeter)
        {
            // This return comes before the try, so a missing or ambiguous port gives ErrorDriver
            // without opening or cleaning up anything.
            CheckResult result = FindAvailablePort();
            if (result != CheckResult.OK)
            {
                return result;
            }

            try
            {
                InitializeSerialPort();
                CreateProtocolInstance( selectMeter);
                // Any exception from opening the port or from the commands ends up in the catch as
                // ErrorConnect, including one raised by an empty Protocol string in
                // CreateProtocolByType.
                return await ExecuteDeviceCheckCommands();
            }
            catch (Exception e)
            {
                LogUtil.Error(_logger, e);
                CancelCurrentTask();
                return CheckResult.ErrorConnect;
            }
            finally
            {
                CleanupResources();
            }
        }

        private CheckResult FindAvailablePort()
        {
            // The starting 1 is overwritten by GetPortName. Only the returned name is used, and it
            // is empty unless exactly one matching device is registered.
            int usbCount = 1;
            PortName = SerialPortChannel.GetPortName(ref usbCount);
            if (string.IsNullOrEmpty(PortName))
            {
                return CheckResult.ErrorDriver;
            }

            LogUtil.Info(_logger, $"找到{PortName}");
            // Waits ActionDelay seconds (1 in the generated config) after finding the port and
            // before opening it.
            Thread.Sleep(TimeSpan.FromSeconds(AppConfig.Instance.Config.TransmissionConfig.ActionDelay));
            return CheckResult.OK;
        }

        private void InitializeSerialPort()
        {
            _serialPortChannel = new SerialPortChannel(PortName, _logger);
            _serialPortChannel.Open();
            // The handler is attached after Open and is removed again in CleanupResources before
            // the port closes.
            _serialPortChannel.Channel.DataReceived += CheckOnCallMeter_DataReceived;
        }

        private void CreateProtocolInstance(MeterInformation selectMeter)
        {

            // A built-in protocol whose code equals the selected meter's code is used. A meter
            // configured with any other code gets a generic protocol built from its protocol
            // letter and limits.
            _currentProtocol = _protocolList.Find(x => x.GetCode().Equals(selectMeter.Code));
            if (_currentProtocol == null)
            {
                // 创建默认协议或根据其他条件创建协议实例
                _currentProtocol = CreateProtocolByType(selectMeter);
            }
        }

        private ProtocolBase CreateProtocolByType( MeterInformation selectMeter)
        {
            // The first character of the Protocol string is compared with the byte 'A': "A"
            // selects type A, and any other letter selects ProtocolD.
            if (selectMeter.Protocol[0] == ZalbeDex.UploadMeterData.Device.Protocol.ProtocolType.ProtocolTypeABase.PROTOCAL_A)
            {
                return CreateProtocolTypeA(selectMeter);
            }
            else
            {
                return CreateProtocolTypeD(selectMeter);
            }
        }

        private ProtocolBase CreateProtocolTypeA(MeterInformation selectMeter)
        {
            // Configured limits replace the defaults only when HasScale is set, and sub limits are
            // passed only when HasSubScale is also set; otherwise the sub limits are 0.
            if (selectMeter.HasScale)
            {
                if (selectMeter.HasSubScale)
                {
                    return new ZalbeDex.UploadMeterData.Device.Protocol.ProtocolType.ProtocolTypeABase(
                        selectMeter.LO, selectMeter.HI, selectMeter.SubLO, selectMeter.SubHI);
                }
                return new ZalbeDex.UploadMeterData.Device.Protocol.ProtocolType.ProtocolTypeABase(
                    selectMeter.LO, selectMeter.HI, 0, 0);
            }
            return new ZalbeDex.UploadMeterData.Device.Protocol.ProtocolType.ProtocolTypeABase();
        }

        private ProtocolBase CreateProtocolTypeD(MeterInformation selectMeter)
        {
            if (selectMeter.HasScale)
            {
                if (selectMeter.HasSubScale)
                {
                    return new ProtocolD(selectMeter.LO, selectMeter.HI, selectMeter.SubLO, selectMeter.SubHI);
                }
                return new ProtocolD(selectMeter.LO, selectMeter.HI, 0, 0);
            }
            return new ProtocolD();
        }


        /// <summary>
        /// Commands go out in a fixed order: SN, then name, then set time. The first one without a
        /// positive reply stops the sequence with its own error code.
        /// </summary>
        private async Task<CheckResult> ExecuteDeviceCheckCommands()
        {
            // 先检测SN
            if (!await WaitResponse(_currentProtocol.BuildGetSnCmd()))
            {
                LogUtil.Error(_logger, null, "获取SN失败");
                return CheckResult.ErrorSn;
            }

            // 检测名称
            if (!await WaitResponse(_currentProtocol.BuildGetNameCmd()))
            {
                LogUtil.Error(_logger, null, "获取名称失败");
                return CheckResult.ErrorName;
            }
            // 设置时间
            if (!await WaitResponse(_currentProtocol.BuildSetTimeCmd()))
            {
                LogUtil.Error(_logger, null, "设置时间失败");
                return CheckResult.ErrorTime;
            }
            return CheckResult.OK;
        }

        private void CancelCurrentTask()
        {
            if (_tcs != null)
            {
                _tcs.TrySetCanceled();
            }
        }

        private void CleanupResources()
        {
            // Clearing _loop ends any decode loop still polling. The handler is removed before
            // Close so no further reads reach the closed port.
            _loop = false;
            if (_serialPortChannel != null)
            {
                _serialPortChannel.Channel.DataReceived -= CheckOnCallMeter_DataReceived;
                _serialPortChannel.Close();
            }

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }


        #region 发送命令与接收响应
        /// <summary>
        /// 等待回复响应
        /// </summary>
        /// <param name="cmd">发送命令</param>
        /// <returns></returns>
        private async Task<bool> WaitResponse(byte[] cmd)
        {
            LogUtil.Info(_logger, $"发送指令:{DataFormatProcessor.BytesToHexString(cmd)}");
            // Clearing _loop makes any decode loop left from the previous command exit, so the
            // next DataReceived starts a new one. The ActionDelay sleep also keeps commands at
            // least that many seconds apart.
            _loop = false;
            Thread.Sleep(TimeSpan.FromSeconds(AppConfig.Instance.Config.TransmissionConfig.ActionDelay));
            // A fresh cache and an emptied queue stop bytes left from an earlier reply from being
            // parsed as the reply to this command.
            _cache = new byte[Capacity];
            _queue.Reset();
            _serialPortChannel.Write(cmd, 0, cmd.Length);
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(AppConfig.Instance.Config.TransmissionConfig.ResponseTimeout));
            _tcs = new TaskCompletionSource<bool>();
            // Whichever finishes first wins: either the decoder completes _tcs, or the delay ends
            // after ResponseTimeout seconds, through its own timer or through the token. With a
            // timeout of 3, no decoded reply within 3 seconds gives false.
            if (await Task.WhenAny(new[] { _tcs.Task,
                Task.Delay(TimeSpan.FromSeconds(AppConfig.Instance.Config.TransmissionConfig.ResponseTimeout),
                _cancellationTokenSource.Token)}) == _tcs.Task)
            {
                // Returns the decoder's verdict. If the decoder's error path canceled the task,
                // reading Result throws, and CheckOnCallMeter reports ErrorConnect.
                return _tcs.Task.Result;
            }
            // A no-op if the decoder already set a result in the same moment.
            _tcs.TrySetCanceled();
            return false;
        }


        private void CheckOnCallMeter_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            Receive();
        }

        private void Receive()
        {
            int size = _serialPortChannel.Read(_cache, 0, _cache.Length);
            if (size > 0)
            {
                _queue.TryEnqueue(_cache, 0, size);
                // While a decode loop is running, new bytes are only queued, and that loop picks
                // them up on its next pass.
                if (!_loop)
                {
                    _decodeSubject.OnNext(true);
                }
            }
        }


        private Action<bool> Decode()
        {
            return (data) =>
            {
                Observable.Start(() =>
                {
                    // Set before polling, so Receive stops starting further loops while this one
                    // runs.
                    _loop = true;

                    while (_loop)
                    {
                        // A null result means no complete frame is buffered yet. The loop keeps
                        // polling until a frame arrives or WaitResponse or CleanupResources clears
                        // _loop.
                        byte[] frame = _currentProtocol.TryTakeFrameFromBuffer(_queue);
                        if (frame != null)
                        {
                            LogUtil.Info(_logger, $"Decode:{DataFormatProcessor.BytesToHexString(frame)}");
                            // Frames that fail the CRC check are dropped, and polling continues.
                            if (_currentProtocol.CheckCRC(frame))
                            {
                                string dataStr = Encoding.ASCII.GetString(_currentProtocol.GetDataParts(frame)).Trim();
                                byte cmd = _currentProtocol.GetCmdParts(frame);
                                LogUtil.Info(_logger, $"Decode:数据部分{dataStr};命令{ cmd.ToString("X2")}");
                                // SN and name replies store their trimmed ASCII data and end the
                                // loop with true.
                                if (cmd == GluMeterProtocolEx.CMD_SN)
                                {
                                    SN = dataStr;
                                    break;
                                }
                                if (cmd == GluMeterProtocolEx.CMD_NAME)
                                {
                                    MeterName = dataStr;
                                    break;
                                }
                                if (cmd == GluMeterProtocolEx.CMD_TIME)
                                {
                                    // Only the set-time reply is judged by its content, through
                                    // the protocol's Success check.
                                    return _currentProtocol.Success(dataStr);
                                }
                                // Any other command with a valid CRC also ends the loop with true.
                                break;
                            }
                        }
                    }
                    return true;
                }).ActionDisposable(
                    (res) =>
                    {
                        // Completes the task that the current WaitResponse is awaiting.
                        _tcs.TrySetResult(res);
                    },
                    (error) =>
                    {
                        // A no-op if the task has already finished.
                        _tcs.TrySetCanceled();
                        _tcs.TrySetResult(false);
                    },
                    () => { });
            };
        }
        #endregion

    }

}
