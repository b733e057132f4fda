using SetupCommonLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// What the application-update check needs per application, under
    /// SOFTWARE\Brother\AppUpdate\&lt;application&gt;: an install count (how many installs put the
    /// application on this PC), its display name and version, and the models it was installed for
    /// (values of the Model subkey).
    /// </summary>
    public static class AppUpdateRegistry
    {
        private const string APPUPDATE_REGKEY = @"SOFTWARE\Brother\AppUpdate";

        public static class OpenConstants
        {
            public const string REG_KEYNAME_CC4 = "CC4";
            public const string REG_KEYNAME_STM = "STM";
            public const string REG_KEYNAME_ASM = "ASM";
            public const string REG_KEYNAME_FXR = "FXR";
            public const string REG_KEYNAME_FXT = "FXT";
            public const string REG_KEYNAME_SUT = "SUT";
        }

        public static void IncrementInstallCount(string appKeyName)
        {
            SetInstallCount(appKeyName, GetInstallCount(appKeyName) + 1);
        }

        /// <summary>The count never goes below 0, so an application installed by something that did not count it stays at 0.</summary>
        public static void DecrementInstallCount(string appKeyName)
        {
            int count = GetInstallCount(appKeyName);
            if (count > 0)
            {
                SetInstallCount(appKeyName, count - 1);
            }
        }

        public static void SetupModelRegistry(string modelName, string appKeyName)
        {
            HandleRegistry.SetLocalMachineRegistryValue(APPUPDATE_REGKEY + @"\" + appKeyName + @"\Model", modelName, string.Empty);
        }

        public static void SetupCommonRegistry(string appKeyName, string displayName, string version)
        {
            HandleRegistry.SetLocalMachineRegistryValue(APPUPDATE_REGKEY + @"\" + appKeyName, "Name", displayName ?? string.Empty);
            HandleRegistry.SetLocalMachineRegistryValue(APPUPDATE_REGKEY + @"\" + appKeyName, "Version", version ?? string.Empty);
        }

        private static int GetInstallCount(string appKeyName)
        {
            int count;
            return HandleRegistry.TryGetLocalMachineDwordValue(APPUPDATE_REGKEY + @"\" + appKeyName, "InstallCount", out count) ? count : 0;
        }

        private static void SetInstallCount(string appKeyName, int count)
        {
            HandleRegistry.SetLocalMachineRegistryValue(APPUPDATE_REGKEY + @"\" + appKeyName, "InstallCount", count);
        }
    }
}
