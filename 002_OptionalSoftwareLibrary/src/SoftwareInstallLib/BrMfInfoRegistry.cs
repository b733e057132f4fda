using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using SearchDeviceLib;
using SetupCommonLib;
using UiInfoLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// Per-device values that the installed software reads (driver names, status monitor and
    /// ControlCenter paths, ...), kept under SOFTWARE\Brother\BrMfInfo\&lt;modelIFKey&gt;.
    /// </summary>
    public class BrMfInfoRegistry
    {
        internal const string BRMFINFO_REGKEY = @"SOFTWARE\Brother\BrMfInfo";

        /// <summary>The value, or null when the device or value is not registered.</summary>
        public string GetBrMfInfoValue(string modelIFKey, string name)
        {
            object value = HandleRegistry.GetLocalMachineRegistryValue<object>(BRMFINFO_REGKEY + @"\" + modelIFKey, name);
            return value?.ToString();
        }

        public void WriteRegStringData(string name, string value, string modelIFKey)
        {
            HandleRegistry.SetLocalMachineRegistryValue(BRMFINFO_REGKEY + @"\" + modelIFKey, name, value ?? string.Empty);
        }

        public void WriteRegNumberData(string name, string value, string modelIFKey)
        {
            HandleRegistry.SetLocalMachineRegistryValue(BRMFINFO_REGKEY + @"\" + modelIFKey, name, int.Parse(value));
        }

        /// <summary>
        /// The device's key: its model name with " LAN" for a network device (node name or IP
        /// address known) or " USB" otherwise, e.g. "Model-A LAN".
        /// </summary>
        public string SetModelIFKey(DeviceInfo deviceInfo)
        {
            bool network = !string.IsNullOrEmpty(deviceInfo.nodeName) || !string.IsNullOrEmpty(deviceInfo.ipAddress);
            return deviceInfo.modelName + (network ? " LAN" : " USB");
        }

        /// <summary>
        /// Records the device under its key: the model name and company (series) from the config
        /// and the connection details, so later runs find what was installed for it.
        /// </summary>
        public void SetupRegistry(UiSelectedParameter uiParam)
        {
            ConfigFileInfo config = new ConfigFileInfo();
            config.AddUiSelectedParameterInfo(uiParam);
            WriteRegStringData("ModelName", config["Model", "ModelName"], uiParam.modelIFKey);
            WriteRegStringData("Company", config["Series", "Company"], uiParam.modelIFKey);
            WriteRegStringData("NodeName", uiParam.deviceInfo.nodeName, uiParam.modelIFKey);
            WriteRegStringData("IpAddress", uiParam.deviceInfo.ipAddress, uiParam.modelIFKey);
            WriteRegStringData("MacAddress", uiParam.deviceInfo.macAddress, uiParam.modelIFKey);
            WriteRegStringData("SerialNumber", uiParam.deviceInfo.serialNumber, uiParam.modelIFKey);
            WriteRegStringData("UsbPort", uiParam.deviceInfo.usbPort, uiParam.modelIFKey);
        }

        /// <summary>
        /// TWAIN folder of a USB device, whose driver came from device enumeration rather than an
        /// MSI that records TwainPath: the series' TwainDir under the Windows twain_32 folder.
        /// </summary>
        public string GetTwainPath(UiSelectedParameter uiParam)
        {
            ConfigFileInfo config = new ConfigFileInfo();
            config.AddUiSelectedParameterInfo(uiParam);
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "twain_32", config["Series", "TwainDir"]);
        }

        /// <summary>
        /// Install status (1 installed, 0 failed) of each feature recorded for the device under its
        /// company's InstalledFeature key; null when the device or its record is unknown.
        /// </summary>
        public Dictionary<string, int> EnumrateInstalledModule(string modelIFKey)
        {
            string company = GetBrMfInfoValue(modelIFKey, "Company");
            if (string.IsNullOrEmpty(company))
            {
                return null;
            }

            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey key = baseKey.OpenSubKey(InstalledInformationRegistry.StatusKey(company, modelIFKey)))
            {
                if (key == null)
                {
                    return null;
                }
                Dictionary<string, int> modules = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                foreach (string name in key.GetValueNames())
                {
                    if (key.GetValueKind(name) == RegistryValueKind.DWord)
                    {
                        modules[name] = (int)key.GetValue(name);
                    }
                }
                return modules;
            }
        }
    }
}
