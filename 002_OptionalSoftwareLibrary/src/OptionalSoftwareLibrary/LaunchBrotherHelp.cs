/*
 * Starts the installed help feature as the interactive user. The series type from the config
 * file's Series/Company entry selects which installed-feature records are read; the feature must
 * report status 1 and its recorded Path must exist, otherwise Run returns false.
 */
using System.IO;
using InstUI.ExportLog;
using SoftwareInstallLib;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchBrotherHelp
    {
        /// <summary>
        /// ヘルプを起動します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            string filePath = GetFilePath(uiParam);
            if (File.Exists(filePath))
            {
                retval = LaunchCommon.AutoRunAsUser(filePath);
            }

            return retval;
        }

        private static string GetFilePath(UiSelectedParameter uiParam)
        {
            string filePath = null;

            string modelSeriesType = LaunchCommon.GetConfigFileData(
                uiParam, "Series", "Company");

            // Without a series type no feature lookup is made and the path stays null.
            if (!string.IsNullOrEmpty(modelSeriesType))
            {
                string featureId = "BrotherHelp";
                InstalledInformationRegistry installedInformationRegistry
                    = new InstalledInformationRegistry();
                int featureStatus
                    = installedInformationRegistry.GetFeatureInstalledStatus(featureId,
                        uiParam.modelIFKey, modelSeriesType);

                // Any status other than 1 leaves the path null.
                if (featureStatus == 1)
                {
                    string absolutePath = installedInformationRegistry
                        .GetFeatureInstalledPath(modelSeriesType,
                            featureId,
                            "Path");
                    if (File.Exists(absolutePath))
                    {
                        filePath = absolutePath;
                    }
                }
            }

            return filePath;
        }
    }
}
