namespace UiInfoLib
{
    /// <summary>
    /// Values the wizard stores in UiSelectedParameter.Interface.
    /// </summary>
    public static class UiConstants
    {
        public enum UiInterfaceSelectedType
        {
            _Usb = 1
        }
    }

    /// <summary>
    /// Values of InstUI.ini's Interface mask (1 USB, 2 LAN, 4 WLAN, 8 LPR) that decide whether the
    /// wizard offers an interface choice: _Usb and _Other offer none and preset USB.
    /// </summary>
    public static class InterfaceCapability
    {
        public enum InterfaceCapabilityUNavailableType
        {
            /// <summary>No Interface value read yet.</summary>
            _NotSupported = 0,
            /// <summary>USB only.</summary>
            _Usb = 1,
            /// <summary>USB with LPR and no network search (1 | 8).</summary>
            _Other = 9
        }
    }

    /// <summary>
    /// Interface kinds of the Interface mask that pick the wired-LAN instructions.
    /// </summary>
    public enum EnumIFKind
    {
        /// <summary>Wired (twisted-pair) LAN only, the LAN bit alone.</summary>
        I_F_TP = 2
    }

    /// <summary>
    /// Keys of texts in the language resources; the enum name is the resource key.
    /// </summary>
    public static class CommonData
    {
        public enum TKey
        {
            CONNECT_STR_TOP_TP,
            CONNECT_STR_TOP_KEY
        }
    }
}
