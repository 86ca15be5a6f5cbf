using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace ZalbeDex.UploadMeterData.Tests;

/// <summary>
/// A simulated meter for one test: socat's pty pair, the meter stand-in on one end, the other end
/// entered as the "Silabser" port of Mono's registry as the meter's driver enters it on Windows.
/// </summary>
public sealed class MeterRig : IDisposable {
    private const string SerialComm = @"HARDWARE\DEVICEMAP\SERIALCOMM";
    private const string PortValue = @"\Device\Silabser0";
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "meter-" + Guid.NewGuid().ToString("N"));
    private readonly Process _socat;
    private readonly Process _meter;

    /// <summary>The pty pair alone, its meter end entered in the registry; the test answers on SimPort.</summary>
    public MeterRig() {
        Directory.CreateDirectory(_dir);
        _socat = Process.Start(new ProcessStartInfo("socat",
            $"pty,raw,echo=0,link={MeterPort} pty,raw,echo=0,link={SimPort}") {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        });
        AppFixture.WaitUntil(() => File.Exists(MeterPort) && File.Exists(SimPort), "pty pair");
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SerialComm)) {
            key.SetValue(PortValue, MeterPort);
        }
    }

    /// <summary>records: "yyyy-MM-dd HH:mm value mark [flags]" each.</summary>
    public MeterRig(string name, string family, string[] records, params string[] options) : this() {
        var meter = new JObject {
            ["name"] = name, ["sn"] = "SIM" + DateTime.Now.Ticks % 100000000L, ["family"] = family,
            ["records"] = new JArray(records.Select(record => record.Split(' ')).Select(fields => new JObject {
                ["time"] = fields[0] + " " + fields[1], ["value"] = int.Parse(fields[2]), ["mark"] = int.Parse(fields[3]),
                ["flags"] = fields.Length > 4 ? int.Parse(fields[4]) : 0
            }))
        };
        Sn = (string)meter["sn"];
        File.WriteAllText(Path.Combine(_dir, "meter.json"), meter.ToString());
        _meter = AppFixture.StartProcess("dotnet", new[] {
            Path.Combine(AppFixture.RepoRoot, "stubs", "MeterSimulator", "bin", "Debug", "net10.0", "MeterSimulator.dll"),
            SimPort, Path.Combine(_dir, "meter.json") }.Concat(options).ToArray());
        AppFixture.WaitForLine(_meter, "ready");
    }

    public string Sn { get; }
    public string MeterPort => Path.Combine(_dir, "ttyMeter");
    public string SimPort => Path.Combine(_dir, "ttySim");

    /// <summary>The meter end of the pair, opened as a serial port for a test to answer on.</summary>
    public SerialPort OpenSim() {
        var port = new SerialPort(SimPort) { ReadTimeout = 10000 };
        port.Open();
        return port;
    }

    /// <summary>Pulls the meter out: the pair is gone, its registry entry stays.</summary>
    public void Unplug() {
        foreach (Process process in new[] { _meter, _socat }) {
            if (process != null && !process.HasExited) process.Kill();
        }
    }

    public static void RemovePort() {
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SerialComm, true)) {
            key?.DeleteValue(PortValue, false);
        }
    }

    public void Dispose() {
        RemovePort();
        Unplug();
    }
}
