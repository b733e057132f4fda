namespace UiInfoLib
{
    /// <summary>
    /// Values kept in UiSelectedParameter. The interface bits equal the device search's connect
    /// types (LOCAL 1, LAN 2, WLAN 4), so Interface is cast to one directly.
    /// </summary>
    public static class UiSelectedParameterConstants
    {
        public const int USB_INTERFACE = 1;
        public const int NETWORK_INTERFACE = 2;
        public const int WLAN_INTERFACE = 4;

        public enum SilentType
        {
            TYPE_NONE,
            TYPE_SILENT,
            TYPE_EASYSETUP,
            TYPE_OFFLINE
        }

        /// <summary>From the series' PrintType and ScannerType: printing only, both, or scanning only.</summary>
        public enum DeviceType
        {
            NONE,
            PRINTER,
            MFC,
            SCANNER
        }

        /// <summary>The model's roll or liberty guide, from its RollOrLiberty value.</summary>
        public enum RollOrLiberty
        {
            NONE,
            ROLL,
            LIBERTY
        }
    }
}
