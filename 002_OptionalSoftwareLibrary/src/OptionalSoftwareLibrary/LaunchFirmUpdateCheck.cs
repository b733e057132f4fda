/*
 * Starts a bundled firmware update check tool for the device's printer, but only when no status
 * monitor executable is registered and present for the device.
 */
using System.IO;
using System.Reflection;
using SoftwareInstallLib;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchFirmUpdateCheck
    {
        /// <summary>
        /// PCからファームウェア更新確認ツールを起動します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            // The tool runs only if GetFilePath finds no existing status monitor executable.
            if (string.IsNullOrEmpty(GetFilePath(uiParam)))
            {
                string filePath = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "SupportModules", "FirmupdateCheckToolForInstaller", "SoftwareUpdateCheckLightTool.exe");

                if (File.Exists(filePath))
                {
                    BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
                    string printerName = brMfInfoRegistry.GetBrMfInfoValue(uiParam.modelIFKey,
                        "PrinterName");

                    if (!string.IsNullOrEmpty(printerName))
                    {
                        // quoteCheck is false, so ProcessRun passes the arguments as built, e.g.
                        // printer P1 gives -P "P1"; without a printer name nothing starts.
                        string commandLine = "-P \"" + printerName + "\"";

                        retval = LaunchCommon.ProcessRun(filePath, commandLine, false);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Same StatusMonitorPath lookup as LaunchStatusMonitor: the existing path or null.
        /// </summary>
        private static string GetFilePath(UiSelectedParameter uiParam)
        {
            string filePath = null;

            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            string absolutePath = brMfInfoRegistry.GetBrMfInfoValue(uiParam.modelIFKey,
                "StatusMonitorPath");

            if (File.Exists(absolutePath))
            {
                filePath = absolutePath;
            }

            return filePath;
        }
    }
}
