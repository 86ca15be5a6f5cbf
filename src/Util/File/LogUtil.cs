using log4net;
using ZalbeDex.UploadMeterData.Data;
using System;

namespace ZalbeDex.UploadMeterData.Util.File {
    public class LogUtil {
        public static void Debug(ILog _logger, params string[] content) {
            if (!AppConfig.Instance.Debug) {
                return;
            }
            string content2 = Build(content);
            _logger.Debug(content2);
        }

        public static void Info(ILog _logger, params string[] content) {
            string content2 = Build(content);
            _logger.Info(content2);
        }

        public static void Error(ILog _logger, Exception e, params string[] content) {
            string content2 = Build(content);
            if (e == null) {
                _logger.Error(content2);
            } else {
                _logger.Error(content2, e);
            }
        }

        private static string Build(string[] content) {
            return String.Join("\r\n", content);
        }
    }
}
