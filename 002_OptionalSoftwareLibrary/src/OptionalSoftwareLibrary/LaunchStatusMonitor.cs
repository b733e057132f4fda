/*
 * Starts the device's status monitor as the interactive user. The executable path comes from the
 * StatusMonitorPath registry value under the device's modelIFKey and must exist; Run passes it to
 * the single-argument LaunchCommon.AutoRunAsUser and returns false otherwise.
 */
using System.IO;
using InstUI.ExportLog;
using SoftwareInstallLib;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchStatusMonitor
    {
        /// <summary>
        /// ステータスモニターを起動します。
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

        /// <summary>
        /// 起動対象のステータスモニターへのパスを返します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        private static string GetFilePath(UiSelectedParameter uiParam)
        {
            string filePath = null;

            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            string absolutePath = brMfInfoRegistry.GetBrMfInfoValue(uiParam.modelIFKey,
                    "StatusMonitorPath");

            // Only an existing file is returned; a missing or empty registry value yields null.
            if (File.Exists(absolutePath))
            {
                filePath = absolutePath;
            }

            return filePath;
        }
    }
}
