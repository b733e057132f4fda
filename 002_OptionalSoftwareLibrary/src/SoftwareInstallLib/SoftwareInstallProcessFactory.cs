/*
 * Maps a feature name to an install-process object and runs that feature's setup for the selected
 * device, with one shared selected-parameter object passed to every process. Create picks the
 * concrete class. Each Install reads model and series values from layered .dat config files and
 * then does one of three things: runs a Windows Installer package, runs a PowerShell script, or
 * asks the device library to re-enumerate a connected device. Results follow the convention
 * MsiInstall logs: 0 success, 10 skip, 20 failure. Outcomes go to the registry as a per-model
 * installed flag for each feature, paths and flags for companion apps, and application-update
 * counts. Some steps read installed flags that earlier steps wrote, so the order in which features
 * run matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

using InstUI.SoftwareInstallLibrary;
using InstUI.ViewModel;
using ExportLog = InstUI.ExportLog;
using ViewModel = InstUI.ViewModel;

namespace SoftwareInstallLib
{
    /// <summary>
    /// Holds the selected parameters given at construction and hands that same object to every
    /// process Create builds. All nested process classes derive from the abstract base defined
    /// inside it.
    /// </summary>
    public class SoftwareInstallProcessFactory
    {
        /// <summary>
        /// Passed unchanged into each process constructor by Create. The factory itself never reads
        /// any of its members.
        /// </summary>
        private UiInfoLib.UiSelectedParameter FUiParam;

        public SoftwareInstallProcessFactory(UiInfoLib.UiSelectedParameter uiParam)
        {
            FUiParam = uiParam;
        }


        /// <summary>
        /// Base for every install step. Subclasses set the protected FUiParam in their constructors
        /// and implement Install, using these helpers to run MSI packages, read config values, look
        /// up installed paths and build log paths. The 0/10/20 result convention comes from
        /// MsiInstall, and callers test only for 20 to detect failure.
        /// </summary>
        public abstract class AbstractSoftwareInstallProcess
        {
            /// <summary>
            /// Windows Installer return codes that MsiInstall maps to success. 3010 means success
            /// with a restart required; it is treated the same as plain success, so a pending
            /// restart does not mark the feature as failed.
            /// </summary>
            private static class InConstants
            {
                public const int ERROR_SUCCESS = 0;
                public const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;
                
            }

            /// <summary>
            /// Decision codes passed from the choosing helpers into MsiInstall. normal runs a fresh
            /// install, reinstall upgrades from the package file, and installskip runs nothing and
            /// yields 10.
            /// </summary>
            private static class MsiInstallPattern
            {
                public const int normal = 0;
                public const int reinstall = 1;
                public const int installskip = 2;
            }

            /// <summary>
            /// Runs one feature's setup and returns its result code. Callers compare against 20 to
            /// tell failure from success or skip, so any non-20 value counts as installed.
            /// </summary>
            public abstract int Install();

            /// <summary>
            /// Selected model, device and feature data. Each concrete constructor must set this
            /// before Install runs, because every config lookup reads datFilesInfo from it.
            /// </summary>
            protected UiInfoLib.UiSelectedParameter FUiParam;

            /// <summary>
            /// Version-aware install. It installs when the product is absent, reinstalls when the
            /// package is newer than what is installed, and skips otherwise. The log path may be
            /// empty; OEM callers pass empty.
            /// </summary>
            protected int MsiInstallApplication(string filePath, string arguments, string logFilePath)
            {
                return MsiInstallNormal(filePath, arguments, logFilePath);
            }

            /// <summary>
            /// Removes every installed product that shares the package's upgrade code, then
            /// installs fresh whatever the versions are, using the default UI level of no UI.
            /// </summary>
            protected int MsiInstallAlwaysRemoveInstall(string filePath, string arguments, string logFilePath)
            {
                return MsiInstallAlwaysRemove(filePath, arguments, logFilePath);
            }

            /// <summary>
            /// Picks the UI level from the package's WHQL property. Exactly "1", in any case, keeps
            /// the no-UI level; any other value, including empty or missing, uses numeric level 99.
            /// The always-remove install follows, so related products are uninstalled first.
            /// </summary>
            protected int MsiInstallWHQLDriver(string filePath, string arguments, string logFilePath)
            {
                SetupCommonLib.WindowsInstaller.INSTALLUILEVEL silentType = SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE;
                string sWHQL = SetupCommonLib.WindowsInstaller.GetPackageInfo(filePath, "WHQL");
                if (string.Equals(sWHQL, "1", StringComparison.OrdinalIgnoreCase))
                {
                    silentType = SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE;
                }
                else
                {
                    silentType = (SetupCommonLib.WindowsInstaller.INSTALLUILEVEL)99;
                }
                return MsiInstallAlwaysRemove(filePath, arguments, logFilePath, silentType);
            }
            
            /// <summary>
            /// Same always-remove path as the WHQL helper, but it always passes level 99 and never
            /// reads the package property.
            /// </summary>
            protected int MsiInstallSelfSignDriver(string filePath, string arguments, string logFilePath)
            {
                return MsiInstallAlwaysRemove(filePath, arguments, logFilePath, (SetupCommonLib.WindowsInstaller.INSTALLUILEVEL)99);
            }

            /// <summary>
            /// Chooses the install pattern. The default is skip, so an installed product also ends
            /// up skipped when the package version is missing, when the installed version is
            /// missing, or when the package is not strictly newer. Examples: package 2.1.0 over
            /// installed 2.0.5 reinstalls; 2.0.5 over 2.0.5 skips; a product code that is not
            /// installed gets a normal install.
            /// </summary>
            private int MsiInstallNormal(string filePath, string arguments, string logFilePath, SetupCommonLib.WindowsInstaller.INSTALLUILEVEL uiLevel = SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE)
            {
                int installPattern = MsiInstallPattern.installskip;

                string productCode = SetupCommonLib.WindowsInstaller.GetPackageInfo(filePath, "ProductCode");
                if (SetupCommonLib.WindowsInstaller.IsInstalled(productCode))
                {
                    string currentProductVersion = SetupCommonLib.WindowsInstaller.GetPackageInfo(filePath, "ProductVersion");
                    if (!string.IsNullOrEmpty(currentProductVersion))
                    {
                        string installedProductVersion = SetupCommonLib.WindowsInstaller.GetProductInfo(productCode, "VersionString");
                        if (!string.IsNullOrEmpty(installedProductVersion))
                        {
                            // System.Version throws when either string is not a dotted number like
                            // 1.2.3.4. Nothing here catches that, so the exception leaves Install.
                            Version newVersion = new Version(currentProductVersion);
                            Version prevVersion = new Version(installedProductVersion);
                            if (newVersion > prevVersion)
                            {
                                installPattern = MsiInstallPattern.reinstall;
                            }
                        }
                    }
                }
                else
                {
                    installPattern = MsiInstallPattern.normal;
                }

                return MsiInstall(filePath, arguments, installPattern, logFilePath, uiLevel);
            }

            private int MsiInstallAlwaysRemove(string filePath, string arguments, string logFilePath = null, SetupCommonLib.WindowsInstaller.INSTALLUILEVEL uiLevel = SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE)
            {
                // The local holds the package's UpgradeCode, not its product code; the upgrade
                // code is what finds the family of related installed products.
                string upgradeCode = SetupCommonLib.WindowsInstaller.GetPackageInfo(filePath, "UpgradeCode");
                if (!string.IsNullOrEmpty(upgradeCode))
                {
                    // An empty upgrade code or a null list both lead straight to the fresh install
                    // with nothing removed.
                    List<String> relatedProducts = SetupCommonLib.WindowsInstaller.EnumRelatedProducts(upgradeCode);
                    if (relatedProducts != null)
                    {
                        // SilentUninstall
                        foreach (String product in relatedProducts)
                        {
                            // Each related product is removed silently and its result is not
                            // checked, so a failed uninstall does not stop the fresh install
                            // below.
                            SetupCommonLib.WindowsInstaller.Uninstall(product, SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE);
                        }
                    }
                }

                // Always the normal pattern, so the version comparison done in MsiInstallNormal is
                // bypassed on this path.
                return MsiInstall(filePath, arguments, MsiInstallPattern.normal, logFilePath, uiLevel);
            }

            private int MsiInstall(string filePath, string arguments, int installPatern, string logFilePath, SetupCommonLib.WindowsInstaller.INSTALLUILEVEL uiLevel = SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE)
            {
                // Starts as failure. Only installer exit codes 0 and 3010 turn it to 0, and the
                // skip pattern sets 10 without calling the installer.
                int ret = 20;   // fail
                // The fast-install and hidden-from-programs-list properties are appended to
                // whatever the caller passed. The combined string is both logged and handed to the
                // installer.
                arguments += " MSIFASTINSTALL=1 " + "ARPSYSTEMCOMPONENT=1";

                // A pattern value outside the three known codes runs nothing and returns the
                // initial 20.
                if (installPatern == MsiInstallPattern.installskip)
                {
                    ret = 10;       // skip
                }
                else if (installPatern == MsiInstallPattern.normal || installPatern == MsiInstallPattern.reinstall)
                {
                    ExportLog.ExportLogManager.WriteLog("      MSI Command Line : " + arguments);

                    int exCode = 0;
                    if (installPatern == MsiInstallPattern.normal)
                    {
                        // Fresh installs and reinstalls go through different Windows Installer
                        // calls but share the same result mapping below.
                        exCode = SetupCommonLib.WindowsInstaller.Install(filePath, arguments, uiLevel, logFilePath);
                    }
                    else
                    {
                        exCode = SetupCommonLib.WindowsInstaller.ReinstallFromPackage(filePath, arguments, uiLevel, logFilePath);
                    }

                    // Any other exit code, such as a cancel or an install error, leaves ret at 20
                    // and is visible only in the log line that follows.
                    if (exCode == InConstants.ERROR_SUCCESS)
                    {
                        ret = 0;        // success
                    }
                    else if (exCode == InConstants.ERROR_SUCCESS_REBOOT_REQUIRED)
                    {
                        ret = 0;        // success
                    }

                    ExportLog.ExportLogManager.WriteLog("      MsiInstallProduct ret: " + exCode + " (MsiInstallProduct function's return value)");
                }

                ExportLog.ExportLogManager.WriteLog("      MSI Result: " + ret + " (0:Success 10:Skip 20:Failed)");

                return ret;
            }

            /// <summary>
            /// Reads a value stored under the company and feature registry key. A null or empty
            /// value is normalized to string.Empty, so callers can write or combine it without null
            /// checks.
            /// </summary>
            protected string GetMsiInstalledPath(string companyKey, string featureKey, string regName)
            {
                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                string installPath = installInfoReg.GetFeatureInstalledPath(companyKey, featureKey, regName);

                if (!string.IsNullOrEmpty(installPath))
                {
                    return installPath;
                }
                else
                {
                    return string.Empty;
                }
            }

            /// <summary>
            /// Same registry read as the path helper; only the value name passed in differs, for
            /// example "Version" instead of "Path".
            /// </summary>
            protected string GetMsiInstalledVersion(string companyKey, string featureKey, string regName)
            {
                return GetMsiInstalledPath(companyKey, featureKey, regName);
            }

            /// <summary>
            /// Compares the Series/Oem value with "1" case-sensitively; a missing value or any
            /// other text means non-OEM. Install processes pass an empty log path instead of a
            /// generated one for OEM models.
            /// </summary>
            protected bool IsOemModel(UiInfoLib.UiSelectedParameter uiParam)
            {
                bool isOem = false;
                if (string.Compare(GetConfigFileData(uiParam, "Series", "Oem"), "1") == 0)
                {
                    isOem = true;
                }
                return isOem;
            }

            /// <summary>
            /// Resolves a package path relative to the folder of the running assembly, using the
            /// FilePath section entry for the feature key. Example: an entry msi\X.msi gives
            /// &lt;assembly folder&gt;\msi\X.msi.
            /// </summary>
            protected string GetInstallModulePath(UiInfoLib.UiSelectedParameter uiParam, string featureKey)
            {
                var applicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                return Path.Combine(applicationPath, GetConfigFileData(FUiParam, "FilePath", featureKey));
            }

            /// <summary>
            /// Builds a fresh layered config from the .dat files on every call, so each lookup
            /// rereads them. The three base entries must exist in datFilesInfo, otherwise
            /// KeyNotFoundException is thrown. The exception and Arm/Wpp files are added only when
            /// both listed and present on disk, in a fixed order after the base three.
            /// </summary>
            protected string GetConfigFileData(UiInfoLib.UiSelectedParameter uiParam, string section, string key)
            {
                SetupCommonLib.ConfigFileInfo configData = new SetupCommonLib.ConfigFileInfo();
                configData.AddFileInfo(uiParam.datFilesInfo["SeriesDat"], true);
                configData.AddFileInfo(uiParam.datFilesInfo["ModelDat"], true);
                configData.AddFileInfo(uiParam.datFilesInfo["LangDat"], true);
                if (uiParam.datFilesInfo.ContainsKey("ExceptionDat") && File.Exists(uiParam.datFilesInfo["ExceptionDat"]))
                {
                    configData.AddFileInfo(uiParam.datFilesInfo["ExceptionDat"], true);
                }
                if (uiParam.datFilesInfo.ContainsKey("ArmDat") && File.Exists(uiParam.datFilesInfo["ArmDat"]))
                {
                    configData.AddFileInfo(uiParam.datFilesInfo["ArmDat"], true);
                }
                if (uiParam.datFilesInfo.ContainsKey("WppDat") && File.Exists(uiParam.datFilesInfo["WppDat"]))
                {
                    configData.AddFileInfo(uiParam.datFilesInfo["WppDat"], true);
                }
                if (uiParam.datFilesInfo.ContainsKey("ArmWppDat") && File.Exists(uiParam.datFilesInfo["ArmWppDat"]))
                {
                    configData.AddFileInfo(uiParam.datFilesInfo["ArmWppDat"], true);
                }

                // The indexer returns the value for the section and key across all the files added
                // above.
                return configData[section, key];
            }

            /// <summary>
            /// Returns the per-feature MSI log path; for example, feature key "PsDriver" gives
            /// MSI_INST_PsDriver.log in the log folder. It returns empty when the folder cannot be
            /// created, which is the same value OEM callers pass.
            /// </summary>
            protected string CreateMsiLogFilePath(string featureKey)
            {
                string logFilePath = string.Empty;
                // The log folder sits under the all-users application data folder, so every
                // feature's MSI log lands in one place.
                string logFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Velmora", "BrLog", "MsiLog");
                
                if (!Directory.Exists(logFolderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(logFolderPath);
                        // Existence is checked again after creation; if the folder is still
                        // missing, the path stays empty.
                        if (Directory.Exists(logFolderPath))
                        {
                            logFilePath = Path.Combine(logFolderPath, "MSI_INST_" + featureKey + ".log");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A creation failure, such as access denied, is only logged, and the empty
                        // path is returned.
                        ExportLog.ExportLogManager.WriteLog("CreateMsiLogFilePath --> " + ex.ToString());
                    }
                }
                else
                {
                    logFilePath = Path.Combine(logFolderPath, "MSI_INST_" + featureKey + ".log");
                }
                return logFilePath;
            }
            
            /// <summary>
            /// Same Series/Company value the processes also read as companyKeyName; it is used as
            /// the company part of the installed-status entry.
            /// </summary>
            protected string GetCompanyName(UiInfoLib.UiSelectedParameter uiParam)
            {
                return GetConfigFileData(uiParam, "Series", "Company");
            }
        }

        /// <summary>
        /// Installs one of two package variants named by the key passed in, then records its path
        /// and status and updates application-update counts. It then installs or records the OCR
        /// component the config selects. When the SDK OCR branch runs, the returned code is that
        /// package's result rather than the main package's.
        /// </summary>
        public class ControlCenter4InstallProcess : AbstractSoftwareInstallProcess
        {
            /// <summary>
            /// Feature key that names the package entry in FilePath, the registry feature key, the
            /// log name and the installed-status entry. The two wrapper classes below set it.
            /// </summary>
            private string m_msiKeyName = string.Empty;

            public ControlCenter4InstallProcess(UiInfoLib.UiSelectedParameter uiParam, string msiKeyName)
            {
                FUiParam = uiParam;
                m_msiKeyName = msiKeyName;
            }

            public override int Install()
            {
                string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");

                // Captured before installing so the update count changes only on a state change:
                // not installed then success increments it, and installed then failure decrements
                // it. A reinstall, skip or repeated failure leaves the count as it was.
                bool prevInstalled = InstalledInformationRegistry.CheckInstalled(companyKeyName, m_msiKeyName);

                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, m_msiKeyName), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath(m_msiKeyName));

                string controlCentorPath = string.Empty;
                int installStatus = 0;
                // Skip (10) counts as installed here too, since only 20 means failure.
                if (ret != 20)
                {
                    controlCentorPath = GetMsiInstalledPath(companyKeyName, m_msiKeyName, "Path");
                    installStatus = 1;

                    //+ Application Update

                    // Count Up
                    if (!prevInstalled)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_CC4);
                    }
                    // Localized display name of the feature, stored as the name of the update
                    // entry.
                    string cc4 = MainViewModel.ResourceProvider.GetResource(InstUI.ViewModel.ResourceID.INSTALL_CHK_CC4);

                    // Setup Software Info.
                    AppUpdateRegistry.SetupModelRegistry(GetConfigFileData(FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_CC4);

                    // The version is read from the registry after the install rather than from the
                    // package file, so a skipped install records the version already present.
                    string version = GetMsiInstalledVersion(companyKeyName, m_msiKeyName, "Version");

                    // Setup Common Info.
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_CC4, cc4, version);
                    //- Application Update
                }
                else
                {
                    if (prevInstalled)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_CC4);
                    }
                }

                {
                    // Written whether or not the install failed; on failure the path passed is
                    // empty.
                    BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                    notifyInfoReg.WriteRegStringData("CCPath", controlCentorPath, FUiParam.modelIFKey);
                }

                {
                    InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                    // Status is 1 for success or skip and 0 for failure, the same mapping every
                    // process below uses.
                    installInfoReg.WriteFeatureInstalledStatus(m_msiKeyName, installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                }

                // Also called on failure, with the empty path.
                ControlCenter4Setting.SetControlCenter4Registry(FUiParam.modelIFKey, controlCentorPath);


                // OCR
                string ocrSoftType = OptionalSoftwareLibrary.ViewerSoftware.GetOCRSoftName(FUiParam);
                // The OCR type comes from the model config. Each recognised branch records
                // OCRSupported, and an unrecognised type writes nothing for OCR.
                if (string.Equals(ocrSoftType, "OmniOCR", StringComparison.OrdinalIgnoreCase))
                {
                    // The SDK package is found under its own FilePath key, but its MSI log file is
                    // named from a different key.
                    ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "OmniOCR.SDK"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("ControlCenter4.csdk"));
                    // installStatus is reused and reset so the OCR result is tracked apart from
                    // the main package's status.
                    installStatus = 0;

                    if (ret != 20)
                    {
                        installStatus = 1;
                    }

                    {
                        InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                        installInfoReg.WriteFeatureInstalledStatus("OmniOCR.SDK", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                        BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                        notifyInfoReg.WriteRegNumberData("OCRSupported", installStatus.ToString(), FUiParam.modelIFKey);
                    }
                }
                else if (string.Equals(ocrSoftType, "PageManagerUL", StringComparison.OrdinalIgnoreCase))
                {
                    string pmulPath = GetInstallModulePath(FUiParam, "PMUL");
                    // The external OCR installer runs only when its file exists. It is waited on
                    // with no timeout, so setup blocks until that process exits.
                    if (File.Exists(pmulPath))
                    {
                        string arguments = "/Silent";
                        Process pmul = null;
                        try
                        {
                            pmul = Process.Start(pmulPath, arguments);
                            pmul.WaitForExit();
                            if (!pmul.HasExited)
                            {
                                ret = 20;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A start failure is only logged, and ret keeps the main package's
                            // result.
                            ExportLog.ExportLogManager.WriteLog("ControlCenter4InstallProcess(PageManagerUL) --> " + ex.ToString());
                        }
                        finally
                        {
                            if (pmul != null)
                            {
                                pmul.Close();
                            }
                        }
                    }
                    {
                        BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                        // In this branch OCR support is recorded as 1 whether or not the installer
                        // file was found.
                        notifyInfoReg.WriteRegNumberData("OCRSupported", "1", FUiParam.modelIFKey);
                    }
                }
                else if (string.Equals(ocrSoftType, "NoOCRSoft", StringComparison.OrdinalIgnoreCase))
                {
                    BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                    // The no-OCR type records 0 without installing anything.
                    notifyInfoReg.WriteRegNumberData("OCRSupported", "0", FUiParam.modelIFKey);
                }

                return ret;
            }
        }

        /// <summary>
        /// Wrapper that fixes the feature key for the first variant. Its own FUiParam stays unset
        /// because all the work happens in the inner instance.
        /// </summary>
        public class ControlCenter4MfpInstallProcess : AbstractSoftwareInstallProcess
        {
            private ControlCenter4InstallProcess InstallProc;

            public ControlCenter4MfpInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                // The inner process receives the parameters and the fixed key.
                InstallProc = new ControlCenter4InstallProcess(uiParam, "ControlCenter4.mfp");
            }

            public override int Install()
            {
                return InstallProc.Install();
            }
        }

        /// <summary>
        /// Same delegation as the previous wrapper, with the other variant's key.
        /// </summary>
        public class ControlCenter4DsInstallProcess : AbstractSoftwareInstallProcess
        {
            private ControlCenter4InstallProcess InstallProc;

            public ControlCenter4DsInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                InstallProc = new ControlCenter4InstallProcess(uiParam, "ControlCenter4.ds");
            }

            public override int Install()
            {
                return InstallProc.Install();
            }
        }

        /// <summary>
        /// Installs the status monitor package and records its path, flag, installed status and
        /// update counts. It then writes the monitor's per-model settings, using the driver name of
        /// whichever print driver feature is selected.
        /// </summary>
        public class StatusMonitorInstallProcess : AbstractSoftwareInstallProcess
        {

            public StatusMonitorInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");

                // Read before installing so the update count below changes only when the installed
                // state changes.
                bool prevInstalled = InstalledInformationRegistry.CheckInstalled(companyKeyName, "StatusMonitor");

                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "StatusMonitor"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("StatusMonitor"));

                string statusMonitorPath = string.Empty;
                int installStatus = 0;
                if (ret != 20)
                {
                    statusMonitorPath = GetMsiInstalledPath(companyKeyName, "StatusMonitor", "Path");
                    installStatus = 1;

                    //+ Application Update

                    // Count Up
                    if (!prevInstalled)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_STM);
                    }
                    string displayName = MainViewModel.ResourceProvider.GetResource(InstUI.ViewModel.ResourceID.INSTALL_CHK_STSMON);

                    // Setup Software Info.
                    AppUpdateRegistry.SetupModelRegistry(GetConfigFileData(FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_STM);

                    string version = GetMsiInstalledVersion(companyKeyName, "StatusMonitor", "Version");

                    // Setup Common Info.
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_STM, displayName, version);
                    //- Application Update
                }
                else
                {
                    if (prevInstalled)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_STM);
                    }
                }

                // Path and flag are written on every run; after a failure the path is empty and
                // the flag is 0.
                BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                notifyInfoReg.WriteRegStringData("StatusMonitorPath", statusMonitorPath, FUiParam.modelIFKey);
                notifyInfoReg.WriteRegNumberData("StatusMonitor", installStatus.ToString(), FUiParam.modelIFKey);

                {
                    InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                    installInfoReg.WriteFeatureInstalledStatus("StatusMonitor", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                }

                string driverName = string.Empty;
                // The printer driver name takes priority when both drivers are selected; with
                // neither selected the printer driver name is still used.
                if (FUiParam.featureSelected.Contains("PrinterDriver"))
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "PrinterDriverName");
                }
                else if (FUiParam.featureSelected.Contains("PsDriver"))
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "PsDriverName");
                }
                else
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "PrinterDriverName");
                }
                string modelName = GetConfigFileData(FUiParam, "Model", "ModelName");
                int printerType = 0;
                // PrintType is parsed into the printer type number; for example "1" becomes 1, and
                // a missing or empty value keeps 0.
                string printType = GetConfigFileData(FUiParam, "Series", "PrintType");
                if (!string.IsNullOrEmpty(printType))
                {
                    // int.Parse throws FormatException for non-numeric text, and nothing here
                    // catches it.
                    printerType = int.Parse(printType);
                }

                string bscModel = GetConfigFileData(FUiParam, "Model", "BscModel");
                string brStsMonIni = GetConfigFileData(FUiParam, "Series", "BrStsMonIni");

                // Runs after the status writes, with an empty monitor path if the install failed.
                StatusMonitorSettings.WriteStatusMonitorReg(FUiParam.modelIFKey, driverName, modelName, printerType, bscModel, statusMonitorPath, brStsMonIni);

                return ret;

            }
        }

        /// <summary>
        /// Scanner-side variant of the status monitor process. The flow is the same but with its
        /// own keys and update entry, and the driver name comes from the scanner driver setting.
        /// </summary>
        public class StatusMonitorDsInstallProcess : AbstractSoftwareInstallProcess
        {

            public StatusMonitorDsInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");

                // Install-count bookkeeping uses this feature's own key, separate from the
                // printer-side monitor.
                bool prevInstalled = InstalledInformationRegistry.CheckInstalled(companyKeyName, "StatusMonitorDS");

                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "StatusMonitorDS"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("StatusMonitorDS"));

                string statusMonitorPath = string.Empty;
                int installStatus = 0;
                if (ret != 20)
                {
                    statusMonitorPath = GetMsiInstalledPath(companyKeyName, "StatusMonitorDS", "Path");
                    installStatus = 1;

                    //+ Application Update

                    // Count Up
                    if (!prevInstalled)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_ASM);
                    }
                    string displayName = MainViewModel.ResourceProvider.GetResource(InstUI.ViewModel.ResourceID.INSTALL_CHK_STSMON);

                    // Setup Software Info.
                    AppUpdateRegistry.SetupModelRegistry(GetConfigFileData(FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_ASM);

                    string version = GetMsiInstalledVersion(companyKeyName, "StatusMonitorDS", "Version");

                    // Setup Common Info.
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_ASM, displayName, version);
                    //- Application Update
                }
                else
                {
                    if (prevInstalled)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_ASM);
                    }
                }

                BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                // Shares the StatusMonitorPath and StatusMonitor value names with the printer-side
                // process, so whichever of the two runs last sets them.
                notifyInfoReg.WriteRegStringData("StatusMonitorPath", statusMonitorPath, FUiParam.modelIFKey);
                notifyInfoReg.WriteRegNumberData("StatusMonitor", installStatus.ToString(), FUiParam.modelIFKey);

                {
                    InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                    installInfoReg.WriteFeatureInstalledStatus("StatusMonitorDS", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                }

                string driverName = string.Empty;
                // Both branches compute the same name: the scanner driver name, with " LAN"
                // appended when a node name or IP address is set. For example, driver name "X"
                // with an IP address set gives "X LAN".
                if (FUiParam.featureSelected.Contains("ScannerDriver"))
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "ScannerDriverName");
                    if (!string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName) || !string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        driverName = driverName + " LAN";
                    }
                }
                else
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "ScannerDriverName");
                    if (!string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName) || !string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        driverName = driverName + " LAN";
                    }
                }

                string modelName = GetConfigFileData(FUiParam, "Model", "ModelName");
                int printerType = 0;
                string printType = GetConfigFileData(FUiParam, "Series", "PrintType");
                if (!string.IsNullOrEmpty(printType))
                {
                    printerType = int.Parse(printType);
                }

                string bscModel = GetConfigFileData(FUiParam, "Model", "BscModel");
                string brStsMonIni = GetConfigFileData(FUiParam, "Series", "BrStsMonIni");

                // The scanner-side settings writer receives the same arguments as the printer-side
                // one.
                StatusMonitorDsSettings.WriteStatusMonitorReg(FUiParam.modelIFKey, driverName, modelName, printerType, bscModel, statusMonitorPath, brStsMonIni);


                return ret;
            }
        }

        /// <summary>
        /// Installs the remote setup package and writes its path and flag. It then writes an INI
        /// with the model name and the device's connection details into the installed folder.
        /// </summary>
        public class RemoteSetupInstallProcess : AbstractSoftwareInstallProcess
        {
            public RemoteSetupInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "RemoteSetup"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("RemoteSetup"));

                string rspPath = string.Empty;
                int installStatus = 0;
                if (ret != 20)
                {
                    // Looks up the path under the fixed "Common" company key rather than the
                    // series company used by most other processes.
                    rspPath = GetMsiInstalledPath("Common", "RemoteSetup", "Path");
                    installStatus = 1;
                }

                BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                notifyInfoReg.WriteRegStringData("RSPPath", rspPath, FUiParam.modelIFKey);
                notifyInfoReg.WriteRegNumberData("RSP", installStatus.ToString(), FUiParam.modelIFKey);

                {
                    InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                    installInfoReg.WriteFeatureInstalledStatus("RemoteSetup", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                }

                // The INI goes into the folder of the installed path, with the model key, node
                // name and IP address.
                RemoteSetupSetting.WriteBrMfRsIfIni(rspPath == string.Empty ? rspPath : Path.GetDirectoryName(rspPath), GetConfigFileData(FUiParam, "Model", "ModelName"), FUiParam.modelIFKey, FUiParam.deviceInfo.nodeName, FUiParam.deviceInfo.ipAddress);

                return ret;
            }
        }
        /// <summary>
        /// Installs the series-specific remote setup package and records only its installed status;
        /// no path or flag values are written.
        /// </summary>
        public class RemoteSetupFITInstallProcess : AbstractSoftwareInstallProcess
        {
            public RemoteSetupFITInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");

                // The series ID comes from the shared view-model selection rather than from
                // FUiParam.
                string SeriesID = MainViewModel.SelectedParam.GetSeriesID();

                string uniqueKeyName = "RemoteSetup_" + SeriesID;

                // The MSI log is named with a key different from the package key.
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "RemoteSetup_F"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("RemoteSetupFIT"));

                int installStatus = 0;
                if (ret != 20)
                {
                    GetMsiInstalledPath(companyKeyName, uniqueKeyName, "Path");
                    installStatus = 1;
                }


                {
                    InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                    // Status is written under RemoteSetup_F, the same string the factory uses to
                    // pick this process.
                    installInfoReg.WriteFeatureInstalledStatus("RemoteSetup_F", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                }

                return ret;
            }
        }

        /// <summary>
        /// Installs the previous-version fax receive package. Its registry values share names with
        /// the current fax receive process, so whichever process runs last sets FAXRXPath and
        /// FAXRX.
        /// </summary>
        public class PCFaxRxPreviousVerInstallProcess : AbstractSoftwareInstallProcess
        {
            public PCFaxRxPreviousVerInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                string companyName = GetConfigFileData(FUiParam, "Series", "Company");

                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "PcFaxRx_prev"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PcFaxRx_prev"));

                string faxrxPath = string.Empty;
                int installStatus = 0;
                if (ret != 20)
                {
                    // The path is read under the PCFaxRx feature key, while the installed status
                    // below is written under PcFaxRx_prev.
                    faxrxPath = GetMsiInstalledPath(companyName, "PCFaxRx", "Path");
                    installStatus = 1;
                }

                BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                notifyInfoReg.WriteRegStringData("FAXRXPath", faxrxPath, FUiParam.modelIFKey);
                notifyInfoReg.WriteRegNumberData("FAXRX", installStatus.ToString(), FUiParam.modelIFKey);

                {
                    InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                    installInfoReg.WriteFeatureInstalledStatus("PcFaxRx_prev", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                }


                // Writes the receive INI into the installed folder with the model name, model key
                // and connection details.
                PCFaxRxSetting.WritePCFaxRxIni(faxrxPath == string.Empty ? faxrxPath : Path.GetDirectoryName(faxrxPath), GetConfigFileData(FUiParam, "Model", "ModelName"), FUiParam.modelIFKey, FUiParam.deviceInfo.nodeName, FUiParam.deviceInfo.ipAddress);


                return ret;
            }
        }
        /// <summary>
        /// Current fax receive install. On success it also registers the model with a helper
        /// assembly shipped in the installed folder, then updates the application-update counts.
        /// </summary>
        public class PCFaxRxInstallProcess : AbstractSoftwareInstallProcess
        {
            public PCFaxRxInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");

                // Read before installing so the count changes only when the installed state
                // changes.
                bool prevInstalled = InstalledInformationRegistry.CheckInstalled(companyKeyName, "PCFaxReceive");

                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "PcFaxRx"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PCFaxRx"));

                string faxrxPath = string.Empty;
                int installStatus = 0;
                if (ret != 20)
                {
                    faxrxPath = GetMsiInstalledPath(companyKeyName, "PCFaxReceive", "Path");
                    installStatus = 1;

                    // Add Switch Button Log Dir Setting
                    string iniAssyPath = Path.Combine(Path.GetDirectoryName(faxrxPath), "IniFileOperator.dll");

                    ExportLog.ExportLogManager.WriteLog(iniAssyPath + " \r\n writing result");

                    if (File.Exists(iniAssyPath))
                    {
                        // Loaded by path and called late-bound. A missing type makes
                        // Activator.CreateInstance throw, a missing Add method throws at the
                        // dynamic call, and neither is caught in this method.
                        var iniFile = System.Reflection.Assembly.LoadFrom(iniAssyPath);
                        var iniFileType = iniFile.GetType("PCFAXRX.IniFileOperator");
                        dynamic ini = Activator.CreateInstance(iniFileType);
                        // Add takes the model key and the company key and returns a bool, which is
                        // only logged.
                        bool state = ini.Add(FUiParam.modelIFKey, companyKeyName);

                        ExportLog.ExportLogManager.WriteLog(state.ToString() + "(model:" + FUiParam.modelIFKey + " company:" + companyKeyName + ")");
                    }



                    //+ Application Update

                    // Count Up
                    if (!prevInstalled)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXR);
                    }
                    string fxr = MainViewModel.ResourceProvider.GetResource(InstUI.ViewModel.ResourceID.INSTALL_CHK_FAXRX);

                    // Setup Software Info.
                    AppUpdateRegistry.SetupModelRegistry(GetConfigFileData(FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXR);

                    string version = GetMsiInstalledVersion(companyKeyName, "PCFaxReceive", "Version");

                    // Setup Common Info.
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXR, fxr, version);
                    //- Application Update
                }
                else
                {
                    if (prevInstalled)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXR);
                    }
                }

                BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                notifyInfoReg.WriteRegStringData("FAXRXPath", faxrxPath, FUiParam.modelIFKey);
                notifyInfoReg.WriteRegNumberData("FAXRX", installStatus.ToString(), FUiParam.modelIFKey);

                {
                    InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                    installInfoReg.WriteFeatureInstalledStatus("PcFaxRx", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                }

                return ret;
            }
        }
        /// <summary>
        /// Installs the fax send application, then always installs the fax driver package. The
        /// value returned is the driver's result, not the application's.
        /// </summary>
        public class PCFaxTxInstallProcess : AbstractSoftwareInstallProcess
        {


            public PCFaxTxInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");

                // Read before installing so the update count changes only on a state change.
                bool prevInstalled = InstalledInformationRegistry.CheckInstalled(companyKeyName, "PCFaxTx");

                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "PcFaxTx"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PCFaxTx"));

                string faxtxPath = string.Empty;
                int installStatus = 0;
                if (ret != 20)
                {
                    // The path value name here is PCFaxTxDialPath, and the same name is used for
                    // the model info value written below.
                    faxtxPath = GetMsiInstalledPath(companyKeyName, "PCFaxTx", "PCFaxTxDialPath");
                    installStatus = 1;

                    //+ Application Update

                    // Count Up
                    if (!prevInstalled)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXT);
                    }
                    string fxt = MainViewModel.ResourceProvider.GetResource(InstUI.ViewModel.ResourceID.INSTALL_CHK_FAXTX);

                    // Setup Software Info.
                    AppUpdateRegistry.SetupModelRegistry(GetConfigFileData(FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXT);

                    string version = GetMsiInstalledVersion(companyKeyName, "PCFaxTx", "Version");

                    // Setup Common Info.
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXT, fxt, version);
                    //- Application Update

                    if (string.Equals(GetConfigFileData(FUiParam, "Model", "InternetFax"), "1", StringComparison.OrdinalIgnoreCase))
                    {
                        // Runs only when the model config marks InternetFax as "1": it sets a flag
                        // in an INI file in the Windows folder through the IniFile indexer.
                        var iniFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Brpfx04a.ini");
                        var iniFile = new SetupCommonLib.IniFile(iniFileName);
                        iniFile["FAXDRIVER", "NC8100H"] = "1";

                    }
                }
                else
                {
                    if (prevInstalled)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXT);
                    }
                }

                BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                notifyInfoReg.WriteRegStringData("PCFaxTxDialPath", faxtxPath, FUiParam.modelIFKey);
                notifyInfoReg.WriteRegNumberData("FAXTX", installStatus.ToString(), FUiParam.modelIFKey);

                // This registry helper is reused below for the driver's installed status.
                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("PcFaxTx", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));


                // FaxDriver
                #region Fax
                string driverName = GetConfigFileData(FUiParam, "Model", "PcFaxDriverName");
                // The broadcast maximum and A3 flag come straight from the model config and are
                // passed as text to the driver package.
                string broadcastMaxNum = GetConfigFileData(FUiParam, "Model", "MaximumNumberOfBroadcasting");
                string a3Enable = GetConfigFileData(FUiParam, "Model", "A3Scan");
                string usbPort = FUiParam.deviceInfo.usbPort;

                // When no node name, IP address or USB port is known, the port becomes "FILE:", so
                // the fax driver is set up for file output.
                if (string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName))
                {
                    if (string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        if (string.IsNullOrEmpty(FUiParam.deviceInfo.usbPort))
                        {
                            usbPort = "FILE:";
                        }
                    }
                }

                // Each value becomes a quoted MSI property; empty values still appear as empty
                // quoted properties, for example PORTNAME="" for a USB device.
                var commandArgument = string.Format("DRIVERNAME=\"{0}\" PORTNAME=\"{1}\" IPADDRESS=\"{2}\" USBPORT=\"{3}\" BROADCASTMAXNUM=\"{4}\" A3ENABLE=\"{5}\" BRMFINFOKEY=\"{6}\"", driverName, FUiParam.deviceInfo.nodeName, FUiParam.deviceInfo.ipAddress, usbPort, broadcastMaxNum, a3Enable, FUiParam.modelIFKey);
                // Self-signed driver path: related products are removed first and UI level 99 is
                // used.
                var driverMsi = MsiInstallSelfSignDriver(GetInstallModulePath(FUiParam, "PCFaxDriver"), commandArgument, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PCFaxDriver"));
                installStatus = 0;
                if (driverMsi != 20)
                {
                    installStatus = 1;
                }
                installInfoReg.WriteFeatureInstalledStatus("PCFaxDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                #endregion FAX

                // Returns the driver result, so a failed application install followed by a
                // successful driver install still reports 0.
                return driverMsi;
            }
        }

        /// <summary>
        /// Runs the status indicator package and records status 1 unless the result is 20. No path
        /// or settings are written.
        /// </summary>
        public class StatusIndicatorInstallProcess : AbstractSoftwareInstallProcess
        {
            public StatusIndicatorInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "StatusIndicator"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("StatusIndicator"));

                int installStatus = 0;
                if (ret != 20)
                {
                    installStatus = 1;
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("StatusIndicator", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return ret;
            }
        }

        /// <summary>
        /// Plain package install for the USB repair tool key: run the MSI, then record status 1 for
        /// success or skip and 0 for failure.
        /// </summary>
        public class UsbRepairToolInstallProcess : AbstractSoftwareInstallProcess
        {
            public UsbRepairToolInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "UsbRepairTool"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("UsbRepairTool"));

                int installStatus = 0;
                if (ret != 20)
                {
                    installStatus = 1;
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("UsbRepairTool", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return ret;
            }
        }

        /// <summary>
        /// Same plain install-and-record flow, for the network repair tool key.
        /// </summary>
        public class NetworkRepairToolInstallProcess : AbstractSoftwareInstallProcess
        {
            public NetworkRepairToolInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "NetworkRepairTool"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("NetworkRepairTool"));

                int installStatus = 0;
                if (ret != 20)
                {
                    installStatus = 1;
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("NetworkRepairTool", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return ret;
            }
        }

        /// <summary>
        /// Installs the help package and records its status. It then writes model data for it and
        /// sets its autorun entry from the installed path, which is empty when the install failed.
        /// </summary>
        public class BrotherHelpInstallProcess : AbstractSoftwareInstallProcess
        {
            public BrotherHelpInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "BrotherHelp"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrotherHelp"));

                string brhelpPath = string.Empty;
                int installStatus = 0;
                if (ret != 20)
                {
                    // The company key is read only on success, because only then is there an
                    // installed path to look up.
                    string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");
                    brhelpPath = GetMsiInstalledPath(companyKeyName, "BrotherHelp", "Path");
                    installStatus = 1;
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("BrotherHelp", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                string modelName = GetConfigFileData(FUiParam, "Model", "ModelName");
                string bscModel = GetConfigFileData(FUiParam, "Model", "BscModel");

                // Model name and model code are written whatever the install result was.
                BrotherHelpSetting.WriteBrotherHelpReg(FUiParam.modelIFKey, modelName, bscModel);

                BrotherHelpSetting.SetAutorunReg(brhelpPath);

                return ret;
            }
        }

        /// <summary>
        /// Installs the launcher package and stores its path in the model info registry, empty on
        /// failure, along with its installed status.
        /// </summary>
        public class BrLauncherInstallProcess : AbstractSoftwareInstallProcess
        {
            public BrLauncherInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "BrLauncher"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrLauncher"));

                string brlauncherPath = string.Empty;
                int installStatus = 0;
                if (ret != 20)
                {
                    string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");
                    brlauncherPath = GetMsiInstalledPath(companyKeyName, "BrLauncher", "Path");

                    installStatus = 1;
                }

                BrMfInfoRegistry notifyInfoReg = new BrMfInfoRegistry();
                notifyInfoReg.WriteRegStringData("BrLauncherPath", brlauncherPath, FUiParam.modelIFKey);

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("BrLauncher", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return ret;
            }
        }

        /// <summary>
        /// Plain install-and-record flow for the log package key.
        /// </summary>
        public class BrLogRxInstallProcess : AbstractSoftwareInstallProcess
        {
            public BrLogRxInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "BrLogRx"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrLogRx"));

                int installStatus = 0;
                if (ret != 20)
                {
                    installStatus = 1;
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("BrLogRx", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return ret;
            }
        }

        /// <summary>
        /// Plain install-and-record flow for the WIA scanner utility key.
        /// </summary>
        public class WiaScannerUtilityInstallProcess : AbstractSoftwareInstallProcess
        {
            public WiaScannerUtilityInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "WiaScannerUtility"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("WiaScannerUtility"));

                int installStatus = 0;
                if (ret != 20)
                {
                    installStatus = 1;
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("WiaScannerUtility", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return ret;
            }
        }

        /// <summary>
        /// Plain install-and-record flow for the device detection key.
        /// </summary>
        public class DeviceDetectInstallProcess : AbstractSoftwareInstallProcess
        {
            public DeviceDetectInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "DeviceDetect"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("DeviceDetect"));

                int installStatus = 0;
                if (ret != 20)
                {
                    installStatus = 1;
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("DeviceDetect", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return ret;
            }
        }

        /// <summary>
        /// Installs the support tools package. For USB or file connections it stores the driver
        /// info tool path and changes the access control on the tool's folder; for network devices
        /// it clears the stored path.
        /// </summary>
        public class BrSupportToolsInstallProcess : AbstractSoftwareInstallProcess
        {
            public BrSupportToolsInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "BrSupportTools"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrSupportTools"));

                int installStatus = 0;
                string driverInfoToolPath = string.Empty;
                if (ret != 20)
                {
                    installStatus = 1;

                    string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");
                    // The tool path comes from its own registry value name rather than "Path".
                    driverInfoToolPath = GetMsiInstalledPath(companyKeyName, "BrSupportTools", "DrvInfoToolPath");
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("BrSupportTools", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                BrMfInfoRegistry brmfInfoReg = new BrMfInfoRegistry();
                if (string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName) && string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                {
                    brmfInfoReg.WriteRegStringData("DriverInfoToolPath", driverInfoToolPath, FUiParam.modelIFKey);
                    // File.Exists is false for an empty path, so after a failed install the
                    // access-control step is skipped.
                    if (File.Exists(driverInfoToolPath))
                    {
                        string driverInfoToolFolderPath = Path.GetDirectoryName(driverInfoToolPath);
                        try
                        {
                            // A failure here, such as access denied, is only logged and does not
                            // change the install result.
                            SetupCommonLib.FileFolderOperation.DirectoryAccessControlAdmin(driverInfoToolFolderPath);
                        }
                        catch (Exception ex)
                        {
                            ExportLog.ExportLogManager.WriteLog("BrSupportToolsInstallProcess --> " + ex.ToString());
                        }
                        
                    }
                }
                else
                {
                    // Network connections store an empty tool path.
                    brmfInfoReg.WriteRegStringData("DriverInfoToolPath", string.Empty, FUiParam.modelIFKey);
                }

                return ret;
            }
        }

        /// <summary>
        /// Plain install-and-record flow for the how-to guide key.
        /// </summary>
        public class HowToGuideInstallProcess : AbstractSoftwareInstallProcess
        {
            public HowToGuideInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "HowToGuide"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("HowToGuide"));

                int installStatus = 0;
                if (ret != 20)
                {
                    installStatus = 1;
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("HowToGuide", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return ret;
            }
        }


        /// <summary>
        /// Sets up the print queue for the model. In environment-dependent or USB driver-ranking
        /// mode it uses a PowerShell script; otherwise it uses the WHQL MSI for network devices or
        /// device re-enumeration for USB. It then records the Printer flag, the package version and
        /// the installed status, and stores the status on the shared parameters.
        /// </summary>
        public class PrinterDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            /// <summary>
            /// Native export used by AddService on 32-bit Windows. The DLL is loaded on first call,
            /// so a missing file throws DllNotFoundException there.
            /// </summary>
            [DllImport("SupportModules\\Brpar\\BRUNINST.dll", EntryPoint = "shAddService", CharSet = CharSet.Ansi, ExactSpelling = false, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool shAddService();

            /// <summary>
            /// 64-bit counterpart called by AddService after its package installs.
            /// </summary>
            [DllImport("SupportModules\\Brpar\\BRUNINST.dll", EntryPoint = "shAddBrParService64", CharSet = CharSet.Ansi, ExactSpelling = false, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern bool shAddBrParService64();

            public PrinterDriverInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                string arguments = string.Empty;
                int exitCode = 20;
                int installStatus = 0;

                string driverName = GetConfigFileData(FUiParam, "Model", "PrinterDriverName");
                string featureKey = "PrinterDriver";
                string installModulePath = GetInstallModulePath(FUiParam, featureKey);

                // Chooses between the two modes: the script path when the environment check says
                // so or USB driver ranking is on, otherwise the MSI and enumeration path.
                if (InstUI.SetupCommonLibrary.EnvironmentInfo.IsEnvironmentDependent() || FUiParam.IsUsbAndDriverRankingOn())
                {
                    // The queue friendly name is the company and model names joined by a space.
                    string friendlyName = GetCompanyName(FUiParam) + " " + GetConfigFileData(FUiParam, "Model", "ModelName");
                    string deviceId = GetConfigFileData(FUiParam, "Model", "DeviceID");
                    // Network device: the queue targets the device's IPP print endpoint built from
                    // its IP address.
                    if ((!string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName)) || (!string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))) // LAN
                    {
                        exitCode = AddIPPPrintQueue(friendlyName, "http://" + FUiParam.deviceInfo.ipAddress + "/ipp/print", "brpsaa.inf", FUiParam.modelIFKey, deviceId);
                    }
                    else  // usb
                    {
                        // With no USB port the queue is added without an IPP URL, for file
                        // printing. With a port, the device must re-enumerate first.
                        if (string.IsNullOrEmpty(FUiParam.deviceInfo.usbPort))
                        {
                            // file print setup

                            exitCode = AddIPPPrintQueue(friendlyName, string.Empty, "brpsaa.inf", FUiParam.modelIFKey, deviceId);
                        }
                        else
                        {
                            if (CheckLocalPrinterInstall())
                            {
                                exitCode = AddIPPPrintQueue(friendlyName, string.Empty, "brpsaa.inf", FUiParam.modelIFKey, deviceId);
                            }
                            else
                            {
                                ExportLog.ExportLogManager.WriteLog("CheckLocalPrinterInstall Result:false");
                                // -1 marks the failed enumeration in the log line below and is
                                // folded into 20 right after.
                                exitCode = -1;
                            }
                        }
                    }
                    ExportLog.ExportLogManager.WriteLog("PSAinstallScrip Result:" + exitCode.ToString());

                    // A script exit code of 0 is success; anything else, including -1 from a start
                    // failure, becomes 20, and installStatus follows from that.
                    exitCode = (exitCode == 0) ? 0 : 20;
                    installStatus = (exitCode == 0) ? 1 : 0;

                }
                else
                {
                    if ((!string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName)) || (!string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))) // LAN
                    {
                        // Network MSI properties: driver name, port name taken from the node name,
                        // IP address and model info key.
                        arguments = string.Format("DRIVERNAME=\"{0}\" PORTNAME=\"{1}\" IPADDRESS=\"{2}\" BRMFINFOKEY=\"{3}\"", driverName, FUiParam.deviceInfo.nodeName, FUiParam.deviceInfo.ipAddress, FUiParam.modelIFKey);

                        // WHQL packages run with no UI and others with level 99; any related
                        // product is removed before installing.
                        exitCode = MsiInstallWHQLDriver(installModulePath, arguments, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PrinterDriver"));

                        if (exitCode != 20)
                        {
                            installStatus = 1;
                        }
                    }
                    else  // usb
                    {
                        // An empty USB port is treated as success with status 1 without running
                        // any installer.
                        if (string.IsNullOrEmpty(FUiParam.deviceInfo.usbPort))
                        {
                            // file print setup
                            exitCode = 0;
                            installStatus = 1;
                        }
                        else
                        {
                            // Success means the device re-enumerated with the configured driver;
                            // on failure exitCode stays at its initial 20 and the status stays 0.
                            if (CheckLocalPrinterInstall())
                            {
                                exitCode = 0;
                                installStatus = 1;

                                // Finds the queue name for this driver and connection and makes it
                                // the default printer; an empty name skips that and is not treated
                                // as a failure.
                                string defaultPrinter = SetupCommonLib.HandlePrinterDriver.GetPrinterFriendlyName(
                                    driverName, FUiParam.deviceInfo.nodeName, FUiParam.deviceInfo.ipAddress, FUiParam.deviceInfo.usbPort);

                                if (!string.IsNullOrEmpty(defaultPrinter))
                                {
                                    SetupCommonLib.HandlePrinterDriver.DefaultPrinterSetting(defaultPrinter);

                                    ExportLog.ExportLogManager.WriteLog("DefaultPrinterStting:" + defaultPrinter + " (" + FUiParam.deviceInfo.nodeName + ", " + FUiParam.deviceInfo.ipAddress + ", " + FUiParam.deviceInfo.usbPort + ")");
                                }
                            }
                        }
                        // Any USB port name containing LPT, in any case, also needs the parallel
                        // port service. If that fails, the whole step becomes a failure even after
                        // a successful enumeration.
                        if (!string.IsNullOrEmpty(FUiParam.deviceInfo.usbPort))
                        {
                            if (FUiParam.deviceInfo.usbPort.IndexOf("LPT", StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                if (!AddService())
                                {
                                    installStatus = 0;
                                    exitCode = 20;
                                }

                            }
                        }
                    }
                }




                BrMfInfoRegistry printInfoReg = new BrMfInfoRegistry();
                // The Printer flag is written in every mode and for every outcome.
                printInfoReg.WriteRegNumberData("Printer", installStatus.ToString(), FUiParam.modelIFKey);
                // The same 0/1 status is also stored on the shared parameter object.
                FUiParam.addPrintQueue = installStatus;

                // The version is read from the package file even when the script mode or
                // enumeration path never ran that package.
                string moduleVersion = SetupCommonLib.WindowsInstaller.GetPackageInfo(installModulePath, "ProductVersion");
                printInfoReg.WriteRegStringData(featureKey + "_version", moduleVersion, FUiParam.modelIFKey);

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("PrinterDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return exitCode;
            }

            /// <summary>
            /// Installs the parallel port support package for the OS bitness from the msi folder
            /// beside the assembly, then calls the matching native registration. It returns false
            /// when the package result is 20; skip (10) counts as installed and goes on to
            /// registration.
            /// </summary>
            public bool AddService()
            {
                bool retServ = false;
                var sBrParSysMSI = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "msi");

                if (Environment.Is64BitOperatingSystem)
                {
                    sBrParSysMSI = Path.Combine(sBrParSysMSI, "BrParSys64.msi");
                    // OEM models pass an empty log path here as well.
                    if (MsiInstallApplication(sBrParSysMSI, string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrParSys64")) != 20)
                    {
                        retServ = shAddBrParService64();
                    }
                    else
                    {
                        retServ = false;
                    }
                }
                else
                {
                    sBrParSysMSI = Path.Combine(sBrParSysMSI, "BrParSys32.msi");
                    if (MsiInstallApplication(sBrParSysMSI, string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrParSys32")) != 20)
                    {
                        retServ = shAddService();
                    }
                    else
                    {
                        retServ = false;
                    }
                }

                return retServ;
            }

            /// <summary>
            /// Installs an app package bundle by running PowerShell elevated through the runas
            /// verb, which needs UseShellExecute set to true. It waits with no timeout and returns
            /// PowerShell's exit code, or -1 when start fails, for example when the elevation
            /// prompt is declined.
            /// </summary>
            private int PsaInstall(string bundlePath)
            {
                // The bundle path is wrapped in single quotes so spaces survive inside the
                // -Command string.
                string arg = $"-Command \"Add-AppxPackage -Path '{bundlePath}' -ForceApplicationShutdown\"";

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = arg,
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                };

                try
                {
                    using (Process process = new Process { StartInfo = startInfo })
                    {
                        process.Start();
                        process.WaitForExit();
                        return process.ExitCode;
                    }
                }
                catch (Exception ex)
                {
                    ExportLog.ExportLogManager.WriteLog(ex.ToString());
                    return -1;
                }
            }

            /// <summary>
            /// Runs the bundled install script with the queue name, model key, full INF path,
            /// optional IPP URL and hardware ID, waiting with no timeout. It returns the script's
            /// exit code, or -1 when PowerShell cannot start. The execution policy is bypassed for
            /// this one run only.
            /// </summary>
            private int AddIPPPrintQueue(string friendlyName, string ippUrl, string infName, string RegKeyName, string deviceId)
            {
                // Both the script and the INF are looked up in a folder beside the running
                // assembly, so those files must ship with it.
                string scriptPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SupportModules\\PSAInstall\\install_printer.ps1");
                string fullPathInf = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SupportModules\\PSAInstall", infName);

                // Every value passes through QuoteArgument. The friendly name is the first,
                // positional argument, and -IppUrl is left out entirely when the URL is empty, as
                // in the USB and file setups.
                string paramList = QuoteArgument(friendlyName) + " -RegKeyName " + QuoteArgument(RegKeyName) + " -InfFilePath " + QuoteArgument(fullPathInf) + (!string.IsNullOrEmpty(ippUrl) ? (" -IppUrl " + QuoteArgument(ippUrl)) : "") + " -HardwareID " + QuoteArgument(deviceId);

                string arg = "-ExecutionPolicy Bypass -File " + QuoteArgument(scriptPath) + " " + paramList;

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = arg,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                try
                {
                    using (Process process = new Process { StartInfo = startInfo })
                    {
                        process.Start();
                        process.WaitForExit();
                        return process.ExitCode;
                    }
                }
                catch (Exception ex)
                {
                    ExportLog.ExportLogManager.WriteLog(ex.ToString());
                    return -1;
                }
            }

            /// <summary>
            /// Quotes one value by the Windows command-line parsing rules: backslashes are doubled
            /// only before a quote or the closing quote, and each embedded quote is escaped.
            /// Examples: a\"b becomes "a\\\"b", dir\ becomes "dir\\", and null becomes "".
            /// </summary>
            private static string QuoteArgument(string value)
            {
                StringBuilder quoted = new StringBuilder("\"");
                int backslashes = 0;
                foreach (char ch in value ?? string.Empty)
                {
                    if (ch == '\\')
                    {
                        // Backslashes are held back until the next character shows whether they
                        // precede a quote.
                        backslashes++;
                        continue;
                    }
                    // Before a quote, 2n+1 backslashes are written (n literal ones doubled, plus
                    // one escaping the quote); before any other character the n backslashes are
                    // written unchanged.
                    quoted.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                    backslashes = 0;
                    quoted.Append(ch);
                }
                // Trailing backslashes are doubled so they do not escape the closing quote.
                quoted.Append('\\', backslashes * 2);
                quoted.Append('"');
                return quoted.ToString();
            }


            /// <summary>
            /// Treats the file name part as a search pattern, so wildcards are allowed, and returns
            /// the first match in its folder. It returns empty when the input is empty, the folder
            /// is missing or nothing matches. With several matches, the one returned follows
            /// Directory.GetFiles order, which is not guaranteed to be sorted.
            /// </summary>
            private string GetPSAModulePath(string modulePath)
            {
                if (string.IsNullOrEmpty(modulePath)) return string.Empty;

                string folderPath = Path.GetDirectoryName(modulePath);
                string filePattern = Path.GetFileName(modulePath);

                if (!Directory.Exists(folderPath)) return string.Empty;

                var matchedFiles = Directory.GetFiles(folderPath, filePattern);
                return matchedFiles.Length > 0 ? matchedFiles[0] : string.Empty;
            }



            /// <summary>
            /// Asks the device library to re-enumerate the device instance for the configured
            /// device ID and printer driver name; the bool it reports is returned as-is.
            /// </summary>
            private bool CheckLocalPrinterInstall()
            {
                string deviceId = GetConfigFileData(FUiParam, "Model", "DeviceID");
                string printerClassName = GetConfigFileData(FUiParam, "Model", "PrinterDriverName");

                return SearchDeviceLib.SetupDiPrinterClass.ReenumrateDeviceInstance(deviceId, printerClassName);
            }
        }

        /// <summary>
        /// Installs the Ps driver package with connection and language properties and records its
        /// status.
        /// </summary>
        public class PsDriverInstallProcess : AbstractSoftwareInstallProcess
        {

            public PsDriverInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int ret = 0;

                string psDriverName = GetConfigFileData(FUiParam, "Model", "PsDriverName");
                string langName = GetConfigFileData(FUiParam, "Lang", "LangName");
                // Lang/LangName equal to "jpn", in any case, appends "J" to the driver name; for
                // example "X" becomes "XJ".
                if (string.Equals(langName, "jpn", StringComparison.OrdinalIgnoreCase))
                {
                    psDriverName += "J";
                }

                string usbPort = FUiParam.deviceInfo.usbPort;
                // No node name, IP address or USB port gives the FILE: port, the same rule the fax
                // driver uses.
                if (string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName))
                {
                    if (string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        if (string.IsNullOrEmpty(FUiParam.deviceInfo.usbPort))
                        {
                            usbPort = "FILE:";
                        }
                    }
                }

                var arguments = string.Format("DRIVERNAME=\"{0}\" PORTNAME=\"{1}\" IPADDRESS=\"{2}\" USBPORT=\"{3}\" LANGNAME=\"{4}\" BRMFINFOKEY=\"{5}\"", psDriverName, FUiParam.deviceInfo.nodeName, FUiParam.deviceInfo.ipAddress, usbPort, langName, FUiParam.modelIFKey);
                ret = MsiInstallWHQLDriver(GetInstallModulePath(FUiParam, "PsDriver"), arguments, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PsDriver"));


                // Skip (10) also counts as installed.
                int installStatus = ret != 20 ? 1 : 0;

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("PsDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return ret;
            }
        }

        /// <summary>
        /// Network devices install the scanner MSI. For USB devices, silent mode counts as success
        /// without any action; otherwise success depends on re-enumerating the device with the
        /// configured vendor ID, product ID and driver name.
        /// </summary>
        public class ScannerDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public ScannerDriverInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                string arguments = string.Empty;
                int exitCode = 20;
                int installStatus = 0;

                string featureKey = "ScannerDriver";
                string installModulePath = GetInstallModulePath(FUiParam, featureKey);

                if ((!string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName)) || (!string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress)))
                {
                    // LAN
                    string driverName = GetConfigFileData(FUiParam, "Model", "ScannerDriverName");
                    string vid = GetConfigFileData(FUiParam, "Series", "VendorID");
                    string pid = GetConfigFileData(FUiParam, "Model", "ProductID");
                    string twainDir = GetConfigFileData(FUiParam, "Series", "TwainDir");
                    string twainName = GetConfigFileData(FUiParam, "Model", "TwainName");
                    // PUSHSCANTYPE is "1" when the parameters ask for button registration and "0"
                    // otherwise.
                    string pushScanType = FUiParam.IsButtonRegistration() ? "1" : "0";

                    // PRODUCTID joins the vendor and product IDs with an ampersand; for example
                    // vendor V and product P give V&P.
                    arguments = "DRIVERNAME=\"" + driverName + "\"" + " NODENAME=\"" + FUiParam.deviceInfo.nodeName + "\"" + " IPADDRESS=\"" + FUiParam.deviceInfo.ipAddress + "\"" + " PRODUCTID=\"" + vid + "&" + pid + "\"" + " TWAINDIR=\"" + twainDir + "\"" + " TWAINNAME=\"" + twainName + "\"" + " BRMFINFOMODELIFKEY=\"" + FUiParam.modelIFKey + "\"" + " PUSHSCANTYPE=\"" + pushScanType + "\"";

                    exitCode = MsiInstallWHQLDriver(installModulePath, arguments, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("ScannerDriver"));
                    if (exitCode != 20)
                    {
                        installStatus = 1;
                    }
                }
                else
                {
                    // Silent USB installs skip enumeration entirely.
                    if (FUiParam.GetSilentType() == UiInfoLib.UiSelectedParameterConstants.SilentType.TYPE_SILENT)
                    {
                        exitCode = 0;
                        installStatus = 1;
                    }
                    else
                    {
                        string vid = GetConfigFileData(FUiParam, "Series", "VendorID");
                        string pid = GetConfigFileData(FUiParam, "Model", "ProductID");
                        string driverName = GetConfigFileData(FUiParam, "Model", "ScannerDriverName");
                        if (SearchDeviceLib.SetupDiImageClass.ReenumrateDeviceInstance(vid, pid, driverName))
                        {
                            exitCode = 0;
                            installStatus = 1;
                        }
                    }
                }

                // The Scanner flag and package version are written on every path, including
                // failures.
                BrMfInfoRegistry scannerInfoReg = new BrMfInfoRegistry();
                scannerInfoReg.WriteRegNumberData("Scanner", installStatus.ToString(), FUiParam.modelIFKey);

                string moduleVersion = SetupCommonLib.WindowsInstaller.GetPackageInfo(installModulePath, "ProductVersion");
                scannerInfoReg.WriteRegStringData(featureKey + "_version", moduleVersion, FUiParam.modelIFKey);

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("ScannerDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return exitCode;
            }
        }

        /// <summary>
        /// Installs the 64-bit TWAIN component only when the scanner driver step has already
        /// recorded status 1 for this model. Otherwise it logs a skip and returns 10 without
        /// writing any registry value, so the scanner driver step must run first.
        /// </summary>
        public class ScannerDriver64InstallProcess : AbstractSoftwareInstallProcess
        {

            public ScannerDriver64InstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                // Twain x64
                string arguments = string.Empty;
                int exitCode = 20;

                if (InstalledState("ScannerDriver"))
                {
                    int installStatus = 0;

                    BrMfInfoRegistry scannerInfoReg = new BrMfInfoRegistry();
                    string installModulePath = GetInstallModulePath(FUiParam, "ScannerDriver64");
                    string twainPath;
                    string interfaceType;
                    if ((!string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName)) || (!string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress)))
                    {
                        // Network: the TWAIN path is read from the model info registry. USB: a
                        // registry helper derives it from the parameters.
                        twainPath = scannerInfoReg.GetBrMfInfoValue(FUiParam.modelIFKey, "TwainPath");
                        interfaceType = "LAN";
                    }
                    else
                    {
                        twainPath = scannerInfoReg.GetTwainPath(FUiParam);
                        interfaceType = "USB";
                    }

                    string twainName = GetConfigFileData(FUiParam, "Model", "TwainName");
                    arguments = "TWAINNAME=\"" + twainName + "\" BRMFINFOMODELIFKEY=\"" + FUiParam.modelIFKey + "\" TWAIN32PATH=\"" + twainPath + "\" INTERFACETYPE=\"" + interfaceType + "\"";

                    // Always-remove install with the default UI level, so any related product is
                    // removed and installed again on every run.
                    exitCode = MsiInstallAlwaysRemoveInstall(installModulePath, arguments, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("ScannerDriver_x64"));

                    if (exitCode != 20)
                    {
                        installStatus = 1;
                    }

                    // Scanner64 flag, version and status are written only on the install path,
                    // never on the skip path.
                    scannerInfoReg.WriteRegNumberData("Scanner64", installStatus.ToString(), FUiParam.modelIFKey);

                    string moduleVersion = SetupCommonLib.WindowsInstaller.GetPackageInfo(installModulePath, "ProductVersion");
                    scannerInfoReg.WriteRegStringData("ScannerDriver64_version", moduleVersion, FUiParam.modelIFKey);

                    InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                    installInfoReg.WriteFeatureInstalledStatus("ScannerDriver64", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                }
                else
                {
                    ExportLog.ExportLogManager.WriteLog("      ScannerDriver64 Skip.");
                    exitCode = 10;
                }

                return exitCode;
            }

            /// <summary>
            /// Reads the per-model installed status of a feature under the series company key; only
            /// the value 1 counts as installed, and 0 or any other value gives false.
            /// </summary>
            public bool InstalledState(string featureName)
            {
                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();

                SetupCommonLib.ConfigFileInfo configData = new SetupCommonLib.ConfigFileInfo();
                // The company comes from a config built through the parameter-object helper rather
                // than through GetConfigFileData.
                configData.AddUiSelectedParameterInfo(FUiParam);

                string companyKeyName = configData["Series", "Company"];

                int installStatus = installInfoReg.GetFeatureInstalledStatus(featureName, FUiParam.modelIFKey, companyKeyName);

                if (1 != installStatus)
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
        }

        /// <summary>
        /// Port driver step for USB. Network devices fail with status 0 and no action; with no USB
        /// port known it succeeds without work; otherwise success depends on re-enumeration. The
        /// package version is recorded in every case.
        /// </summary>
        public class PortDriverInstallProcess : AbstractSoftwareInstallProcess
        {

            public PortDriverInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int exitCode = 20;
                int installStatus = 0;

                if (string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName))
                {
                    if (string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        if (string.IsNullOrEmpty(FUiParam.deviceInfo.usbPort))
                        {
                            exitCode = 0;
                            installStatus = 1;
                        }
                        else
                        {
                            string vid = GetConfigFileData(FUiParam, "Series", "VendorID");
                            string pid = GetConfigFileData(FUiParam, "Model", "ProductID");
                            string driverName = GetConfigFileData(FUiParam, "Model", "PortDriverName");

                            OperatingSystem os = Environment.OSVersion;
                            // OS version 5.2 gets a suffix on the driver name before the device is
                            // re-enumerated.
                            if ((os.Version.Major == 5) && (os.Version.Minor == 2))
                            {
                                driverName = driverName + " Remote Setup Port";
                            }
                            if (SearchDeviceLib.SetupDiPortClass.ReenumrateDeviceInstance(vid, pid, driverName))
                            {
                                exitCode = 0;
                                installStatus = 1;
                            }
                        }
                    }
                }

                BrMfInfoRegistry printInfoReg = new BrMfInfoRegistry();
                string featureKey = "PortDriver";
                // The version comes from the package file even though this step never runs that
                // package.
                string moduleVersion = SetupCommonLib.WindowsInstaller.GetPackageInfo(GetInstallModulePath(FUiParam, featureKey), "ProductVersion");
                printInfoReg.WriteRegStringData(featureKey + "_version", moduleVersion, FUiParam.modelIFKey);

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("PortDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return exitCode;
            }
        }

        /// <summary>
        /// No install action: the step succeeds exactly when neither a node name nor an IP address
        /// is set. The package version and status are recorded either way.
        /// </summary>
        public class IPPoverUSBDriverInstallProcess : AbstractSoftwareInstallProcess
        {

            public IPPoverUSBDriverInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int exitCode = 20;
                int installStatus = 0;

                if (string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName))
                {
                    if (string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        exitCode = 0;
                        installStatus = 1;
                    }
                }

                BrMfInfoRegistry printInfoReg = new BrMfInfoRegistry();
                string featureKey = "IPPoverUSBDriver";
                string moduleVersion = SetupCommonLib.WindowsInstaller.GetPackageInfo(GetInstallModulePath(FUiParam, featureKey), "ProductVersion");
                printInfoReg.WriteRegStringData(featureKey + "_version", moduleVersion, FUiParam.modelIFKey);

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("IPPoverUSBDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return exitCode;
            }
        }

        /// <summary>
        /// PJL driver step for local connections only. Silent mode succeeds without enumeration;
        /// otherwise the device is re-enumerated with the PJL driver name. Network devices fail
        /// with status 0.
        /// </summary>
        public class PJLDriverInstallProcess : AbstractSoftwareInstallProcess
        {

            public PJLDriverInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int exitCode = 20;
                int installStatus = 0;

                if (string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName))
                {
                    if (string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        if (FUiParam.GetSilentType() == UiInfoLib.UiSelectedParameterConstants.SilentType.TYPE_SILENT)
                        {
                            exitCode = 0;
                            installStatus = 1;
                        }
                        else
                        {
                            // RegAppAppDeviceParam
                            string vid = GetConfigFileData(FUiParam, "Series", "VendorID");
                            string pid = GetConfigFileData(FUiParam, "Model", "ProductID");
                            string driverName = GetConfigFileData(FUiParam, "Model", "PjlDriverName");
                            if (SearchDeviceLib.SetupDiPjlClass.ReenumrateDeviceInstance(vid, pid, driverName))
                            {
                                exitCode = 0;
                                installStatus = 1;
                            }
                        }

                    }
                }

                BrMfInfoRegistry printInfoReg = new BrMfInfoRegistry();
                string featureKey = "PjlDriver";
                string moduleVersion = SetupCommonLib.WindowsInstaller.GetPackageInfo(GetInstallModulePath(FUiParam, featureKey), "ProductVersion");
                printInfoReg.WriteRegStringData(featureKey + "_version", moduleVersion, FUiParam.modelIFKey);

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("PjlDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return exitCode;
            }
        }

        public class WFDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            /// <summary>
            /// Series IDs compared case-insensitively; a match selects the alternate interface ID
            /// when the config gives none.
            /// </summary>
            private HashSet<string> fourTierConfigSeriesNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "s17a",
            };

            public WFDriverInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            /// <summary>
            /// Local connections only, with the same silent shortcut as the PJL step; enumeration
            /// also needs a USB interface ID.
            /// </summary>
            public override int Install()
            {
                int exitCode = 20;
                int installStatus = 0;

                if (string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName))
                {
                    if (string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        if (FUiParam.GetSilentType() == UiInfoLib.UiSelectedParameterConstants.SilentType.TYPE_SILENT)
                        {
                            exitCode = 0;
                            installStatus = 1;
                        }
                        else
                        {
                            // RegAppAppDeviceParam
                            string vid = GetConfigFileData(FUiParam, "Series", "VendorID");
                            string pid = GetConfigFileData(FUiParam, "Model", "ProductID");
                            string driverName = GetConfigFileData(FUiParam, "Model", "WFDriverName");

                            string interfaceID = GetConfigFileData(FUiParam, "InterfaceID", "WFDriver");
                            if (string.IsNullOrEmpty(interfaceID))
                            {
                                // A config value wins. Otherwise a series in the set gives MI_03
                                // and any other series gives MI_02.
                                interfaceID = fourTierConfigSeriesNames.Contains(MainViewModel.SelectedParam.GetSeriesID()) ? "MI_03" : "MI_02";
                            }

                            if (SearchDeviceLib.SetupDiWFClass.ReenumrateDeviceInstance(vid, pid, driverName, interfaceID))
                            {
                                exitCode = 0;
                                installStatus = 1;
                            }
                        }
                    }
                }

                BrMfInfoRegistry printInfoReg = new BrMfInfoRegistry();
                string featureKey = "WFDriver";
                string moduleVersion = SetupCommonLib.WindowsInstaller.GetPackageInfo(GetInstallModulePath(FUiParam, featureKey), "ProductVersion");
                printInfoReg.WriteRegStringData(featureKey + "_version", moduleVersion, FUiParam.modelIFKey);

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("WFDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return exitCode;
            }
        }

        /// <summary>
        /// Local connections only. An empty USB port succeeds without work; otherwise the device is
        /// re-enumerated using the interface ID from config, which is passed even when empty.
        /// </summary>
        public class HttpOverUSBDriverInstallProcess : AbstractSoftwareInstallProcess
        {

            public HttpOverUSBDriverInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int exitCode = 20;
                int installStatus = 0;

                if (string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName))
                {
                    if (string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        if (string.IsNullOrEmpty(FUiParam.deviceInfo.usbPort))
                        {
                            exitCode = 0;
                            installStatus = 1;
                        }
                        else
                        {
                            // RegAppAppDeviceParam
                            string vid = GetConfigFileData(FUiParam, "Series", "VendorID");
                            string pid = GetConfigFileData(FUiParam, "Model", "ProductID");
                            string driverName = GetConfigFileData(FUiParam, "Model", "HttpOverUSBDriverName");
                            string interfaceID = GetConfigFileData(FUiParam, "InterfaceID", "HttpOverUSBDriver");

                            if (SearchDeviceLib.SetupDiHttpOverUSBClass.ReenumrateDeviceInstance(vid, pid, driverName, interfaceID))
                            {
                                exitCode = 0;
                                installStatus = 1;
                            }

                        }
                    }
                }


                BrMfInfoRegistry printInfoReg = new BrMfInfoRegistry();
                string featureKey = "HttpOverUSBDriver";
                string moduleVersion = SetupCommonLib.WindowsInstaller.GetPackageInfo(GetInstallModulePath(FUiParam, featureKey), "ProductVersion");
                printInfoReg.WriteRegStringData(featureKey + "_version", moduleVersion, FUiParam.modelIFKey);

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("HttpOverUSBDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return exitCode;
            }
        }

        /// <summary>
        /// Same local-connection check as the IPP-over-USB step, but without a version write.
        /// </summary>
        public class StoreDriverInstallProcess : AbstractSoftwareInstallProcess
        {

            public StoreDriverInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int exitCode = 20;
                int installStatus = 0;

                if (string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName))
                {
                    if (string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress))
                    {
                        exitCode = 0;
                        installStatus = 1;
                    }
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("StoreDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return exitCode;
            }
        }

        /// <summary>
        /// Maps the runtime installer's bool to 0 or 20; no installed status is recorded.
        /// </summary>
        public class VCRuntimeInstallProcess : AbstractSoftwareInstallProcess
        {
            public VCRuntimeInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int exitCode = 20;

                if (OptionalSoftwareLibrary.VCRuntime.RuntimeInstall())
                {
                    exitCode = 0;
                }

                return exitCode;
            }
        }

        /// <summary>
        /// Maps the optional installer's bool to 0 or 20; no installed status is recorded here.
        /// </summary>
        public class CDLabelerInstallProcess : AbstractSoftwareInstallProcess
        {
            public CDLabelerInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                int exitCode = 20;

                if (OptionalSoftwareLibrary.CDLabeler.Install(FUiParam))
                {
                    exitCode = 0;
                }

                return exitCode;
            }
        }

        /// <summary>
        /// Copies the language-specific user guide tree into Program Files, under company,
        /// UserGuide, series and language folders. It records status 1 and returns 0 whenever it
        /// reaches the end; a copy failure throws out of Install instead.
        /// </summary>
        public class UserGuideProcess : AbstractSoftwareInstallProcess
        {

            public UserGuideProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                // Local config with only the base files and the exception file; the Arm/Wpp files
                // that GetConfigFileData adds are not used here.
                SetupCommonLib.ConfigFileInfo configData = new SetupCommonLib.ConfigFileInfo();
                configData.AddFileInfo(FUiParam.datFilesInfo["SeriesDat"], true);
                configData.AddFileInfo(FUiParam.datFilesInfo["ModelDat"], true);
                configData.AddFileInfo(FUiParam.datFilesInfo["LangDat"], true);
                if (FUiParam.datFilesInfo.ContainsKey("ExceptionDat") && File.Exists(FUiParam.datFilesInfo["ExceptionDat"]))
                {
                    configData.AddFileInfo(FUiParam.datFilesInfo["ExceptionDat"], true);
                }

                string userGuidePath = string.Empty;
                string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The FilePath entry is a format string: the guide language name replaces its {0}
                // placeholder. For example, a pattern ending in {0} with language name L gives a
                // source folder ending in L.
                userGuidePath = String.Format(Path.Combine(assemblyPath, configData["FilePath", "UserGuide"]), FUiParam.GetUserGuideLangName());
                // The destination folder name repeats the same language name, so each language
                // gets its own copy.
                string installPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), configData["Series", "Company"], "UserGuide", configData["Series", "SeriesID"], FUiParam.GetUserGuideLangName());
                CopyFiles(userGuidePath, installPath);

                {
                    InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                    installInfoReg.WriteFeatureInstalledStatus("UserGuide", 1, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                }

                return 0;
            }

            private void CopyFiles(string sourcePath, string targetPath)
            {
                /****************************************
                 * Copy source Path 
                ****************************************/
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                    // A newly created target folder takes the source folder's attributes.
                    File.SetAttributes(targetPath, File.GetAttributes(sourcePath));
                }

                // Adds a trailing separator so file names can be appended by plain concatenation.
                if (targetPath[targetPath.Length - 1] != Path.DirectorySeparatorChar)
                    targetPath += Path.DirectorySeparatorChar;

                foreach (string fileName in Directory.GetFiles(sourcePath))
                {
                    // Read-only targets are made writable first, because File.Copy with overwrite
                    // fails on a read-only destination.
                    if (File.Exists(targetPath + Path.GetFileName(fileName)))
                    {
                        FileAttributes attributes = File.GetAttributes(targetPath + Path.GetFileName(fileName));
                        if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            File.SetAttributes(targetPath + Path.GetFileName(fileName), attributes & ~FileAttributes.ReadOnly);
                        }
                    }

                    // Existing files are overwritten; files already in the target but absent from
                    // the source stay.
                    File.Copy(fileName, targetPath + Path.GetFileName(fileName), true);
                }

                // Recurses into each subfolder, building the target path from that folder's name.
                foreach (string path in Directory.GetDirectories(sourcePath))
                {
                    CopyFiles(path, targetPath + Path.GetFileName(path));
                }
            }
        }

        /// <summary>
        /// Installs the update notification package with install-count bookkeeping, then writes its
        /// settings using a driver name chosen from the print type and the selected drivers.
        /// </summary>
        public class SoftwareUpdateInstallProcess : AbstractSoftwareInstallProcess
        {
            public SoftwareUpdateInstallProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                string companyKeyName = GetConfigFileData(FUiParam, "Series", "Company");

                // Read before installing so the count changes only on a state change.
                bool prevInstalled = InstalledInformationRegistry.CheckInstalled(companyKeyName, "SoftwareUpdateNotification");

                int ret = MsiInstallApplication(GetInstallModulePath(FUiParam, "SoftwareUpdateNotification"), string.Empty, IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("SoftwareUpdateNotification"));

                int installStatus = 0;
                if (ret != 20)
                {
                    installStatus = 1;

                    //+ Application Update

                    // Count Up
                    if (!prevInstalled)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_SUT);
                    }
                    string sut = MainViewModel.ResourceProvider.GetResource(InstUI.ViewModel.ResourceID.INSTALL_CHK_SOFTWAREUPDATE);

                    // Setup Software Info.
                    AppUpdateRegistry.SetupModelRegistry(GetConfigFileData(FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_SUT);

                    string version = GetMsiInstalledVersion(companyKeyName, "SoftwareUpdateNotification", "Version");

                    // Setup Common Info.
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_SUT, sut, version);

                    //- Application Update
                }
                else
                {
                    if (prevInstalled)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_SUT);
                    }
                }

                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();
                installInfoReg.WriteFeatureInstalledStatus("SoftwareUpdateNotification", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                string driverName = string.Empty;
                // PrintType "0", compared case-insensitively, uses the model info key itself as
                // the driver name. Otherwise the printer driver is preferred, then the Ps driver,
                // and the printer driver name is the fallback.
                if (string.Compare(GetConfigFileData(FUiParam, "Series", "PrintType"), "0", true) == 0)
                {
                    driverName = FUiParam.modelIFKey;
                }
                else if (FUiParam.featureSelected.Contains("PrinterDriver"))
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "PrinterDriverName");
                }
                else if (FUiParam.featureSelected.Contains("PsDriver"))
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "PsDriverName");
                }
                else
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "PrinterDriverName");
                }
                string modelName = GetConfigFileData(FUiParam, "Model", "ModelName");

                string bscModel = GetConfigFileData(FUiParam, "Model", "BscModel");
                // This INI name comes from its own Series entry rather than the status monitor's.
                string brStsMonIni = GetConfigFileData(FUiParam, "Series", "SoftwareUpdateNotificationIni");

                SoftwareUpdateNotificationSettings.WriteReg(driverName, modelName, bscModel, brStsMonIni);

                return ret;
            }
        }


        /// <summary>
        /// Delegates to the optional-software installer with a shortcut flag and a path key; true
        /// becomes 0 and false becomes 20.
        /// </summary>
        public class iPrintAndScanInstallProccess : AbstractSoftwareInstallProcess
        {
            /// <summary>
            /// Both fields are overwritten by the constructor; the initial values matter only if
            /// that changes.
            /// </summary>
            private bool createShortCut = true;
            private string pathKey = "iPrint&Scan";

            public iPrintAndScanInstallProccess(UiInfoLib.UiSelectedParameter uiParam, bool createShortCut, string pathKey)
            {
                FUiParam = uiParam;
                this.createShortCut = createShortCut;
                this.pathKey = pathKey;
            }

            public override int Install()
            {
                int exitCode = 20;

                if (OptionalSoftwareLibrary.iPrintAndScan.Install(FUiParam, createShortCut, pathKey))
                {
                    exitCode = 0;
                }
                return exitCode;
            }
        }

        /// <summary>
        /// Wrapper that fixes the shortcut flag to true and the path key to the one the factory
        /// uses for this feature.
        /// </summary>
        public class iPrintAndScanWithSCInstallProccess : AbstractSoftwareInstallProcess
        {
            private iPrintAndScanInstallProccess InstallProc;

            public iPrintAndScanWithSCInstallProccess(UiInfoLib.UiSelectedParameter uiParam)
            {
                InstallProc = new iPrintAndScanInstallProccess(uiParam, true, "iPrint&Scan");
            }

            public override int Install()
            {
                return InstallProc.Install();
            }
        }

        /// <summary>
        /// Wrapper that fixes the shortcut flag to false with the no-shortcut path key.
        /// </summary>
        public class iPrintAndScanWithoutSCInstallProccess : AbstractSoftwareInstallProcess
        {
            private iPrintAndScanInstallProccess InstallProc;

            public iPrintAndScanWithoutSCInstallProccess(UiInfoLib.UiSelectedParameter uiParam)
            {
                InstallProc = new iPrintAndScanInstallProccess(uiParam, false, "iPrint&ScanWithoutShortCut");
            }

            public override int Install()
            {
                return InstallProc.Install();
            }
        }

        /// <summary>
        /// Final per-model setup after the feature installs. It registers scan events or button
        /// registration, creates web and guide shortcuts, sets up model registries, checks
        /// firmware, fetches subscription data, writes a model info file and transfers consent. It
        /// relies on installed-status values from earlier steps and returns 0 at its end.
        /// </summary>
        public class MachineDependentInfoProcess : AbstractSoftwareInstallProcess
        {

            public MachineDependentInfoProcess(UiInfoLib.UiSelectedParameter uiParam)
            {
                FUiParam = uiParam;
            }

            public override int Install()
            {
                // Needs the scanner driver selected now or already recorded as installed. The
                // two-variant application above takes priority for WIA events; otherwise, when the
                // other scanning app is installed and supported, button registration is tried
                // first.
                if (IsScannerDriverInstalledForTargetDevice())
                {
                    if (IsControlCenter4InstalledForTargetDevice())
                    {
                        // Register WIA Event (CC4)
                        RegisterWiaEvent("ControlCenter4");
                    }
                    else if (OptionalSoftwareLibrary.iPrintAndScan.IsInstalled() && OptionalSoftwareLibrary.iPrintAndScan.IsSupported(FUiParam))
                    {
                        // iPrintAndScan is targeted
                        ButtonRegistrationResult buttonResult = ButtonRegistrationRegister(FUiParam.deviceInfo);
                        // WIA fallback happens only when registration failed and either the device
                        // does not support button registration or the parameters do not ask for
                        // it. Any other failure registers nothing.
                        if (buttonResult.ErrorCode != ButtonRegistrationErrorCode.Success)
                        {
                            if (buttonResult.ErrorCode == ButtonRegistrationErrorCode.NotSupportButtonRegistration || !FUiParam.IsButtonRegistration())
                            {
                                // Register WIA Event (iPrintScan)
                                RegisterWiaEvent("Brother iPrint&Scan");
                            }
                        }
                    }
                }

                // Create in CreativeCenter shortCut
                string creativeCenterUrl = SetupCommonLib.LinkInfo.GetCreativeCenterUrl(FUiParam, InstUI.SoftwareInstallLibrary.WebTracking.AppParam.WIN_DESKTOP);
                // An empty URL means this model gets no desktop link.
                if (!string.IsNullOrEmpty(creativeCenterUrl))
                {
                    string creativeCenterFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Velmora", "CreativeCenter");
                    if (!Directory.Exists(creativeCenterFolder))
                    {
                        try
                        {
                            // A failure to create the folder is logged, and the existence check
                            // below then skips the shortcut.
                            Directory.CreateDirectory(creativeCenterFolder);
                        }
                        catch (Exception ex)
                        {
                            ExportLog.ExportLogManager.WriteLog("CreateDirectory(CreativeCenter) --> " + ex.ToString());
                        }
                    }

                    if (Directory.Exists(creativeCenterFolder))
                    {
                        string modelName;
                        try
                        {
                            // The model name is URL-escaped; a null name throws, which falls back
                            // to empty.
                            modelName = Uri.EscapeDataString(FUiParam.deviceInfo.modelName);
                        }
                        catch
                        {
                            modelName = string.Empty;
                        }

                        // The URL is a format string: {0} receives desktop-shortcut, {1} the
                        // escaped model name and {2} the serial number.
                        string shortcutUrl = String.Format(creativeCenterUrl, "desktop-shortcut", modelName, FUiParam.deviceInfo.serialNumber);
                        string ccIconPath = Path.Combine(creativeCenterFolder, "cc.ico");
                        // The icon is optional; a missing file drops the icon lines from both
                        // files.
                        if (!File.Exists(ccIconPath))
                        {
                            ccIconPath = string.Empty;
                        }

                        string shortcutPath = Path.Combine(creativeCenterFolder, "Velmora Creative Center.url");
                        // The desktop .lnk points at the .url file and is created only after that
                        // file was written.
                        if (CreateUrlFile(shortcutPath, shortcutUrl, ccIconPath))
                        {
                            string createDesktopShortCutFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Velmora Creative Center.lnk");
                            CreateShortCut(createDesktopShortCutFile, shortcutPath, ccIconPath);
                        }
                    }
                }

                BrMflProRegistry.SetupRegistry(FUiParam);

                {
                    BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                    brMfInfoReg.SetupRegistry(FUiParam);

                    // The queue name stored for the model decides the printer-related steps below;
                    // empty means no queue was recorded.
                    string printerName = brMfInfoReg.GetBrMfInfoValue(FUiParam.modelIFKey, "PrinterName");
                    var deviceType = FUiParam.GetDeviceType();
                    bool isODM = FUiParam.IsODM();

                    // Firmware Update Check
                    if (FUiParam.IsFirmUpdateCheck())
                    {
                        // Non-scanner devices need a recorded queue name, and scanner devices
                        // check with the model flag set. Any other combination checks nothing.
                        if (!string.IsNullOrEmpty(printerName) && deviceType != UiInfoLib.UiSelectedParameterConstants.DeviceType.SCANNER)
                        {
                            CheckFirmUpdate(FUiParam.modelIFKey, isODM);
                        }
                        else if (deviceType == UiInfoLib.UiSelectedParameterConstants.DeviceType.SCANNER)
                        {
                            CheckFirmUpdate(FUiParam.modelIFKey, isODM, true);
                        }
                    }

                    // && binds tighter than ||, so this reads (queue name present and cut print)
                    // or (printer driver installed, silent, and cut print).
                    if (!string.IsNullOrEmpty(printerName) && FUiParam.IsCutPrint()
                        || (InstalledState("PrinterDriver")
                        && FUiParam.GetSilentType() == UiInfoLib.UiSelectedParameterConstants.SilentType.TYPE_SILENT
                        && FUiParam.IsCutPrint()))
                    {
                        // Checks the link names of every resource section, so a shortcut left by
                        // an earlier run in another language is not duplicated.
                        if (!IsExistCutPrintGuideShortCut())
                        {
                            string guideLinkName = MainViewModel.ResourceProvider.GetResource(InstUI.ViewModel.ResourceID.CUTPRINT_STR_LINK);

                            // A resource lookup that returns the key itself is treated as a
                            // missing string.
                            if (!string.Equals(guideLinkName, InstUI.ViewModel.ResourceID.CUTPRINT_STR_LINK))
                            {
                                string shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), guideLinkName + ".url");
                                string guideUrl = SetupCommonLib.LinkInfo.GetCutPrintGuideUrl(FUiParam, InstUI.SoftwareInstallLibrary.WebTracking.AppParam.WIN_DESKTOP);

                                if (!File.Exists(shortcutPath))
                                {
                                    CreateUrlFile(shortcutPath, guideUrl);
                                }
                            }
                        }
                    }
                    UiInfoLib.UiSelectedParameterConstants.RollOrLiberty rollOrLiberty = FUiParam.GetRollOrLiberty();
                    if (rollOrLiberty != UiInfoLib.UiSelectedParameterConstants.RollOrLiberty.NONE)
                    {
                        // Needs a recorded queue name, or an installed printer driver in silent
                        // mode.
                        if (!string.IsNullOrEmpty(printerName) || (InstalledState("PrinterDriver") && FUiParam.Silent))
                        {
                            string resourceId = string.Empty;
                            string guideUrl = string.Empty;

                            // Add Roll or Liberty shortcut
                            switch (rollOrLiberty)
                            {
                                case UiInfoLib.UiSelectedParameterConstants.RollOrLiberty.ROLL:
                                    resourceId = "LINK_ROLLPAPER";
                                    // The roll link is built from the UI culture's two-letter
                                    // language code and the region code from the geo lookup.
                                    var regionCode = InstUI.SetupCommonLibrary.GeoInfoService.GetGeoInfo_ISO2();
                                    guideUrl = "https://support.velmora.example/g/d/cs3m7/w/" + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName + "/" + regionCode + "/";
                                    break;

                                case UiInfoLib.UiSelectedParameterConstants.RollOrLiberty.LIBERTY:
                                    resourceId = "LINK_FABRICROLL";
                                    guideUrl = "https://s.velmora.example/lphowtoprint";
                                    break;
                            }

                            // The same cross-section check as for cut print, using the chosen
                            // resource ID.
                            if (!IsExistRollLibertyGuideShortCut(resourceId))
                            {
                                string guideLinkName = MainViewModel.ResourceProvider.GetResource(resourceId);

                                // Unlike the cut-print check, only an empty name is rejected here.
                                if (!string.IsNullOrEmpty(guideLinkName))
                                {
                                    string shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), guideLinkName + ".url");

                                    if (!File.Exists(shortcutPath))
                                    {
                                        CreateUrlFile(shortcutPath, guideUrl);
                                    }
                                }
                            }
                        }
                    }

                    // Reading Printer InitData
                    if (!string.IsNullOrEmpty(printerName) && !InstUI.SetupCommonLibrary.EnvironmentInfo.IsEnvironmentDependent() && !FUiParam.IsUsbAndDriverRankingOn())
                    {
                        // Only for queues set up outside the script mode and USB ranking mode.
                        // Each call fills one field of the parameters' current printer settings.
                        FUiParam.GetPrinterCurrentParam(printerName, "CopiedQueue");  // set PrinterCurrentParam.CopiedQueue
                        FUiParam.GetPrinterCurrentParam(printerName, "Duplex");        // set PrinterCurrentParam.Duplex                                    
                    }

                    // Subscription param
                    ViewModel.MainViewModel.SelectedParam.subscriptionParam = GetSubscriptionServiceParam(FUiParam);

                    // Create Model Info file
                    {
                        // The model info file is written after the model registries are set up.
                        BrLauncherSetting brlaunchSetting = new BrLauncherSetting(FUiParam);
                        brlaunchSetting.CreateModelInfoFile();
                    }
                }

                // Status Monitor Registry
                if (OptionalSoftwareLibrary.iPrintAndScan.IsSupported(FUiParam) && !FUiParam.IsSupportedFeature("StatusMonitor") && FUiParam.IsSupportedFeature("PrinterDriver"))
                {
                    // Monitor settings are written here only when the other scanning app is
                    // supported, the printer driver feature is supported and there is no status
                    // monitor feature.
                    StatusMonitorSettings.WriteStatusMonitorReg(FUiParam);
                }

                // Consent transfer happens only for interactive installs. It blocks on the async
                // call, and any failure, including a faulted task, is ignored.
                if (!ViewModel.MainViewModel.SelectedParam.Silent)
                {
                    // Consent Management
                    try
                    {
                        var lamgmt = new InstUI.ConsentManagement.LAMgmtService(
                                ViewModel.MainViewModel.SelectedParam.deviceInfo,
                                ViewModel.MainViewModel.SelectedParam.langID,
                                false, true);
                        // .Result blocks this thread until the async transfer completes.
                        var result = lamgmt.TrySendAgreementAsync().Result;
                        ExportLog.ExportLogManager.WriteLog("Transfer ConsentInfo Result : " + result.ResultCode.ToString());
                    }
                    catch
                    {
                        //process success
                    }
                }

                return 0;
            }

            /// <summary>
            /// Returns the company and model names joined by a space, or empty when either is
            /// missing or loading the config throws.
            /// </summary>
            private string GetModelParam(UiInfoLib.UiSelectedParameter uiParam)
            {
                SetupCommonLib.ConfigFileInfo configData = new SetupCommonLib.ConfigFileInfo();
                string searchModelName = string.Empty;

                try
                {
                    configData.AddUiSelectedParameterInfo(uiParam);
                    string companyName = configData["Series", "Company"];
                    string modelName = configData["Model", "ModelName"];
                    if (!string.IsNullOrEmpty(companyName) && !string.IsNullOrEmpty(modelName))
                    {
                        searchModelName = companyName + " " + modelName;
                    }
                }
                catch (Exception exc)
                {
                    searchModelName = string.Empty;
                    ExportLog.ExportLogManager.WriteLog(exc.Message);
                }
                return searchModelName;
            }

            /// <summary>
            /// Series outside the subscription service get a default result immediately. Otherwise
            /// it makes up to five attempts with one-second pauses: a success is returned at once,
            /// not-applicable stops with a default, and an empty model name is reloaded instead of
            /// sent. The worst case is five server calls and about five seconds of sleeping before
            /// the default is returned.
            /// </summary>
            private InstUI.SoftwareInstallLibrary.Subscription.SubscriptionReturn GetSubscriptionServiceParam(UiInfoLib.UiSelectedParameter uiParam)
            {
                string searchModelName = GetModelParam(uiParam);
                var subscription = new InstUI.SoftwareInstallLibrary.Subscription(
                        InstUI.ViewModel.MainViewModel.SelectedParam.subscriptionServerConfig);

                if (!subscription.IsSubscriptionServiceSeries(uiParam.GetSeriesID()))
                {
                    return new InstUI.SoftwareInstallLibrary.Subscription.SubscriptionReturn();
                }

                for (int i = 0; i < 5; i++)
                {
                    if (!string.IsNullOrEmpty(searchModelName))
                    {
                        InstUI.SoftwareInstallLibrary.Subscription.SubscriptionReturn result = subscription.GetSubscriptionParam(searchModelName, FUiParam.langID);
                        if (result.succeed)
                        {
                            return result;
                        }
                        else
                        {
                            // Not-applicable is final, so it returns without further retries.
                            if (result.resultCode == BolService.Data.ResultCode.RC_NOT_APPLICABLE)
                            {
                                return new InstUI.SoftwareInstallLibrary.Subscription.SubscriptionReturn();
                            }

                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        // Each reload uses up one of the five attempts.
                        System.Threading.Thread.Sleep(1000);
                        searchModelName = GetModelParam(FUiParam);
                    }
                }
                if (string.IsNullOrEmpty(searchModelName))
                {
                    ExportLog.ExportLogManager.WriteLog("ModelNamePrameter:Empty");
                }
                return new InstUI.SoftwareInstallLibrary.Subscription.SubscriptionReturn();
            }

            /// <summary>
            /// True when the scanner driver is selected in this run or recorded as installed
            /// earlier.
            /// </summary>
            private bool IsScannerDriverInstalledForTargetDevice()
            {
                return FUiParam.featureSelected.Contains("ScannerDriver") || InstalledState("ScannerDriver");
            }

            /// <summary>
            /// True when either application variant is selected in this run or recorded as
            /// installed earlier.
            /// </summary>
            private bool IsControlCenter4InstalledForTargetDevice()
            {
                return FUiParam.featureSelected.Contains("ControlCenter4.mfp") || FUiParam.featureSelected.Contains("ControlCenter4.ds")
                        || InstalledState("ControlCenter4.mfp") || InstalledState("ControlCenter4.ds");
            }

            /// <summary>
            /// Registers scan events with the WIA manager when it is available: network devices by
            /// node name and IP address, silent USB treated as done without registering, and other
            /// USB devices by vendor and product ID. Without the manager it falls back to a helper
            /// executable when a scanner name is known. Exceptions are logged and give false.
            /// </summary>
            private bool RegisterWiaEvent(string targetKeyName)
            {
                try
                {
                    WiaEventManager wiaEvent = new WiaEventManager();
                    if (wiaEvent.IsAvaiable)
                    {
                        if ((!string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress)) || (!string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName)))
                        {
                            return wiaEvent.RegisterWithNetwork(targetKeyName, FUiParam.deviceInfo.nodeName, FUiParam.deviceInfo.ipAddress);
                        }
                        else
                        {
                            // Silent USB returns true without registering anything.
                            if (FUiParam.GetSilentType() == UiInfoLib.UiSelectedParameterConstants.SilentType.TYPE_SILENT)
                            {
                                return true;
                            }
                            else
                            {
                                string vid = GetConfigFileData(FUiParam, "Series", "VendorID");
                                string pid = GetConfigFileData(FUiParam, "Model", "ProductID");
                                return wiaEvent.RegisterWithUSB(targetKeyName, vid, pid);
                            }
                        }
                    }
                    else
                    {
                        // With no scanner name the method ends with false.
                        string scannerName = GetScannerName();
                        if (!string.IsNullOrEmpty(scannerName))
                        {
                            return StartWiEvRgExe(scannerName, targetKeyName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExportLog.ExportLogManager.WriteLog(ex.ToString());
                }
                return false;
            }

            /// <summary>
            /// When the registration manager is unavailable it returns a failed result with
            /// FunctionError, which the caller treats like any other non-success code.
            /// </summary>
            private InstUI.SoftwareInstallLibrary.ButtonRegistrationResult ButtonRegistrationRegister(SearchDeviceLib.DeviceInfo dev)
            {
                InstUI.SoftwareInstallLibrary.ButtonRegistrationManager btnRegManager = new InstUI.SoftwareInstallLibrary.ButtonRegistrationManager();

                if (btnRegManager.IsAvaiable)
                {
                    return btnRegManager.ButtonRegistration(dev);
                }

                return new InstUI.SoftwareInstallLibrary.ButtonRegistrationResult(false, InstUI.SoftwareInstallLibrary.ButtonRegistrationErrorCode.FunctionError);
            }

            /// <summary>
            /// Network: scanner name from the model info registry. USB: the config driver name,
            /// dropped in silent mode when the device library does not report it as the target USB
            /// driver.
            /// </summary>
            private string GetScannerName()
            {
                string scannerName = string.Empty;
                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                if ((!string.IsNullOrEmpty(FUiParam.deviceInfo.nodeName)) || (!string.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress)))
                {
                    scannerName = brMfInfoReg.GetBrMfInfoValue(FUiParam.modelIFKey, "ScannerName");
                }
                else
                {
                    scannerName = GetConfigFileData(FUiParam, "Model", "ScannerDriverName");
                    if ((!SearchDeviceLib.SetupDiImageClass.IsTargetUSBDriver(scannerName)) && FUiParam.Silent)
                    {
                        scannerName = string.Empty;
                    }
                }

                return scannerName;
            }

            /// <summary>
            /// Runs the event-registration executable beside the assembly and waits with no
            /// timeout. It returns false only when the process fails to start; its exit code is not
            /// checked. If the file is absent nothing runs and true is returned.
            /// </summary>
            private bool StartWiEvRgExe(string scannerName, string targetKeyName)
            {
                bool ret = true;
                var brWiEvRgPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SupportModules", "BrWiEvRg", "BrWiEvRg.exe");
                if (File.Exists(brWiEvRgPath))
                {
                    // The scanner name is quoted so names with spaces stay one value.
                    var arguments = "/R /M=\"" + scannerName + "\"" + " /A=\"" + targetKeyName + "\"";
                    Process brwievrg = null;
                    try
                    {
                        brwievrg = Process.Start(brWiEvRgPath, arguments);
                        brwievrg.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        ExportLog.ExportLogManager.WriteLog(brWiEvRgPath + " " + ex.Message);
                        ret = false;
                    }
                    finally
                    {
                        if (brwievrg != null)
                        {
                            brwievrg.Close();
                        }
                    }
                }

                return ret;
            }

            /// <summary>
            /// Writes an Internet shortcut file in shift_jis encoding, overwriting any existing
            /// file, with URL and optional icon lines. It returns false on any write error, for
            /// example when the folder is not writable.
            /// </summary>
            private bool CreateUrlFile(string urlFilePath, string url, string iconPath = "")
            {
                bool retVal = false;

                try
                {
                    Encoding encoding = Encoding.GetEncoding("shift_jis");
                    using (var writer = new StreamWriter(urlFilePath, false, encoding))
                    {
                        writer.WriteLine("[InternetShortcut]");
                        writer.WriteLine("URL=" + url);
                        if (!string.IsNullOrEmpty(iconPath))
                        {
                            writer.WriteLine("IconFile=" + iconPath);
                            writer.WriteLine("IconIndex=0");
                        }
                    }
                    retVal = true;
                }
                catch (Exception ex)
                {
                    ExportLog.ExportLogManager.WriteLog("CreateUrlFile --> " + ex.ToString());
                }

                return retVal;
            }

            /// <summary>
            /// Creates a .lnk through a COM object made from the class ID, sets the target and an
            /// optional icon at index 0, saves through a late-bound Save, and releases both COM
            /// objects. Any error is swallowed, and the release calls are skipped in that case.
            /// </summary>
            private void CreateShortCut(string shortcutPath, string linkPath, string iconPath = "")
            {
                try
                {
                    Type type = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
                    dynamic shell = Activator.CreateInstance(type);
                    dynamic shortcut = shell.CreateShortcut(shortcutPath);

                    shortcut.TargetPath = linkPath;

                    if (!string.IsNullOrEmpty(iconPath))
                    {
                        // Icon locations take the form path,index, so index 0 is appended.
                        shortcut.IconLocation = iconPath + ",0";
                    }

                    type.InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, shortcut, null);
                    Marshal.FinalReleaseComObject(shortcut);
                    Marshal.FinalReleaseComObject(shell);
                }
                catch { }
            }

            /// <summary>
            /// Same lookup as the 64-bit scanner step: only status 1 under the series company key
            /// counts as installed.
            /// </summary>
            public bool InstalledState(string featureName)
            {
                InstalledInformationRegistry installInfoReg = new InstalledInformationRegistry();

                SetupCommonLib.ConfigFileInfo configData = new SetupCommonLib.ConfigFileInfo();
                configData.AddUiSelectedParameterInfo(FUiParam);

                string companyKeyName = configData["Series", "Company"];

                int installStatus = installInfoReg.GetFeatureInstalledStatus(featureName, FUiParam.modelIFKey, companyKeyName);

                if (1 != installStatus)
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            /// <summary>
            /// Blocks on the async tool download. A successful result is stored on the shared
            /// selected parameters; a failure is logged, with its exception when one is present.
            /// </summary>
            private void CheckFirmUpdate(string modelIFKey, bool isODM = false, bool isDSModel = false)
            {
                FirmUpdateCheck.FirmUpdate.FirmUpdateService firmUpdateService = new FirmUpdateCheck.FirmUpdate.FirmUpdateService();

                // .Result blocks until the download completes; an exception thrown by the task
                // itself is not caught here.
                FirmUpdateCheck.FirmUpdate.ServiceReturn result = firmUpdateService.DownloadFirmUpdateTool(modelIFKey, isODM: isODM, isDSModel: isDSModel).Result;
                if (result.succeed)
                {
                    ViewModel.MainViewModel.SelectedParam.firmUpdateServiceResult = result;
                }
                else
                {
                    ExportLog.ExportLogManager.WriteLog("CheckFirmUpdate Fail : DownloadFirmUpdateTool( " + modelIFKey + " )");
                    if (result.e != null)
                    {
                        ExportLog.ExportLogManager.WriteLog(result.e.ToString());
                    }
                }
            }

            /// <summary>
            /// Reads Resource.dat beside the assembly and checks every section's cut-print link
            /// name for a matching .url on the common desktop. Any match counts as existing, and an
            /// error reading the file gives false.
            /// </summary>
            private bool IsExistCutPrintGuideShortCut()
            {
                bool isExist = false;
                try
                {
                    string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    SetupCommonLib.IniFile modelResource = new SetupCommonLib.IniFile(Path.Combine(exeDir, "Resource.dat"));

                    List<string> sectionList = modelResource.EnumSections();
                    foreach (string section in sectionList)
                    {
                        string guideLinkName = modelResource[section, InstUI.ViewModel.ResourceID.CUTPRINT_STR_LINK];
                        if (!string.IsNullOrEmpty(guideLinkName) && File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), guideLinkName + ".url")))
                        {
                            ExportLog.ExportLogManager.WriteLog("Exist cutPrintGuide shortcut[" + guideLinkName + "]");
                            isExist = true;
                            break;
                        }
                    }
                }
                catch { }
                return isExist;
            }

            /// <summary>
            /// Same scan as the cut-print check, using the link resource ID passed in. An empty ID
            /// finds no names and gives false.
            /// </summary>
            private bool IsExistRollLibertyGuideShortCut(string linkNameID)
            {
                bool isExist = false;
                try
                {
                    string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    SetupCommonLib.IniFile modelResource = new SetupCommonLib.IniFile(Path.Combine(exeDir, "Resource.dat"));

                    List<string> sectionList = modelResource.EnumSections();
                    foreach (string section in sectionList)
                    {
                        string guideLinkName = modelResource[section, linkNameID];
                        if (!string.IsNullOrEmpty(guideLinkName) && File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), guideLinkName + ".url")))
                        {
                            ExportLog.ExportLogManager.WriteLog("Exist Roll/Liberty Guide shortcut[" + guideLinkName + "]");
                            isExist = true;
                            break;
                        }
                    }
                }
                catch { }
                return isExist;
            }
        }


        /// <summary>
        /// Maps a feature name to its process. Names are case-sensitive, and an unknown name throws
        /// NotSupportedException with the name as its message. Each call builds a new object
        /// sharing the factory's parameter object.
        /// </summary>
        public SoftwareInstallProcessFactory.AbstractSoftwareInstallProcess Create(string featureName)
        {
            switch (featureName)
            {
                case "ControlCenter4.mfp":
                    return new ControlCenter4MfpInstallProcess(FUiParam);
                case "ControlCenter4.ds":
                    return new ControlCenter4DsInstallProcess(FUiParam);
                case "StatusMonitor":
                    return new StatusMonitorInstallProcess(FUiParam);
                case "StatusMonitorDS":
                    return new StatusMonitorDsInstallProcess(FUiParam);
                case "RemoteSetup":
                    return new RemoteSetupInstallProcess(FUiParam);
                case "PcFaxRx":
                    return new PCFaxRxInstallProcess(FUiParam);
                case "PcFaxTx":
                    return new PCFaxTxInstallProcess(FUiParam);
                case "StatusIndicator":
                    return new StatusIndicatorInstallProcess(FUiParam);
                case "UsbRepairTool":
                    return new UsbRepairToolInstallProcess(FUiParam);
                case "NetworkRepairTool":
                    return new NetworkRepairToolInstallProcess(FUiParam);
                case "BrotherHelp":
                    return new BrotherHelpInstallProcess(FUiParam);
                case "BrLauncher":
                    return new BrLauncherInstallProcess(FUiParam);
                case "BrLogRx":
                    return new BrLogRxInstallProcess(FUiParam);
                case "WiaScannerUtility":
                    return new WiaScannerUtilityInstallProcess(FUiParam);
                case "DeviceDetect":
                    return new DeviceDetectInstallProcess(FUiParam);
                case "PrinterDriver":
                    return new PrinterDriverInstallProcess(FUiParam);
                case "PsDriver":
                    return new PsDriverInstallProcess(FUiParam);
                case "ScannerDriver":
                    return new ScannerDriverInstallProcess(FUiParam);
                case "ScannerDriver64":
                    return new ScannerDriver64InstallProcess(FUiParam);
                case "PortDriver":
                    return new PortDriverInstallProcess(FUiParam);
                case "IPPoverUSBDriver":
                    return new IPPoverUSBDriverInstallProcess(FUiParam);
                case "PjlDriver":
                    return new PJLDriverInstallProcess(FUiParam);
                case "WFDriver":
                    return new WFDriverInstallProcess(FUiParam);
                case "HttpOverUSBDriver":
                    return new HttpOverUSBDriverInstallProcess(FUiParam);
                case "StoreDriver":
                    return new StoreDriverInstallProcess(FUiParam);
                case "BrSupportTools":
                    return new BrSupportToolsInstallProcess(FUiParam);
                case "HowToGuide":
                    return new HowToGuideInstallProcess(FUiParam);
                // The info-settings name maps to the machine-dependent final setup step.
                case "InfoSettings":
                    return new MachineDependentInfoProcess(FUiParam);
                case "VCRuntime":
                    return new VCRuntimeInstallProcess(FUiParam);
                case "CDLabeler":
                    return new CDLabelerInstallProcess(FUiParam);
                case "UserGuide":
                    return new UserGuideProcess(FUiParam);
                case "SoftwareUpdateNotification":
                    return new SoftwareUpdateInstallProcess(FUiParam);
                case "iPrint&Scan":
                    return new iPrintAndScanWithSCInstallProccess(FUiParam);
                case "iPrint&ScanWithoutShortCut":
                    return new iPrintAndScanWithoutSCInstallProccess(FUiParam);
                case "RemoteSetup_F":
                    return new RemoteSetupFITInstallProcess(FUiParam);
                case "PcFaxRx_prev":
                    return new PCFaxRxPreviousVerInstallProcess(FUiParam);

                default:
                    // Callers must pass only the names listed above; there is no fallback process.
                    throw new NotSupportedException(featureName);
 
            }
        }
    }
    
}
