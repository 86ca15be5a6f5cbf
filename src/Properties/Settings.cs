using System.Configuration;

namespace ZalbeDex.UploadMeterData.Properties
{
    /// <summary>
    /// User-scoped settings kept across runs; UserName is the remembered sign-in account.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UserName
        {
            get { return (string)this["UserName"]; }
            set { this["UserName"] = value; }
        }
    }
}
