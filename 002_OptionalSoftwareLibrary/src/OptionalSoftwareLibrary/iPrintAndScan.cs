/*
 * Installs, detects, launches and update-checks the mobile print and scan app. Install asks
 * GetInstallType whether to run a downloader named by a config key or a locally bundled installer,
 * and each branch builds its own argument format. Installation state and the launch path both come
 * from one registry Path value, which Run hands to LaunchCommon's user-mode launcher.
 * CheckUpdateExists takes the higher of the installed and bundled file versions from
 * GetCurrentVertion, then queries the update service with an OS-dependent model id and the current
 * culture's LCID.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using InstUI.ExportLog;
using SoftwareInstallLib;
using SetupCommonLib;
using UiInfoLib;
using Brooklyn.AppDevKit.UpdateCheck;
using Brooklyn.AppDevKit.UpdateCheck.Communication;
using System.Globalization;
using Brooklyn.AppDevKit.UpdateCheck.Communication.Proxy;
using Brooklyn.AppDevKit.UpdateCheck.Enviroment;
using Brooklyn.AppDevKit.UpdateCheck.Interfaces;
using Brooklyn.AppDevKit.UpdateCheck.Models;
using Brooklyn.AppDevKit.UpdateCheck.Models.Applications;

namespace OptionalSoftwareLibrary
{
    public class iPrintAndScan
    {
        private enum InstallType
        {
            Undefined = 0,
            DownloadInstall = 1,
            LocalInstall = 2
        }
        private const string serverAppID = "IPSW";
        /// <summary>
        /// Update-service model ids: V1 is used when the OS major version is below 10, V2
        /// otherwise.
        /// </summary>
        private const string serverModelIDforBeforeWin10 = "IPSWV1";
        private const string serverModelIDforWin10orLater = "IPSWV2";

        /// <summary>
        /// Registry value name read by GetAccessMode to choose the update-check mode.
        /// </summary>
        private const string modeRegistryName = "InspectMode";
        private const string updaterDirName = "Updater";
        private const string updaterExeName = "iPSUpdater.exe";

        /// <summary>
        /// iPrintAndScanのインストーラーを起動します。
        /// </summary>
        public static bool Install(UiSelectedParameter uiParam, bool createShortcut, string pathKey)
        {
            // Returns true only when an installer was started and waited for without an exception;
            // the downloader's exit code is logged but does not change the result.
            bool result = false;

            var installType = GetInstallType(uiParam);
            if (installType == InstallType.DownloadInstall)
            {
                ConfigFileInfo configFileInfo = new ConfigFileInfo();
                configFileInfo.AddUiSelectedParameterInfo(uiParam);

                // pathKey selects which FilePath entry names the downloader, so callers can point
                // at different downloader files.
                string relativePath = configFileInfo["FilePath", pathKey];
                string filePath = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    relativePath);

                if (File.Exists(filePath))
                {
                    // Example: createShortcut true and langID 1033 give -c "Integrated" -s "ALL"
                    // -l "0x0409"; the id is written as four lowercase hex digits.
                    string argument = $"-c \"Integrated\" -s "
                        + (createShortcut ? "\"ALL\"" : "\"StartMenuOnly\"")
                        + $" -l \"0x{uiParam.langID.ToString("x4")}\"";

                    Process p = null;
                    try
                    {
                        p = Process.Start(filePath, argument);
                        p.WaitForExit();
                        result = true;
                    }
                    catch
                    {
                        //例外は呼出し元には送らない。
                    }
                    finally
                    {
                        if (p != null)
                        {
                          // Logs the downloader's exit code before Close releases the handle.
                          ExportLogManager.WriteLog("DownloaderExitCode : " + p.ExitCode.ToString());
                          p.Close();
                        }
                    }
                }
            }
            else if (installType == InstallType.LocalInstall)
            {
                // Local path: the bundled installer runs quietly without restart, with
                // CreateDesktopShortcut set to 1 or 0 from createShortcut.
                var iPsInstallerPath = GetLocalInstaller(uiParam);
                if (!string.IsNullOrEmpty(GetLocalInstaller(uiParam)))
                {
                    string argument =
                        $"-q -norestart CreateDesktopShortcut={(createShortcut ? "1" : "0")}";

                    Process p = null;
                    try
                    {
                        p = Process.Start(iPsInstallerPath, argument);
                        p.WaitForExit();
                        result = true;
                    }
                    catch
                    {
                        //例外は呼出し元には送らない。
                    }
                    finally
                    {
                        if (p != null)
                        {
                            p.Close();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// インストールされているか判定します。
        /// </summary>
        /// <returns></returns>
        public static bool IsInstalled()
        {
            // Installed means the registry Path value is non-empty; the file it names is not
            // checked here.
            return !string.IsNullOrEmpty(GetInstallPath());
        }

        /// <summary>
        /// インストール先のパスを取得します。
        /// </summary>
        /// <returns></returns>
        public static string GetInstallPath() {
            return HandleRegistry.GetLocalMachineRegistryValue<string>(@"SOFTWARE\Brother\iPrint&Scan", "Path");
        }

        /// <summary>
        /// インストール済みのiPrintAndScanを起動します。
        /// </summary>
        public static bool Run()
        {
            // Launches the installed app with no extra arguments through the helper, which returns
            // false when the path does not exist.
            return LaunchCommon.AutoRunAsUser(GetInstallPath(), null);
        }

        /// <summary>
        /// デバイスの状態を引数としてiPrintAndScanを起動します。
        /// </summary>
        public static bool Run(UiSelectedParameter uiParam)
        {
            StringBuilder argument = new StringBuilder();
            // A fixed first token precedes the options; the model name is quoted, while address
            // and node name are appended unquoted.
            argument.Append("dummy ");
            argument.Append("--currentdevice \"" + uiParam.deviceInfo.modelName + "\"");
            // Interface 1 is treated as USB; any other value builds a network launch that adds the
            // address and node name only when they are known.
            if (uiParam.Interface == UiSelectedParameterConstants.USB_INTERFACE)
            {
                argument.Append(" --interface usb");
            }
            else
            {
                argument.Append(" --interface net");
                if (!string.IsNullOrEmpty(uiParam.deviceInfo.ipAddress))
                {
                    argument.Append(" --ipaddress " + uiParam.deviceInfo.ipAddress);
                }
                if (!string.IsNullOrEmpty(uiParam.deviceInfo.nodeName))
                {
                    argument.Append(" --nodename " + uiParam.deviceInfo.nodeName);
                }
            }

            ExportLogManager.WriteLog("iPrint & Scan RunArgument : " + argument.ToString());

            return LaunchCommon.AutoRunAsUser(GetInstallPath(), argument.ToString());
        }

        /// <summary>
        /// 設定ファイルからiPrintAndScanのインストールに対応しているか読み込み、判定します。
        /// </summary>
        /// <returns></returns>
        public static bool IsSupported(UiSelectedParameter uiParam)
        {
            bool result = false;
            ConfigFileInfo configFileInfo = new ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);

            // A device with neither an address nor a node name reads the FeatureU section,
            // otherwise FeatureL.
            string featureId = 
                string.IsNullOrEmpty(uiParam.deviceInfo.ipAddress)
                && string.IsNullOrEmpty(uiParam.deviceInfo.nodeName) 
                    ? "FeatureU"
                    : "FeatureL";

            string iPsStatus = configFileInfo[featureId, "iPrint&Scan"];
            string iPsAutoShutdownStatus =
                configFileInfo[featureId, "iPrint&ScanWithoutShortCut"];
            // Support means any non-empty value of the two keys is not exactly "0": "0" and "1"
            // give true, "0" and "0" give false, and both missing give false.
            if (!string.IsNullOrEmpty(iPsStatus)
                && !string.IsNullOrEmpty(iPsAutoShutdownStatus))
            {
                result =
                    !string.Equals(iPsStatus, "0")
                    || !string.Equals(iPsAutoShutdownStatus, "0");
            }
            else if (!string.IsNullOrEmpty(iPsStatus))
            {
                result = !string.Equals(iPsStatus, "0");
            }
            else if (!string.IsNullOrEmpty(iPsAutoShutdownStatus))
            {
                result = !string.Equals(iPsAutoShutdownStatus, "0");
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// ローカルにダウンロードしてあるiPrintAndScanのインストーラーのパスを返します。
        /// </summary>
        /// <returns></returns>
        public static string GetLocalInstaller(UiSelectedParameter uiParam)
        {
            // Returns the absolute bundled installer path, or an empty string when the file is
            // absent, which GetInstallType and GetCurrentVertion test with IsNullOrEmpty.
            string result = string.Empty;
            ConfigFileInfo configFileInfo = new ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);

            string relativePath = configFileInfo["FilePath", "iPrint&ScanInstaller"];
            string absolutePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                relativePath);

            if (File.Exists(absolutePath))
            {
                result = absolutePath;
            }

            return result;
        }

        /// <summary>
        /// ユーザーU2で選択するインストール先を取得します。
        /// </summary>
        /// <returns></returns>
        private static InstallType GetInstallType(UiSelectedParameter uiParam)
        {
            string localInstPath = GetLocalInstaller(uiParam);
            // The update flag forces the downloader even when a bundled installer exists; without
            // the flag a bundled installer is preferred.
            if (uiParam.ipsUpdate || string.IsNullOrEmpty(localInstPath))
            {
                return InstallType.DownloadInstall;
            }
            else if (!string.IsNullOrEmpty(GetLocalInstaller(uiParam)))
            {
                return InstallType.LocalInstall;
            }
            else
            {
                return InstallType.Undefined;
            }
        }

        /// <summary>
        /// 更新ファイルがサーバーに存在するか判定します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static async Task<UpdateInformation> CheckUpdateExists(UiSelectedParameter uiParam) {
            var curVer = GetCurrentVertion(uiParam);
            ExportLogManager.WriteLog("iPS Version : " + curVer);
            // Neither installed nor bundled: returns an empty UpdateInformation without contacting
            // the service.
            if (string.IsNullOrEmpty(curVer)) { return new UpdateInformation(); }

            // True when the major version is below 10, which selects the V1 model id; 10 or above
            // selects V2.
            var isBeforeWin10 = Environment.OSVersion.Version.Major < 10;
            var serverModelID = isBeforeWin10 ? serverModelIDforBeforeWin10 : serverModelIDforWin10orLater;
            ExportLogManager.WriteLog("ModelID : " + serverModelID);
            var appVer = new ApplicationVersion(serverAppID, curVer);
            // The LCID is written as four lowercase hex digits, e.g. 1041 becomes 0411.
            var lcId = CultureInfo.CurrentCulture.LCID.ToString("x4");
            var info = new ApplicationsInformation(serverModelID, "NotUsed", lcId, appVer);

            var checker = new UpdateChecker();
            ApplicationsUpdateInformation result = null;
            // The check runs on a thread-pool task; any exception there leaves result null, so the
            // method returns an empty UpdateInformation instead of throwing.
            await Task.Run(async () =>
            {
                try
                {
                    result = await checker
                        .CheckUpdatesForUpdateFileAsnyc(
                            information: info,
                            environment: new OSEnviroment(),
                            webProxy: WebProxyCreater.CreateDefault(),
                            mode: GetAccessMode())
                        .ConfigureAwait(false);
                }
                catch
                {
                    result = null;
                }
            })
            .ConfigureAwait(false);

            // Only the first update-check result is returned.
            if (result != null && result.UpdateCheckResults.Count > 0)
            {
                return result.UpdateCheckResults[0].Value;
            }
            else
            {
                return new UpdateInformation();
            }
        }

        /// <summary>
        /// U2依存で取得できる現在適用可能なバージョンを返します。
        /// </summary>
        public static string GetCurrentVertion(UiSelectedParameter uiParam) {
          // Returns empty only when the app is neither installed nor bundled.
          if (!IsInstalled() && string.IsNullOrEmpty(GetLocalInstaller(uiParam)))
          {
            return string.Empty;
          }

          var installedFileVersion = GetFlieVestion(GetInstallPath());
          var localFileVersion = GetFlieVestion(GetLocalInstaller(uiParam));
          return (installedFileVersion > localFileVersion) ? installedFileVersion.ToString() : localFileVersion.ToString();
        }

        private static Version GetFlieVestion(string path)
        {
          // A file whose FileVersion string cannot be parsed makes the Version constructor throw
          // to the caller.
          return File.Exists(path)
              ? new Version(FileVersionInfo.GetVersionInfo(path).FileVersion)
              : new Version("0.0.0.0");
        }

        private static InspectMode GetAccessMode()
        {
          try
          {
            // Value 1 selects Debug; any other value, or any exception while reading, gives
            // Operation.
            if (HandleRegistry.GetLocalMachineRegistryValue<int>(
              @"SOFTWARE\Brother\iPrint&Scan", modeRegistryName) == 1)
            {
              return InspectMode.Debug;
            }
          }
          catch
          {
          }

          return InspectMode.Operation;
        }
    }
}
