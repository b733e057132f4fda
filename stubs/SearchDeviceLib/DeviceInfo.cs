/*
 * Stand-in for the maker's SearchDeviceLib (device search over USB and the network): the device
 * record that a search returns and the wizard hands on in UiSelectedParameter.deviceInfo.
 */
namespace SearchDeviceLib
{
    /// <summary>Interfaces as bits: 1 USB, 2 LAN, 4 WLAN (the values InstUI.ini's Interface mask uses).</summary>
    public enum ConnectType
    {
        LOCAL = 1,
        LAN = 2,
        WLAN = 4,
        /// <summary>Wired or wireless: the targeted search by address asks the network only.</summary>
        NETWORK = LAN | WLAN
    }

    /// <summary>
    /// A value type: a copy is changed and handed on as the chosen device, and a DeviceInfo that
    /// is never set (or a search that finds nothing) reads with a null modelName.
    /// </summary>
    public struct DeviceInfo
    {
        public string modelName;
        public string nodeName;
        public string ipAddress;
        public string macAddress;
        public string serialNumber;
        public string usbPort;
        public string ipMethod;
        /// <summary>USB vendor and product ID, e.g. VID_FFFF and PID_0001; null for a device found on the network.</summary>
        public string venderId;
        public string productId;
    }
}
