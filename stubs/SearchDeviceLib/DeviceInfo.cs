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

    public class DeviceInfo
    {
        public string modelName = string.Empty;
        public string nodeName = string.Empty;
        public string ipAddress = string.Empty;
        public string macAddress = string.Empty;
        public string serialNumber = string.Empty;
        public string usbPort = string.Empty;
        public string ipMethod = string.Empty;
        /// <summary>USB vendor and product ID, e.g. VID_FFFF and PID_0001; null for a device found on the network.</summary>
        public string venderId;
        public string productId;
    }
}
