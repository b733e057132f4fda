/*
 * Collects program paths recorded in the registry, then kills every running process whose name
 * matches one of those files and waits for it to exit. Most methods gather paths for every company
 * that a registered device belongs to, reading the 32-bit registry view. The help and launcher
 * methods look only at the company in the selected device's config. No state is shared between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using SetupCommonLib;
using UiInfoLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// Ends the installed programs that may be running, so their installers can replace the files.
    /// A program is found by its recorded install path (SOFTWARE\&lt;company&gt;\&lt;feature&gt;
    /// Path): of the selected device's company, or of every company a registered device
    /// (SOFTWARE\Brother\BrMfInfo) belongs to. Each process named like the program's file is
    /// killed.
    /// </summary>
    public static class CloseApplication
    {
        public static void CloseControlCente4()
        {
            // ControlCenter4 is recorded under two feature keys, and both are closed.
            CloseAll(InstalledPaths("ControlCenter4.mfp", "ControlCenter4.ds"));
        }

        public static void CloseStaturMonitor()
        {
            CloseAll(InstalledPaths("StatusMonitor"));
        }

        public static void CloseStaturMonitorDS()
        {
            CloseAll(InstalledPaths("StatusMonitorDS"));
        }

        public static void CloseBrotherHelp(UiSelectedParameter uiParam)
        {
            CloseInstalled(uiParam, "BrotherHelp");
        }

        public static void CloseBrLauncer(UiSelectedParameter uiParam)
        {
            CloseInstalled(uiParam, "BrLauncher");
        }

        public static void CloseSoftwareUpdateNotification()
        {
            CloseAll(InstalledPaths("SoftwareUpdateNotification"));
        }

        /// <summary>The monitors' service runs from their folders: every program there is ended.</summary>
        public static void CloseStatusMonitorService()
        {
            List<string> programs = new List<string>();
            foreach (string path in InstalledPaths("StatusMonitor", "StatusMonitorDS"))
            {
                string folder = Path.GetDirectoryName(path);
                if (Directory.Exists(folder))
                {
                    // Only the folder's top level is searched. Each executable found there is then
                    // closed as its own program.
                    programs.AddRange(Directory.GetFiles(folder, "*.exe"));
                }
            }
            CloseAll(programs);
        }

        private static void CloseInstalled(UiSelectedParameter uiParam, string featureKey)
        {
            ConfigFileInfo config = new ConfigFileInfo();
            config.AddUiSelectedParameterInfo(uiParam);
            // A path that is not registered comes back null, and CloseAll skips it.
            CloseAll(new[] { new InstalledInformationRegistry().GetFeatureInstalledPath(config["Series", "Company"], featureKey, "Path") });
        }

        private static List<string> InstalledPaths(params string[] featureKeys)
        {
            List<string> paths = new List<string>();
            BrMfInfoRegistry brMfInfo = new BrMfInfoRegistry();
            InstalledInformationRegistry installed = new InstalledInformationRegistry();
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey devices = baseKey.OpenSubKey(BrMfInfoRegistry.BRMFINFO_REGKEY))
            {
                // Without a BrMfInfo key there are no devices, so the list stays empty. A device
                // with no recorded company adds nothing.
                foreach (string modelIFKey in devices == null ? new string[0] : devices.GetSubKeyNames())
                {
                    string company = brMfInfo.GetBrMfInfoValue(modelIFKey, "Company");
                    foreach (string featureKey in string.IsNullOrEmpty(company) ? new string[0] : featureKeys)
                    {
                        // Several devices of the same company add the same path again, and
                        // unregistered features add null. CloseAll skips null and empty paths, and
                        // a repeated path only looks up the same name again.
                        paths.Add(installed.GetFeatureInstalledPath(company, featureKey, "Path"));
                    }
                }
            }
            return paths;
        }

        private static void CloseAll(IEnumerable<string> programPaths)
        {
            foreach (string programPath in programPaths)
            {
                if (string.IsNullOrEmpty(programPath))
                {
                    continue;
                }
                // Processes are matched by name alone. For example, a path ending in App.exe ends
                // every process named App, whatever folder it runs from.
                foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(programPath)))
                {
                    try
                    {
                        InstUI.ExportLog.ExportLogManager.WriteLog("      CloseApplication: " + programPath + " (" + process.Id + ")");
                        process.Kill();
                        // Waiting up to ten seconds gives the process time to exit and release its
                        // files before the installer replaces them.
                        process.WaitForExit(10000);
                    }
                    catch (Exception ex)
                    {
                        // Already ended or not ours to end; the install goes on.
                        InstUI.ExportLog.ExportLogManager.WriteLog("      CloseApplication: " + programPath + " --> " + ex.Message);
                    }
                    finally
                    {
                        // Each Process object from the lookup is disposed whether or not the kill
                        // worked.
                        process.Dispose();
                    }
                }
            }
        }
    }
}
