/*
 * Installs, detects, launches and checks updates for the iPrint&Scan application. Install uses
 * GetInstallType to choose between a download installer named in the config's FilePath section and
 * a bundled local installer, then runs the chosen one and waits for it. The installed state and
 * the launch path both come from the application's Path value in the local-machine registry. Run
 * passes that path to LaunchCommon.AutoRunAsUser, optionally with device arguments.
 * CheckUpdateExists takes the higher of the installed and local-installer file versions and
 * queries the update server through UpdateChecker. It returns an empty UpdateInformation when
 * nothing is installed or the query fails.
 */
using Brooklyn.AppDevKit.UpdateCheck;
using Brooklyn.AppDevKit.UpdateCheck.Communication;
using Brooklyn.AppDevKit.UpdateCheck.Communication.Proxy;
using Brooklyn.AppDevKit.UpdateCheck.Enviroment;
using Brooklyn.AppDevKit.UpdateCheck.Models;
using Brooklyn.AppDevKit.UpdateCheck.Models.Applications;
using SetupCommonLib;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// iPrint&Scan
    /// </summary>
    public class iPrintAndScan
    {
        #region const Value
        /// <summary>
        /// Sent as the application ID along with the current version; CheckUpdateExists picks one
        /// of the two model IDs below by the OS major version.
        /// </summary>
        private const string serverAppID = "IPSW";
        private const string serverModelIDforBeforeWin10 = "IPSWV1";
        private const string serverModelIDforWin10orLater = "IPSWV2";

        // WebInspect registry refer
        private const string modeRegistryName = "InspectMode";

        // dynamic update flag registry refer
        private const string updaterDirName = "Updater";
        private const string updaterExeName = "iPSUpdater.exe";

        /// <summary>
        /// Install acts only on DownloadInstall and LocalInstall; for any other value it returns
        /// false without running anything.
        /// </summary>
        private enum InstallType
        {
            Undefined = 0,
            DownloadInstall = 1,
            LocalInstall = 2,
        }
        #endregion

        #region public method
        /// <summary>
        /// Installing the iPrint&Scan.
        /// </summary>
        /// <param name="uiParam">UiParameter</param>
        /// <param name="createShortcut">create shortcut</param>
        public static bool Install(UiSelectedParameter uiParam, bool createShortcut, string pathKey)
        {
            bool result = false;

            // A requested ipsUpdate or a missing local installer always leads to the download
            // installer, even when a local one exists.
            InstallType installType = GetInstallType(uiParam);
            if (installType == InstallType.DownloadInstall)
            {
                var configFileInfo = new SetupCommonLib.ConfigFileInfo();
                configFileInfo.AddUiSelectedParameterInfo(uiParam);

                // pathKey selects which FilePath entry names the download installer; its relative
                // path is resolved against the running assembly's folder.
                string filePath = configFileInfo["FilePath", pathKey];
                string Path = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                    filePath);
                // Example: with createShortcut true and langID 1041, the arguments are -c
                // "Integrated" -s "ALL" -l "0x0411", because langID is written as four lowercase
                // hex digits.
                if (System.IO.File.Exists(Path))
                {
                    // Initialize arguments
                    string args = "-c \"Integrated\" "
                                + "-s " + (createShortcut ? "\"ALL\"" : "\"StartMenuOnly\"") + " "
                                + "-l \"0x" + uiParam.langID.ToString("x4") + "\"";

                    System.Diagnostics.Process Launcher = null;
                    try
                    {
                        Launcher = System.Diagnostics.Process.Start(Path, args);
                        Launcher.WaitForExit();
                        // Reached only after the installer exits; an exception from starting or
                        // waiting is swallowed and leaves the result false.
                        result = true;
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (Launcher != null)
                        {
                            // Logged only when a process was started, and read before Close
                            // releases the process object.
                            InstUI.ExportLog.ExportLogManager.WriteLog("DownloaderExitCode : " + Launcher.ExitCode);
                            Launcher.Close();
                        }
                    }
                }
            }
            else if (installType == InstallType.LocalInstall)
            {
                // GetLocalInstaller returns an empty string when the configured installer file is
                // missing, and the check below then skips the launch.
                string Path = GetLocalInstaller(uiParam);

                if (!string.IsNullOrEmpty(GetLocalInstaller(uiParam)))
                {
                    System.Diagnostics.Process Launcher = null;
                    try
                    {
                        // Example: with createShortcut false the command line is -q -norestart
                        // CreateDesktopShortcut=0.
                        Launcher = System.Diagnostics.Process.Start(Path,
                            "-q " +
                            "-norestart " +
                            "CreateDesktopShortcut=" + (createShortcut ? "1" : "0")
                            );
                        Launcher.WaitForExit();
                        result = true;
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (Launcher != null)
                        {
                            Launcher.Close();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Check installed or not
        /// </summary>
        /// <returns></returns>
        public static bool IsInstalled()
        {
            // retrieve Currently executing iPrint&Scan path
            return !string.IsNullOrEmpty(GetInstallPath());
        }

        /// <summary>
        /// Get iPrint&Scan install path
        /// </summary>
        /// <returns></returns>
        public static string GetInstallPath()
        {
            // retrieve Currently executing iPrint&Scan path
            return SetupCommonLib.HandleRegistry.GetLocalMachineRegistryValue<string>(
                                @"SOFTWARE\Brother\iPrint&Scan", "Path");
        }
        
        /// <summary>
        /// Start iPrint&Scan
        /// </summary>
        public static bool Run()
        {
            // With a null command, AutoRunAsUser passes the helper only the quoted install path
            // and a trailing space. A null or missing install path makes it return false.
            return LaunchCommon.AutoRunAsUser(GetInstallPath(), null);
        }

        /// <summary>
        /// Start iPrint&Scan
        /// </summary>        
        /// <param name="uiParam">UiSelectedParameter</param>
        public static bool Run(UiSelectedParameter uiParam)
        {
            // Example: a USB device "ModelX" gives dummy --currentdevice "ModelX" --interface usb,
            // with the literal "dummy" as the first token.
            StringBuilder arg = new StringBuilder();
            
            // current device
            arg.Append("dummy ");
            arg.Append("--currentdevice \"" + uiParam.deviceInfo.modelName + "\"");

            // Any interface other than USB counts as network. The IP address and node name are
            // each appended only when non-empty, and they are not quoted.
            if (uiParam.Interface == SetupCommonLib.SetupInterface.USB)
            {
                arg.Append(" --interface usb");
            }
            else
            {
                arg.Append(" --interface net");
                if (!string.IsNullOrEmpty(uiParam.deviceInfo.ipAddress))
                {
                    arg.Append(" --ipaddress " + uiParam.deviceInfo.ipAddress);
                }
                if (!string.IsNullOrEmpty(uiParam.deviceInfo.nodeName))
                {
                    arg.Append(" --nodename " + uiParam.deviceInfo.nodeName);
                }
            }

            InstUI.ExportLog.ExportLogManager.WriteLog("iPrint & Scan RunArgument : " + arg.ToString());

            // AutoRunAsUser quotes the install path and appends this argument string after a
            // space.
            return LaunchCommon.AutoRunAsUser(GetInstallPath(), arg.ToString());
        }

        /// <summary>
        ///  Check Support or not
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>true : support. false : un support.</returns>
        public static bool IsSupported(UiSelectedParameter uiParam)
        {
            bool result = false;
            var configFileInfo = new SetupCommonLib.ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);
            
            string key;
            // Network or USB is chosen here by the presence of an IP address or node name, not by
            // uiParam.Interface as Run does.
            if(!string.IsNullOrEmpty(uiParam.deviceInfo.ipAddress) || !string.IsNullOrEmpty(uiParam.deviceInfo.nodeName))
            {
                // NetWork : L, USB : U
                key = "FeatureL";
            }
            else
            {
                key = "FeatureU";
            }
            // Supported unless both entries equal exactly "0"; any other value, including an empty
            // one, counts as supported.
            if (!string.Equals(configFileInfo[key, "iPrint&Scan"], "0") || !string.Equals(configFileInfo[key, "iPrint&ScanWithoutShortCut"], "0"))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// Get Local Installer Path
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>Path</returns>
        public static string GetLocalInstaller(UiInfoLib.UiSelectedParameter uiParam)
        {
            string localInstallPath = string.Empty;

            var configFileInfo = new SetupCommonLib.ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);

            // The configured relative path is combined with the assembly folder, and the result
            // stays empty unless that file exists.
            string filePath = configFileInfo["FilePath", "iPrint&ScanInstaller"];
            string Path = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                filePath);
            if (System.IO.File.Exists(Path))
            {
                localInstallPath = Path;
            }

            return localInstallPath;
        }

        /// <summary>
        /// Check Update
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns></returns>
        public async static Task<Brooklyn.AppDevKit.UpdateCheck.Models.UpdateInformation> CheckUpdateExists(UiSelectedParameter uiParam)
        {
            ApplicationsUpdateInformation apiResponseBody = null;

            // GetCurrentVertion returns empty only when neither an installed copy nor a local
            // installer exists, and the check below then returns before any request is made.
            string verstion = GetCurrentVertion(uiParam);
            InstUI.ExportLog.ExportLogManager.WriteLog("iPS Version : " + verstion);

            // not installed.
            if (String.IsNullOrEmpty(verstion))
            {
                return new UpdateInformation();
            }

            // get server model ID
            string serverModelID = Environment.OSVersion.Version.Major < 10 ? serverModelIDforBeforeWin10 : serverModelIDforWin10orLater;
            InstUI.ExportLog.ExportLogManager.WriteLog("ModelID : " + serverModelID);

            ApplicationVersion maintenance
                = new ApplicationVersion(serverAppID, verstion);

            // lang
            string lcid = CultureInfo.CurrentCulture.LCID.ToString("x4");

            // Web request parameter
            var pArguments = new ApplicationsInformation(serverModelID, "NotUsed", lcid, maintenance: maintenance);

            UpdateChecker _checker = new UpdateChecker();

            // The request runs on a thread-pool task. Any exception inside it leaves
            // apiResponseBody null, so a network or server failure ends in an empty
            // UpdateInformation rather than an exception.
            await Task.Run(async () =>
            {
                try
                {
                    apiResponseBody = await _checker.CheckUpdatesForUpdateFileAsnyc
                                                    (
                                                     pArguments,
                                                     new OSEnviroment(),
                                                     WebProxyCreater.CreateDefault(),
                                                     GetAccessMode()
                                                    ).ConfigureAwait(false);
                }
                catch
                {
                    apiResponseBody = null;
                }
            }).ConfigureAwait(false);

            // Only the first update-check result is returned; any others are ignored.
            if ((apiResponseBody != null) && (apiResponseBody.UpdateCheckResults.Count > 0))
            {
                return apiResponseBody.UpdateCheckResults[0].Value;
            }

            return new UpdateInformation();
        }

        /// <summary>
        /// Get iPrint&Scan Vertion
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>verstion</returns>
        public static string GetCurrentVertion(UiSelectedParameter uiParam)
        {
            // Empty is returned only when both sources are missing.
            if (!IsInstalled() && String.IsNullOrEmpty(GetLocalInstaller(uiParam)))
            {
                return string.Empty;
            }

            Version installedFileVersion = GetFlieVestion(GetInstallPath());
            Version localFileVersion = GetFlieVestion(GetLocalInstaller(uiParam));

            // if get information failed, set zero version.
            if (installedFileVersion > localFileVersion)
            {
                return installedFileVersion.ToString();
            }

            return localFileVersion.ToString();
        }
        #endregion

        #region private method

        private static InstallType GetInstallType(UiSelectedParameter uiParam)
        {
            // ipsUpdate is checked first, so it forces a download install even when a local
            // installer is present.
            string localInstaller = GetLocalInstaller(uiParam);

            // dynamic update download only.
            if ((uiParam.ipsUpdate) || (String.IsNullOrEmpty(localInstaller)))
            {
                return InstallType.DownloadInstall;
            }

            // Check local install package.
            if (!String.IsNullOrEmpty(GetLocalInstaller(uiParam)))
            {
                return InstallType.LocalInstall;
            }

            return InstallType.Undefined;
        }

        /// <summary>
        /// Get Exe file Version
        /// </summary>
        /// <param name="path">file path</param>
        /// <returns>file version</returns>
        private static Version GetFlieVestion(string path)
        {
            if (File.Exists(path))
            {
                return new Version(FileVersionInfo.GetVersionInfo(path).FileVersion);
            }
            else
            {
                return new Version("0.0.0.0");
            }
        }

        /// <summary>
        /// Get accsess mode
        /// </summary>
        /// <returns>access mode</returns>
        private static InspectMode GetAccessMode()
        {
            try
            {
                // A stored value of 1 selects WebInspect; any other value, or a failed read caught
                // below, selects Normal.
                int accessMode = HandleRegistry.GetLocalMachineRegistryValue<int>(@"SOFTWARE\Brother\iPrint&Scan", modeRegistryName);

                if (accessMode == 1)
                {
                    return InspectMode.WebInspect;
                }
            }
            catch
            {

            }

            return InspectMode.Normal;
        }

        #endregion
    }
}
