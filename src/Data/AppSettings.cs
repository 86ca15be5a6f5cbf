using System.Configuration;

namespace ZalbeDex.UploadMeterData.Data
{
    /// <summary>
    /// Entry to the program's settings: the JSON config and App.config's appSettings.
    /// </summary>
    public class AppSettings
    {
        public static AppConfig GetConfig()
        {
            return AppConfig.Instance;
        }

        public static string GetDataInterval()
        {
            return ConfigurationManager.AppSettings["DataInterval"];
        }
    }
}
