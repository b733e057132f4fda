/*
 * Maps a feature key to an installer object and runs that component's setup. Most components
 * install a package through Windows Installer; some only re-enumerate a USB device, copy files or
 * call another installer class, and the InfoSettings key writes per-model settings.
 * SoftwareInstallProcessFactory.Create picks a nested subclass of AbstractSoftwareInstallProcess
 * by exact key and passes it the shared UiSelectedParameter, which carries the selected features,
 * the device address values and the dat file paths. Each Install returns 0 for success, 10 for
 * skipped or 20 for failure, and most then record an installed status (1 unless the result was 20)
 * under the model key and company name. Later steps read those recorded statuses, so the order in
 * which processes run changes what the x64 scanner driver and InfoSettings steps do.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;

using SetupCommonLib;
using SetupCommonLib.ScanTwainCore;
using UiInfoLib;

using InstUI.ConsentManagement;
using InstUI.ExportLog;
using InstUI.ViewModel;
using InstUI.SoftwareInstallLibrary;

using OptionalSoftwareLibrary;

namespace SoftwareInstallLib
{
    /// <summary>
    /// Holds one UiSelectedParameter and hands it to every process object that Create builds. The
    /// install classes are nested here so Create can construct them directly. The factory keeps no
    /// other state, so one instance can create any number of processes.
    /// </summary>
    public class SoftwareInstallProcessFactory
    {
        /// <summary>
        /// Stored as given and passed to each created process. Some processes write back into it,
        /// such as PrinterDriverInstallProcess setting addPrintQueue, so processes created later
        /// from this factory read the same object.
        /// </summary>
        private UiSelectedParameter FUiParam;

        /// <summary>
        /// No null check is made here; a null parameter only fails later, when an Install step
        /// reads one of its members.
        /// </summary>
        public SoftwareInstallProcessFactory(UiSelectedParameter uiParam)
        {
            this.FUiParam = uiParam;
        }

        // ソフトウェアインストールクラスのオブジェクトを生成して返す
        public AbstractSoftwareInstallProcess Create(string featureName)
        {
            // Matches featureName by exact, case-sensitive comparison, so a key that differs only
            // in case or spacing falls to default. Each call builds a fresh object and nothing is
            // cached, so calling Create twice with the same key gives two independent processes.
            switch (featureName)
            {
                // The two ControlCenter4 keys create different wrappers that share one
                // implementation. They differ only in the key passed on, which selects the package
                // path in the FilePath section, the MSI log name and the name under which install
                // status is recorded.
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
                case "InfoSettings":
                    // InfoSettings installs no package. It maps to MachineDependentInfoProcess,
                    // which writes per-model settings and shortcuts and reads the statuses other
                    // processes recorded, so its effect depends on whether those installs have
                    // already run.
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
                    // Both iPrint keys wrap the same iPrintAndScanInstallProccess class. The first
                    // asks for a desktop shortcut and the second does not, and each passes its own
                    // key through as the path key.
                    return new iPrintAndScanWithSCInstallProccess(FUiParam);
                case "iPrint&ScanWithoutShortCut":
                    return new iPrintAndScanWithoutSCInstallProccess(FUiParam);
                case "RemoteSetup_F":
                    return new RemoteSetupFITInstallProcess(FUiParam);
                default:
                    // Any key not listed above, including a null featureName, ends here. The
                    // exception propagates to the caller, so a feature list given to Create must
                    // hold only the keys in this switch.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Base class for every install step. Subclasses set FUiParam in their constructors and
        /// implement Install, which returns 0 (success), 10 (skipped) or 20 (failure). The
        /// protected helpers turn an MSI package path and a property string into one of those
        /// codes, read per-model values from the dat files and build log file paths.
        /// </summary>
        public abstract class AbstractSoftwareInstallProcess
        {
            /// <summary>
            /// The MSI action chosen before the installer is called. normal means a fresh install,
            /// reinstall means installing over an older copy from the package, and installskip
            /// means nothing runs and MsiInstall reports 10.
            /// </summary>
            private static class MsiInstallPattern
            {
                public const Int32 normal = 0;
                public const Int32 reinstall = 1;
                public const Int32 installskip = 2;
            }

            //------------------------------------------------------
            // MSIインストール
            //------------------------------------------------------
            protected UiSelectedParameter FUiParam;

            // MSIインストール
            public abstract Int32 Install();

            // アプリケーションのインストール
            protected int MsiInstallApplication(string filePath, string arguments, string logFilePath)
            {
                // Chooses install, reinstall or skip from what is already on the machine (see
                // MsiInstallNormal) and runs with no installer UI. The application installs below
                // use this path.
                return MsiInstallNormal(filePath, arguments, logFilePath, SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE);
            }

            // アプリケーションのインストール（アンインストール強制）
            protected int MsiInstallAlwaysRemoveInstall(string filePath, string arguments, string logFilePath)
            {
                // Removes every product that shares the package's UpgradeCode and then installs,
                // with no UI. ScannerDriver64InstallProcess uses it, so the x64 package is laid
                // down fresh even when the same version is already present.
                return MsiInstallAlwaysRemove(filePath, arguments, logFilePath, SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE);
            }

            // WHQLドライバのインストール
            protected int MsiInstallWHQLDriver(string filePath, string arguments, string logFilePath)
            {
                // Starts from a basic, progress-only UI with the cancel button hidden. A driver
                // package without the WHQL flag therefore shows progress while it installs but
                // offers no way to cancel part-way.
                WindowsInstaller.INSTALLUILEVEL uiLevel = WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_BASIC
                                                        | WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_HIDECANCEL
                                                        | WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_PROGRESSONLY;

                // The package's own WHQL property decides the UI. Only the value "1", compared
                // ignoring case, drops to no UI; a missing or any other value keeps the progress
                // UI. Either way the install goes through MsiInstallAlwaysRemove, so related
                // products are removed first.
                if (string.Equals(WindowsInstaller.GetPackageInfo(filePath, "WHQL"), "1", StringComparison.OrdinalIgnoreCase))
                {
                    // WHQLドライバ
                    uiLevel = WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE;
                }

                return MsiInstallAlwaysRemove(filePath, arguments, logFilePath, uiLevel);
            }

            // WHQL未取得ドライバのインストール
            protected int MsiInstallSelfSignDriver(string filePath, string arguments, string logFilePath)
            {
                // Same forced removal and install as the WHQL path, but always with the
                // progress-only UI because no WHQL property is read. PCFaxTxInstallProcess uses it
                // for its fax driver package.
                return MsiInstallAlwaysRemove(filePath, arguments, logFilePath,
                                                WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_BASIC
                                                | WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_HIDECANCEL
                                                | WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_PROGRESSONLY);
            }

            // アプリケーションのインストール
            private int MsiInstallNormal(string filePath, string arguments, string logFilePath, SetupCommonLib.WindowsInstaller.INSTALLUILEVEL uiLevel = SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE)
            {
                // Defaults to skip, so an installed product whose version cannot be read, or is
                // not older than the package, is left alone. Example: installed 1.2.0 and package
                // 1.10.0 give reinstall, because Version compares each part as a number (10 > 2);
                // installed 1.10.0 and package 1.10.0 give skip; a newer installed copy also gives
                // skip.
                int installPatern = MsiInstallPattern.installskip;
                string productCode = WindowsInstaller.GetPackageInfo(filePath, "ProductCode");

                // A product code that is not installed gives a plain install whatever the versions
                // are; the version checks below only decide between reinstall and skip.
                if (WindowsInstaller.IsInstalled(productCode))
                {
                    // An empty ProductVersion in the package, or an empty VersionString for the
                    // installed product, leaves installskip, so a package without a readable
                    // version never reinstalls over an existing copy.
                    string packageVer = WindowsInstaller.GetPackageInfo(filePath, "ProductVersion");
                    if (!String.IsNullOrEmpty(packageVer))
                    {
                        string productVer = WindowsInstaller.GetProductInfo(productCode, "VersionString");
                        if (!String.IsNullOrEmpty(productVer))
                        {
                            // new Version throws on a string that is not two to four dot-separated
                            // numbers, and no caller in this file catches it, so a malformed
                            // version ends the whole Install call with an exception instead of
                            // returning 20.
                            if (new Version(packageVer) > new Version(productVer))
                            {
                                installPatern = MsiInstallPattern.reinstall;
                            }
                        }
                    }
                }
                else
                {
                    installPatern = MsiInstallPattern.normal;
                }

                // The UI level chosen by the caller is passed on unchanged; only the install
                // pattern is decided in this method.
                return MsiInstall(filePath, arguments, installPatern, logFilePath, uiLevel);
            }

            // アプリケーションのインストール（アンインストール強制）
            private int MsiInstallAlwaysRemove(string filePath, string arguments, string logFilePath = null, SetupCommonLib.WindowsInstaller.INSTALLUILEVEL uiLevel = SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE)
            {
                // Removal is keyed on the package's UpgradeCode, so every installed product of the
                // same family, older or newer, is uninstalled. An empty UpgradeCode skips removal
                // and goes straight to a normal install.
                string upgradeCode = WindowsInstaller.GetPackageInfo(filePath, "UpgradeCode");
                if (!String.IsNullOrEmpty(upgradeCode))
                {
                    // A null list means nothing to remove, as does an empty one.
                    List<string> prodcutCodeList = WindowsInstaller.EnumRelatedProducts(upgradeCode);
                    if (prodcutCodeList != null)
                    {
                        foreach (string productCode in prodcutCodeList)
                        {
                            // Each related product is uninstalled silently with no log path, and
                            // the return value is not read, so the install below runs whatever the
                            // uninstall outcome was.
                            WindowsInstaller.Uninstall(productCode, WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE, null);
                        }
                    }
                }

                // Always the normal pattern, since the related products were just removed; this
                // path never yields the skip code 10.
                return MsiInstall(filePath, arguments, MsiInstallPattern.normal, logFilePath, uiLevel);
            }

            /// <summary>
            /// Windows Installer return codes that count as success: 0, and 3010, which means the
            /// install completed but a restart is needed.
            /// </summary>
            private static class InConstants
            {
                public const Int32 ERROR_SUCCESS = 0;
                public const Int32 ERROR_SUCCESS_REBOOT_REQUIRED = 3010;

            }

            /// <summary>
            /// Runs the chosen action and folds the installer's return code into this file's three
            /// codes. Skip gives 10 without calling the installer; ERROR_SUCCESS or
            /// ERROR_SUCCESS_REBOOT_REQUIRED gives 0; any other installer code, or a pattern value
            /// other than the three defined, leaves 20.
            /// </summary>
            private int MsiInstall(string filePath, string arguments, int installPatern, string logFilePath, SetupCommonLib.WindowsInstaller.INSTALLUILEVEL uiLevel = SetupCommonLib.WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE)
            {
                // Starts as failure, so only an explicit success code below, or the skip branch,
                // can change it.
                int result = 20;
                // Every MSI call gets these two properties on its command line, after a space, so
                // callers pass only their own properties.
                arguments += " MSIFASTINSTALL=1 ARPSYSTEMCOMPONENT=1";
                if (installPatern == MsiInstallPattern.installskip)
                {
                    result = 10;
                }
                else if (installPatern == MsiInstallPattern.normal || installPatern == MsiInstallPattern.reinstall)
                {
                    // Logged after the fixed properties are appended, so the log shows the full
                    // property string the installer receives.
                    ExportLogManager.WriteLog("      MSI Command Line : " + arguments);
                    Int32 ret = 0;

                    // normal goes to a fresh install and reinstall to ReinstallFromPackage; both
                    // get the same arguments, UI level and log path.
                    if (installPatern == MsiInstallPattern.normal)
                    {
                        // インストール
                        ret = WindowsInstaller.Install(filePath, arguments, uiLevel, logFilePath);
                    }
                    else
                    {
                        // 再インストール
                        ret = WindowsInstaller.ReinstallFromPackage(filePath, arguments, uiLevel, logFilePath);
                    }

                    if (ret == InConstants.ERROR_SUCCESS)
                    {
                        result = 0;
                    }
                    else if (ret == InConstants.ERROR_SUCCESS_REBOOT_REQUIRED)
                    {
                        result = 0;
                    }

                    ExportLogManager.WriteLog("      MsiInstallProduct ret: " + ret + " (MsiInstallProduct function's return value)");
                }
                // Logged for every call, skips included, together with the legend for the three
                // codes.
                ExportLogManager.WriteLog("      MSI Result: " + result + " (0:Success 10:Skip 20:Failed)");

                return result;
            }

            // MSIインストール先取得
            protected string GetMsiInstalledPath(string companyKey, string featureKey, string regName)
            {
                // Reads the value named regName for the feature under the company key. A null or
                // empty value becomes String.Empty, so callers get a non-null string they can
                // write straight into the registry.
                InstalledInformationRegistry installedReg = new InstalledInformationRegistry();
                string msiPath = installedReg.GetFeatureInstalledPath(companyKey, featureKey, regName);
                if (!String.IsNullOrEmpty(msiPath))
                {
                    return msiPath;
                }

                return String.Empty;
            }

            // MSIインストールバージョン取得
            protected string GetMsiInstalledVersion(string companyKey, string featureKey, string regName)
            {
                // Uses the same registry lookup as GetMsiInstalledPath; only regName differs, so
                // callers pass "Version" to get the recorded version instead of a path.
                return GetMsiInstalledPath(companyKey, featureKey, regName);
            }

            //-------------------
            // OEM対応 START
            protected bool IsOemModel(UiSelectedParameter uiParam)
            {
                // A model counts as OEM only when Series/Oem equals "1"; an empty, missing or
                // other value gives false. Callers use this to pass an empty log path for OEM
                // models, so CreateMsiLogFilePath is not called for them.
                bool result = false;
                if (String.Compare(this.GetConfigFileData(uiParam, "Series", "Oem"), "1") == 0)
                {
                    result = true;
                }
                return result;
            }
            // OEM対応 END
            //-------------------

            // インストールモジュールのパスを取得する
            protected string GetInstallModulePath(UiSelectedParameter uiParam, string featureKey)
            {
                // Joins the folder of the running assembly with the relative path stored under
                // FilePath for featureKey. The lookup goes through this.FUiParam, not the uiParam
                // argument. If the stored path is absolute, Path.Combine returns it unchanged.
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GetConfigFileData(this.FUiParam, "FilePath", featureKey));
            }

            // 設定ファイルからデータを取得する
            protected string GetConfigFileData(UiSelectedParameter uiParam, string section, string key)
            {
                // Builds a new ConfigFileInfo and adds the series, model and language dat files on
                // every call; nothing is cached between calls, so a method that looks up many keys
                // repeats this work for each one.
                ConfigFileInfo configData = new ConfigFileInfo();
                configData.AddFileInfo(uiParam.datFilesInfo["SeriesDat"], true);
                configData.AddFileInfo(uiParam.datFilesInfo["ModelDat"], true);
                configData.AddFileInfo(uiParam.datFilesInfo["LangDat"], true);

                // The exception dat file is optional: it is added only when its key exists and the
                // file is on disk, so a missing exception file is not an error.
                if (uiParam.datFilesInfo.ContainsKey("ExceptionDat") && File.Exists(uiParam.datFilesInfo["ExceptionDat"]))
                {
                    configData.AddFileInfo(uiParam.datFilesInfo["ExceptionDat"], true);
                }

                // Section and key select one value from the files added above.
                return configData[section, key];

            }

            // MSIインストーラログファイル名作成
            protected string CreateMsiLogFilePath(string featureKey)
            {
                // Stays empty unless the log folder exists or could be created, so the caller gets
                // either a full log file path or an empty string.
                String retPath = String.Empty;

                // The folder is a fixed path under the common application data folder ending in
                // MsiLog. Example: featureKey "PCFaxTx" gives a file named MSI_INST_PCFaxTx.log in
                // that folder.
                String logFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brother", "BrLog", "MsiLog");
                if (!System.IO.Directory.Exists(logFolderPath))
                {
                    try
                    {
                        // The folder's existence is checked again after creating it, so a path is
                        // returned only when the folder is really there.
                        System.IO.Directory.CreateDirectory(logFolderPath);
                        if (System.IO.Directory.Exists(logFolderPath))
                        {
                            retPath = System.IO.Path.Combine(logFolderPath, String.Format("MSI_INST_{0}.log", featureKey));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure to create the folder is logged and swallowed; the caller then
                        // passes an empty log path and the install still runs.
                        ExportLogManager.WriteLog("CreateMsiLogFilePath --> " + ex.ToString());
                    }
                }
                else
                {
                    retPath = System.IO.Path.Combine(logFolderPath, String.Format("MSI_INST_{0}.log", featureKey));
                }

                return retPath;
            }

            // 会社のキー名取得
            protected string GetCompanyName(UiSelectedParameter uiParam)
            {
                // Same value as Series/Company; every WriteFeatureInstalledStatus call in this
                // file passes it as the company key.
                return GetConfigFileData(uiParam, "Series", "Company");
            }
        }

        // Control Center 4のインストール
        public class ControlCenter4InstallProcess : AbstractSoftwareInstallProcess
        {
            /// <summary>
            /// Feature key for this instance, "ControlCenter4.mfp" or "ControlCenter4.ds". It names
            /// the package in FilePath, the MSI log file, the registry lookups and the recorded
            /// status.
            /// </summary>
            private string m_msiKeyName = string.Empty;

            public ControlCenter4InstallProcess(UiSelectedParameter uiParam, string msiKeyName)
            {
                FUiParam = uiParam;
                m_msiKeyName = msiKeyName;
            }

            /// <summary>
            /// Installs the package, updates the shared update-check count and registration, and
            /// writes the install path and status for the model. It then handles the OCR add-on
            /// named by the model's settings; the returned code comes from the last package or tool
            /// step that set it.
            /// </summary>
            public override int Install()
            {
                string companyName = GetConfigFileData(FUiParam, "Series", "Company");
                // The previous installed state is read before installing so the shared install
                // count moves only on a change: it is incremented on a first install and
                // decremented when an install over an existing copy fails.
                bool preInstallStatus = InstalledInformationRegistry.CheckInstalled(companyName, m_msiKeyName);

                int result = MsiInstallApplication(GetInstallModulePath(FUiParam, m_msiKeyName),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath(m_msiKeyName));

                string featurePath = string.Empty;
                int installStatus = 0;

                // Anything other than 20 counts as installed, so a skip (10) because the same
                // version is present still records the path and a status of 1.
                if (result != 20)
                {
                    featurePath = GetMsiInstalledPath(companyName, m_msiKeyName, "Path");
                    installStatus = 1;

                    if (!preInstallStatus)
                    {
                        // Only a first install raises the count; a reinstall or skip over an
                        // existing copy leaves it alone.
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_CC4);
                    }

                    string resourceStr = MainViewModel.ResourceProvider.GetResource(ResourceID.INSTALL_CHK_CC4);
                    // Model name and version are written for the update check even on a skip; the
                    // version is read back from the installed-information registry, not from the
                    // package file.
                    AppUpdateRegistry.SetupModelRegistry(this.GetConfigFileData(this.FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_CC4);
                    string featureVersion = GetMsiInstalledVersion(companyName, m_msiKeyName, "Version");
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_CC4, resourceStr, featureVersion);
                }
                else
                {
                    if(preInstallStatus)
                    {
                        // On failure the count is lowered only if a copy was present before, so
                        // each decrement matches an earlier increment for this feature.
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_CC4);
                    }
                }

                // The path and status are written in both outcomes. On failure featurePath is
                // empty and installStatus is 0, so the model's values reflect this run's result
                // either way.
                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                brMfInfoReg.WriteRegStringData("CCPath", featurePath, this.FUiParam.modelIFKey);

                InstalledInformationRegistry installReg = new InstalledInformationRegistry();
                installReg.WriteFeatureInstalledStatus(m_msiKeyName, installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));
                ControlCenter4Setting.SetControlCenter4Registry(this.FUiParam.modelIFKey, featurePath);

                // OCRソフトの種類を取得する
                string OCRSoftwareName = OptionalSoftwareLibrary.ViewerSoftware.GetOCRSoftName(this.FUiParam);


                // The OCR name is compared ignoring case against three values. Each branch writes
                // OCRSupported itself, and a name matching none of them leaves OCRSupported
                // unwritten and the CC4 result as returned.
                if (string.Compare(OCRSoftwareName, "OmniOCR", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The first OCR value installs an SDK package through the normal MSI path, and
                    // its result replaces result, so a CC4 success followed by an SDK failure
                    // returns 20. The MSI log is named with "ControlCenter4.csdk" while the
                    // package path and the recorded status use the SDK key.
                    result = MsiInstallApplication(GetInstallModulePath(FUiParam, "OmniOCR.SDK"),
                                                    "",
                                                    IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("ControlCenter4.csdk"));

                    installStatus = 0;
                    if (result != 20)
                    {
                        installStatus = 1;
                    }
                    installReg.WriteFeatureInstalledStatus("OmniOCR.SDK", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                    // OCRSupported mirrors the SDK's own recorded status, 1 or 0.
                    brMfInfoReg.WriteRegNumberData("OCRSupported", installStatus.ToString(), FUiParam.modelIFKey);

                }
                else if (string.Compare(OCRSoftwareName, "PageManagerUL", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The second OCR value runs an executable instead of an MSI package: only when
                    // the file exists, with the /Silent argument, waiting without a timeout for it
                    // to finish. The exit code is not read.
                    String completeModPath = GetInstallModulePath(FUiParam, "PMUL");
                    if (File.Exists(completeModPath))
                    {
                        String arg = "/Silent";
                        Process process = null;
                        try
                        {

                            process = System.Diagnostics.Process.Start(completeModPath, arg);
                            process.WaitForExit();

                            if (!process.HasExited)
                            {
                                result = 20;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A start failure is logged and swallowed, so a missing or failing
                            // tool does not fail the CC4 install.
                            ExportLogManager.WriteLog("ControlCenter4InstallProcess(PageManagerUL) --> " + ex.ToString());
                        }
                        finally
                        {
                            if (process != null)
                            {
                                // Close releases the process object's resources once the wait has
                                // returned or the start has thrown after assignment.
                                process.Close();
                            }
                        }
                    }

                    // 反映済のモジュールがない場合でも、OCRSupportedフラグは立てる
                    brMfInfoReg.WriteRegNumberData("OCRSupported", "1", FUiParam.modelIFKey);

                }
                else if (string.Compare(OCRSoftwareName, "NoOCRSoft", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // OCRSupportedフラグは0を立てる
                    brMfInfoReg.WriteRegNumberData("OCRSupported", "0", FUiParam.modelIFKey);
                }

                // Returns the CC4 package result unless the SDK branch ran or the external tool
                // branch changed it.
                return result;
            }
        }

        // Control Center 4機器個別
        public class ControlCenter4MfpInstallProcess : AbstractSoftwareInstallProcess
        {
            /// <summary>
            /// All work goes through an inner ControlCenter4InstallProcess bound to the .mfp key;
            /// this wrapper's own FUiParam is not set in the shown code, so only the inner object's
            /// helpers see the parameter.
            /// </summary>
            private ControlCenter4InstallProcess InstallProc;

            public ControlCenter4MfpInstallProcess(UiSelectedParameter uiParam)
            {
                InstallProc = new ControlCenter4InstallProcess(uiParam, "ControlCenter4.mfp");
            }

            public override int Install()
            {
                return InstallProc.Install();
            }
        }

        // Control Center 4機種共通
        public class ControlCenter4DsInstallProcess : AbstractSoftwareInstallProcess
        {
            /// <summary>
            /// Same delegation as the .mfp wrapper with the .ds key, so both keys share one install
            /// routine but record status under separate names.
            /// </summary>
            private ControlCenter4InstallProcess InstallProc;

            public ControlCenter4DsInstallProcess(UiSelectedParameter uiParam)
            {
                InstallProc = new ControlCenter4InstallProcess(uiParam, "ControlCenter4.ds");
            }

            public override int Install()
            {
                return InstallProc.Install();
            }
        }

        // ステータスモニターのインストール
        public class StatusMonitorInstallProcess : AbstractSoftwareInstallProcess
        {
            public StatusMonitorInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }


            /// <summary>
            /// Installs the status monitor package, adjusts the shared update count, writes path
            /// and status for the model, then passes a driver name, model name, print type,
            /// BscModel value, install path and BrStsMonIni value to StatusMonitorSettings.
            /// </summary>
            public override int Install()
            {
                string companyName = GetConfigFileData(this.FUiParam, "Series", "Company");
                // The previous state is read under "StatusMonitor" before installing so the update
                // count changes only when the state changes, as in the CC4 routine.
                bool preInstallStatus = InstalledInformationRegistry.CheckInstalled(companyName, "StatusMonitor");

                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "StatusMonitor"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("StatusMonitor"));

                string featurePath = string.Empty;
                int installStatus = 0;

                if (result != 20)
                {
                    featurePath = GetMsiInstalledPath(companyName, "StatusMonitor", "Path");
                    installStatus = 1;

                    if (!preInstallStatus)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_STM);
                    }

                    string resourceStr = MainViewModel.ResourceProvider.GetResource(ResourceID.INSTALL_CHK_STSMON);
                    AppUpdateRegistry.SetupModelRegistry(this.GetConfigFileData(this.FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_STM);
                    string featureVersion = GetMsiInstalledVersion(companyName, "StatusMonitor", "Version");
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_STM, resourceStr, featureVersion);
                }
                else
                {
                    if (preInstallStatus)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_STM);
                    }
                }

                BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
                brMfInfoRegistry.WriteRegStringData("StatusMonitorPath", featurePath, this.FUiParam.modelIFKey);
                // StatusMonitor is written as a number value, 1 or 0, while StatusMonitorPath is
                // empty when the install failed.
                brMfInfoRegistry.WriteRegNumberData("StatusMonitor", installStatus.ToString(), this.FUiParam.modelIFKey);

                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("StatusMonitor", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                String driverName = string.Empty;
                // The printer driver name is used unless PsDriver is selected without
                // PrinterDriver. The final else covers selections with neither driver and reads
                // the same name as the first branch.
                if (this.FUiParam.featureSelected.Contains("PrinterDriver"))
                {
                    driverName = this.GetConfigFileData(this.FUiParam, "Model", "PrinterDriverName");
                }
                else if (this.FUiParam.featureSelected.Contains("PsDriver"))
                {
                    driverName = this.GetConfigFileData(this.FUiParam, "Model", "PsDriverName");
                }
                else
                {
                    //Printlやファクスポーリングのみ選択した場合
                    driverName = this.GetConfigFileData(this.FUiParam, "Model", "PrinterDriverName");
                }
                String modelName = this.GetConfigFileData(this.FUiParam, "Model", "ModelName");
                int printType = 0;
                String strPrintType = GetConfigFileData(FUiParam, "Series", "PrintType");

                if (!String.IsNullOrEmpty(strPrintType))
                {
                    // PrintType stays 0 when the value is empty; a non-numeric value makes
                    // Int32.Parse throw FormatException, which ends Install after the status has
                    // already been recorded.
                    printType = Int32.Parse(strPrintType);
                }
                String bscModelName = this.GetConfigFileData(this.FUiParam, "Model", "BscModel");
                String brStsMonIni = this.GetConfigFileData(this.FUiParam, "Series", "BrStsMonIni");

                // Called after both outcomes, so a failed install still writes these settings,
                // with an empty path.
                StatusMonitorSettings.WriteStatusMonitorReg(this.FUiParam.modelIFKey, driverName, modelName, printType, bscModelName, featurePath, brStsMonIni);
                return result;
            }
        }

        // ステータスモニター(DS)のインストール
        public class StatusMonitorDsInstallProcess : AbstractSoftwareInstallProcess
        {

            public StatusMonitorDsInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            /// <summary>
            /// Same sequence as StatusMonitorInstallProcess but with the StatusMonitorDS key and
            /// its own update count, and it builds a scanner driver name for the settings instead
            /// of a printer driver name.
            /// </summary>
            public override int Install()
            {
                string companyName = GetConfigFileData(this.FUiParam, "Series", "Company");
                bool preInstallStatus = InstalledInformationRegistry.CheckInstalled(companyName, "StatusMonitorDS");

                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "StatusMonitorDS"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("StatusMonitorDS"));

                string featurePath = string.Empty;
                int installStatus = 0;

                if (result != 20)
                {
                    featurePath = GetMsiInstalledPath(companyName, "StatusMonitorDS", "Path");
                    installStatus = 1;

                    if (!preInstallStatus)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_ASM);
                    }

                    string resourceStr = MainViewModel.ResourceProvider.GetResource(ResourceID.INSTALL_CHK_STSMON);
                    AppUpdateRegistry.SetupModelRegistry(this.GetConfigFileData(this.FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_ASM);
                    string featureVersion = GetMsiInstalledVersion(companyName, "StatusMonitorDS", "Version");
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_ASM, resourceStr, featureVersion);
                }
                else
                {
                    if (preInstallStatus)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_ASM);
                    }
                }


                BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
                // Writes the same StatusMonitorPath and StatusMonitor values as the non-DS monitor
                // under this model key, so whichever of the two runs last for a model decides
                // them.
                brMfInfoRegistry.WriteRegStringData("StatusMonitorPath", featurePath, this.FUiParam.modelIFKey);
                brMfInfoRegistry.WriteRegNumberData("StatusMonitor", installStatus.ToString(), this.FUiParam.modelIFKey);

                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("StatusMonitorDS", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                String driverName = string.Empty;

                // Both branches build the name the same way, so the ScannerDriver selection does
                // not change it: the scanner driver name gets " LAN" appended when a node name or
                // IP address is known. Example: "Scanner X" with an IP address set gives "Scanner
                // X LAN"; with neither value set the name is used unchanged.
                if (this.FUiParam.featureSelected.Contains("ScannerDriver"))
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "ScannerDriverName");
                    if (!(String.IsNullOrEmpty(FUiParam.deviceInfo.nodeName) && String.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress)))
                    {
                        driverName += " LAN";
                    }
                }
                else
                {
                    driverName = GetConfigFileData(FUiParam, "Model", "ScannerDriverName");
                    if (!(String.IsNullOrEmpty(FUiParam.deviceInfo.nodeName) && String.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress)))
                    {
                        driverName += " LAN";
                    }

                }
                String modelName = GetConfigFileData(FUiParam, "Model", "ModelName");
                int printType = 0;
                String strPrintType = GetConfigFileData(FUiParam, "Series", "PrintType");

                if (!String.IsNullOrEmpty(strPrintType))
                {
                    printType = Int32.Parse(strPrintType);
                }
                String bscModelName = GetConfigFileData(FUiParam, "Model", "BscModel");
                String brStsMonIni = GetConfigFileData(FUiParam, "Series", "BrStsMonIni");

                StatusMonitorDsSettings.WriteStatusMonitorReg(this.FUiParam.modelIFKey, driverName, modelName, printType, bscModelName, featurePath, brStsMonIni);
                return result;
            }
        }

        // リモートセットアップのインストール
        public class RemoteSetupInstallProcess : AbstractSoftwareInstallProcess
        {
            public RemoteSetupInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            /// <summary>
            /// Installs the package and records path and status. The installed path is looked up
            /// under the fixed company key "Common" rather than the Series/Company value, while the
            /// status is still written under the configured company name.
            /// </summary>
            public override int Install()
            {
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "RemoteSetup"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("RemoteSetup"));


                string featurePath = string.Empty;
                int installStatus = 0;

                if (result != 20)
                {
                    featurePath = GetMsiInstalledPath("Common", "RemoteSetup", "Path");
                    installStatus = 1;
                }

                BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
                // RSPPath is empty and RSP is 0 when the install failed.
                brMfInfoRegistry.WriteRegStringData("RSPPath", featurePath, this.FUiParam.modelIFKey);
                brMfInfoRegistry.WriteRegNumberData("RSP", installStatus.ToString(), this.FUiParam.modelIFKey);

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                // The status is recorded before the INI helper below runs, so an exception thrown
                // there leaves the status already written.
                installedInfoReg.WriteFeatureInstalledStatus("RemoteSetup", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                // On failure featurePath is empty and is passed as it is, so no INI is written.
                RemoteSetupSetting.WriteBrMfRsIfIni(featurePath == string.Empty ? featurePath : Path.GetDirectoryName(featurePath),
                                                        this.GetConfigFileData(this.FUiParam, "Model", "ModelName"),
                                                        this.FUiParam.modelIFKey,
                                                        this.FUiParam.deviceInfo.nodeName,
                                                        this.FUiParam.deviceInfo.ipAddress);



                return result;
            }
        }

        // リモートセットアップのインストール
        public class RemoteSetupFITInstallProcess : AbstractSoftwareInstallProcess
        {
            public RemoteSetupFITInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            /// <summary>
            /// Installs a variant package under the RemoteSetup_F key. The MSI log is named with
            /// RemoteSetupFIT, the installed path is looked up under a key built from the series
            /// ID, and the status is recorded under RemoteSetup_F.
            /// </summary>
            public override int Install()
            {
                string companyName = GetConfigFileData(this.FUiParam, "Series", "Company");
                // The lookup key is "RemoteSetup_" plus the series ID taken from
                // MainViewModel.SelectedParam rather than FUiParam; for a series ID S1 it is
                // RemoteSetup_S1.
                string msiKeyName = "RemoteSetup_" + InstUI.ViewModel.MainViewModel.SelectedParam.GetSeriesID();
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "RemoteSetup_F"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("RemoteSetupFIT"));


                string featurePath = string.Empty;
                int installStatus = 0;

                if (result != 20)
                {
                    featurePath = GetMsiInstalledPath(companyName, msiKeyName, "Path");
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("RemoteSetup_F", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }
        // FAX受信アプリのインストール
        public class PCFaxRxInstallProcess : AbstractSoftwareInstallProcess
        {
            public PCFaxRxInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            /// <summary>
            /// Installs the fax receive package and, unless it failed, registers the model with a
            /// helper library next to the installed program and updates the shared update count.
            /// The key "PCFaxReceive" is used for the registry lookups while "PcFaxRx" names the
            /// package and the recorded status.
            /// </summary>
            public override int Install()
            {
                string companyName = GetConfigFileData(this.FUiParam, "Series", "Company");
                bool preInstallStatus = InstalledInformationRegistry.CheckInstalled(companyName, "PCFaxReceive");

                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "PcFaxRx"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PCFaxRx"));


                string featurePath = string.Empty;
                int installStatus = 0;

                if (result != 20)
                {
                    featurePath = GetMsiInstalledPath(companyName, "PCFaxReceive", "Path");
                    installStatus = 1;

                    // handling of PCFax Organization
                    string orgToolPath = Path.Combine(Path.GetDirectoryName(featurePath), "IniFileOperator.dll");
                    // The helper path is derived from the installed path read just above. The
                    // message is logged before the file is checked, so the log shows the path even
                    // when the helper is missing.
                    ExportLogManager.WriteLog(orgToolPath + " \r\n writing result");
                    if (File.Exists(orgToolPath))
                    {
                        // The helper is loaded from that path and called late-bound: the named
                        // type is created and Add(modelIFKey, company) is called through dynamic.
                        // If the type is not found, or Add does not return a bool, an exception
                        // leaves Install before the counts and status below are written.
                        dynamic obj = Activator.CreateInstance(Assembly.LoadFrom(orgToolPath).GetType("PCFAXRX.IniFileOperator"));
                        bool retorgINI = obj.Add(this.FUiParam.modelIFKey, companyName);
                        ExportLogManager.WriteLog(retorgINI.ToString() + "(model:" + this.FUiParam.modelIFKey + " company:" + companyName + ")");
                    }


                    if (!preInstallStatus)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXR);
                    }
                    string resourceStr = MainViewModel.ResourceProvider.GetResource(ResourceID.INSTALL_CHK_FAXRX);
                    AppUpdateRegistry.SetupModelRegistry(this.GetConfigFileData(this.FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXR);
                    string featureVersion = GetMsiInstalledVersion(companyName, "PCFaxReceive", "Version");
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXR, resourceStr, featureVersion);
                }
                else
                {
                    if (preInstallStatus)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXR);
                    }
                }

                BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
                brMfInfoRegistry.WriteRegStringData("FAXRXPath", featurePath, this.FUiParam.modelIFKey);
                // FAXRX holds 1 or 0 and FAXRXPath is empty after a failure.
                brMfInfoRegistry.WriteRegNumberData("FAXRX", installStatus.ToString(), this.FUiParam.modelIFKey);

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                // Status is recorded under "PcFaxRx" even though the previous-state check above
                // used "PCFaxReceive".
                installedInfoReg.WriteFeatureInstalledStatus("PcFaxRx", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // FAX送信アプリのインストール
        public class PCFaxTxInstallProcess : AbstractSoftwareInstallProcess
        {
            public PCFaxTxInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            /// <summary>
            /// Runs two packages in one step: the fax send application, then a fax driver package
            /// with properties built from the model and device. The two statuses are recorded
            /// separately, and only the driver result is returned.
            /// </summary>
            public override int Install()
            {
                string companyName = GetConfigFileData(this.FUiParam, "Series", "Company");
                bool preInstallStatus = InstalledInformationRegistry.CheckInstalled(companyName, "PCFaxTx");

                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "PcFaxTx"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PCFaxTx"));


                string featurePath = string.Empty;
                int installStatus = 0;

                if (result != 20)
                {
                    // The value read here is the dial program path, stored below as
                    // PCFaxTxDialPath.
                    featurePath = GetMsiInstalledPath(companyName, "PCFaxTx", "PCFaxTxDialPath");
                    installStatus = 1;

                    if (!preInstallStatus)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXT);
                    }

                    string resourceStr = MainViewModel.ResourceProvider.GetResource(ResourceID.INSTALL_CHK_FAXTX);
                    AppUpdateRegistry.SetupModelRegistry(this.GetConfigFileData(this.FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXT);
                    string featureVersion = GetMsiInstalledVersion(companyName, "PCFaxTx", "Version");
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXT, resourceStr, featureVersion);

                    //
                    //PCFAX用Brpfx04a.iniの設定をする MSI化に伴い訂正
                    //
                    if (String.Compare(this.GetConfigFileData(this.FUiParam, "Model", "InternetFax"),
                            "1", StringComparison.OrdinalIgnoreCase) == 0
                        )
                    {
                        // Only for models whose InternetFax value is "1", and only when the app
                        // install did not fail: the INI file in the Windows folder gets
                        // FAXDRIVER/NC8100H set to "1".
                        string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Brpfx04a.ini");
                        SetupCommonLib.IniFile brpfx04aIni = new IniFile(fileName);
                        brpfx04aIni["FAXDRIVER", "NC8100H"] = "1";
                    }
                }
                else
                {
                    if (preInstallStatus)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_FXT);
                    }
                }

                BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
                brMfInfoRegistry.WriteRegStringData("PCFaxTxDialPath", featurePath, this.FUiParam.modelIFKey);
                brMfInfoRegistry.WriteRegNumberData("FAXTX", installStatus.ToString(), this.FUiParam.modelIFKey);

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("PcFaxTx", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));


                // PCFAX送信アプリ用Driverのインストール
                // PCFAX送信アプリ用Driverの属性取得
                string driverName = this.GetConfigFileData(this.FUiParam, "Model", "PcFaxDriverName");

                // These config values are placed into the driver properties as read; an empty
                // value becomes an empty quoted property.
                string broadcastNum = this.GetConfigFileData(this.FUiParam, "Model", "MaximumNumberOfBroadcasting");
                string a3Enable = this.GetConfigFileData(this.FUiParam, "Model", "A3Scan");

                // The USB port is passed unchanged unless all three connection values are empty;
                // with a node name or IP present, an empty USB port is passed empty.
                string usbPort = this.FUiParam.deviceInfo.usbPort;

                // UsbPortが取得出来なかった場合にはPCFAXドライバーは、
                // 仮想ポートFILE:を利用するように指定する
                if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName)
                        && String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress)
                        && String.IsNullOrEmpty(this.FUiParam.deviceInfo.usbPort))
                {
                    usbPort = "FILE:";
                }

                // PCFAX送信アプリ用Driverのパラメーター
                string paramStr = String.Format("DRIVERNAME=\"{0}\" PORTNAME=\"{1}\" IPADDRESS=\"{2}\" USBPORT=\"{3}\" BROADCASTMAXNUM=\"{4}\" A3ENABLE=\"{5}\" BRMFINFOKEY=\"{6}\"",
                                                     driverName
                                                    , this.FUiParam.deviceInfo.nodeName
                                                    , this.FUiParam.deviceInfo.ipAddress
                                                    , usbPort
                                                    , broadcastNum
                                                    , a3Enable
                                                    , this.FUiParam.modelIFKey);


                // The driver package always has its related products removed and is installed with
                // the progress-only UI. For a device with no address values the property string
                // reads DRIVERNAME="D" PORTNAME="" IPADDRESS="" USBPORT="FILE:" followed by the
                // broadcast, A3 and key properties.
                int tempResult = MsiInstallSelfSignDriver(GetInstallModulePath(this.FUiParam, "PCFaxDriver"),
                                                paramStr,
                                                IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PCFaxDriver"));


                installStatus = 0;
                if (tempResult != 20)
                {
                    installStatus = 1;
                }

                // The driver status reuses installStatus after the app status has been written, so
                // the two records stay independent.
                installedInfoReg.WriteFeatureInstalledStatus("PCFaxDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                // Returning tempResult means a failed app install followed by a successful driver
                // install reports 0; the app failure shows only in its recorded status and in
                // FAXTX.
                return tempResult;
            }
        }

        // ステータスインジケーターのインストール
        public class StatusIndicatorInstallProcess : AbstractSoftwareInstallProcess
        {
            public StatusIndicatorInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Installs the package and records status 1 for success or skip and 0 for failure;
                // nothing else is written, and the MSI result is returned unchanged.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "StatusIndicator"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("StatusIndicator"));


                int installStatus = 0;
                if (result != 20)
                {
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("StatusIndicator", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // USB修復ツールのインストール
        public class UsbRepairToolInstallProcess : AbstractSoftwareInstallProcess
        {
            public UsbRepairToolInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Same pattern as StatusIndicatorInstallProcess: package install, status under the
                // UsbRepairTool key, result returned as is; no path is recorded.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "UsbRepairTool"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("UsbRepairTool"));


                int installStatus = 0;
                if (result != 20)
                {
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("UsbRepairTool", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // ネットワーク修復ツールのインストール
        public class NetworkRepairToolInstallProcess : AbstractSoftwareInstallProcess
        {
            public NetworkRepairToolInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Same package-and-status pattern under the NetworkRepairTool key; the connection
                // type is not consulted, so the tool installs for USB and network devices alike.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "NetworkRepairTool"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("NetworkRepairTool"));


                int installStatus = 0;
                if (result != 20)
                {
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("NetworkRepairTool", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // Brother Helpのインストール
        public class BrotherHelpInstallProcess : AbstractSoftwareInstallProcess
        {
            public BrotherHelpInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Installs the help package and records its status, then writes the model's help
                // registry values and the autorun entry. Both writes run even after a failure,
                // when the autorun call gets an empty path.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "BrotherHelp"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrotherHelp"));

                string featurePath = string.Empty;
                int installStatus = 0;

                if (result != 20)
                {
                    // The path is looked up only when the install did not fail, under the
                    // configured company name.
                    string vendorDir = GetConfigFileData(this.FUiParam, "Series", "Company");
                    featurePath = GetMsiInstalledPath(vendorDir, "BrotherHelp", "Path");
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("BrotherHelp", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));


                // BrotherHelpレジストリ書き込み
                string modelName = this.GetConfigFileData(this.FUiParam, "Model", "ModelName");
                string bscModelName = this.GetConfigFileData(this.FUiParam, "Model", "BscModel");

                BrotherHelpSetting.WriteBrotherHelpReg(this.FUiParam.modelIFKey, modelName, bscModelName);
                BrotherHelpSetting.SetAutorunReg(featurePath);

                return result;
            }
        }

        // Brother Launcherのインストール
        public class BrLauncherInstallProcess : AbstractSoftwareInstallProcess
        {
            public BrLauncherInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Installs the launcher and records BrLauncherPath for the model, empty after a
                // failure, plus the installed status.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "BrLauncher"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrLauncher"));


                string featurePath = string.Empty;
                int installStatus = 0;

                if (result != 20)
                {
                    string vendorDir = GetConfigFileData(this.FUiParam, "Series", "Company");
                    featurePath = GetMsiInstalledPath(vendorDir, "BrLauncher", "Path");
                    installStatus = 1;
                }

                BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
                brMfInfoRegistry.WriteRegStringData("BrLauncherPath", featurePath, this.FUiParam.modelIFKey);

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("BrLauncher", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));


                return result;
            }
        }

        // 事象レポートFAX送信ソフトのインストール
        public class BrLogRxInstallProcess : AbstractSoftwareInstallProcess
        {
            public BrLogRxInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Package-and-status pattern under the BrLogRx key; the MSI result is returned as
                // is and no path or version is written.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "BrLogRx"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrLogRx"));


                int installStatus = 0;
                if (result != 20)
                {
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("BrLogRx", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // WIAスキャナーユーティリティーのインストール
        public class WiaScannerUtilityInstallProcess : AbstractSoftwareInstallProcess
        {
            public WiaScannerUtilityInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Package-and-status pattern under the WiaScannerUtility key; unlike the scanner
                // driver steps it does not look at the connection type or silent mode.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "WiaScannerUtility"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("WiaScannerUtility"));


                int installStatus = 0;
                if (result != 20)
                {
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("WiaScannerUtility", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // BrSeDectDeviceのインストール
        public class DeviceDetectInstallProcess : AbstractSoftwareInstallProcess
        {
            public DeviceDetectInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Package-and-status pattern under the DeviceDetect key; the log file is named
                // with the same key as the package.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "DeviceDetect"),
                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("DeviceDetect"));


                int installStatus = 0;
                if (result != 20)
                {
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("DeviceDetect", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // サポートツールのインストール
        public class BrSupportToolsInstallProcess : AbstractSoftwareInstallProcess
        {
            public BrSupportToolsInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Installs the support tools and records status. For USB-only connections it then
                // records the tool path and passes the tool's folder to
                // FileFolderOperation.DirectoryAccessControlAdmin; for network connections the
                // tool path value is written empty.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "BrSupportTools"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("BrSupportTools"));

                int installStatus = 0;
                string toolPath = string.Empty;
                if (result != 20)
                {
                    string vendorDir = GetConfigFileData(this.FUiParam, "Series", "Company");
                    installStatus = 1;
                    // Reads the DrvInfoToolPath value, the path of a file rather than a folder; it
                    // stays empty after a failure.
                    toolPath = GetMsiInstalledPath(vendorDir, "BrSupportTools", "DrvInfoToolPath");
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("BrSupportTools", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                // レジストリ登録処理
                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();

                // A connection counts as USB here when both node name and IP address are empty.
                if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) && String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                {
                    //ローカル(USB)の処理
                    brMfInfoReg.WriteRegStringData("DriverInfoToolPath", toolPath, this.FUiParam.modelIFKey);

                    // The folder step runs only if the tool file exists, which also skips it after
                    // a failure because toolPath is then empty.
                    if (File.Exists(toolPath))
                    {
                        string dirPath = Path.GetDirectoryName(toolPath);
                        try
                        {
                            SetupCommonLib.FileFolderOperation.DirectoryAccessControlAdmin(dirPath);
                        }
                        catch (Exception ex)
                        {
                            // An exception from the folder step is logged and does not change the
                            // install result.
                            ExportLogManager.WriteLog("BrSupportToolsInstallProcess --> " + ex.ToString());
                        }
                    }
                }
                else
                {
                    //ネットワークの処理
                    brMfInfoReg.WriteRegStringData("DriverInfoToolPath", "", this.FUiParam.modelIFKey);
                }

                return result;
            }
        }

        // Brother Guideのインストール
        public class HowToGuideInstallProcess : AbstractSoftwareInstallProcess
        {
            public HowToGuideInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            public override int Install()
            {
                // Package-and-status pattern under the HowToGuide key, returning the MSI result
                // unchanged.
                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "HowToGuide"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("HowToGuide"));

                int installStatus = 0;
                if (result != 20)
                {
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("HowToGuide", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // プリンタドライバのインストール
        public class PrinterDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public PrinterDriverInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// Chooses by connection: a network device gets the driver MSI with port properties; a
            /// USB device with no known port counts as success with no action; otherwise
            /// SetupDiPrinterClass.ReenumrateDeviceInstance is called with the model's device ID
            /// and driver name, and on success the matching queue becomes the default printer. The
            /// printer flag, addPrintQueue, package version and status are written afterwards in
            /// every case.
            /// </summary>
            public override int Install()
            {
                string ParamStr = string.Empty;
                // Starts as failure, so a re-enumeration that returns false leaves 20 and status
                // 0.
                int result = 20;
                int installStatus = 0;
                string DriverName = this.GetConfigFileData(this.FUiParam, "Model", "PrinterDriverName");
                string keyName = "PrinterDriver";
                string installPath = GetInstallModulePath(this.FUiParam, keyName);

                // Either a node name or an IP address marks a network device.
                if (!String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) || !String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                {
                    //ネットワーク接続のモデルの場合
                    ParamStr = String.Format("DRIVERNAME=\"{0}\" PORTNAME=\"{1}\" IPADDRESS=\"{2}\" BRMFINFOKEY=\"{3}\"",
                     DriverName
                    , this.FUiParam.deviceInfo.nodeName
                    , this.FUiParam.deviceInfo.ipAddress

                    , this.FUiParam.modelIFKey);


                    // Network properties read DRIVERNAME="D" PORTNAME="node" IPADDRESS=""
                    // BRMFINFOKEY="key" when only a node name is known; the WHQL helper removes
                    // related products first and picks the UI from the package's WHQL property.
                    result = MsiInstallWHQLDriver(installPath,
                                        ParamStr,
                                                this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PrinterDriver"));

                    if (result != 20)
                    {
                        installStatus = 1;
                    }
                }
                else if(string.IsNullOrEmpty(this.FUiParam.deviceInfo.usbPort))
                {
                    //IPv6は仕様としてUsbPort情報は取得できない
                    //IPv6で未取得時(ネットワーク接続以外でUsbPort未取得は存在しない筈)：印刷キュー作成せず
                    result = 0;
                    // Status 1 here also makes addPrintQueue 1 below and records PrinterDriver as
                    // installed for later steps.
                    installStatus = 1;
                }
                else if (SearchDeviceLib.SetupDiPrinterClass.ReenumrateDeviceInstance(GetConfigFileData(this.FUiParam, "Model", "DeviceID"), DriverName))
                {
                    // Re-enumeration succeeded, so the result is 0 and status 1 without running
                    // the MSI package.
                    result = 0;
                    installStatus = 1;

                    // 略称、通信手段、端末名に該当するプリンターキューを
                    //default printerとして設定する
                    string printer_friend_name = SetupCommonLib.HandlePrinterDriver.GetPrinterFriendlyName(DriverName,
                                    FUiParam.deviceInfo.nodeName, 
                                    FUiParam.deviceInfo.ipAddress, 
                                    FUiParam.deviceInfo.usbPort);
                    // The default printer is set only when a queue matching the driver name and
                    // connection values was found; an empty name skips it without logging.
                    if (!string.IsNullOrEmpty(printer_friend_name))
                    {
                        SetupCommonLib.HandlePrinterDriver.DefaultPrinterSetting(printer_friend_name);
                        ExportLogManager.WriteLog("DefaultPrinterStting:" + printer_friend_name + 
                                                    " ("+ FUiParam.deviceInfo.nodeName + 
                                                    ", "+ FUiParam.deviceInfo.ipAddress + 
                                                    ", "+ FUiParam.deviceInfo.usbPort + ")");
                    }
                }



                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                // Printer is written as a number value, 1 or 0.
                brMfInfoReg.WriteRegNumberData("Printer", installStatus.ToString(), FUiParam.modelIFKey);

                // 印刷キュー追加フラグ
                FUiParam.addPrintQueue = installStatus;

                // The version comes from the package file in the setup folder, not from an
                // installed product, and is written even when nothing was installed.
                string featureVer = WindowsInstaller.GetPackageInfo(installPath, "ProductVersion");
                brMfInfoReg.WriteRegStringData(keyName + "_version", featureVer, FUiParam.modelIFKey);


                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                // Status is recorded under "PrinterDriver", the name
                // InstalledState("PrinterDriver") reads in MachineDependentInfoProcess.
                installedInfoReg.WriteFeatureInstalledStatus("PrinterDriver", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // プリンタドライバのインストール
        public class PsDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public PsDriverInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// Always runs the PS driver MSI, whatever the connection type, with properties
            /// covering both network and USB; status and result follow the MSI result.
            /// </summary>
            public override int Install()
            {

                int installStatus = 0;

                string driverName = this.GetConfigFileData(this.FUiParam, "Model", "PsDriverName");
                string langName = this.GetConfigFileData(this.FUiParam, "Lang", "LangName");
                // For language "jpn", compared ignoring case, the letter J is appended with no
                // space: a driver name "PS Driver" becomes "PS DriverJ".
                if (String.Compare(langName, "jpn", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    driverName = driverName + "J";
                }

                string usbPort = this.FUiParam.deviceInfo.usbPort;

                if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName)
                        && String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress)
                        && String.IsNullOrEmpty(this.FUiParam.deviceInfo.usbPort))
                {
                    // Same rule as the fax driver: the port is replaced only when node name, IP
                    // address and USB port are all empty.
                    usbPort = "FILE:";
                }

                // The language name is passed as LANGNAME alongside the driver name, so the
                // package receives both the suffixed name and the language it came from.
                string ParamStr = String.Format("DRIVERNAME=\"{0}\" PORTNAME=\"{1}\" IPADDRESS=\"{2}\" USBPORT=\"{3}\" LANGNAME=\"{4}\" BRMFINFOKEY=\"{5}\"",
                                                    driverName
                                                    , this.FUiParam.deviceInfo.nodeName
                                                    , this.FUiParam.deviceInfo.ipAddress
                                                    , usbPort
                                                    , langName
                                                    , this.FUiParam.modelIFKey);

                int result = MsiInstallWHQLDriver(GetInstallModulePath(this.FUiParam, "PsDriver"),
                                    ParamStr,
                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("PsDriver"));


                installStatus = 0;
                if (result != 20)
                {
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("PsDriver", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // スキャナードライバのインストール
        public class ScannerDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public ScannerDriverInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// Network devices get the scanner MSI with properties; USB devices either succeed at
            /// once in silent mode or are re-enumerated. The Scanner flag, package version and
            /// status are written for every outcome.
            /// </summary>
            public override int Install()
            {
                string ParamStr = string.Empty;
                int result = 20;
                int installStatus = 0;

                string keyName = "ScannerDriver";
                // featurePath is the package path in the setup folder, used both for the install
                // and for the version written below.
                string featurePath = GetInstallModulePath(FUiParam, keyName);

                if (!String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) || !String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                {
                    //Quiet or Silent Mode
                    string driverName = GetConfigFileData(this.FUiParam, "Model", "ScannerDriverName");
                    string vendorID = GetConfigFileData(this.FUiParam, "Series", "VendorID");
                    string prodectID = GetConfigFileData(this.FUiParam, "Model", "ProductID");
                    string twainDir = GetConfigFileData(this.FUiParam, "Series", "TwainDir");
                    string TwainName = GetConfigFileData(this.FUiParam, "Model", "TwainName");
                    // PUSHSCANTYPE is "1" when button registration was chosen and "0" otherwise.
                    string pushScanType = (FUiParam.IsButtonRegistration() ? "1" : "0");

                    // PRODUCTID joins the vendor and product IDs with &; vendor V and product P
                    // give PRODUCTID="V&P".
                    ParamStr = "DRIVERNAME=\"" + driverName +
                                "\" NODENAME=\"" + this.FUiParam.deviceInfo.nodeName +
                                "\" IPADDRESS=\"" + this.FUiParam.deviceInfo.ipAddress +
                                "\" PRODUCTID=\"" + vendorID + "&" + prodectID +
                                "\" TWAINDIR=\"" + twainDir +
                                "\" TWAINNAME=\"" + TwainName +
                                "\" BRMFINFOMODELIFKEY=\"" + this.FUiParam.modelIFKey +
                                "\" PUSHSCANTYPE=\"" + pushScanType + "\"";

                    result = MsiInstallWHQLDriver(featurePath,
                                ParamStr,
                                IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("ScannerDriver"));

                    if (result != 20)
                    {
                        installStatus = 1;
                    }
                }
                else
                {
                    // In silent mode a USB scanner is reported as installed without any action, so
                    // status 1 is recorded though nothing ran in this method.
                    if (FUiParam.GetSilentType() == UiSelectedParameterConstants.SilentType.TYPE_SILENT)
                    {
                        result = 0;
                        installStatus = 1;
                    }
                    else
                    {
                        string strVendorID = GetConfigFileData(FUiParam, "Series", "VendorID");
                        string strProductID = GetConfigFileData(FUiParam, "Model", "ProductID");
                        string strUseDriverName = GetConfigFileData(FUiParam, "Model", "ScannerDriverName");

                        // Otherwise the USB device is re-enumerated with the vendor ID, product ID
                        // and driver name; false leaves 20 and status 0.
                        if (SearchDeviceLib.SetupDiImageClass.ReenumrateDeviceInstance(strVendorID, strProductID, strUseDriverName))
                        {
                            result = 0;
                            installStatus = 1;
                        }
                    }
                }

                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                brMfInfoReg.WriteRegNumberData("Scanner", installStatus.ToString(), FUiParam.modelIFKey);

                // As with the printer driver, the version is read from the package file and
                // written even when no MSI ran.
                string featureVer = WindowsInstaller.GetPackageInfo(featurePath, "ProductVersion");
                brMfInfoReg.WriteRegStringData(keyName + "_version", featureVer, FUiParam.modelIFKey);


                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("ScannerDriver", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // x64スキャナードライバのインストール
        public class ScannerDriver64InstallProcess : AbstractSoftwareInstallProcess
        {
            public ScannerDriver64InstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// Runs only when the scanner driver's recorded status for this model is 1, so it
            /// depends on ScannerDriverInstallProcess having written that status first. Otherwise
            /// it logs, returns 10 and writes nothing.
            /// </summary>
            public override int Install()
            {
                string ParamStr = string.Empty;
                int result = 20;
                int installStatus = 0;

                if (this.InstalledState("ScannerDriver"))
                {
                    BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();

                    string modPath = GetInstallModulePath(FUiParam, "ScannerDriver64");

                    string TwainPath = string.Empty;
                    string strInterfaceType = string.Empty;
                    // Network devices take the TWAIN path already stored for the model and the
                    // interface type LAN; USB devices get the path from GetTwainPath and the type
                    // USB.
                    if (!String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) || !String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                    {
                        TwainPath = brMfInfoReg.GetBrMfInfoValue(FUiParam.modelIFKey, "TwainPath");
                        strInterfaceType = "LAN";
                    }
                    else
                    {
                        TwainPath = brMfInfoReg.GetTwainPath(FUiParam);
                        strInterfaceType = "USB";
                    }

                    string TwainName = GetConfigFileData(FUiParam, "Model", "TwainName");

                    // The property string reads TWAINNAME="T" BRMFINFOMODELIFKEY="key"
                    // TWAIN32PATH="path" INTERFACETYPE="USB" for a USB device.
                    ParamStr = "TWAINNAME=\"" + TwainName + "\" BRMFINFOMODELIFKEY=\"" + FUiParam.modelIFKey +
                                                "\" TWAIN32PATH=\"" + TwainPath + "\" INTERFACETYPE=\"" + strInterfaceType + "\"";

                    // Always removes related products and installs with no UI, so even an
                    // identical version is installed again.
                    result = MsiInstallAlwaysRemoveInstall(modPath,
                                        ParamStr,
                                        IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("ScannerDriver_x64"));

                    if (result != 20)
                    {
                        installStatus = 1;
                    }

                    // Scanner64, the package version and the status are written only on this path;
                    // a skip leaves any earlier values in place.
                    brMfInfoReg.WriteRegNumberData("Scanner64", installStatus.ToString(), FUiParam.modelIFKey);


                    string modVersion = WindowsInstaller.GetPackageInfo(modPath, "ProductVersion");
                    brMfInfoReg.WriteRegStringData("ScannerDriver64_version", modVersion, FUiParam.modelIFKey);

                    InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                    installedInfoReg.WriteFeatureInstalledStatus("ScannerDriver64", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));
                }
                else
                {
                    ExportLogManager.WriteLog("      ScannerDriver64 Skip.");
                    result = 10;
                }
                return result;
            }

            // インストール状態を調べる
            public bool InstalledState(string featureName)
            {
                // Reads the status recorded under featureName for this model, with the company
                // taken from a ConfigFileInfo filled from FUiParam. Any value other than 1,
                // including a missing record, gives false.
                InstalledInformationRegistry regObj = new InstalledInformationRegistry();
                ConfigFileInfo cfgObj = new ConfigFileInfo();
                cfgObj.AddUiSelectedParameterInfo(FUiParam);
                string keyName = cfgObj["Series", "Company"];
                if (regObj.GetFeatureInstalledStatus(featureName, FUiParam.modelIFKey, keyName) != 1)
                {
                    return false;
                }
                return true;
            }

        }

        // ポートドライバのインストール
        public class PortDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public PortDriverInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// Acts only for USB devices: with no USB port it reports success without action,
            /// otherwise it re-enumerates the port device. A network device leaves 20 and status 0.
            /// The package version is written in every case, though no package is installed here.
            /// </summary>
            public override int Install()
            {
                int result = 20;
                int installStatus = 0;

                if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) && String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                {
                    if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.usbPort))
                    {
                        result = 0;
                        installStatus = 1;
                    }
                    else
                    {
                        string strVendorID = GetConfigFileData(FUiParam, "Series", "VendorID");
                        string strProductID = GetConfigFileData(FUiParam, "Model", "ProductID");
                        string strUsePortName = GetConfigFileData(FUiParam, "Model", "PortDriverName");
                        OperatingSystem os = Environment.OSVersion;
                        if ((os.Version.Major == 5) && (os.Version.Minor == 2))
                        {
                            // Windows Server 2003のリモートセットアップポート用
                            strUsePortName = strUsePortName + " Remote Setup Port";
                        }

                        // A true return from re-enumeration is the only way a USB device with a
                        // known port gets 0 here.
                        if (SearchDeviceLib.SetupDiPortClass.ReenumrateDeviceInstance(strVendorID, strProductID, strUsePortName))
                        {
                            result = 0;
                            installStatus = 1;
                        }
                    }
                }

                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                string keyName = "PortDriver";
                string featurePath = GetInstallModulePath(FUiParam, keyName);
                string featureVer = WindowsInstaller.GetPackageInfo(featurePath, "ProductVersion");
                brMfInfoReg.WriteRegStringData(keyName + "_version", featureVer, FUiParam.modelIFKey);

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("PortDriver", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // IPP over USBポートドライバのインストール
        public class IPPoverUSBDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public IPPoverUSBDriverInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// No installer or device call runs: a USB device (no node name or IP) is recorded as
            /// installed with result 0 and a network device as not installed with 20; the package
            /// version is still written.
            /// </summary>
            public override int Install()
            {
                int result = 20;
                int installStatus = 0;

                if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) && String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                {
                    result = 0;
                    installStatus = 1;
                }

                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                string keyName = "IPPoverUSBDriver";
                string featurePath = GetInstallModulePath(FUiParam, keyName);
                string featureVer = WindowsInstaller.GetPackageInfo(featurePath, "ProductVersion");
                brMfInfoReg.WriteRegStringData(keyName + "_version", featureVer, FUiParam.modelIFKey);

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("IPPoverUSBDriver", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }

        // PJLのインストール
        public class PJLDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public PJLDriverInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// For USB devices, silent mode reports success at once and other modes re-enumerate
            /// with the PjlDriverName value; network devices leave 20 and status 0. The package
            /// version is written in all cases.
            /// </summary>
            public override int Install()
            {
                int result = 20;
                int installStatus = 0;

                if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) && String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                {
                    if (FUiParam.GetSilentType() == UiSelectedParameterConstants.SilentType.TYPE_SILENT)
                    {
                        result = 0;
                        installStatus = 1;
                    }
                    else
                    {
                        string strVendorID = GetConfigFileData(FUiParam, "Series", "VendorID");
                        string strProductID = GetConfigFileData(FUiParam, "Model", "ProductID");
                        string strUsePjlDriverName = GetConfigFileData(FUiParam, "Model", "PjlDriverName");
                        if (SearchDeviceLib.SetupDiPjlClass.ReenumrateDeviceInstance(strVendorID, strProductID, strUsePjlDriverName))
                        {
                            result = 0;
                            installStatus = 1;
                        }
                    }
                }

                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                string keyName = "PjlDriver";
                string featurePath = GetInstallModulePath(FUiParam, keyName);
                string featureVer = WindowsInstaller.GetPackageInfo(featurePath, "ProductVersion");
                brMfInfoReg.WriteRegStringData(keyName + "_version", featureVer, FUiParam.modelIFKey);

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("PjlDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return result;
            }
        }

        // WFドライバのインストール
        public class WFDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public WFDriverInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// Same flow as PJLDriverInstallProcess, but the driver name comes from WFDriverName
            /// and re-enumeration goes through SetupDiWFClass.
            /// </summary>
            public override int Install()
            {
                int result = 20;
                int installStatus = 0;

                if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) && String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                {
                    if (FUiParam.GetSilentType() == UiSelectedParameterConstants.SilentType.TYPE_SILENT)
                    {
                        result = 0;
                        installStatus = 1;
                    }
                    else
                    {
                        string strVendorID = GetConfigFileData(FUiParam, "Series", "VendorID");
                        string strProductID = GetConfigFileData(FUiParam, "Model", "ProductID");
                        string strUsePjlDriverName = GetConfigFileData(FUiParam, "Model", "WFDriverName");
                        if (SearchDeviceLib.SetupDiWFClass.ReenumrateDeviceInstance(strVendorID, strProductID, strUsePjlDriverName))
                        {
                            result = 0;
                            installStatus = 1;
                        }
                    }
                }

                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                string keyName = "WFDriver";
                string featurePath = GetInstallModulePath(FUiParam, keyName);
                string featureVer = WindowsInstaller.GetPackageInfo(featurePath, "ProductVersion");
                brMfInfoReg.WriteRegStringData(keyName + "_version", featureVer, FUiParam.modelIFKey);

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("WFDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return result;
            }
        }

        // HTTP over USBドライバのインストール
        public class HttpOverUSBDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public HttpOverUSBDriverInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// Like PortDriverInstallProcess: USB with no port succeeds without action, and USB
            /// with a port is re-enumerated with an interface ID from the InterfaceID section as a
            /// fourth argument. Network devices leave 20 and status 0.
            /// </summary>
            public override int Install()
            {
                int result = 20;
                int installStatus = 0;

                if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) && String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                {
                    if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.usbPort))
                    {
                        result = 0;
                        installStatus = 1;
                    }
                    else
                    {
                        string strVendorID = GetConfigFileData(FUiParam, "Series", "VendorID");
                        string strProductID = GetConfigFileData(FUiParam, "Model", "ProductID");
                        string strUseDriverName = GetConfigFileData(FUiParam, "Model", "HttpOverUSBDriverName");
                        string strInterfaceID = GetConfigFileData(FUiParam, "InterfaceID", "HttpOverUSBDriver");

                        if (SearchDeviceLib.SetupDiHttpOverUSBClass.ReenumrateDeviceInstance(strVendorID, strProductID, strUseDriverName, strInterfaceID))
                        {
                            result = 0;
                            installStatus = 1;
                        }
                    }
                }

                BrMfInfoRegistry brMfInfoReg = new BrMfInfoRegistry();
                string keyName = "HttpOverUSBDriver";
                string featurePath = GetInstallModulePath(FUiParam, keyName);
                string featureVer = WindowsInstaller.GetPackageInfo(featurePath, "ProductVersion");
                brMfInfoReg.WriteRegStringData(keyName + "_version", featureVer, FUiParam.modelIFKey);

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("HttpOverUSBDriver", installStatus, FUiParam.modelIFKey, GetCompanyName(FUiParam));

                return result;
            }
        }

        // ストレージドライバのインストール
        public class StoreDriverInstallProcess : AbstractSoftwareInstallProcess
        {
            public StoreDriverInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// Records installed for USB devices and not installed for network ones; no package,
            /// device call or version write is made.
            /// </summary>
            public override int Install()
            {
                int result = 20;
                int installStatus = 0;

                if (String.IsNullOrEmpty(this.FUiParam.deviceInfo.nodeName) && String.IsNullOrEmpty(this.FUiParam.deviceInfo.ipAddress))
                {
                    result = 0;
                    installStatus = 1;
                }

                // データベースにインストール済を書く
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("StoreDriver", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                return result;
            }
        }


        // VC++再頒布可能パッケージのインストール
        public class VCRuntimeInstallProcess : AbstractSoftwareInstallProcess
        {
            public VCRuntimeInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            /// <summary>
            /// Maps VCRuntime.RuntimeInstall's true or false to 0 or 20; no status is recorded and
            /// the skip code 10 is never returned.
            /// </summary>
            public override int Install()
            {
                int result = 20;

                if (VCRuntime.RuntimeInstall())
                {
                    result = 0;
                }

                return result;
            }
        }

        // CDレーベラー(LabelFlash)のインストール
        public class CDLabelerInstallProcess : AbstractSoftwareInstallProcess
        {
            public CDLabelerInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }

            /// <summary>
            /// Same true/false to 0/20 mapping for CDLabeler.Install, with the parameter object
            /// passed through; no status is recorded here.
            /// </summary>
            public override int Install()
            {
                int result = 20;

                if(CDLabeler.Install(FUiParam))
                {
                    result = 0;
                }

                return result;
            }
        }

        // ユーザーガイドのインストール
        public class UserGuideProcess : AbstractSoftwareInstallProcess
        {
            public UserGuideProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }
            /// <summary>
            /// Copies the user guide for the selected guide language from the setup folder into
            /// Program Files and records status 1. It returns 0 whenever the copy finishes; any
            /// file or folder exception escapes Install before the status is written.
            /// </summary>
            public override int Install()
            {
                // The config is built inline from the same files, in the same order, as
                // GetConfigFileData, so one ConfigFileInfo serves all lookups in this method.
                ConfigFileInfo config = new ConfigFileInfo();
                config.AddFileInfo(FUiParam.datFilesInfo["SeriesDat"], true);
                config.AddFileInfo(FUiParam.datFilesInfo["ModelDat"], true);
                config.AddFileInfo(FUiParam.datFilesInfo["LangDat"], true);
                if (FUiParam.datFilesInfo.ContainsKey("ExceptionDat"))
                {
                    if (File.Exists(FUiParam.datFilesInfo["ExceptionDat"]))
                    {
                        config.AddFileInfo(FUiParam.datFilesInfo["ExceptionDat"], true);
                    }
                }

                // コピー元
                string sourcePath = String.Format(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), config["FilePath", "UserGuide"]),
                                                         FUiParam.GetUserGuideLangName());
                // コピー先
                string targetPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                                    config["Series", "Company"],
                                                    "UserGuide",
                                                    config["Series", "SeriesID"],
                                                    FUiParam.GetUserGuideLangName());
                // The FilePath/UserGuide value is a format string whose {0} is replaced by the
                // guide language name: a value Guide\{0} with language name L gives Guide\L under
                // the setup folder. The target is Program Files\company\UserGuide\series
                // ID\language name.
                CopyFiles(sourcePath, targetPath);
                // インストール済みフラグを立てる
                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                // Status 1 is written unconditionally because reaching this line means the copy
                // did not throw.
                installedInfoReg.WriteFeatureInstalledStatus("UserGuide", 1, FUiParam.modelIFKey, GetCompanyName(FUiParam));
                return 0;
            }

            /// <summary>
            /// Copies a folder tree recursively: files in sourcePath first, then each subfolder
            /// into a subfolder of the same name in targetPath, overwriting existing files.
            /// </summary>
            private void CopyFiles(string sourcePath, string targetPath)
            {
                if (!System.IO.Directory.Exists(targetPath))
                {
                    // A newly created target folder takes the source folder's attributes; an
                    // existing target folder keeps its own.
                    System.IO.Directory.CreateDirectory(targetPath);

                    System.IO.File.SetAttributes(targetPath, System.IO.File.GetAttributes(sourcePath));
                }

                // The trailing separator lets file and folder names be appended by plain string
                // concatenation below.
                if (targetPath[targetPath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                {
                    targetPath += System.IO.Path.DirectorySeparatorChar;
                }

                foreach (string file in System.IO.Directory.GetFiles(sourcePath))
                {
                    if (System.IO.File.Exists(targetPath + System.IO.Path.GetFileName(file)))
                    {
                        System.IO.FileAttributes attribute = System.IO.File.GetAttributes(targetPath + System.IO.Path.GetFileName(file));

                        // A read-only target file is made writable first, because File.Copy with
                        // overwrite fails on a read-only destination; for example ReadOnly |
                        // Archive becomes Archive.
                        if ((attribute & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                        {
                            System.IO.File.SetAttributes(targetPath + System.IO.Path.GetFileName(file), attribute & (~System.IO.FileAttributes.ReadOnly));
                        }
                    }
                    System.IO.File.Copy(file, targetPath + System.IO.Path.GetFileName(file), true);
                }

                foreach (string dir in System.IO.Directory.GetDirectories(sourcePath))
                {
                    // Each subfolder recurses with the same rules, so folders are created and
                    // attributes copied at every level.
                    CopyFiles(dir, targetPath + System.IO.Path.GetFileName(dir));
                }
            }
        }

        // ソフトウェアアップデート通知機能
        public class SoftwareUpdateInstallProcess : AbstractSoftwareInstallProcess
        {
            public SoftwareUpdateInstallProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }


            /// <summary>
            /// Same install, update count and status sequence as the status monitor, keyed
            /// SoftwareUpdateNotification with its own count. Afterwards the notification settings
            /// are written with a driver name, model names and an INI path whatever the install
            /// result.
            /// </summary>
            public override int Install()
            {
                string companyName = GetConfigFileData(this.FUiParam, "Series", "Company");
                bool preInstallStatus = InstalledInformationRegistry.CheckInstalled(companyName, "SoftwareUpdateNotification");

                int result = MsiInstallApplication(GetInstallModulePath(this.FUiParam, "SoftwareUpdateNotification"),
                                                    "",
                                                    this.IsOemModel(FUiParam) ? string.Empty : CreateMsiLogFilePath("SoftwareUpdateNotification"));

                int installStatus = 0;

                if (result != 20)
                {
                    installStatus = 1;

                    if (!preInstallStatus)
                    {
                        AppUpdateRegistry.IncrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_SUT);
                    }

                    string resourceStr = MainViewModel.ResourceProvider.GetResource(ResourceID.INSTALL_CHK_SOFTWAREUPDATE);
                    AppUpdateRegistry.SetupModelRegistry(this.GetConfigFileData(this.FUiParam, "Model", "ModelName"), AppUpdateRegistry.OpenConstants.REG_KEYNAME_SUT);
                    string featureVersion = GetMsiInstalledVersion(companyName, "SoftwareUpdateNotification", "Version");
                    AppUpdateRegistry.SetupCommonRegistry(AppUpdateRegistry.OpenConstants.REG_KEYNAME_SUT, resourceStr, featureVersion);
                }
                else
                {
                    if (preInstallStatus)
                    {
                        AppUpdateRegistry.DecrementInstallCount(AppUpdateRegistry.OpenConstants.REG_KEYNAME_SUT);
                    }
                }


                InstalledInformationRegistry installedInfoReg = new InstalledInformationRegistry();
                installedInfoReg.WriteFeatureInstalledStatus("SoftwareUpdateNotification", installStatus, this.FUiParam.modelIFKey, this.GetCompanyName(FUiParam));

                // ドライバーオプション無しのPrintLモデルの場合、モデル固有iniからプリンタードライバー名を読めないため、iniからモデル名取得
                String driverName;
                // PrintType "0", compared ignoring case, uses the model key itself as the driver
                // name; otherwise the printer or PS driver name is chosen by selection, as in
                // StatusMonitorInstallProcess.
                if (String.Compare(this.GetConfigFileData(this.FUiParam, "Series", "PrintType"), "0", true) == 0)
                {
                    //Printl専用機(ドライバー無し)
                    driverName = this.FUiParam.modelIFKey;
                }
                else
                {
                    //ドライバー対応機
                    if (this.FUiParam.featureSelected.Contains("PrinterDriver"))
                    {
                        driverName = this.GetConfigFileData(this.FUiParam, "Model", "PrinterDriverName");
                    }
                    else if (this.FUiParam.featureSelected.Contains("PsDriver"))
                    {
                        driverName = this.GetConfigFileData(this.FUiParam, "Model", "PsDriverName");
                    }
                    else
                    {
                        //Printlやファクスポーリングのみ選択した場合
                        driverName = this.GetConfigFileData(this.FUiParam, "Model", "PrinterDriverName");
                    }
                }

                String modelName = this.GetConfigFileData(this.FUiParam, "Model", "ModelName");
                String bscModelName = this.GetConfigFileData(this.FUiParam, "Model", "BscModel");
                String iniPath = this.GetConfigFileData(this.FUiParam, "Series", "SoftwareUpdateNotificationIni");

                // Runs after both outcomes, so a failed install still writes these settings.
                SoftwareUpdateNotificationSettings.WriteReg(driverName, modelName, bscModelName, iniPath);

                return result;
            }
        }

        //iPrint＆Scanインストール実行クラス
        public class iPrintAndScanInstallProccess : AbstractSoftwareInstallProcess
        {
            private bool createShortCut;
            private string pathKey;

            public iPrintAndScanInstallProccess(UiSelectedParameter uiParam, bool createShortCut, string pathKey)
            {
                FUiParam = uiParam;
                this.createShortCut = createShortCut;
                this.pathKey = pathKey;
            }

            /// <summary>
            /// Delegates to iPrintAndScan.Install with the shortcut flag and path key and maps true
            /// or false to 0 or 20; no status is recorded in this method.
            /// </summary>
            public override int Install()
            {
                int result = 20;

                if (iPrintAndScan.Install(FUiParam, createShortCut, pathKey))
                {
                    result = 0;
                }

                return result;
            }
        }

        /// <summary>
        /// Wrapper with the shortcut flag set and the key "iPrint&amp;Scan"; its own FUiParam is
        /// not set, so all work happens in the inner object.
        /// </summary>
        public class iPrintAndScanWithSCInstallProccess : AbstractSoftwareInstallProcess
        {
            private iPrintAndScanInstallProccess InstallProc;

            public iPrintAndScanWithSCInstallProccess(UiSelectedParameter uiParam)
            {
                InstallProc = new iPrintAndScanInstallProccess(uiParam, true, "iPrint&Scan");
            }

            public override int Install()
            {
                return InstallProc.Install();
            }
        }

        /// <summary>
        /// Same wrapper without the shortcut, using the key "iPrint&amp;ScanWithoutShortCut".
        /// </summary>
        public class iPrintAndScanWithoutSCInstallProccess : AbstractSoftwareInstallProcess
        {
            private iPrintAndScanInstallProccess InstallProc;

            public iPrintAndScanWithoutSCInstallProccess(UiSelectedParameter uiParam)
            {
                InstallProc = new iPrintAndScanInstallProccess(uiParam, false, "iPrint&ScanWithoutShortCut");
            }

            public override int Install()
            {
                return InstallProc.Install();
            }
        }

        /// <summary>
        /// Post-install step for the InfoSettings key: assigns scanner button events, creates web
        /// shortcuts, writes model registry data, checks for firmware updates, writes launcher and
        /// monitor settings and sends consent data. It returns 0 when it finishes, though some
        /// steps can still throw out of Install.
        /// </summary>
        public class MachineDependentInfoProcess : AbstractSoftwareInstallProcess
        {
            public MachineDependentInfoProcess(UiSelectedParameter uiParam)
            {
                this.FUiParam = uiParam;
            }


            /// <summary>
            /// The scanner event steps read this run's selections and the recorded statuses, and
            /// PrinterName is read only after BrMfInfoRegistry.SetupRegistry runs; the firmware and
            /// cut-print steps depend on that printer name.
            /// </summary>
            public override Int32 Install()
            {
                //ControlCenter4,iPrint＆Scanインストール済み、
                //かつScannerDriverもインストール済みまたはこれからインストールする場合
                if (IsScannerDriverInstalledForTargetDevice())
                {
                    //iPrint＆Scanはドライバが他のアプリから重複使用されている場合
                    //インストール処理は成功だが実際はPushScan不可となるため、
                    //以下iPrint＆ScanとControlCenter4がイベント分配するように登録して回避する。

                    if (IsControlCenter4InstalledForTargetDevice())
                    {
                        //ControlCenter4がインストールされているので、
                        //WIAイベントを紐づける
                        RegisterWiaEvent("ControlCenter4");
                    }
                    else if (iPrintAndScan.IsInstalled() && iPrintAndScan.IsSupported(FUiParam))
                    {
                        //iPrint＆Scanがインストールされていて、
                        //サポートしているモデルの場合

                        //ボタン割り当て
                        ButtonRegistrationResult result = ButtonRegistrationRegister(FUiParam.deviceInfo);

                        // On Success nothing more is done. Otherwise the WIA event goes to the
                        // iPrintAndScan target only when the model does not support button
                        // registration or the user did not choose it; any other failure with
                        // registration chosen registers nothing.
                        if (result.ErrorCode != ButtonRegistrationErrorCode.Success)
                        {
                            if (result.ErrorCode == ButtonRegistrationErrorCode.NotSupportButtonRegistration ||
                                !FUiParam.IsButtonRegistration())
                            {
                                //※ボタン登録非対応モデル、またはボタン割り当てしない場合
                                RegisterWiaEvent("Brother iPrint&Scan"); //iPrint＆Scanに登録
                            }
                        }
                    }
                }


                //CreativeCenterのショートカットを作成する
                //iniファイルにURL設定がない場合、ShortCutを作成しない
                string UrlCreativeCenter = SetupCommonLib.LinkInfo.GetCreativeCenterUrl(this.FUiParam, WebTracking.AppParam.WIN_DESKTOP);
                // The URL setting is a format string; an empty value skips the whole shortcut
                // block.
                if (!String.IsNullOrEmpty(UrlCreativeCenter))
                {
                    //アプリケーションフォルダ作成
                    string CreativeCenterFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Brother", "CreativeCenter");
                    // The folder is a fixed path under Program Files; a failure to create it is
                    // logged, and the existence check below then skips the shortcut.
                    if (!Directory.Exists(CreativeCenterFolder))
                    {
                        try
                        {
                            Directory.CreateDirectory(CreativeCenterFolder);
                        }
                        catch (Exception ex)
                        {
                            ExportLogManager.WriteLog("CreateDirectory(CreativeCenter) --> " + ex.ToString());
                        }
                    }

                    if (Directory.Exists(CreativeCenterFolder))
                    {
                        string CreativeCenterUrl;
                        // デバイス情報取得不可時用
                        try
                        {
                            // The model name is percent-escaped for use in the URL; a null name
                            // makes EscapeDataString throw, which gives an empty value. Example:
                            // "AB 1" becomes "AB%201". The format then fills {0} with
                            // "desktop-shortcut", {1} with this value and {2} with the serial
                            // number.
                            CreativeCenterUrl = Uri.EscapeDataString(this.FUiParam.deviceInfo.modelName);
                        }
                        catch
                        {
                            CreativeCenterUrl = string.Empty;
                        }
                        // iniファイルから取得したURLにModelNameとSerialNumberを付与する
                        CreativeCenterUrl = string.Format(UrlCreativeCenter, "desktop-shortcut", CreativeCenterUrl, this.FUiParam.deviceInfo.serialNumber);
                        // アイコン作成
                        string IconPath = Path.Combine(CreativeCenterFolder, "cc.ico");
                        // 万が一ICOが無かったら、アイコン設定を無くして作成する
                        if (!File.Exists(IconPath))
                        {
                            // A missing icon file gives an empty icon path, so both the .url file
                            // and the link are made without icon entries.
                            IconPath = string.Empty;
                        }
                        string CreativeCenterUrlFile = Path.Combine(CreativeCenterFolder, "Brother Creative Center.url");
                        // The desktop link is created only when the .url file was written, and it
                        // points at that .url file, not directly at the web address.
                        if (CreateUrlFile(CreativeCenterUrlFile, CreativeCenterUrl, IconPath))
                        {
                            //ショートカットファイル作成
                            string LinkFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "Brother Creative Center.lnk");
                            CreateShortCut(LinkFile, CreativeCenterUrlFile, IconPath);
                        }
                    }
                }



                //モデルプロファイル情報保存
                BrMflProRegistry.SetupRegistry(FUiParam);

                // レジストリ情報設定
                BrMfInfoRegistry brMfReg = new BrMfInfoRegistry();
                // Writes the model's registry data first, so the PrinterName value read next comes
                // after this call.
                brMfReg.SetupRegistry(FUiParam);
                string printName = brMfReg.GetBrMfInfoValue(FUiParam.modelIFKey, "PrinterName");

                UiSelectedParameterConstants.DeviceType deviceType = FUiParam.GetDeviceType();
                bool isODM = FUiParam.IsODM();

                // ファームアップチェック対象の場合はチェックする
                if (FUiParam.IsFirmUpdateCheck())
                {
                    // A non-scanner device is checked only when it has a printer name, with the DS
                    // flag false; a scanner device is checked with the flag true whether or not it
                    // has one.
                    if (!string.IsNullOrEmpty(printName) && deviceType != UiSelectedParameterConstants.DeviceType.SCANNER)
                    {
                        CheckFirmUpdate(FUiParam.modelIFKey, isODM, false);
                    }
                    else if (deviceType == UiSelectedParameterConstants.DeviceType.SCANNER)
                    {
                        CheckFirmUpdate(FUiParam.modelIFKey, isODM, true);
                    }
                }

                // カットプリントガイドのショートカットを作成する
                if (((!string.IsNullOrEmpty(printName)) && FUiParam.IsCutPrint()) ||
                    (InstalledState("PrinterDriver") &&
                     FUiParam.GetSilentType() == UiSelectedParameterConstants.SilentType.TYPE_SILENT &&
                     FUiParam.IsCutPrint()))
                {
                    // Reached when a printer name exists and the model supports cut print, or in
                    // silent mode when PrinterDriver is recorded installed and cut print is
                    // supported; skipped when a link name from any Resource.dat section already
                    // exists on the common desktop.
                    if (!IsExistCutPrintGuideShortCut())
                    {
                        // The link text comes from resources; a result equal to the key itself is
                        // treated as no text, and no shortcut is made.
                        string CutPrintGuideLink = MainViewModel.ResourceProvider.GetResource("CUTPRINT_STR_LINK");
                        if (!String.Equals(CutPrintGuideLink, "CUTPRINT_STR_LINK"))
                        {
                            string CutPrintGuideFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory),
                                                                                CutPrintGuideLink + ".url");
                            string CutPrintGuideUrl = SetupCommonLib.LinkInfo.GetCutPrintGuideUrl(FUiParam, WebTracking.AppParam.WIN_DESKTOP);

                            // An existing file of the same name is left as it is; a new one is
                            // written without an icon.
                            if (!File.Exists(CutPrintGuideFile))
                            {
                                CreateUrlFile(CutPrintGuideFile, CutPrintGuideUrl);
                            }
                        }
                    }
                }


                //捨てられている
                if (!string.IsNullOrEmpty(printName))
                {
                    FUiParam.GetPrinterCurrentParam(printName, "CopiedQueue");
                    FUiParam.GetPrinterCurrentParam(printName, "Duplex");
                }

                // Runs for every model, whatever was installed in this run.
                BrLauncherSetting brlSetting = new BrLauncherSetting(FUiParam);
                brlSetting.CreateModelInfoFile();

                // ステータスモニターのレジストラ設定が必要なのは、
                // iPrint＆Scan対応機種
                // かつステータスモニタの手動インストールシリーズ
                // かつ印刷ドライバをインストールする場合
                if (iPrintAndScan.IsSupported(FUiParam) && !FUiParam.IsSupportedFeature("StatusMonitor") && FUiParam.IsSupportedFeature("PrinterDriver"))
                {
                    // Monitor settings are written here only for models that support
                    // iPrintAndScan, do not list StatusMonitor as a supported feature and do list
                    // PrinterDriver.
                    StatusMonitorSettings.WriteStatusMonitorReg(FUiParam);
                }

                // 同意情報を送信する
                if (!MainViewModel.SelectedParam.Silent)
                {
                    try
                    {
                        // Runs only outside silent mode. The culture comes from the selected
                        // language ID, and the async send is waited on by blocking on Result. Any
                        // exception, including an unknown language ID or a failed send, is
                        // swallowed, so consent sending never changes the return value.
                        CultureInfo culture = CultureInfo.GetCultureInfo(MainViewModel.SelectedParam.langID);
                        LAMgmtService lAMgmtService = new LAMgmtService(MainViewModel.SelectedParam.deviceInfo, culture.ToString(), false, true, null);
                        LAMgmtResult lAMgmtResult = lAMgmtService.TrySendAgreementAsync().Result;
                        ExportLogManager.WriteLog("Transfer ConsentInfo Result : " + lAMgmtResult.ResultCode.ToString());
                    }
                    catch { }
                }

                // Returned for every path that reaches the end, so a failed shortcut, registration
                // or consent step is not reported to the caller.
                return 0;
            }


            //--------------
            private bool IsScannerDriverInstalledForTargetDevice()
            {
                // True when the scanner driver is selected in this run or was recorded installed
                // for the model earlier.
                return FUiParam.featureSelected.Contains("ScannerDriver")
                ||
                this.InstalledState("ScannerDriver");
            }

            //プログラムは同じだがDB登録名の違うKeyNameをチェック
            private bool IsControlCenter4InstalledForTargetDevice()
            {
                // Either ControlCenter4 key counts, whether selected in this run or recorded
                // earlier.
                return FUiParam.featureSelected.Contains("ControlCenter4.mfp")
                      ||
                        FUiParam.featureSelected.Contains("ControlCenter4.ds")
                    ||
                    this.InstalledState("ControlCenter4.mfp")
                    ||
                    this.InstalledState("ControlCenter4.ds");
            }

            //WiaEventManagerでボタン割り当て登録する
            private bool RegisterWiaEvent(string targetKeyName)
            {
                // Returns false when the event manager is unavailable or any step throws (the
                // exception is logged). Network devices register by node name and IP address; USB
                // devices register by vendor and product ID, except in silent mode, where true is
                // returned without registering.
                try
                {
                    WiaEventManager wiaManager = new WiaEventManager();
                    if (wiaManager.IsAvaiable)
                    {
                        if (!String.IsNullOrEmpty(FUiParam.deviceInfo.ipAddress)
                            || !String.IsNullOrEmpty(FUiParam.deviceInfo.nodeName))
                        {
                            return wiaManager.RegisterWithNetwork(targetKeyName
                                                                    , FUiParam.deviceInfo.nodeName
                                                                    , FUiParam.deviceInfo.ipAddress);
                        }
                        else
                        {
                            //Silentモードの場合
                            if (FUiParam.GetSilentType() == UiSelectedParameterConstants.SilentType.TYPE_SILENT)
                            {
                                return true; //擬態
                            }

                            //Quiet or nomal
                            //USB
                            string vendorID = GetConfigFileData(FUiParam, "Series", "VendorID");
                            string prodectID = GetConfigFileData(FUiParam, "Model", "ProductID");
                            return wiaManager.RegisterWithUSB(targetKeyName, vendorID, prodectID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExportLogManager.WriteLog(ex.ToString());
                }

                return false;
            }


            // ボタン割り当てを登録する
            private ButtonRegistrationResult ButtonRegistrationRegister(SearchDeviceLib.DeviceInfo dev)
            {
                // An unavailable manager yields a FunctionError result, which the caller handles
                // like any other non-Success code.
                ButtonRegistrationManager buttonRegistrationManager = new ButtonRegistrationManager();

                if (buttonRegistrationManager.IsAvaiable)
                {
                    return buttonRegistrationManager.ButtonRegistration(dev);
                }

                return new ButtonRegistrationResult(false, ButtonRegistrationErrorCode.FunctionError);
            }

            /// <summary>
            /// Writes an Internet shortcut file, replacing any existing one: an [InternetShortcut]
            /// section with URL and, when an icon path is given, IconFile and IconIndex=0. The text
            /// is written in Shift-JIS. Returns false after logging if writing throws.
            /// </summary>
            private bool CreateUrlFile(string urlFilePath, string url, string iconPath = "")
            {
                bool success = false;

                try
                {
                    using (StreamWriter writer = new StreamWriter(urlFilePath, false, System.Text.Encoding.GetEncoding("shift_jis")))
                    {
                        writer.WriteLine("[InternetShortcut]");
                        writer.WriteLine("URL=" + url);
                        if (!string.IsNullOrEmpty(iconPath))
                        {
                            writer.WriteLine("IconFile=" + iconPath);
                            writer.WriteLine("IconIndex=0");
                        }
                    }

                    success = true;
                }
                catch (Exception ex)
                {
                    ExportLogManager.WriteLog("CreateUrlFile --> " + ex.ToString());
                }

                return success;
            }

            /// <summary>
            /// Creates a .lnk through a late-bound COM object made from the CLSID below:
            /// CreateShortcut, set TargetPath and, if given, IconLocation as "icon,0", Save through
            /// InvokeMember, then release both objects. Every exception is swallowed, so a shortcut
            /// that could not be made leaves no log entry.
            /// </summary>
            private void CreateShortCut(string shortcutPath, string linkPath, string iconPath = "")
            {
                try
                {
                    Type WshShellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
                    dynamic Shell = Activator.CreateInstance(WshShellType);

                    dynamic shortCut = Shell.CreateShortcut(shortcutPath);
                    shortCut.TargetPath = linkPath;
                    if (!string.IsNullOrEmpty(iconPath))
                    {
                        shortCut.IconLocation = iconPath + ",0";
                    }
                    WshShellType.InvokeMember("Save", BindingFlags.InvokeMethod, null, shortCut, null);
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shortCut);
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(Shell);

                }
                catch
                {
                    //COMインスタンスの開放失敗
                }
            }

            /// <summary>
            /// Same check as ScannerDriver64InstallProcess.InstalledState: true only when the
            /// recorded status for featureName and this model is exactly 1.
            /// </summary>
            public bool InstalledState(string featureName)
            {
                InstalledInformationRegistry regObj = new InstalledInformationRegistry();
                ConfigFileInfo cfgObj = new ConfigFileInfo();
                cfgObj.AddUiSelectedParameterInfo(FUiParam);
                string keyName = cfgObj["Series", "Company"];
                if (regObj.GetFeatureInstalledStatus(featureName, FUiParam.modelIFKey, keyName) != 1)
                {
                    return false;
                }
                return true;
            }

            //ファームアップ確認&ファームアップインストーラダウンロード
            private void CheckFirmUpdate(string modelIFKey, bool isODM = false, bool isDSModel = false)
            {
                // Blocks on the download task's Result; an exception inside the task surfaces as
                // an AggregateException that is not caught here, so it leaves Install.
                FirmUpdateCheck.FirmUpdate.FirmUpdateService firmUpdateService = new FirmUpdateCheck.FirmUpdate.FirmUpdateService();
                FirmUpdateCheck.FirmUpdate.ServiceReturn ret =
                    firmUpdateService.DownloadFirmUpdateTool(modelIFKey, null, isODM, isDSModel).Result;

                // A successful result is stored on MainViewModel.SelectedParam, not on FUiParam.
                if (ret.succeed)
                {
                    //検査成功なら結果を記録
                    MainViewModel.SelectedParam.firmUpdateServiceResult = ret;
                }
                else
                {
                    //検査失敗なら以後はファームアップ検査専用機能は動かさない＝無視する
                    ExportLogManager.WriteLog("CheckFirmUpdate Fail : DownloadFirmUpdateTool( " + modelIFKey + " )");
                    // The failure's exception, when present, is logged after the failure line.
                    if (ret.e != null)
                    {
                        ExportLogManager.WriteLog(ret.e.ToString());
                    }
                }
            }

            /// <summary>
            /// Looks through every section of Resource.dat beside the assembly for a
            /// CUTPRINT_STR_LINK name whose .url file already exists on the common desktop,
            /// stopping at the first match. Any exception gives false, so an unreadable
            /// Resource.dat lets a new shortcut be made.
            /// </summary>
            private bool IsExistCutPrintGuideShortCut()
            {
                bool isExist = false;
                try
                {
                    IniFile iniFile = new IniFile(System.IO.Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Resource.dat"));
                    string[] sections = iniFile.EnumSections();

                    foreach (string section in sections)
                    {
                        string linkName = iniFile[section, "CUTPRINT_STR_LINK"];
                        if (!String.IsNullOrEmpty(linkName) &&
                            File.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), linkName + ".url")))
                        {
                            ExportLogManager.WriteLog("Exist cutPrintGuide shortcut[" + linkName + "]");
                            isExist = true;
                            break;
                        }
                    }
                }
                catch { }

                return isExist;
            }
        }
    }
}
