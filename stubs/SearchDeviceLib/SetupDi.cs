/*
 * Stand-in for SearchDeviceLib's calls into the Windows device manager (SetupDi): re-enumerating
 * the USB device instance of a device class so that the named driver is bound to it. The connected
 * USB devices are the LOCAL lines of the SearchDevice data file (SEARCHDEVICE_DATA); each
 * re-enumeration is appended to the log beside it (same name, .log) as tab-separated fields: the
 * class, then the call's arguments.
 */
using System;
using System.IO;
using System.Linq;

namespace SearchDeviceLib
{
    internal static class DeviceManager
    {
        /// <summary>Logs the re-enumeration and returns true when a matching USB device is connected.</summary>
        internal static bool Reenumrate(Func<DeviceInfo, bool> match, string className, params string[] arguments)
        {
            if (!DeviceData.Read(out _).Any(d => d.Type == ConnectType.LOCAL && match(d.Info)))
            {
                return false;
            }
            File.AppendAllText(DeviceData.LogPath, className + "\t" + string.Join("\t", arguments) + Environment.NewLine);
            return true;
        }

        /// <summary>The USB device with that vendor and product ID (as listed, e.g. VID_FFFF and PID_0001).</summary>
        internal static bool ReenumrateUsb(string className, string vendorId, string productId, params string[] arguments)
        {
            Func<DeviceInfo, bool> match = d => string.Equals(d.venderId, vendorId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(d.productId, productId, StringComparison.OrdinalIgnoreCase);
            return Reenumrate(match, className, new[] { vendorId, productId }.Concat(arguments).ToArray());
        }
    }

    public static class SetupDiImageClass
    {
        public static bool ReenumrateDeviceInstance(string vendorId, string productId, string driverName)
        {
            return DeviceManager.ReenumrateUsb(nameof(SetupDiImageClass), vendorId, productId, driverName);
        }

        /// <summary>True when an image-class re-enumeration in the log bound this driver to a USB device.</summary>
        public static bool IsTargetUSBDriver(string driverName)
        {
            return File.Exists(DeviceData.LogPath) && File.ReadAllLines(DeviceData.LogPath).Select(l => l.Split('\t'))
                .Any(f => f[0] == nameof(SetupDiImageClass) && f.Length > 3 && f[3] == driverName);
        }
    }

    public static class SetupDiPortClass
    {
        public static bool ReenumrateDeviceInstance(string vendorId, string productId, string driverName)
        {
            return DeviceManager.ReenumrateUsb(nameof(SetupDiPortClass), vendorId, productId, driverName);
        }
    }

    public static class SetupDiPjlClass
    {
        public static bool ReenumrateDeviceInstance(string vendorId, string productId, string driverName)
        {
            return DeviceManager.ReenumrateUsb(nameof(SetupDiPjlClass), vendorId, productId, driverName);
        }
    }

    public static class SetupDiWFClass
    {
        /// <summary>interfaceId names the USB interface (e.g. MI_02); one caller leaves it out.</summary>
        public static bool ReenumrateDeviceInstance(string vendorId, string productId, string driverName, string interfaceId = "")
        {
            return DeviceManager.ReenumrateUsb(nameof(SetupDiWFClass), vendorId, productId, driverName, interfaceId);
        }
    }

    public static class SetupDiHttpOverUSBClass
    {
        public static bool ReenumrateDeviceInstance(string vendorId, string productId, string driverName, string interfaceId)
        {
            return DeviceManager.ReenumrateUsb(nameof(SetupDiHttpOverUSBClass), vendorId, productId, driverName, interfaceId);
        }
    }

    public static class SetupDiPrinterClass
    {
        /// <summary>
        /// The printer class holds USB devices that have a port; the device ID must contain the
        /// device's model name without spaces.
        /// </summary>
        public static bool ReenumrateDeviceInstance(string deviceId, string driverName)
        {
            Func<DeviceInfo, bool> match = d => d.usbPort.Length > 0 && d.modelName.Length > 0 && deviceId != null
                && deviceId.IndexOf(d.modelName.Replace(" ", ""), StringComparison.OrdinalIgnoreCase) >= 0;
            return DeviceManager.Reenumrate(match, nameof(SetupDiPrinterClass), deviceId, driverName);
        }
    }
}
