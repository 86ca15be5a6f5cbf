/*
 * Runs a serial download session on a background thread. Start opens the channel and launches a
 * loop that polls the port every 10 ms, and GetAll writes the request for all records. Each chunk
 * read is scanned for progress and also queued in a circular buffer. The protocol object cuts
 * complete frames out of that buffer and parses them into models, which go to the mode view and
 * the transferring view; after a parsed frame the controller calls Stop and raises OnCompleted.
 * The loop ends when the stopped flag is set or a read or parse throws, and the view's Finish then
 * gets the error flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using log4net;
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Channel;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Device.Model;
using ZalbeDex.UploadMeterData.Device.Protocol;
using ZalbeDex.UploadMeterData.Device.Protocol.Impl;
using ZalbeDex.UploadMeterData.Protocol;
using ZalbeDex.UploadMeterData.Util.File;
using SuperProtocol.Analyzer.Common.Buffer;

namespace ZalbeDex.UploadMeterData.Controller
{
    /// <summary>
    /// Built only through the public constructor, which chains to the private one for the buffers
    /// and a default protocol; the caller supplies the channel, both views and the logger.
    /// </summary>
    public class TransferringController
    {
        private bool isBatch;
        /// <summary>
        /// Counts reads that returned data; the view's Start is raised when it reaches 1, that is
        /// on the first non-empty read.
        /// </summary>
        private int receiveCount;
        private bool hasReceived;
        private System.DateTime receiveTimestamps;

        /// <summary>
        /// Holds bytes that have been read but not yet taken as a frame, with a 40 KiB capacity;
        /// TryTakeFrameFromBuffer removes frames from its front.
        /// </summary>
        private CircularBuffer<byte> queue;
        private bool stopped;
        private Thread transferringThread;
        private SerialPortChannel channel;
        private IGluTestResultModeView modeView;
        private ITransferringView transferringView;
        /// <summary>
        /// Reusable 1 KiB read buffer. PreProcessDatas reads the same bytes from it after Receive
        /// enqueues them, so it must run before the next Read overwrites it.
        /// </summary>
        private byte[] cache;
        private ILog logger;
        private ProtocolBase protocol;

        /// <summary>
        /// Header bytes being gathered, from the chunk holding the frame start up to the chunk
        /// holding the first separator; empty when no header is pending.
        /// </summary>
        private List<byte> _countList = new List<byte>();

        /// <summary>
        /// Number of parsed records with a non-empty ID handed to the views in this session.
        /// </summary>
        private int count;

        /// <summary>
        /// Progress values sent through OnProcess. currentCount counts the chunks that carry a
        /// separator, and totalCount comes from the header's second space-separated field.
        /// </summary>
        private int currentCount;
        private int totalCount;

        public TransferringEvent TransferringEventHandler { get; set; }

        /// <summary>
        /// Sets a default protocol using ProtocolBase.DEFAULT_PROTOCAL, a 1 KiB read cache and a 40
        /// KiB queue; public construction always chains here.
        /// </summary>
        private TransferringController()
        {
            this.protocol = new ProtocolCommon(ProtocolBase.DEFAULT_PROTOCAL);
            stopped = false;
            cache = new byte[1024];
            this.queue = new CircularBuffer<byte>(40*1024);
            hasReceived = false;
            receiveCount = 0;
        }

        public TransferringController(SerialPortChannel channel, IGluTestResultModeView modeView, ITransferringView transferringView, ILog logger) :
            this()
        {
            this.channel = channel;
            this.modeView = modeView;
            this.transferringView = transferringView;
            this.isBatch = false;
            this.logger = logger;
        }

        /// <summary>
        /// Replaces the protocol used both for the GetAll request and for framing and parsing
        /// replies; set it before GetAll so the request carries this protocol's type byte.
        /// </summary>
        public void SetProtocol(ProtocolBase protocol)
        {
            this.protocol = protocol;
        }

        /// <summary>
        /// Opens the port only if it is closed, then runs ProcessTransferring on a background
        /// thread, so the thread does not keep the process alive.
        /// </summary>
        public void Start()
        {
            if (!this.channel.IsOpen)
            {
                this.channel.Open();
            }

            transferringThread = new Thread(ProcessTransferring);
            transferringThread.IsBackground = true;
            transferringThread.Start();
        }

        /// <summary>
        /// Only raises the flag and closes the port. The loop thread notices the flag after its
        /// current Receive returns, and ProcessReceivedBytes also calls this after each parsed
        /// frame.
        /// </summary>
        public void Stop()
        {
            stopped = true;
            this.channel.Close();
        }
        /// <summary>
        /// Polling loop on the background thread: reads the configured data interval, then calls
        /// Receive every 10 ms until the stopped flag is set or a step throws, and finally reports
        /// to the view.
        /// </summary>
        private void ProcessTransferring()
        {
            bool error = false;
            double intervalTime = 0f;
            double minTime = 0; //最小时间为0
            double maxTime = 60*1000; //最大时间为1分钟

            try
            {
                // The configured interval is clamped to 0..60000 ms, so 90000 becomes 60000 and -5
                // becomes 0. A non-numeric value leaves it at 0, and an exception while reading
                // the setting is reported through OnError without ending the loop.
                if (double.TryParse(AppSettings.GetDataInterval(), out intervalTime))
                {
                    intervalTime = intervalTime <= maxTime ? intervalTime : maxTime;
                    intervalTime = intervalTime >= minTime ? intervalTime : minTime;

                }
            }
            catch (System.Exception e)
            {                 
                 TransferringEventHandler?.OnError(new System.Exception("get datainterval from the configuration file failed !"));
            }

            while (true)
            {
                error = false;
                if (stopped ||
                    error)
                {
                    break;
                }
                try
                {
                    Receive();
                }
                catch (System.Exception e)
                {
                    // Any exception from reading, framing or parsing ends the session: it is
                    // logged as fatal, reported through OnError, and Finish receives true.
                    this.logger.Fatal(e);
                    error = true;
                    TransferringEventHandler?.OnError(e);
                }

                if (stopped ||
                    error)
                {
                    break;
                }
                // Short pause between polls so an idle port does not spin the thread.
                Thread.Sleep(10);
                if (hasReceived)
                {
                    continue;
                }
            }

            // Reached both through Stop and through an error; Finish(false) means the loop ended
            // on the stopped flag.
            transferringView.Finish(error);
        }



        /// <summary>
        /// One polling step: read whatever the port has, queue it, update progress and the
        /// first-data notice, then try to cut frames out of the queue. Frame extraction runs even
        /// after an empty read, so bytes left from earlier reads are still examined.
        /// </summary>
        private void Receive()
        {
            int bytesToRead = this.channel.Read(cache, 0, cache.Length);
            if (bytesToRead > 0)
            {
                
                this.queue.TryEnqueue(cache, 0, bytesToRead);
                PreProcessDatas(bytesToRead);
                this.receiveTimestamps = System.DateTime.Now;
                this.hasReceived = true;
                receiveCount++;
            }

            // receiveCount is 1 only right after the first non-empty read, so the view's Start
            // fires once per controller.
            if (bytesToRead > 0 && this.receiveCount == 1)
            {
                this.transferringView.Start();
            }

            if (this.queue.Count > 0)
            {
                this.ProcessReceivedBytes();
            }
        }

         

        /// <summary>
        /// Derives download progress from the raw chunk in cache, separately from frame parsing;
        /// bytesToRead limits the scan because the rest of cache holds stale bytes.
        /// </summary>
        private void PreProcessDatas(int bytesToRead)
        {
             
            List<byte> lstReceiveBytes = cache.Take(bytesToRead).ToList();
            // A chunk with a frame start begins a new header, and earlier header bytes are
            // dropped; chunks after it are collected until a separator closes the header.
            if (lstReceiveBytes.Contains(ProtocolBase.Start))
            {
                _countList.Clear();
                _countList.AddRange(lstReceiveBytes);
            }
            else if (_countList.Count > 0 && !lstReceiveBytes.Contains(ProtocolBase.Splite))
            {
                _countList.AddRange(lstReceiveBytes);
            }

            // A chunk holding a separator advances progress once, however many separators it
            // contains. If a header is pending, it is completed first and the total is read from
            // it.
            if (lstReceiveBytes.Contains(ProtocolBase.Splite))
            {
                if (_countList.Count > 0) //开始数据
                {
                    _countList.AddRange(lstReceiveBytes);
                    // Bytes before the first frame start are skipped, and the text is split on
                    // spaces so that field 1 is the total; for example, a second field of "25"
                    // sets totalCount to 25.
                    int index = _countList.FindIndex(item => item == ProtocolBase.Start);
                    byte[] temp = _countList.Skip(index).ToArray();
                    var temps = Encoding.ASCII.GetString(temp);
                     LogUtil.Info(logger, "开始数据:" + temps);
                    var arr = temps.Split(' ');
                    _countList.Clear();
                  
                    this.totalCount = int.Parse(arr[1]);

                    LogUtil.Debug(logger, "记录总数:" + this.totalCount);
                }

                
                currentCount++;

                // Progress is held one below the total, so with totalCount 25 OnProcess never
                // reports more than 24. While no header has set totalCount it is 0, and
                // currentCount is pinned to -1.
                if (currentCount >= totalCount - 1)
                {
                    currentCount = totalCount - 1;
                }
                TransferringEventHandler?.OnProcess<IGluTestResultModel>(new Process<IGluTestResultModel>()
                {
                    Current = currentCount,
                    Total = totalCount,
                    NewData = null
                });
            }
        }

        /// <summary>
        /// Drains every complete frame the protocol finds in the queue. Records without an ID are
        /// not shown in the views but stay in the list passed to OnCompleted.
        /// </summary>
        private void ProcessReceivedBytes()
        {
            while (true)
            {
                byte[] frame = protocol.TryTakeFrameFromBuffer(this.queue);
                if (frame == null)
                {
                    break;
                }

                LogUtil.Info(logger, "接收完整数据:" + DataFormatProcessor.BytesToHexString(frame));

                // ParseToModel throws on a CRC mismatch or on any command other than all-records;
                // the exception propagates through Receive and ends the loop.
                List<IGluTestResultModel> results = protocol.ParseToModel(frame);
                foreach (var tmp in results)
                {
                    if (string.IsNullOrEmpty(tmp.ID))
                    {
                        continue;
                    }
                    this.count++;
                    this.modeView.AddModel(tmp);
                    this.transferringView.Transferring(this.count);
                }

                // A parsed frame ends the session: Stop sets the flag and closes the port before
                // OnCompleted, so the loop exits at its next check.
                Stop();
                TransferringEventHandler?.OnCompleted(results);
            }
        }

        /// <summary>
        /// Sends the all-records request built by the current protocol; the reply is read by the
        /// polling loop that Start launched.
        /// </summary>
        internal void GetAll()
        {
            this.isBatch = true;
            byte[] bytes = this.protocol.BuildGetAllRecords();
            this.channel.Write(bytes, 0, bytes.Length);
        }
    }

}
