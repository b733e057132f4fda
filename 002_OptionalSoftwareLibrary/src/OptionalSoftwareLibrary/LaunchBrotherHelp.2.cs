/*
 * Finds the installed help feature's executable through the installed-information registry, using
 * the company from the config's Series section and the model interface key. It then starts the
 * executable as the user through LaunchCommon.AutoRunAsUser. Run returns false when the company is
 * missing, the feature is not reported as installed, or the stored path does not exist.
 */
using System.IO;
using SoftwareInstallLib;
using SetupCommonLib.SingletonFactory;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// LaunchBrotherHelp
    /// </summary>
    public class LaunchBrotherHelp
    {
        #region Public method
        /// <summary>
        /// Lauch specified file
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>result</returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool result = false;

            // get path
            string filePath = GetFilePath(uiParam);
            // GetFilePath returns null when any lookup fails, and File.Exists(null) is false, so
            // no launch is attempted.
            if (File.Exists(filePath))
            {
                result = LaunchCommon.AutoRunAsUser(filePath);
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
            string result = null;

            string company = LaunchCommon.GetConfigFileData(uiParam, "Series", "Company");
            if (!string.IsNullOrEmpty(company))
            {
                string featureId = "BrotherHelp";
                InstalledInformationRegistry installedInformationRegistry = new InstalledInformationRegistry();
                // Only a status of exactly 1 counts as installed; any other value leaves the
                // result null.
                int result1 = installedInformationRegistry.GetFeatureInstalledStatus(featureId, uiParam.modelIFKey, company);
                if (result1 == 1)
                {
                    // The path comes from the feature's "Path" value and is used only if that file
                    // exists.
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
