using SetupCommonLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// What is installed: each feature's install path and version under
    /// SOFTWARE\&lt;company&gt;\&lt;feature&gt;, and each device's install status per feature
    /// (1 installed, 0 failed) under SOFTWARE\&lt;company&gt;\InstalledFeature\&lt;modelIFKey&gt;.
    /// </summary>
    public class InstalledInformationRegistry
    {
        /// <summary>True when the feature has an install path registered.</summary>
        public static bool CheckInstalled(string companyKey, string featureKey)
        {
            return !string.IsNullOrEmpty(new InstalledInformationRegistry().GetFeatureInstalledPath(companyKey, featureKey, "Path"));
        }

        public string GetFeatureInstalledPath(string companyKey, string featureKey, string regName)
        {
            return HandleRegistry.GetLocalMachineRegistryValue<string>(@"SOFTWARE\" + companyKey + @"\" + featureKey, regName);
        }

        /// <summary>The status written for the device, or -1 when none was written.</summary>
        public int GetFeatureInstalledStatus(string featureKey, string modelIFKey, string companyKey)
        {
            int status;
            return HandleRegistry.TryGetLocalMachineDwordValue(StatusKey(companyKey, modelIFKey), featureKey, out status) ? status : -1;
        }

        public void WriteFeatureInstalledStatus(string featureKey, int status, string modelIFKey, string companyKey)
        {
            HandleRegistry.SetLocalMachineRegistryValue(StatusKey(companyKey, modelIFKey), featureKey, status);
        }

        internal static string StatusKey(string companyKey, string modelIFKey)
        {
            return @"SOFTWARE\" + companyKey + @"\InstalledFeature\" + modelIFKey;
        }
    }
}
