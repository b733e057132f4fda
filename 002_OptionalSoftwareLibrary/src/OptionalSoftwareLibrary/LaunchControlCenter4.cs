/*
 * Starts the program named by the device's CCPath registry value, under its modelIFKey, as the
 * interactive user through LaunchCommon.AutoRunAsUser.
 */
using System.IO;
using InstUI.ExportLog;
using SoftwareInstallLib;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchControlCenter4
    {
        /// <summary>
        /// CC4を起動します。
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

            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            string absolutePath = brMfInfoRegistry.GetBrMfInfoValue(uiParam.modelIFKey,
                    "CCPath");

            // Only emptiness is checked here; Run then requires the file to exist before
            // launching.
            if (!string.IsNullOrEmpty(absolutePath))
            {
                filePath = absolutePath;
            }

            return filePath;
        }
    }
}
