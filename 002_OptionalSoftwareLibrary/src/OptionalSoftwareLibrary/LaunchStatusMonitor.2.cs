/*
 * Starts the status monitor whose path the per-model registry info holds under
 * "StatusMonitorPath", running it as the user through LaunchCommon.AutoRunAsUser. Run returns
 * false when no existing file is registered.
 */
using System.Linq;
using System.IO;
using UiInfoLib;
using SoftwareInstallLib;
using SetupCommonLib.SingletonFactory;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// LaunchStatusMonitor
    /// </summary>
    public class LaunchStatusMonitor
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

            string filePath = GetFilePath(uiParam);
            // A null result from GetFilePath fails this check, so nothing is launched for a model
            // with no registered monitor.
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
            
            // get path from registry
            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            string statusMonitorPathKey = brMfInfoRegistry.GetBrMfInfoValue(
                                                        uiParam.modelIFKey,
                                                        "StatusMonitorPath");
            // LaunchFirmUpdateCheck makes the same StatusMonitorPath existence test, so its tool
            // runs only when this monitor is absent.
            if (File.Exists(statusMonitorPathKey))
            {
                result = statusMonitorPathKey;
            }

            return result;
        }
        #endregion
    }
}
