/*
 * Decides whether the bundled trial photo-print launcher applies, and starts it for the current
 * printer. GetFilePath requires both the Model/TrialPhotoPrint and LangCondition/TrialPhotoPrint
 * config flags to equal "1". It then picks the 64-bit or 32-bit BrTppMain.exe under
 * SupportModules\Tpp according to the OS bitness. GetCommandLine builds printer, tray and fixed R
 * arguments from the registry printer name and the config's photo tray. IsSpec tests only that the
 * launcher exists; Run also builds and passes the command line.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SetupCommonLib;
using SetupCommonLib.SingletonFactory;
using SoftwareInstallLib;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// LaunchTrialPhotoPrint
    /// </summary>
    public class LaunchTrialPhotoPrint
    {
        #region Public method
        /// <summary>
        /// Decide to lauch or not
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>result</returns>
        public static bool IsSpec(UiSelectedParameter uiParam)
        {
            bool result = false;

            if (File.Exists(GetFilePath(uiParam)))
            {
                result = true;
            }

            return result;
        }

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
            if (File.Exists(filePath))
            {
                // Get command line from Registry and big INI file
                string commandLine = GetCommandLine(uiParam);
                // With no printer name GetCommandLine returns null, and the empty string makes
                // ProcessRun start the launcher without arguments. quoteCheck stays true, so a
                // line such as /P="X" /T="0" /R="0" gains a leading quote; it already ends in a
                // quote, so none is appended.
                if (string.IsNullOrEmpty(commandLine))
                {
                    commandLine = string.Empty;
                }

                // Run
                result = LaunchCommon.ProcessRun(
                    filePath,
                    commandLine);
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

            // condition
            if (string.Equals(
                LaunchCommon.GetConfigFileData(uiParam, "Model", "TrialPhotoPrint"),
                "1",
                StringComparison.OrdinalIgnoreCase))
            {
                // lang

                if (string.Equals(
                    LaunchCommon.GetConfigFileData(uiParam, "LangCondition", "TrialPhotoPrint"),
                    "1",
                    StringComparison.OrdinalIgnoreCase))
                {
                    // The Tpp folder is resolved beside the running assembly; the bitness
                    // subfolder is probed only after this folder is found.
                    string folderPath = Path.Combine(
                        Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                        "SupportModules", "Tpp");

                    if (Directory.Exists(folderPath))
                    {
                        string launcherPath = null;
                        // Is64BitOperatingSystem reflects the OS, not the process, so a 32-bit
                        // setup process on 64-bit Windows still picks the "64" launcher.
                        if (Environment.Is64BitOperatingSystem)
                        {
                            launcherPath = Path.Combine(folderPath, "64", "BrTppMain.exe");
                        }
                        else
                        {
                            launcherPath = Path.Combine(folderPath, "32", "BrTppMain.exe");
                        }

                        // Returns null when either flag differs from "1", the folder is missing,
                        // or the chosen launcher is absent; the other bitness is not tried
                        // instead.
                        if (File.Exists(launcherPath))
                        {
                            result = launcherPath;
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Get command line
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>path</returns>
        private static string GetCommandLine(UiSelectedParameter uiParam)
        {
            string result = null;

            // registry : PrinterName
            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            string printerNameKey = brMfInfoRegistry.GetBrMfInfoValue(
                                                        uiParam.modelIFKey,
                                                        "PrinterName");
            // Without a printer name no command line is built and null is returned.
            if (!string.IsNullOrEmpty(printerNameKey))
            {
                // ini : Photo tray
                string trayId = LaunchCommon.GetConfigFileData(uiParam, "Model", "PhotoTray");
                // A missing or empty PhotoTray entry defaults to tray "0".
                if (string.IsNullOrEmpty(trayId))
                {
                    trayId = "0";
                }

                // Example: printer "Office Printer" with tray "2" gives /P="Office Printer" /T="2"
                // /R="0"; the R value is always "0".
                result = "/P=\"" + printerNameKey + "\" /T=\"" + trayId + "\" /R=\"0\"";
            }

            return result;
        }
        #endregion
    }
}
