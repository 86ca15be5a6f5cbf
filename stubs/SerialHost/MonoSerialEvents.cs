// Stand-in for what Windows' serial driver does and Mono lacks: Mono's SerialPort never raises
// DataReceived. A postfix on SerialPort.Open starts a thread that polls BytesToRead while the port
// is open and raises DataReceived (through the internal OnDataReceived, on that thread) while bytes
// are waiting.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using HarmonyLib;

namespace SerialHost
{
    public static class MonoSerialEvents
    {
        private static readonly object Gate = new object();
        private static readonly HashSet<SerialPort> Pumped = new HashSet<SerialPort>();
        private static bool applied;

        /// <summary>Patches SerialPort.Open when running on Mono; does nothing elsewhere or twice.</summary>
        public static void Apply()
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                return;
            }
            lock (Gate)
            {
                if (applied)
                {
                    return;
                }
                new Harmony("SerialHost.MonoSerialEvents").Patch(
                    AccessTools.Method(typeof(SerialPort), nameof(SerialPort.Open)),
                    postfix: new HarmonyMethod(typeof(MonoSerialEvents), nameof(OpenPostfix)));
                applied = true;
            }
        }

        private static void OpenPostfix(SerialPort __instance)
        {
            // Windows' driver starts an opened port with an empty input buffer; a pty keeps what
            // came in while it was closed.
            __instance.DiscardInBuffer();
            lock (Pumped)
            {
                if (!Pumped.Add(__instance))
                {
                    return; // the pump of an earlier Open is still running
                }
            }
            new Thread(() => Pump(__instance)) { IsBackground = true, Name = "MonoSerialEvents" }.Start();
        }

        private static void Pump(SerialPort port)
        {
            // Mono also has an OnDataReceived(SerialPinChangedEventArgs), so the parameter type is given.
            MethodInfo onDataReceived = typeof(SerialPort).GetMethod("OnDataReceived",
                BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
            ConstructorInfo argsCtor = typeof(SerialDataReceivedEventArgs).GetConstructor(
                BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(SerialData) }, null);
            while (true)
            {
                int waiting = Waiting(port);
                if (waiting < 0)
                {
                    lock (Pumped)
                    {
                        if (!port.IsOpen)
                        {
                            Pumped.Remove(port);
                            return;
                        }
                    }
                }
                if (waiting <= 0)
                {
                    Thread.Sleep(5);
                    continue;
                }
                try
                {
                    onDataReceived.Invoke(port, new[] { argsCtor.Invoke(new object[] { SerialData.Chars }) });
                }
                catch (TargetInvocationException e)
                {
                    Console.Error.WriteLine("MonoSerialEvents: DataReceived handler failed: " + e.InnerException);
                }
                // Announce again only when the waiting bytes change (read, or more came in) or after a
                // short time, so a handler that reads elsewhere gets a moment to take them.
                int left = Waiting(port);
                DateTime until = DateTime.UtcNow.AddMilliseconds(100);
                while (left > 0 && Waiting(port) == left && DateTime.UtcNow < until)
                {
                    Thread.Sleep(5);
                }
            }
        }

        private static int Waiting(SerialPort port)
        {
            try
            {
                return port.IsOpen ? port.BytesToRead : -1;
            }
            catch (InvalidOperationException)
            {
                return -1;
            }
            catch (System.IO.IOException)
            {
                return -1;
            }
        }
    }
}
