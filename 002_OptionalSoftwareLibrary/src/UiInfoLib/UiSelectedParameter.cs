using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using Brooklyn.AppDevKit.UpdateCheck.Models;
using InstUI.SetupCommonLibrary;
using SearchDeviceLib;
using SetupCommonLib;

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

        /// <summary>Result of the update-server query for iPrint&amp;Scan.</summary>
        public UpdateInformation ipsUpdateInfo;

        /// <summary>TYPE_NONE for a wizard run; a silent run names how it was started.</summary>
        public UiSelectedParameterConstants.SilentType silentType = UiSelectedParameterConstants.SilentType.TYPE_NONE;

        public bool Silent
        {
            get { return silentType != UiSelectedParameterConstants.SilentType.TYPE_NONE; }
        }

        /// <summary>Optional software named in InstUI.ini's AdditionalSoft section.</summary>
        public List<string> addSoftware = new List<string>();

        /// <summary>1 when the printer driver install added a print queue.</summary>
        public int addPrintQueue;

        /// <summary>Printer settings to apply, by name (Duplex).</summary>
        public Dictionary<string, int> SetPrinterParam = new Dictionary<string, int>();

        /// <summary>Settings read from the installed queue by GetPrinterCurrentParam (CopiedQueue, Duplex).</summary>
        public Dictionary<string, int> CurrentPrinterParam = new Dictionary<string, int>();

        /// <summary>The device's BOC support MIB value; 1 means supported, -256 not read.</summary>
        public int bocSupport = MIB.BrMIBCommunication.INIT_VALUE;

        /// <summary>True when the BOC settings of the device may still be set from the wizard.</summary>
        public bool mibSet;

        /// <summary>True once the user has had the BOC service switched on through SetMibSetParam.</summary>
        public bool setParam;

        public BocParameter BocParam = new BocParameter();

        /// <summary>ServerConfig of BolService.ini: which subscription server is asked.</summary>
        public int subscriptionServerConfig;

        public FirmUpdateCheck.FirmUpdate.ServiceReturn firmUpdateServiceResult;

        /// <summary>What the subscription service answered for the model at the end of the install.</summary>
        public InstUI.SoftwareInstallLibrary.Subscription.SubscriptionReturn subscriptionParam;

        public OSInfo osInfo = new OSInfo();

        /// <summary>True when the installer supports the LPR port (bit 8 of InstUI.ini's Interface).</summary>
        public bool mopriaSupport;

        /// <summary>
        /// BOC values read from the device: each holds the value and whether it was read.
        /// </summary>
        public class BocParameter
        {
            public Tuple<int, bool> bocEnable;
            public Tuple<int, bool> mySoraClient;
            public Tuple<int, bool> bocOpeHistory;
        }

        public class OSInfo
        {
            /// <summary>Windows keeps "Server" as the installation type of a server edition.</summary>
            public bool IsServerOS()
            {
                return string.Equals(HandleRegistry.GetLocalMachineRegistryValue<string>("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "InstallationType"), "Server", StringComparison.OrdinalIgnoreCase);
            }
        }

        public UiSelectedParameterConstants.SilentType GetSilentType()
        {
            return silentType;
        }

        public void BocParamInitialize()
        {
            BocParam.bocEnable = new Tuple<int, bool>(MIB.BrMIBCommunication.INIT_VALUE, false);
            BocParam.mySoraClient = new Tuple<int, bool>(MIB.BrMIBCommunication.INIT_VALUE, false);
            BocParam.bocOpeHistory = new Tuple<int, bool>(MIB.BrMIBCommunication.INIT_VALUE, false);
        }

        /// <summary>
        /// Applies the BOC choice the user confirmed: the device's BOC, client and operation-history
        /// entries are switched on, or off when setParam says they already were, and setParam
        /// keeps the new state.
        /// </summary>
        public void SetMibSetParam()
        {
            int value = setParam ? 0 : 1;
            string destination = string.IsNullOrEmpty(deviceInfo.nodeName) ? deviceInfo.ipAddress : deviceInfo.nodeName;
            MIB.BrMIBCommunication.SetRequest(destination, MIB.BrMIBCommunication.MIB_BOC_ENABLE, value);
            MIB.BrMIBCommunication.SetRequest(destination, MIB.BrMIBCommunication.MIB_MYSORA_ENABLE, value);
            MIB.BrMIBCommunication.SetRequest(destination, MIB.BrMIBCommunication.MIB_BOC_OPE_ENABLE, value);
            setParam = !setParam;
        }

        public void SetMopriaSupport(int installableIF)
        {
            mopriaSupport = (installableIF & 8) != 0;
        }

        /// <summary>
        /// Reads one setting of the installed queue into CurrentPrinterParam: CopiedQueue is 1 for
        /// a queue Windows named as a copy ("... (Copy 1)"), Duplex is 1 when the queue prints
        /// two-sided by default.
        /// </summary>
        public void GetPrinterCurrentParam(string printerName, string paramName)
        {
            int value = 0;
            if (paramName == "CopiedQueue")
            {
                value = printerName.Contains("(Copy ") ? 1 : 0;
            }
            else if (paramName == "Duplex")
            {
                PrinterSettings settings = new PrinterSettings { PrinterName = printerName };
                value = settings.IsValid && settings.Duplex != Duplex.Simplex && settings.Duplex != Duplex.Default ? 1 : 0;
            }
            CurrentPrinterParam[paramName] = value;
        }

        public string GetSeriesID()
        {
            return GetConfigValue("Series", "SeriesID");
        }

        public string GetMobileSetupSeriesID()
        {
            return GetConfigValue("Series", "MobileSetupSeriesID");
        }

        public string GetUserGuideLangName()
        {
            return GetConfigValue("Lang", "UserGuideLangName");
        }

        /// <summary>Same rule as the feature page: PrintType and ScannerType of the series.</summary>
        public UiSelectedParameterConstants.DeviceType GetDeviceType()
        {
            bool print = IsSet(GetConfigValue("Series", "PrintType"));
            bool scan = IsSet(GetConfigValue("Series", "ScannerType"));
            if (print && scan)
            {
                return UiSelectedParameterConstants.DeviceType.MFC;
            }
            if (print)
            {
                return UiSelectedParameterConstants.DeviceType.PRINTER;
            }
            return scan ? UiSelectedParameterConstants.DeviceType.SCANNER : UiSelectedParameterConstants.DeviceType.NONE;
        }

        public UiSelectedParameterConstants.RollOrLiberty GetRollOrLiberty()
        {
            string value = GetConfigValue("Model", "RollOrLiberty");
            if (string.Equals(value, "Roll", StringComparison.OrdinalIgnoreCase))
            {
                return UiSelectedParameterConstants.RollOrLiberty.ROLL;
            }
            if (string.Equals(value, "Liberty", StringComparison.OrdinalIgnoreCase))
            {
                return UiSelectedParameterConstants.RollOrLiberty.LIBERTY;
            }
            return UiSelectedParameterConstants.RollOrLiberty.NONE;
        }

        /// <summary>True when the chosen device's .dat files offer the feature.</summary>
        public bool IsSupportedFeature(string featureName)
        {
            return SoftwareInstallLib.FeatureSelect.EnumrateTargetFeature(this).ContainsKey(featureName);
        }

        public bool IsODM()
        {
            return GetConfigValue("Series", "ODM") == "1";
        }

        public bool IsCheckPort()
        {
            return GetConfigValue("Series", "CheckPort") == "1";
        }

        public bool IsCutPrint()
        {
            return GetConfigValue("Model", "CutPrint") == "1";
        }

        public bool IsButtonRegistration()
        {
            return GetConfigValue("Model", "ButtonRegistration") == "1";
        }

        public bool IsFirmUpdateCheck()
        {
            return GetConfigValue("Model", "FirmUpdateCheck") == "1";
        }

        /// <summary>A USB install while Windows' driver-ranking policy is switched on.</summary>
        public bool IsUsbAndDriverRankingOn()
        {
            return (Interface & UiSelectedParameterConstants.USB_INTERFACE) != 0 && EnvironmentInfo.GetDriverRankingRegValue() == 1;
        }

        private static bool IsSet(string value)
        {
            int number;
            return int.TryParse(value, out number) && number != 0;
        }

        /// <summary>A value of the chosen .dat files; empty until the device's files are chosen.</summary>
        private string GetConfigValue(string section, string key)
        {
            if (!datFilesInfo.ContainsKey("SeriesDat") || !datFilesInfo.ContainsKey("ModelDat") || !datFilesInfo.ContainsKey("LangDat"))
            {
                return string.Empty;
            }
            ConfigFileInfo config = new ConfigFileInfo();
            config.AddUiSelectedParameterInfo(this);
            return config[section, key];
        }
    }
}
