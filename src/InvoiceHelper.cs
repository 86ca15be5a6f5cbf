/*
 * Startup routine that runs on a thread-pool task: it loads the application settings, initializes
 * the server manager singleton, and then logs the application name with its version.
 */
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Server;
using ZalbeDex.UploadMeterData.Util.File;
using System.Threading.Tasks;
using log4net;
using ZalbeDex.UploadMeterData;

namespace ZalbeDex.UploadMeterData
{
    public static class InvoiceHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(InvoiceHelper));
        
        public static Task Initialize()
        {
            return Task.Run(() =>
            {
                AppSettings.GetConfig().Initialize();
                ServerManager.Instance.Initialize();
                // Reached only when both initializers return; an exception from either faults the
                // returned Task, and the log line is not written.
                LogUtil.Info(_logger, "版本：" + StringId.ApplicationNameWithVersion);
            });
        }
    }

}
