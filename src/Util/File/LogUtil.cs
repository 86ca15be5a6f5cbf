/*
 * Log helpers that join several message parts into one log entry. Debug writes only when
 * AppConfig.Instance.Debug is set, Info always writes, and Error attaches the exception only when
 * one is given.
 */
using log4net;
using ZalbeDex.UploadMeterData.Data;
using System;

namespace ZalbeDex.UploadMeterData.Util.File {
    public class LogUtil {
        public static void Debug(ILog logger, params string[] content) {
            if (!AppConfig.Instance.Debug) {
                return;
            }
            logger.Debug(Build(content));
        }

        public static void Info(ILog logger, params string[] content) {
            logger.Info(Build(content));
        }

        public static void Error(ILog logger, Exception e, params string[] content) {
            string message = Build(content);
            if (e == null) {
                logger.Error(message);
            } else {
                logger.Error(message, e);
            }
        }

        /// <summary>
        /// Parts are joined with CRLF. No parts give an empty message, as when ObservableUtil logs
        /// only an exception.
        /// </summary>
        private static string Build(string[] content) {
            return String.Join("\r\n", content);
        }
    }
}
