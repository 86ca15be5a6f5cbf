/*
 * Holds the application settings in a lazily created, process-wide singleton and builds paths
 * under the application base directory. Initialize must run before Config is read. It loads
 * Config/AppConfig.json, or, when that file is missing, builds a default configuration with nine
 * supported meters plus server and transmission settings, and writes it out so later runs load it.
 * Debug, ThrottleClickDelay and BatchUploadCount read from Config but return defaults while Config
 * is still null, so they work before Initialize.
 */
using log4net;
using Newtonsoft.Json.Linq;
using ZalbeDex.UploadMeterData.Device.Channel;
using ZalbeDex.UploadMeterData.Device.Protocol;
using ZalbeDex.UploadMeterData.Device.Protocol.Impl;
using ZalbeDex.UploadMeterData.Device.Protocol.ProtocolType;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Model.Config;
using ZalbeDex.UploadMeterData.Util.Convert;
using ZalbeDex.UploadMeterData.Util.File;
using ZalbeDex.UploadMeterData.Util.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using ServerConstant = ZalbeDex.UploadMeterData.Server.Constant;

namespace ZalbeDex.UploadMeterData.Data
{
    /// <summary>  
    /// 全局单例类，初始值不能设置成 null
    /// </summary>  
    public class AppConfig
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(AppConfig));

        /// <summary>
        /// volatile keeps the double-checked read in Instance from handing another thread a
        /// reference to a partly constructed object.
        /// </summary>
        private static volatile AppConfig _instance;
        /// <summary>
        /// Instance only creates the object; the settings stay unset until Initialize is called on
        /// it.
        /// </summary>
        public static AppConfig Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops a
                // thread that waited on the lock from creating a second instance.
                if (_instance == null)
                {
                    lock (syncLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AppConfig();
                        }
                    }
                }
                return _instance;
            }
        }

        // 构造方法
        private AppConfig() { }

        // 同步锁，保证线程安全
        private static readonly object syncLock = new object();

        public FileInfo LogConfig
        {
            get
            {
                // The path is Config/log4net.config under the base directory, and a new FileInfo
                // is created on each access.
                return new FileInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "log4net.config"));
            }
        }

        /// <summary>
        /// Null until Initialize runs; InitializeConfigFile is the only place that assigns it.
        /// </summary>
        public APPConfig Config
        {
            get; private set;
        }

        public bool Debug
        {
            get
            {
                // With no Config loaded yet, debug behaviour is off.
                if (Config == null) return false;
                return Config.Debug;
            }
        }

        public int ThrottleClickDelay
        {
            get
            {
                // A delay of zero counts as unset, so both a missing Config and a configured 0
                // give 500. Any other value, including a negative one, is returned unchanged.
                if (Config == null || Config.ThrottleClickDelay == 0) return 500;
                return Config.ThrottleClickDelay;
            }
        }

        public int BatchUploadCount
        {
            get
            {
                // A missing ServerConfig section also falls back to the default.
                if (Config == null || Config.ServerConfig == null || Config.ServerConfig.BatchUploadCount == 0)
                {
                    // Zero and missing values both resolve to the server constant, which is also
                    // the value the generated default file stores.
                    return ServerConstant.BatchUploadCount;
                }
                return Config.ServerConfig.BatchUploadCount;
            }
        }

        /// <summary>
        /// Returns the path of fileName inside the Resources folder under the base directory.
        /// Because Path.Combine is used, an absolute fileName replaces the base path.
        /// </summary>
        public string BuildResourcePath(string fileName)
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", fileName);
        }

        /// <summary>
        /// Points to the Driver folder under the base directory; the folder is not checked for
        /// existence.
        /// </summary>
        public string DriverPath
        {
            get
            {
                return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Driver");
            }
        }

        /// <summary>
        /// Must run before Config, or anything that reads its sections such as OnCallMeterAction,
        /// is used. Calling it again reloads the file and replaces Config.
        /// </summary>
        public void Initialize()
        {
            InitializeConfigFile();
        }

        private void InitializeConfigFile()
        {
            string configFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "AppConfig.json");
            // Only a missing file triggers the default; an existing file is used as it is.
            if (!File.Exists(configFilePath))
            {
                // Each meter pairs a protocol code with a protocol letter string and reading
                // limits. Type A meters take their limits from ProtocolTypeABase and the others
                // from ProtocolCommonBase, and only the GK and GU entries carry non-zero sub
                // limits.
                Config = new APPConfig()
                {
                    Simulate = false,
                    Debug = false,
                    SuppertMeters = new List<MeterInformation>() {
                        new MeterInformation()
                        {
                            // The first entry is the Extra meter. The parameterless
                            // CheckOnCallMeter in OnCallMeterAction checks SuppertMeters[0], so
                            // reordering this list changes which meter that call tests.
                            Code = ProtocolExtra.Code,
                            Protocol = ProtocolBase.PROTOCAL_D_STR,
                            Name = "On Call Extra",
                            NameMatch = Constant.VerifyOnCallExtra,
                            Description = "",
                            IconPath = BuildIconPath(ProtocolExtra.Code),
                            HI = ProtocolCommonBase.HI,
                            LO =ProtocolCommonBase.LO,
                            SubHI = 0,
                            SubLO = 0
                        },
                        new MeterInformation()
                        {
                            Code = ProtocolSure.Code,
                            Protocol = ProtocolBase.PROTOCAL_D_STR,
                            Name = "On Call Sure",
                            NameMatch = Constant.VerifyOnCallSure,
                            Description = "",
                            IconPath = BuildIconPath(ProtocolSure.Code),
                            HI = ProtocolCommonBase.HI,
                            LO = ProtocolCommonBase.LO,
                            SubHI = 0,
                            SubLO = 0
                        },
                        new MeterInformation()
                        {
                            Code = ProtocolPlus.Code,
                            Protocol = ProtocolTypeABase.PROTOCAL_A_STR,
                            Name = "On Call Plus",
                            NameMatch = Constant.VerifyOnCallPlus,
                            Description = "",
                            IconPath = BuildIconPath(ProtocolPlus.Code),
                            HI = ProtocolTypeABase.HI,
                            LO = ProtocolTypeABase.LO,
                            SubHI = 0,
                            SubLO = 0
                        },
                        new MeterInformation()
                        {
                            Code = ProtocolPlusII.Code,
                            Protocol = ProtocolTypeABase.PROTOCAL_A_STR,
                            Name = "On Call Plus II",
                            NameMatch = Constant.VerifyOnCallPlusII,
                            Description = "",
                            IconPath = BuildIconPath(ProtocolPlusII.Code),
                            HI = ProtocolTypeABase.HI,
                            LO = ProtocolTypeABase.LO,
                            SubHI = 0,
                            SubLO = 0
                        },
                        new MeterInformation()
                        {
                            Code = ProtocolPlusCodeFree.Code,
                            Protocol = ProtocolTypeABase.PROTOCAL_A_STR,
                            Name = "On Call Plus Code Free",
                            NameMatch = Constant.VerifyOnCallPlusCF,
                            Description = "",
                            IconPath = BuildIconPath(ProtocolPlusCodeFree.Code),
                            HI = ProtocolTypeABase.HI,
                            LO = ProtocolTypeABase.LO,
                            SubHI = 0,
                            SubLO = 0
                        },
                        new MeterInformation()
                        {
                            Code = ProtocolVivid.Code,
                            Protocol = ProtocolBase.PROTOCAL_D_STR,
                            Name = "On Call Vivid",
                            NameMatch = Constant.VerifyOnCalVivid,
                            Description = "",
                            IconPath = BuildIconPath(ProtocolVivid.Code),
                            HI = ProtocolCommonBase.HI,
                            LO = ProtocolCommonBase.LO,
                            SubHI = 0,
                            SubLO = 0
                        },
                        new MeterInformation()
                        {
                            Code = ProtocolSharp.Code,
                            Protocol = ProtocolBase.PROTOCAL_D_STR,
                            Name = "On Call Sharp",
                            NameMatch = Constant.VerifyOnCalSharp,
                            Description = "",
                            IconPath = BuildIconPath(ProtocolSharp.Code),
                            HI = ProtocolCommonBase.HI,
                            LO = ProtocolCommonBase.LO,
                            SubHI = 0,
                            SubLO = 0
                        },
                        new MeterInformation()
                        {
                            Code = ProtocolGK.Code,
                            Protocol = ProtocolBase.PROTOCAL_D_STR,
                            Name = "On Call GK Dual",
                            NameMatch = Constant.VerifyOnCalGK,
                            Description = "",
                            IconPath = BuildIconPath(ProtocolGK.Code),
                            HI = ProtocolCommonBase.HI,
                            LO = ProtocolCommonBase.LO,
                            SubHI = ProtocolGK.SubHI,
                            SubLO = ProtocolGK.SubLO
                        },
                        new MeterInformation()
                        {
                            Code = ProtocolGU.Code,
                            Protocol = ProtocolBase.PROTOCAL_D_STR,
                            Name = "On Call GU Dual",
                            NameMatch = Constant.VerifyOnCalGU,
                            Description = "",
                            IconPath = BuildIconPath(ProtocolGU.Code),
                            HI = ProtocolCommonBase.HI,
                            LO = ProtocolCommonBase.LO,
                            SubHI = ProtocolGU.SubHI,
                            SubLO = ProtocolGU.SubLO
                        }
                    },
                    ServerConfig = new ServerConfig()
                    {
                        NetAccessTimeout = ServerConstant.NetAccessTimeout,
                        AuthUrl = ServerConstant.AuthUrl,
                        DataUrl = ServerConstant.DataUrl,
                        BatchUploadCount = ServerConstant.BatchUploadCount
                    },
                    TransmissionConfig = new TransmissionConfig()
                    {
                        ResponseTimeout = OnCallMeterAction.ResponseTimeout,
                        RecordsResponseTimeout = OnCallMeterAction.MaxResponseTimeout,
                        ActionDelay = OnCallMeterAction.ActionDelay
                    }
                };
                // The generated default is serialized and written back so the next start takes the
                // read branch. WriteAllText throws if the Config folder does not exist.
                string json = JsonConvertUtil.ToJsonString(Config, true);
                LogUtil.Info(_logger, "写入APPConfig.json", json);
                System.IO.File.WriteAllText(configFilePath, json);
            }
            else
            {
                string content = System.IO.File.ReadAllText(configFilePath);
                LogUtil.Info(_logger, "读取APPConfig.json", content);
                // The deserialized object replaces Config. From then on the fallback getters above
                // apply only where Config or ServerConfig is null or a value is 0.
                Config = JsonConvertUtil.ToModel<APPConfig>(content);
            }
        }
        /// <summary>
        /// An icon path is just the meter code followed by .png, with no folder; a code "X" gives
        /// "X.png".
        /// </summary>
        string BuildIconPath(string code)
        {
            return code + ".png";
        }
        /// <summary>
        /// The fallback icon is the Sure meter's, so it matches the icon path of that default
        /// entry.
        /// </summary>
        public string BuildDefaultIconPath()
        {
            return BuildIconPath(ProtocolSure.Code);
        }
    }
}
