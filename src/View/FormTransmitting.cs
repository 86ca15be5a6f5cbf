using log4net;
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Util.File;

namespace ZalbeDex.UploadMeterData.View
{
    /// <summary>
    /// Follows a transfer in the log; the wait view shows its progress on screen.
    /// </summary>
    public class FormTransmitting : ITransferringView
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FormTransmitting));

        public void Start()
        {
            LogUtil.Info(_logger, "开始传输");
        }

        public void Transferring(int count)
        {
            LogUtil.Info(_logger, "已传输记录:" + count);
        }

        public void Finish(bool error)
        {
            LogUtil.Info(_logger, error ? "传输出错结束" : "传输完成");
        }
    }
}
