/*
 * Stand-in for the maker's SearchDeviceLib device search over USB and the network. The devices that
 * answer are the lines of a plain data file named by the setting SEARCHDEVICE_DATA (default
 * devices.txt next to this assembly): the connect type (LOCAL, LAN or WLAN), then the DeviceInfo
 * fields in their declared order, separated by tabs; '#' starts a comment line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace SearchDeviceLib
{
    /// <summary>Reads and writes the data file and the log beside it (same name, .log).</summary>
    internal static class DeviceData
    {
        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SEARCHDEVICE_DATA");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetDirectoryName(typeof(DeviceData).Assembly.Location), "devices.txt") : path;
            }
        }

        /// <summary>The listed devices with their line index in lines; a missing file lists none.</summary>
        internal static List<(int Line, ConnectType Type, DeviceInfo Info)> Read(out string[] lines)
        {
            lines = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
            var devices = new List<(int, ConnectType, DeviceInfo)>();
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0 || lines[i].StartsWith("#"))
                {
                    continue;
                }
                string[] f = lines[i].Split('\t').Concat(Enumerable.Repeat(string.Empty, 9)).Select(x => x.Trim()).ToArray();
                var info = new DeviceInfo
                {
                    modelName = f[1], nodeName = f[2], ipAddress = f[3], macAddress = f[4], serialNumber = f[5],
                    usbPort = f[6], ipMethod = f[7], venderId = f[8].Length > 0 ? f[8] : null, productId = f[9].Length > 0 ? f[9] : null
                };
                devices.Add((i, (ConnectType)Enum.Parse(typeof(ConnectType), f[0], true), info));
            }
            return devices;
        }

        internal static string Format(ConnectType type, DeviceInfo d)
        {
            return string.Join("\t", type, d.modelName, d.nodeName, d.ipAddress, d.macAddress, d.serialNumber, d.usbPort, d.ipMethod, d.venderId, d.productId);
        }

        internal static string LogPath
        {
            get { return Path.ChangeExtension(FilePath, ".log"); }
        }
    }

    public static class SearchDevice
    {
        /// <summary>
        /// Lists the devices on the given interfaces whose model is a section of modellist.dat; with
        /// isCheckPort a USB device without a port is left out. The file answers at once, so the wait
        /// (seconds) and the two last flags change nothing here.
        /// </summary>
        public static List<DeviceInfo> EnumrateDevice(string modelListPath, bool isCheckPort, ConnectType connectType, int timeout, bool afterAutoWizard, bool supportLpr)
        {
            List<string> models = ReadModels(modelListPath);
            return DeviceData.Read(out _)
                .Where(d => (d.Type & connectType) != 0 && models.Contains(d.Info.modelName))
                .Where(d => !isCheckPort || d.Type != ConnectType.LOCAL || d.Info.usbPort.Length > 0)
                .Select(d => d.Info).ToList();
        }

        /// <summary>
        /// Asks one address: the supported device on the interfaces with that IP address or node
        /// name, or a DeviceInfo whose modelName is null when nothing answers.
        /// </summary>
        public static DeviceInfo SearchSpecifiedDevice(string modelListPath, string address, ConnectType connectType)
        {
            List<string> models = ReadModels(modelListPath);
            var found = DeviceData.Read(out _).FirstOrDefault(d => (d.Type & connectType) != 0 && models.Contains(d.Info.modelName)
                && (d.Info.ipAddress == address || string.Equals(d.Info.nodeName, address, StringComparison.OrdinalIgnoreCase)));
            return found.Info;
        }

        /// <summary>The section names of modellist.dat, the supported models; none when it is missing.</summary>
        private static List<string> ReadModels(string modelListPath)
        {
            if (!File.Exists(modelListPath))
            {
                return new List<string>();
            }
            return File.ReadAllLines(modelListPath).Select(l => l.Trim())
                .Where(l => l.StartsWith("[") && l.EndsWith("]")).Select(l => l.Substring(1, l.Length - 2)).ToList();
        }
    }

    public static class SearchNetworkDevice
    {
        /// <summary>True when the node name resolves to the IP address, or when there is no node name.</summary>
        public static bool CheckNodeNameResolution(string ipAddress, string nodeName)
        {
            if (string.IsNullOrEmpty(nodeName))
            {
                return true;
            }
            try
            {
                return Dns.GetHostAddresses(nodeName).Any(a => a.ToString() == ipAddress);
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Gives the device with that MAC address the first free address of its /24 network (from
        /// .2 on, skipping the listed devices and this machine), writes it into the data file and
        /// returns it; empty when there is no such IPv4 device or no free address.
        /// </summary>
        public static string SetRecommendedIP(string macAddress)
        {
            var devices = DeviceData.Read(out string[] lines);
            var device = devices.FirstOrDefault(d => string.Equals(d.Info.macAddress, macAddress, StringComparison.OrdinalIgnoreCase));
            if (device.Info.modelName == null || !IPAddress.TryParse(device.Info.ipAddress, out IPAddress current) || current.AddressFamily != AddressFamily.InterNetwork)
            {
                return string.Empty;
            }
            var used = new HashSet<string>(devices.Select(d => d.Info.ipAddress));
            used.UnionWith(Dns.GetHostAddresses(Dns.GetHostName()).Select(a => a.ToString()));
            byte[] bytes = current.GetAddressBytes();
            for (bytes[3] = 2; bytes[3] < 255; bytes[3]++)
            {
                string candidate = new IPAddress(bytes).ToString();
                if (!used.Contains(candidate))
                {
                    device.Info.ipAddress = candidate;
                    lines[device.Line] = DeviceData.Format(device.Type, device.Info);
                    File.WriteAllLines(DeviceData.FilePath, lines);
                    return candidate;
                }
            }
            return string.Empty;
        }
    }
}
