/*
 * Checks how AppConfig.Instance loads Config/AppConfig.json under the test's base directory. With
 * no file, it is expected to write the defaults and hold them in memory. With a file present, it
 * is expected to read every field from it and leave the text unchanged. Both tests delete the file
 * in finally, so the shared singleton's next Initialize starts from a missing file. Meter entries
 * are compared through Describe, which flattens each one into a single string.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalbeDex.UploadMeterData.Data;
using ZalbeDex.UploadMeterData.Device.Channel;
using ZalbeDex.UploadMeterData.Model.Config;
using ZalbeDex.UploadMeterData.Util.Convert;
using ServerConstant = ZalbeDex.UploadMeterData.Server.Constant;

namespace ZalbeDex.UploadMeterData.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// The file these tests create, delete and read back; AppConfig.Initialize is expected to
        /// use this same path.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "AppConfig.json");

        [Fact]
        public void WritesDefaultConfigWhenFileIsMissing()
        {
            File.Delete(ConfigPath);
            try
            {
                // Defaults are checked twice, on the loaded object and on the reparsed file, so
                // both what is held and what was saved must match.
                AppConfig.Instance.Initialize();
                AssertDefaults(AppConfig.Instance.Config);
                AssertDefaults(JsonConvertUtil.ToModel<APPConfig>(File.ReadAllText(ConfigPath)));
            }
            finally
            {
                File.Delete(ConfigPath);
            }
        }

        [Fact]
        public void ReadsExistingConfigFile()
        {
            // Every value differs from its default, so a field that fell back to the default would
            // fail its assert.
            string json = @"{ ""ThrottleClickDelay"": 700, ""Simulate"": true, ""Debug"": true,
                ""SuppertMeters"": [ { ""Code"": ""X1"", ""Protocol"": ""A"", ""HI"": 500, ""LO"": 30, ""SubHI"": 50, ""SubLO"": 5 } ],
                ""ServerConfig"": { ""NetAccessTimeout"": 9, ""AuthUrl"": ""http://auth.test"", ""DataUrl"": ""http://data.test"", ""BatchUploadCount"": 7 },
                ""TransmissionConfig"": { ""ResponseTimeout"": 4, ""RecordsResponseTimeout"": 40, ""ActionDelay"": 250 } }";
            // CreateDirectory does nothing when the directory exists, so this also works on an
            // output folder that has no Config directory yet.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, json);
            try
            {
                AppConfig.Instance.Initialize();
                APPConfig config = AppConfig.Instance.Config;
                Assert.Equal((700, true, true), (config.ThrottleClickDelay, config.Simulate, config.Debug));
                Assert.Equal("X1 A 30 500 5 50", Describe(Assert.Single(config.SuppertMeters)));
                Assert.Equal((9, "http://auth.test", "http://data.test", 7), (config.ServerConfig.NetAccessTimeout,
                    config.ServerConfig.AuthUrl, config.ServerConfig.DataUrl, config.ServerConfig.BatchUploadCount));
                Assert.Equal((4, 40, 250), (config.TransmissionConfig.ResponseTimeout,
                    config.TransmissionConfig.RecordsResponseTimeout, config.TransmissionConfig.ActionDelay));
                // Comparing raw text shows that Initialize left an existing file as written,
                // unlike the missing-file case where it writes one.
                Assert.Equal(json, File.ReadAllText(ConfigPath));
            }
            finally
            {
                File.Delete(ConfigPath);
            }
        }

        private static void AssertDefaults(APPConfig config)
        {
            // Each string is code, protocol, LO, HI, SubLO, SubHI. For example, GU D 9 601 177
            // 1191 means LO 9, HI 601, SubLO 177 and SubHI 1191.
            Assert.Equal(new[]
            {
                "Extra D 9 601 0 0", "Sure D 9 601 0 0", "Plus A 20 600 0 0", "PlusII A 20 600 0 0", "PlusCF A 20 600 0 0",
                "Vivid D 9 601 0 0", "Sharp D 9 601 0 0", "GK D 9 601 0 81", "GU D 9 601 177 1191",
            }, config.SuppertMeters.Select(Describe));
            Assert.All(new[] { config.ServerConfig.AuthUrl, config.ServerConfig.DataUrl }, url => Assert.StartsWith("https://", url));
            // Server defaults must equal the server constants, and transmission defaults must
            // equal the meter action's timeouts, so changing a constant changes the written
            // default with it.
            Assert.Equal((ServerConstant.NetAccessTimeout, ServerConstant.AuthUrl, ServerConstant.DataUrl, ServerConstant.BatchUploadCount),
                (config.ServerConfig.NetAccessTimeout, config.ServerConfig.AuthUrl, config.ServerConfig.DataUrl, config.ServerConfig.BatchUploadCount));
            Assert.Equal((OnCallMeterAction.ResponseTimeout, OnCallMeterAction.MaxResponseTimeout, OnCallMeterAction.ActionDelay),
                (config.TransmissionConfig.ResponseTimeout, config.TransmissionConfig.RecordsResponseTimeout, config.TransmissionConfig.ActionDelay));
        }

        /// <summary>
        /// The field order matches the strings asserted above. For example, X1 A 30 500 5 50 is LO
        /// 30, HI 500, SubLO 5 and SubHI 50.
        /// </summary>
        private static string Describe(Model.MeterInformation m) => $"{m.Code} {m.Protocol} {m.LO} {m.HI} {m.SubLO} {m.SubHI}";
    }
}
