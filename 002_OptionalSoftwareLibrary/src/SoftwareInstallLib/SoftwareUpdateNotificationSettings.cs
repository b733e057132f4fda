using SetupCommonLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// The update notifier's entry for a driver, under
    /// SOFTWARE\Brother\SoftwareUpdateNotification\Devices\&lt;driver name&gt;: model name, model code
    /// and the series' notifier ini name.
    /// </summary>
    public static class SoftwareUpdateNotificationSettings
    {
        public static void WriteReg(string driverName, string modelName, string bscModel, string iniName)
        {
            string key = @"SOFTWARE\Brother\SoftwareUpdateNotification\Devices\" + driverName;
            HandleRegistry.SetLocalMachineRegistryValue(key, "ModelName", modelName ?? string.Empty);
            HandleRegistry.SetLocalMachineRegistryValue(key, "BscModel", bscModel ?? string.Empty);
            HandleRegistry.SetLocalMachineRegistryValue(key, "IniFile", iniName ?? string.Empty);
        }
    }
}
