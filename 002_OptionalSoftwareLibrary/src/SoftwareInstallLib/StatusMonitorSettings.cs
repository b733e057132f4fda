using SetupCommonLib;
using UiInfoLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// The printer-side status monitor's entry for a driver, under
    /// SOFTWARE\Brother\StatusMonitor\Devices\&lt;driver name&gt;: the device key, model name, print
    /// type, model code, monitor program path and the series' monitor ini name.
    /// </summary>
    public static class StatusMonitorSettings
    {
        public static void WriteStatusMonitorReg(string modelIFKey, string driverName, string modelName, int printerType, string bscModel, string statusMonitorPath, string brStsMonIni)
        {
            WriteDeviceReg(@"SOFTWARE\Brother\StatusMonitor\Devices\" + driverName, modelIFKey, modelName, printerType, bscModel, statusMonitorPath, brStsMonIni);
        }

        /// <summary>
        /// For a series whose monitor is installed by hand later: writes the entry for the printer
        /// driver from the config, with the monitor path if the monitor is already installed.
        /// </summary>
        public static void WriteStatusMonitorReg(UiSelectedParameter uiParam)
        {
            ConfigFileInfo config = new ConfigFileInfo();
            config.AddUiSelectedParameterInfo(uiParam);
            string printType = config["Series", "PrintType"];
            string statusMonitorPath = new InstalledInformationRegistry().GetFeatureInstalledPath(config["Series", "Company"], "StatusMonitor", "Path");
            WriteStatusMonitorReg(uiParam.modelIFKey, config["Model", "PrinterDriverName"], config["Model", "ModelName"],
                string.IsNullOrEmpty(printType) ? 0 : int.Parse(printType), config["Model", "BscModel"], statusMonitorPath, config["Series", "BrStsMonIni"]);
        }

        internal static void WriteDeviceReg(string key, string modelIFKey, string modelName, int printerType, string bscModel, string statusMonitorPath, string brStsMonIni)
        {
            HandleRegistry.SetLocalMachineRegistryValue(key, "ModelIFKey", modelIFKey ?? string.Empty);
            HandleRegistry.SetLocalMachineRegistryValue(key, "ModelName", modelName ?? string.Empty);
            HandleRegistry.SetLocalMachineRegistryValue(key, "PrinterType", printerType);
            HandleRegistry.SetLocalMachineRegistryValue(key, "BscModel", bscModel ?? string.Empty);
            HandleRegistry.SetLocalMachineRegistryValue(key, "Path", statusMonitorPath ?? string.Empty);
            HandleRegistry.SetLocalMachineRegistryValue(key, "IniFile", brStsMonIni ?? string.Empty);
        }
    }
}
