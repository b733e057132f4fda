/*
 * Starts the installed software update notifier as the interactive user with its /autocheck
 * switch. The path comes from installed-feature records chosen by the config file's Series/Company
 * entry, and requires feature status 1 and an existing file.
 */
using System.IO;
using InstUI.ExportLog;
using SoftwareInstallLib;
using SetupCommonLib;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchSoftwareUpdateNotification
    {
        /// <summary>
        /// SoftwareUpdateNotificationを起動します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            string brFilePath = GetFilePath(uiParam);
            if (File.Exists(brFilePath))
            {
                // The two-argument helper builds "path" /autocheck and passes it unaltered to
                // BrLaunchUserMode.exe.
                retval = LaunchCommon.AutoRunAsUser(brFilePath, "/autocheck");
            }

            return retval;
        }

        private static string GetFilePath(UiSelectedParameter uiParam)
        {
            // An empty string rather than null marks not found; File.Exists("") is false, so Run
            // starts nothing.
            string retval = string.Empty;

            string modelSeriesType = LaunchCommon.GetConfigFileData(
                uiParam, "Series", "Company");

            if (!string.IsNullOrEmpty(modelSeriesType))
            {
                string featureId = "SoftwareUpdateNotification";
                InstalledInformationRegistry installedInformationRegistry
                    = new InstalledInformationRegistry();
                if (installedInformationRegistry.GetFeatureInstalledStatus(
                    featureId, uiParam.modelIFKey, modelSeriesType)
                    == 1)
                {
                    string absolutePath = installedInformationRegistry.GetFeatureInstalledPath(
                        modelSeriesType,
                        featureId,
                        "Path");

                    if (File.Exists(absolutePath))
                    {
                        retval = absolutePath;
                    }
                }
            }

            return retval;
        }
    }
}
