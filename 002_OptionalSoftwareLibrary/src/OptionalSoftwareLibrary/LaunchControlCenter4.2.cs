/*
 * Starts the control-center program whose path the per-model registry info holds under "CCPath"
 * for the model interface key. The program is run as the user through LaunchCommon.AutoRunAsUser.
 * Run returns false when the value is empty or the file is missing.
 */
using System.Linq;
using System.IO;
using UiInfoLib;
using SoftwareInstallLib;
using SetupCommonLib.SingletonFactory;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// LaunchControlCenter
    /// </summary>
    public class LaunchControlCenter4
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
            // GetFilePath filters out only empty values, so this check is what rejects a stored
            // path that no longer exists; a null path also fails it.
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

            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            
            // get path from registry
            string controlCenterPath
                = brMfInfoRegistry.GetBrMfInfoValue(
                                            uiParam.modelIFKey,
                                            "CCPath");

            // get proper path
            if (!string.IsNullOrEmpty(controlCenterPath))
            {
                // The registry value is returned exactly as stored, without trimming or quoting.
                result = controlCenterPath;
            }

            return result;
        }
        #endregion
    }
}
