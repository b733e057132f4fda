using System;
using System.Diagnostics;
using System.IO;
using InstUI.ExportLog;

namespace InstUI.SoftwareInstallLibrary
{
    /// <summary>
    /// Puts driver packages into the Windows driver store ahead of the device connection, so that
    /// Plug and Play finds them when the USB device is plugged in.
    /// </summary>
    public static class PnPDriver
    {
        /// <summary>
        /// Adds every .inf file under the folder, subfolders included, with pnputil /add-driver.
        /// A package that pnputil refuses is logged and the next one is tried; failing to start
        /// pnputil throws.
        /// </summary>
        public static void StoreDrivers(string folder)
        {
            // A 32-bit process on 64-bit Windows reaches the real System32 only through Sysnative.
            string systemFolder = (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative")
                : Environment.SystemDirectory;
            string pnputil = Path.Combine(systemFolder, "pnputil.exe");

            foreach (string infPath in Directory.GetFiles(folder, "*.inf", SearchOption.AllDirectories))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(pnputil, "/add-driver \"" + infPath + "\"");
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    ExportLogManager.WriteLog("StoreDriver " + infPath + " Result:" + process.ExitCode.ToString());
                }
            }
        }
    }
}
