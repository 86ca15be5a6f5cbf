using log4net;
using ZalbeDex.UploadMeterData.Data;
using System;

namespace ZalbeDex.UploadMeterData.Util.File {
    public class LogUtil {
        public static void Debug(ILog logger, params string[] content) {
            if (!AppConfig.Instance.Debug) {
                return;
            }
            string content2 = Build(content);
            logger.Debug(content2);
        }

        public static void Info(ILog logger, params string[] content) {
            string content2 = Build(content);
            logger.Info(content2);
        }

        public static void Error(ILog logger, Exception e, params string[] content) {
            string content2 = Build(content);
            if (e == null) {
                logger.Error(content2);
            } else {
                logger.Error(content2, e);
            }
        }

        private static string Build(string[] content) {
            return String.Join("\r\n", content);
        }
    }
}
