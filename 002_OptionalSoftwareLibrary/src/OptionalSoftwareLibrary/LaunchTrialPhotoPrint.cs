/*
 * Finds and starts a bundled photo print trial for the selected device. GetFilePath gates on two
 * config flags and picks the executable for the OS bitness. IsSpec only tests that this path
 * exists, and Run starts it through LaunchCommon.ProcessRun with printer, tray and a fixed third
 * option built from the device's registry and config data.
 */
using System;
using System.IO;
using System.Reflection;
using InstUI.ExportLog;
using SoftwareInstallLib;
using SetupCommonLib;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchTrialPhotoPrint
    {
        /// <summary>
        /// 体験版を起動するための対象かどうか判定します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool IsSpec(UiSelectedParameter uiParam)
        {
            bool retval = false;

            if (File.Exists(GetFilePath(uiParam)))
            {
                retval = true;
            }

            return retval;
        }

        /// <summary>
        /// 体験版を起動します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            string filePath = GetFilePath(uiParam);
            // The path is resolved again here, so Run returns false on its own when the trial is
            // absent.
            if (File.Exists(filePath))
            {
                string commandLine = GetCommandLine(uiParam);
                // With no printer name GetCommandLine returns null; it is replaced by an empty
                // string so ProcessRun starts the trial without arguments.
                if (string.IsNullOrEmpty(commandLine))
                {
                    commandLine = string.Empty;
                }
                retval = LaunchCommon.ProcessRun(filePath, commandLine);
            }

            return retval;
        }

        /// <summary>
        /// 起動対象の体験版へのパスを返します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        private static string GetFilePath(UiSelectedParameter uiParam)
        {
            string filePath = null;

            // Both the Model and LangCondition entries for TrialPhotoPrint must equal "1";
            // otherwise the method returns null and IsSpec yields false, since File.Exists(null)
            // is false.
            if (string.Equals(
                LaunchCommon.GetConfigFileData(uiParam, "Model",
                    "TrialPhotoPrint"), "1",
                StringComparison.OrdinalIgnoreCase)
                && string.Equals(
                LaunchCommon.GetConfigFileData(uiParam, "LangCondition",
                    "TrialPhotoPrint"), "1",
                StringComparison.OrdinalIgnoreCase))
            {
                string bitDir;
                // The folder follows OS bitness, not process bitness: a 32-bit process on 64-bit
                // Windows still gets SupportModules\Tpp\64\BrTppMain.exe.
                if (Environment.Is64BitOperatingSystem)
                {
                    bitDir = "64";
                }
                else
                {
                    bitDir = "32";
                }

                string dirPath = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "SupportModules", "Tpp");

                if (Directory.Exists(dirPath))
                {
                    string fileName = "BrTppMain.exe";

                    string absolutePath = Path.Combine(dirPath, bitDir, fileName);
                    if (File.Exists(absolutePath))
                    {
                        filePath = absolutePath;
                    }
                }
            }

            return filePath;
        }

        /// <summary>
        /// 体験版に渡すコマンドを返します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        private static string GetCommandLine(UiSelectedParameter uiParam)
        {
            string command = null;

            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            // The printer name is looked up under the device's modelIFKey; without it no command
            // is built.
            string printerName = brMfInfoRegistry.GetBrMfInfoValue(uiParam.modelIFKey,
                "PrinterName");
            if (!string.IsNullOrEmpty(printerName))
            {
                string trayPaperNumber = LaunchCommon.GetConfigFileData(uiParam,
                    "Model",
                    "PhotoTray");
                // A missing PhotoTray entry defaults to tray 0; e.g. printer P1 with tray 2 gives
                // /P="P1" /T="2" /R="0".
                if (string.IsNullOrEmpty(trayPaperNumber))
                {
                    trayPaperNumber = "0";
                }

                command = "/P=\"" + printerName + "\"" + " /T=\"" + trayPaperNumber + "\" /R=\"0\"";
            }

            return command;
        }
    }
}
