// Launcher that stands in for Windows' serial driver behaviour under Mono: applies
// MonoSerialEvents, then runs the program exe given as the first argument in an AppDomain whose
// base directory and config file are the program's own (as when the exe is started directly).
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SerialHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: mono SerialHost.exe <program.exe> [args...]");
                return 2;
            }
            string exe = Path.GetFullPath(args[0]);
            var setup = new AppDomainSetup
            {
                ApplicationBase = Path.GetDirectoryName(exe),
                ConfigurationFile = exe + ".config",
            };
            AppDomain domain = AppDomain.CreateDomain(Path.GetFileNameWithoutExtension(exe), null, setup);
            var runner = (Runner)domain.CreateInstanceFromAndUnwrap(typeof(Runner).Assembly.Location, typeof(Runner).FullName);
            return runner.Run(exe, args.Skip(1).ToArray());
        }
    }

    /// <summary>Runs inside the program's AppDomain, on the caller's (STA) thread.</summary>
    public class Runner : MarshalByRefObject
    {
        public int Run(string exe, string[] args)
        {
            // 0Harmony sits beside SerialHost.exe, not in the program's folder.
            string hostDir = Path.GetDirectoryName(typeof(Runner).Assembly.Location);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string path = Path.Combine(hostDir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            MonoSerialEvents.Apply();
            return AppDomain.CurrentDomain.ExecuteAssembly(exe, args);
        }
    }
}
