using System.Collections.Generic;
using SearchDeviceLib;

namespace UiInfoLib
{
    /// <summary>
    /// The choices that the wizard collects page by page and hands to the install processes and
    /// launchers: the device, its model key and .dat files, the language and the features.
    /// </summary>
    public class UiSelectedParameter
    {
        /// <summary>Key of the model and interface, under which its registry values are kept.</summary>
        public string modelIFKey = string.Empty;

        public DeviceInfo deviceInfo = new DeviceInfo();

        /// <summary>Feature keys chosen for install, in install order.</summary>
        public List<string> featureSelected = new List<string>();

        /// <summary>Paths of the chosen .dat files by kind: SeriesDat, ModelDat, LangDat, ExceptionDat, ArmDat, WppDat, ArmWppDat.</summary>
        public Dictionary<string, string> datFilesInfo = new Dictionary<string, string>();

        /// <summary>USB_INTERFACE, NETWORK_INTERFACE or WLAN_INTERFACE.</summary>
        public int Interface;

        public int langID;

        /// <summary>True when iPrint&amp;Scan is to be updated from the server rather than the bundled installer.</summary>
        public bool ipsUpdate;

        public bool RunOmnijoin;

        public bool RunDiagnosis;
    }
}
