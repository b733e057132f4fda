/*
 * Looks up the installed update-notification feature's path in the installed-information registry,
 * using the company from the config's Series section and the model interface key. It starts that
 * program as the user with the /autocheck switch. Run returns false when any lookup fails or the
 * file is missing.
 */
using SoftwareInstallLib;
using SetupCommonLib.SingletonFactory;
using UiInfoLib;
using System.IO;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// Launch Software Update Notification
    /// </summary>
    public class LaunchSoftwareUpdateNotification
    {
        #region Public method
        /// <summary>
        /// Launch.
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>result</returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool result = false;

            // get path
            string filePath = GetFilePath(uiParam);
            if (File.Exists(filePath))
            {
                // This AutoRunAsUser overload goes through the BrLaunchUserMode helper, which
                // receives the quoted file path followed by " /autocheck".
                result = LaunchCommon.AutoRunAsUser(filePath, "/autocheck");
            }

            return result;
        }
        #endregion

        #region Private method
        /// <summary>
        /// Get file path
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>file path</returns>
        private static string GetFilePath(UiSelectedParameter uiParam)
        {
            // Starts as an empty string rather than null; in either case File.Exists in Run
            // returns false when the lookup fails.
            string result = string.Empty;

            string company = LaunchCommon.GetConfigFileData(uiParam, "Series", "Company");
            if (!string.IsNullOrEmpty(company))
            {
                string featureId = "SoftwareUpdateNotification";
                InstalledInformationRegistry installedInformationRegistry = new InstalledInformationRegistry();
                int onlineUpdaterRes = installedInformationRegistry.GetFeatureInstalledStatus(featureId, uiParam.modelIFKey, company);
                // Only a status of exactly 1 counts as installed.
                if (onlineUpdaterRes == 1)
                {
                    string filePath = installedInformationRegistry.GetFeatureInstalledPath(company, featureId, "Path");
                    if (File.Exists(filePath))
                    {
                        result = filePath;
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
