using System;
using Microsoft.Win32;

namespace SetupCommonLib
{
    /// <summary>
    /// Print queues as the spooler keeps them in the registry.
    /// </summary>
    public static class HandlePrinterDriver
    {
        private const string PrintersKey = @"SYSTEM\CurrentControlSet\Control\Print\Printers";
        private const string WindowsKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows";
        private const string DevicesKey = @"Software\Microsoft\Windows NT\CurrentVersion\Devices";

        /// <summary>
        /// Returns the name of the first queue that uses the driver and prints to the USB port, or,
        /// with no USB port, to a port named after the node name or IP address (the network
        /// installer names the port after the node). Empty when no queue matches.
        /// </summary>
        public static string GetPrinterFriendlyName(string driverName, string nodeName, string ipAddress, string usbPort)
        {
            using (RegistryKey printers = Registry.LocalMachine.OpenSubKey(PrintersKey))
            {
                if (printers == null)
                {
                    return string.Empty;
                }
                foreach (string printerName in printers.GetSubKeyNames())
                {
                    using (RegistryKey printer = printers.OpenSubKey(printerName))
                    {
                        string driver = printer?.GetValue("Printer Driver") as string;
                        string ports = printer?.GetValue("Port") as string;
                        if (!string.Equals(driver, driverName, StringComparison.OrdinalIgnoreCase) || ports == null)
                        {
                            continue;
                        }
                        // A pooled queue lists its ports separated by commas.
                        foreach (string port in ports.Split(','))
                        {
                            string name = port.Trim();
                            bool match = string.IsNullOrEmpty(usbPort)
                                ? (IsSameName(name, nodeName) || IsSameName(name, ipAddress))
                                : IsSameName(name, usbPort);
                            if (match)
                            {
                                return printerName;
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Makes the queue the user's default printer by writing its Devices entry to the Device
        /// value, as the spooler does; a queue the user's Devices list does not hold is left alone.
        /// </summary>
        public static void DefaultPrinterSetting(string printerName)
        {
            string device = Registry.GetValue(@"HKEY_CURRENT_USER\" + DevicesKey, printerName, null) as string;
            if (!string.IsNullOrEmpty(device))
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\" + WindowsKey, "Device", printerName + "," + device);
            }
        }

        private static bool IsSameName(string port, string name)
        {
            return !string.IsNullOrEmpty(name) && string.Equals(port, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
