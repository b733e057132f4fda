/*
 * Starts the bundled firmware-update check tool for the current model's printer, but only when no
 * existing status-monitor file is registered for that model. The printer name comes from the
 * per-model registry info and is passed as a quoted -P argument. Run returns false if the monitor
 * is present, the tool is absent, or no printer name is found.
 */
using System.Linq;
using SetupCommonLib;
using System.IO;
using System.Reflection;
using SoftwareInstallLib;
using SetupCommonLib.SingletonFactory;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// Firmware Update Check(Service tool)
    /// </summary>
    public class LaunchFirmUpdateCheck
    {
        #region Public methods

        /// <summary>
        /// Launch if proper one exists
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool result = false;

            // GetFilePath returns a path only when the registered status monitor file exists, so a
            // present monitor skips this tool entirely.
            if (string.IsNullOrEmpty(GetFilePath(uiParam)))
            {
                string filePath = Path.Combine(
                    Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                    "SupportModules", "FirmupdateCheckToolForInstaller", "SoftwareUpdateCheckLightTool.exe");

                if (File.Exists(filePath))
                {
                    BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
                    string printerName = brMfInfoRegistry.GetBrMfInfoValue(
                        uiParam.modelIFKey,
                        "PrinterName");
                    if (!string.IsNullOrEmpty(printerName))
                    {
                        // Example: printer "My Printer" gives -P "My Printer". Because quoteCheck
                        // is false, ProcessRun does not wrap the whole line in quotes again.
                        string arg = "-P \"" + printerName + "\"";

                        result = LaunchCommon.ProcessRun(filePath, arg, false);
                    }
                }
            }

            return result;
        }

        #endregion

        #region Private Methods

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
            // File.Exists returns false for a null or empty registry value, which leaves the
            // result null.
            if (File.Exists(statusMonitorPathKey))
            {
                result = statusMonitorPathKey;
            }

            return result;
        }

        #endregion
    }
}
