/*
 * Wraps a System.IO.Ports serial port that is fixed at 9600 baud, 8 data bits, no parity and one
 * stop bit, and finds which COM port to use by reading the Windows SERIALCOMM registry map.
 * GetPortName runs first to pick the port name, which is then passed to the constructor. Open must
 * come before Read and Write, and Read returns at once when no data has arrived.
 */
using log4net;
using Microsoft.Win32;
using ZalbeDex.UploadMeterData.Brokers;
using ZalbeDex.UploadMeterData.Util.File;
using System;
using System.Linq;
using System.Media;
using System.Security;
using System.Security.Permissions;
using System.IO.Ports;

namespace ZalbeDex.UploadMeterData.Channel
{
    /// <summary>
    /// 串口通信
    /// </summary>
    public class SerialPortChannel : IChannel
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(SerialPortChannel));

        private SerialPort channel;
        private ILog logger;

        /// <summary>
        /// Returns the port name only when exactly one device entry contains the factory substring.
        /// With no match or several matches it returns an empty string, and usbCount reports the
        /// match count, or -1 when the registry key is absent.
        /// </summary>
        public static string GetPortName(ref int usbCount)
        {
            usbCount = -1;
            string portName = string.Empty;
            RegistryKey localMachine = null;
            RegistryKey hKey = null;
            // The read permission is asserted for the SERIALCOMM key and reverted in finally, so
            // it covers only this lookup.
            RegistryPermission permission = new RegistryPermission(RegistryPermissionAccess.Read, "HKEY_LOCAL_MACHINE\\HARDWARE\\DEVICEMAP\\SERIALCOMM");
            permission.Assert();
            try
            {
                localMachine = Microsoft.Win32.Registry.LocalMachine;
                hKey = localMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM", false);
                if (hKey != null)
                {
                    string factory = "Silabser";
                    // Each value name in this key is a device name, and its data is the COM port
                    // name that device is mapped to.
                    string[] hkeyNames = hKey.GetValueNames();
                    LogUtil.Info(_logger, "deviceNames", string.Join("\n", hkeyNames));
                    usbCount = hkeyNames.Count(d => d.Contains(factory));
                    string hKeyName = hkeyNames.FirstOrDefault(d => d.Contains(factory));
                    bool hasDevice = !string.IsNullOrEmpty(hKeyName);
                    if (usbCount == 1 & hasDevice)
                    {
                        portName = (string)hKey.GetValue(hKeyName);
                    }
                }
            }
            finally
            {
                if (localMachine != null)
                {
                    localMachine.Close();
                }
                if (hKey != null)
                {
                    hKey.Close();
                }
                CodeAccessPermission.RevertAssert();
            }
            return portName;
        }
        public SerialPortChannel(string portName, ILog logger)
        {
            this.logger = logger;
            channel = new SerialPort();
            channel.PortName = portName;
            channel.Parity = Parity.None;
            channel.BaudRate = 9600;
            channel.StopBits = StopBits.One;
            channel.DataBits = 8;
        }

        public bool IsOpen
        {
            get { return channel.IsOpen; }
        }
        public void Open()
        {
            channel.Open();
        }

       
        public int Read(byte[] buffer, int offset, int count)
        {
            // Checking BytesToRead first makes the call return 0 at once when the input buffer is
            // empty, instead of waiting inside SerialPort.Read.
            int size = channel.BytesToRead;
            if (size < 1)
            {
                return size;
            }
            size = channel.Read(buffer, offset, count);
            return size;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            channel.Write(buffer, offset, count);
        }
        public void Close() 
        {
            try
            {
                channel.Close();
            }
            catch (Exception e)
            {
                // A failure while closing is logged and not rethrown, so cleanup code that calls
                // Close carries on.
                logger.Fatal(e);
            }
        }

        public SerialPort Channel { get { return channel; } }
    }
}
