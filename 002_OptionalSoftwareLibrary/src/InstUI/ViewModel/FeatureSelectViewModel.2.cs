/*
 * Drives the installer's feature-selection page. InitPage finds the model, series, exception and
 * server data files for the selected device, lists its target features, and sorts them into a
 * visible list for the user and a hidden list. While the page is shown, FeatureDependencyCheck
 * keeps related check boxes consistent. It looks at whether the series prints, scans or does both,
 * and at the connection type. ExitPage turns the chosen mode, Standard or Custom, into an ordered
 * feature list on MainViewModel.SelectedParam, which other pages share. SilentPage runs InitPage
 * and then ExitPage with no user, so InitPage must always come before the other two.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using InstUI.ExportLog;
using OptionalSoftwareLibrary;
using SetupCommonLib;
using SoftwareInstallLib;
using UiInfoLib;

namespace InstUI.ViewModel
{
    internal partial class FeatureSelectViewModel : PageViewModelBase
    {
        /// <summary>
        /// Named values for the feature flag bits and the description key suffix. They match the
        /// literals used below: bit 2 for "checked by default", bit 1 for "shown in the list", and
        /// the "_description" suffix passed to GetResouceID.
        /// </summary>
        private static class InConstants
        {
            public const int CHECK = 2;

            public const int VISIBILITY = 1;

            public const string DESCRIPTION = "_description";
        }

        /// <summary>
        /// Maps each model name read from a .dat file's [Model] ModelName entry to that file's
        /// path. InitPage fills it, then looks up the current device's model name in it.
        /// </summary>
        public Dictionary<string, string> DatDictionary;

        /// <summary>
        /// Features the user can see and toggle. InitPage rebuilds it, and GetAppInfo searches it
        /// before HiddenFeatureList.
        /// </summary>
        public ObservableCollection<AppInfo> FeatureList { get; set; }

        /// <summary>
        /// Features not shown to the user: modules that are already installed, and target features
        /// without the visibility bit. Checked entries are still added to the final selection in
        /// ExitPage, so the dependency methods can change them through GetAppInfo.
        /// </summary>
        public List<AppInfo> HiddenFeatureList = new List<AppInfo>();

        /// <summary>
        /// Separate copies of the visible features, holding only key and default check state.
        /// Standard mode takes its selection from here, so toggles made in Custom mode never change
        /// it.
        /// </summary>
        public List<AppInfo> StandardFeatureList;

        /// <summary>
        /// Gates the Next button. It stays false while InitPage runs and while ExitPage works, and
        /// becomes true only at the end of InitPage.
        /// </summary>
        private bool _canNext;

        private bool _canPrevious = true;

        private bool _canCancel = true;

        /// <summary>
        /// Selected row in FeatureList; -1 means no row is selected.
        /// </summary>
        private int _index = -1;

        private string _ifName;

        private string _desc;

        private bool _standard = true;

        private bool _custom;

        private Visibility _listVisibility = Visibility.Collapsed;

        private bool _visibilityRequireInternetMsg;

        public string InterfaceName
        {
            get
            {
                return _ifName;
            }
            set
            {
                _ifName = value;
                RaisePropertyChanged("InterfaceName");
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                // Any value other than -1 must be a valid index into FeatureList, because the
                // setter reads that row's description at once to update the description pane.
                if (value != -1)
                {
                    Description = FeatureList[Index].Description;
                }
                RaisePropertyChanged("Index");
            }
        }

        public string Description
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
                RaisePropertyChanged("Description");
            }
        }

        public bool Standard
        {
            get
            {
                return _standard;
            }
            set
            {
                _standard = value;
                // Only setting true changes the list visibility; setting false leaves it as it is.
                // The list follows whichever of Standard or Custom was last set to true.
                if (value)
                {
                    ListVisibility = Visibility.Collapsed;
                }
                RaisePropertyChanged("Standard");
            }
        }

        public bool Custom
        {
            get
            {
                return _custom;
            }
            set
            {
                _custom = value;
                // Mirror of Standard: choosing Custom shows the feature list. Setting false leaves
                // visibility unchanged.
                if (value)
                {
                    ListVisibility = Visibility.Visible;
                }
                RaisePropertyChanged("Custom");
            }
        }

        public Visibility ListVisibility
        {
            get
            {
                return _listVisibility;
            }
            set
            {
                _listVisibility = value;
                RaisePropertyChanged("ListVisibility");
            }
        }

        public bool VisibilityRequireInternetMsg
        {
            get
            {
                return _visibilityRequireInternetMsg;
            }
            set
            {
                _visibilityRequireInternetMsg = value;
                RaisePropertyChanged("VisibilityRequireInternetMsg");
            }
        }

        /// <summary>
        /// PreviousStepCount starts at 2 here; InitPage sets it again from the connection type.
        /// </summary>
        public FeatureSelectViewModel(Step step)
            : base(step)
        {
            PreviousStepCount = 2;
            DatDictionary = new Dictionary<string, string>();
        }

        /// <summary>
        /// Called when a feature's check box changes, with its new state. It reads PrintType and
        /// ScannerType from the series .dat file, so InitPage must already have stored SeriesDat.
        /// Both values must parse as integers, or int.Parse throws. A nonzero PrintType with zero
        /// ScannerType takes the printer rules, both nonzero take the multifunction rules, and only
        /// ScannerType nonzero takes the scanner rules. When both are zero, no device rule applies.
        /// The iPrint&amp;Scan exclusivity rule always runs last, whatever the device type.
        /// </summary>
        public void FeatureDependencyCheck(AppInfo appInfo, bool? check)
        {
            // A null state is treated as no change, so no rule runs.
            if (!check.HasValue)
            {
                return;
            }
            IniFile iniFile = new IniFile(MainViewModel.SelectedParam.datFilesInfo["SeriesDat"]);
            int num = int.Parse(iniFile["Series", "PrintType"]);
            int num2 = int.Parse(iniFile["Series", "ScannerType"]);
            if (num != 0 && num2 == 0)
            {
                PrinterDependency(appInfo, check);
            }
            else if (num != 0 && num2 != 0)
            {
                MFCDependency(appInfo, check);
            }
            else if (num == 0 && num2 != 0)
            {
                DSDependency(appInfo, check);
            }
            iPSDependency(appInfo, check);
        }

        /// <summary>
        /// Unchecks hidden entries whose Parameter still has bit 1 set. These are installed modules
        /// that InitPage kept unchanged, in its last branch. A dependency rule may have ticked one
        /// through GetAppInfo. For example, checking StatusIndicator can tick an installed, hidden
        /// StatusMonitor whose Parameter is 3, and this step clears it again. Entries whose bit 1
        /// InitPage removed with &amp; -2, such as UserGuide, keep their check.
        /// </summary>
        private void HiddenFeatureCheck()
        {
            for (int i = 0; i < HiddenFeatureList.Count; i++)
            {
                if ((HiddenFeatureList[i].Parameter & 1) != 0 && HiddenFeatureList[i].IsChecked)
                {
                    HiddenFeatureList[i].IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Rules for printer-only series. The bit tests follow the Interface values in InitPage:
        /// bit 1 is the USB case, and mask 6 covers the LAN (2) and WLAN (4) cases.
        /// </summary>
        private void PrinterDependency(AppInfo appInfo, bool? check)
        {
            if ((MainViewModel.SelectedParam.Interface & 1) != 0)
            {
                // Over USB the printer driver cannot be left out: unchecking it checks it again at
                // once.
                if (appInfo.FeatureKey.Equals("PrinterDriver") && check == false)
                {
                    appInfo.IsChecked = true;
                }
                // StatusIndicator needs StatusMonitor. Unchecking the monitor clears the
                // indicator, and checking the indicator checks the monitor.
                if (appInfo.FeatureKey.Equals("StatusMonitor") && check == false)
                {
                    AppInfo appInfo2 = GetAppInfo("StatusIndicator");
                    if (appInfo2 != null)
                    {
                        appInfo2.IsChecked = false;
                    }
                }
                if (appInfo.FeatureKey.Equals("StatusIndicator") && check == true)
                {
                    AppInfo appInfo3 = GetAppInfo("StatusMonitor");
                    if (appInfo3 != null)
                    {
                        appInfo3.IsChecked = true;
                    }
                }
            }
            if ((MainViewModel.SelectedParam.Interface & 6) != 0)
            {
                // On a network connection at least one of PrinterDriver and PsDriver must stay
                // checked. Unchecking one checks the other, unless the other is protected, in
                // which case the one just unchecked is checked again. For example, unchecking
                // PsDriver when PrinterDriver is not protected checks PrinterDriver.
                if (appInfo.FeatureKey.Equals("PrinterDriver") && check == false)
                {
                    AppInfo appInfo4 = GetAppInfo("PsDriver");
                    if (appInfo4 != null)
                    {
                        if (!appInfo4.Protect)
                        {
                            appInfo4.IsChecked = true;
                        }
                        else
                        {
                            appInfo.IsChecked = true;
                        }
                    }
                }
                if (appInfo.FeatureKey.Equals("PsDriver") && check == false)
                {
                    AppInfo appInfo5 = GetAppInfo("PrinterDriver");
                    if (appInfo5 != null)
                    {
                        if (!appInfo5.Protect)
                        {
                            appInfo5.IsChecked = true;
                        }
                        else
                        {
                            appInfo.IsChecked = true;
                        }
                    }
                }
                // Checking StatusMonitor checks PrinterDriver, but only when a PsDriver entry
                // exists and is unchecked. If PsDriver is already checked, a driver is present and
                // nothing changes.
                if (appInfo.FeatureKey.Equals("StatusMonitor"))
                {
                    if (check == true)
                    {
                        AppInfo appInfo6 = GetAppInfo("PrinterDriver");
                        AppInfo appInfo7 = GetAppInfo("PsDriver");
                        if (appInfo6 != null && appInfo7 != null && !appInfo7.IsChecked)
                        {
                            appInfo6.IsChecked = true;
                        }
                    }
                    else
                    {
                        AppInfo appInfo8 = GetAppInfo("StatusIndicator");
                        if (appInfo8 != null)
                        {
                            appInfo8.IsChecked = false;
                        }
                    }
                }
                if (appInfo.FeatureKey.Equals("StatusIndicator") && check == true)
                {
                    AppInfo appInfo9 = GetAppInfo("StatusMonitor");
                    if (appInfo9 != null)
                    {
                        appInfo9.IsChecked = true;
                        // Passes the newly checked StatusMonitor through MFCDependency. There, on
                        // a network connection, it checks PrinterDriver when a PsDriver entry
                        // exists and is unchecked.
                        MFCDependency(appInfo9, appInfo9.IsChecked);
                    }
                }
            }
        }

        /// <summary>
        /// Rules for series that both print and scan. It is also reached from PrinterDependency and
        /// from its own StatusIndicator branch. That recursion runs only once, because it is
        /// entered with StatusMonitor, which does not lead back to the StatusIndicator branch.
        /// </summary>
        private void MFCDependency(AppInfo appInfo, bool? check)
        {
            if ((MainViewModel.SelectedParam.Interface & 1) != 0)
            {
                if (appInfo.FeatureKey.Equals("PrinterDriver") && check == false)
                {
                    appInfo.IsChecked = true;
                }
                // Over USB both the printer driver and the scanner driver are forced to stay
                // checked.
                if (appInfo.FeatureKey.Equals("ScannerDriver") && check == false)
                {
                    appInfo.IsChecked = true;
                }
                if (appInfo.FeatureKey.Equals("StatusMonitor") && check == false)
                {
                    AppInfo appInfo2 = GetAppInfo("StatusIndicator");
                    if (appInfo2 != null)
                    {
                        appInfo2.IsChecked = false;
                    }
                }
                if (appInfo.FeatureKey.Equals("StatusIndicator") && check == true)
                {
                    AppInfo appInfo3 = GetAppInfo("StatusMonitor");
                    if (appInfo3 != null)
                    {
                        appInfo3.IsChecked = true;
                    }
                }
            }
            // Network rules. Unlike PrinterDependency, unchecking one driver does not check the
            // other here. Instead, when neither driver is left, the features that depend on one
            // are cleared.
            if ((MainViewModel.SelectedParam.Interface & 6) != 0)
            {
                if (appInfo.FeatureKey.Equals("StatusMonitor"))
                {
                    if (check == true)
                    {
                        AppInfo appInfo4 = GetAppInfo("PrinterDriver");
                        AppInfo appInfo5 = GetAppInfo("PsDriver");
                        if (appInfo4 != null && appInfo5 != null && !appInfo5.IsChecked)
                        {
                            appInfo4.IsChecked = true;
                        }
                    }
                    else
                    {
                        AppInfo appInfo6 = GetAppInfo("StatusIndicator");
                        if (appInfo6 != null)
                        {
                            appInfo6.IsChecked = false;
                        }
                    }
                }
                if (appInfo.FeatureKey.Equals("StatusIndicator") && check == true)
                {
                    AppInfo appInfo7 = GetAppInfo("StatusMonitor");
                    if (appInfo7 != null)
                    {
                        appInfo7.IsChecked = true;
                        // Runs the StatusMonitor branch above with check true, which may in turn
                        // check PrinterDriver.
                        MFCDependency(appInfo7, appInfo7.IsChecked);
                    }
                }
                // SoftwareUpdateNotification pulls in PrinterDriver in the same way as
                // StatusMonitor: only when a PsDriver entry exists and is unchecked.
                if (appInfo.FeatureKey.Equals("SoftwareUpdateNotification") && check == true)
                {
                    AppInfo appInfo8 = GetAppInfo("PrinterDriver");
                    AppInfo appInfo9 = GetAppInfo("PsDriver");
                    if (appInfo8 != null && appInfo9 != null && !appInfo9.IsChecked)
                    {
                        appInfo8.IsChecked = true;
                    }
                }
                // With PrinterDriver unchecked and no checked PsDriver (absent or unchecked),
                // StatusMonitor, StatusIndicator and SoftwareUpdateNotification are all cleared.
                if (appInfo.FeatureKey.Equals("PrinterDriver") && check == false)
                {
                    AppInfo appInfo10 = GetAppInfo("PsDriver");
                    if (appInfo10 == null || (appInfo10 != null && !appInfo10.IsChecked))
                    {
                        AppInfo appInfo11 = GetAppInfo("StatusMonitor");
                        if (appInfo11 != null)
                        {
                            appInfo11.IsChecked = false;
                        }
                        AppInfo appInfo12 = GetAppInfo("StatusIndicator");
                        if (appInfo12 != null)
                        {
                            appInfo12.IsChecked = false;
                        }
                        AppInfo appInfo13 = GetAppInfo("SoftwareUpdateNotification");
                        if (appInfo13 != null)
                        {
                            appInfo13.IsChecked = false;
                        }
                    }
                }
                // The same check from the PsDriver side. It clears only StatusMonitor and
                // StatusIndicator, not SoftwareUpdateNotification.
                if (appInfo.FeatureKey.Equals("PsDriver") && check == false)
                {
                    AppInfo appInfo14 = GetAppInfo("PrinterDriver");
                    if (appInfo14 == null || (appInfo14 != null && !appInfo14.IsChecked))
                    {
                        AppInfo appInfo15 = GetAppInfo("StatusMonitor");
                        if (appInfo15 != null)
                        {
                            appInfo15.IsChecked = false;
                        }
                        AppInfo appInfo16 = GetAppInfo("StatusIndicator");
                        if (appInfo16 != null)
                        {
                            appInfo16.IsChecked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scanner-only series: the scanner driver cannot be unchecked, whatever the connection
        /// type.
        /// </summary>
        private void DSDependency(AppInfo appInfo, bool? check)
        {
            if (appInfo.FeatureKey.Equals("ScannerDriver") && check == false)
            {
                appInfo.IsChecked = true;
            }
        }

        /// <summary>
        /// The two iPrint&amp;Scan variants exclude each other: checking one unchecks the other if
        /// it is checked. Unchecking either has no effect on the other.
        /// </summary>
        private void iPSDependency(AppInfo appInfo, bool? check)
        {
            if (appInfo.FeatureKey.Equals("iPrint&Scan") && check == true)
            {
                AppInfo appInfo2 = GetAppInfo("iPrint&ScanWithoutShortCut");
                if (appInfo2 != null && appInfo2.IsChecked)
                {
                    appInfo2.IsChecked = false;
                }
            }
            if (appInfo.FeatureKey.Equals("iPrint&ScanWithoutShortCut") && check == true)
            {
                AppInfo appInfo3 = GetAppInfo("iPrint&Scan");
                if (appInfo3 != null && appInfo3.IsChecked)
                {
                    appInfo3.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Works on the final key list rather than on AppInfo entries, after hidden features have
        /// been added. The repair tools are dropped when StatusMonitor is not selected, and
        /// WiaScannerUtility is dropped when ScannerDriver is not selected.
        /// </summary>
        private void HiddenFeatureDependency()
        {
            if (!MainViewModel.SelectedParam.featureSelected.Contains("StatusMonitor"))
            {
                if (MainViewModel.SelectedParam.featureSelected.Contains("UsbRepairTool"))
                {
                    MainViewModel.SelectedParam.featureSelected.Remove("UsbRepairTool");
                }
                if (MainViewModel.SelectedParam.featureSelected.Contains("NetworkRepairTool"))
                {
                    MainViewModel.SelectedParam.featureSelected.Remove("NetworkRepairTool");
                }
            }
            if (!MainViewModel.SelectedParam.featureSelected.Contains("ScannerDriver") && MainViewModel.SelectedParam.featureSelected.Contains("WiaScannerUtility"))
            {
                MainViewModel.SelectedParam.featureSelected.Remove("WiaScannerUtility");
            }
        }

        /// <summary>
        /// Returns the first entry whose FeatureKey matches exactly, with case-sensitive
        /// String.Equals. It searches FeatureList first, then HiddenFeatureList, and returns null
        /// when neither has the key. FeatureList must not be null.
        /// </summary>
        private AppInfo GetAppInfo(string AppName)
        {
            AppInfo appInfo = null;
            for (int i = 0; i < FeatureList.Count(); i++)
            {
                if (FeatureList[i].FeatureKey.Equals(AppName))
                {
                    appInfo = FeatureList[i];
                    break;
                }
            }
            if (appInfo == null)
            {
                for (int j = 0; j < HiddenFeatureList.Count(); j++)
                {
                    if (HiddenFeatureList[j].FeatureKey.Equals(AppName))
                    {
                        appInfo = HiddenFeatureList[j];
                        break;
                    }
                }
            }
            return appInfo;
        }

        /// <summary>
        /// Maps a feature key, or a key with "_description" added, to its label or description
        /// resource ID. Some keys share an ID, such as both ControlCenter4 variants and both
        /// iPrint&amp;Scan descriptions. An unknown key gives an empty string. InitPage then falls
        /// back to the raw key if the resource lookup throws.
        /// </summary>
        private string GetResouceID(string KeyName)
        {
            switch (KeyName)
            {
                case "PrinterDriver":
                    return ResourceID.INSTALL_CHK_PRTDRV;
                case "PrinterDriver_description":
                    return ResourceID.INSTALL_TXT_PRTDRV;
                case "ScannerDriver":
                    return ResourceID.INSTALL_CHK_SCNDRV;
                case "ScannerDriver_description":
                    return ResourceID.INSTALL_TXT_SCNDRV;
                case "PsDriver":
                    return ResourceID.INSTALL_CHK_PSDRV;
                case "PsDriver_description":
                    return ResourceID.INSTALL_TXT_PSDRV;
                case "ControlCenter4.ds":
                case "ControlCenter4.mfp":
                    return ResourceID.INSTALL_CHK_CC4;
                case "ControlCenter4.ds_description":
                case "ControlCenter4.mfp_description":
                    return ResourceID.INSTALL_TXT_CC4;
                case "StatusMonitor":
                case "StatusMonitorDS":
                    return ResourceID.INSTALL_CHK_STSMON;
                case "StatusMonitor_description":
                    return ResourceID.INSTALL_TXT_STSMON;
                case "StatusMonitorDS_description":
                    return ResourceID.INSTALL_TXT_STSMON_DS;
                case "RemoteSetup":
                    return ResourceID.INSTALL_CHK_RSP;
                case "RemoteSetup_description":
                    return ResourceID.INSTALL_TXT_RSP;
                case "RemoteSetup_F":
                    return ResourceID.INSTALL_CHK_RSP;
                case "RemoteSetup_F_description":
                    return ResourceID.INSTALL_TXT_RSP;
                case "PcFaxRx":
                    return ResourceID.INSTALL_CHK_FAXRX;
                case "PcFaxRx_description":
                    return ResourceID.INSTALL_TXT_FAXRX;
                case "PcFaxTx":
                    return ResourceID.INSTALL_CHK_FAXTX;
                case "PcFaxTx_description":
                    return ResourceID.INSTALL_TXT_FAXTX;
                case "StatusIndicator":
                    return ResourceID.INSTALL_CHK_STSIND;
                case "StatusIndicator_description":
                    return ResourceID.INSTALL_TXT_STSIND;
                case "BrotherHelp":
                    return ResourceID.INSTALL_CHK_BRHELP;
                case "BrotherHelp_description":
                    return ResourceID.INSTALL_TXT_BRHELP;
                case "CDLabeler":
                    return ResourceID.INSTALL_CHK_LABELER;
                case "CDLabeler_description":
                    return ResourceID.INSTALL_TXT_LABELER;
                case "iPrint&Scan":
                    return ResourceID.INSTALL_CHK_IPS_WITH_SC;
                case "iPrint&Scan_description":
                    return ResourceID.INSTALL_TXT_IPS;
                case "iPrint&ScanWithoutShortCut":
                    return ResourceID.INSTALL_CHK_IPS_WITHOUT_SC;
                case "iPrint&ScanWithoutShortCut_description":
                    return ResourceID.INSTALL_TXT_IPS;
                case "SoftwareUpdateNotification":
                    return ResourceID.INSTALL_CHK_SOFTWAREUPDATE;
                case "SoftwareUpdateNotification_description":
                    return ResourceID.INSTALL_TXT_SOFTWAREUPDATE;
                case "UserGuide":
                    return ResourceID.INSTALL_CHK_USERGUIDE;
                case "UserGuide_description":
                    return ResourceID.INSTALL_TXT_USERGUIDE;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Lists installed modules for which the bundled installer package carries a newer
        /// ProductVersion than the installed one. The installed version comes from the registry for
        /// driver keys, or from the related installed products otherwise. For example, a package at
        /// 1.2.0 against an installed 1.1.5 adds the key. An installed version that is equal or
        /// higher adds nothing. A module with no installed version found is skipped. If there is no
        /// installed-module dictionary, the list is empty.
        /// </summary>
        private List<string> CheckUpdateFeature()
        {
            List<string> list = new List<string>();
            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            Dictionary<string, int> dictionary = brMfInfoRegistry.EnumrateInstalledModule(MainViewModel.SelectedParam.modelIFKey);
            if (dictionary == null)
            {
                return list;
            }
            foreach (KeyValuePair<string, int> item in dictionary)
            {
                string installModulePath = GetInstallModulePath(MainViewModel.SelectedParam, item.Key);
                string packageInfo = WindowsInstaller.GetPackageInfo(installModulePath, "ProductVersion");
                string text = string.Empty;
                // Driver-type modules keep their installed version in a "<key>_version" registry
                // value. Other modules are found through installed products that share the
                // package's UpgradeCode.
                if (IsStoreDriverKeyList(item.Key))
                {
                    _ = new BrMfInfoRegistry();
                    text = brMfInfoRegistry.GetBrMfInfoValue(MainViewModel.SelectedParam.modelIFKey, item.Key + "_version");
                }
                else
                {
                    string packageInfo2 = WindowsInstaller.GetPackageInfo(installModulePath, "UpgradeCode");
                    text = GetCacheVersion(packageInfo2);
                }
                if (!string.IsNullOrEmpty(text))
                {
                    ExportLogManager.WriteLog("      FeatureName : " + item.Key + " ModuleVersion : " + packageInfo + " CacheVersion : " + text);
                    // System.Version compares part by part, so 1.10.0 counts as newer than 1.9.0,
                    // where plain string order would say the opposite.
                    if (new Version(packageInfo) > new Version(text))
                    {
                        ExportLogManager.WriteLog("      ListAdd:" + item.Key);
                        list.Add(item.Key);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Feature keys whose installed version is read from the registry rather than from Windows
        /// Installer product data.
        /// </summary>
        private bool IsStoreDriverKeyList(string key)
        {
            List<string> list = new List<string>
            {
                "PrinterDriver", "ScannerDriver", "ScannerDriver64", "PortDriver", "IPPoverUSBDriver", "PjlDriver", "WFDriver", "StoreDriver", "HttpOverUSBDriver"
            };
            return list.Contains(key);
        }

        /// <summary>
        /// Returns the highest VersionString among products related to the UpgradeCode. For
        /// example, related versions 1.0.3 and 1.2.0 give "1.2.0". If no related products are
        /// found, an empty string is returned.
        /// </summary>
        private string GetCacheVersion(string UpgradeCode)
        {
            string text = string.Empty;
            List<string> list = WindowsInstaller.EnumRelatedProducts(UpgradeCode);
            if (list == null)
            {
                return text;
            }
            foreach (string item in list)
            {
                string productInfo = WindowsInstaller.GetProductInfo(item, "VersionString");
                if (string.IsNullOrEmpty(text))
                {
                    text = productInfo;
                }
                else if (new Version(productInfo) > new Version(text))
                {
                    text = productInfo;
                }
            }
            return text;
        }

        /// <summary>
        /// Builds the package path from the folder of the running assembly and the FilePath entry
        /// for the feature key in a ConfigFileInfo loaded from MainViewModel.SelectedParam.
        /// </summary>
        private string GetInstallModulePath(UiSelectedParameter uiParam, string featureKey)
        {
            ConfigFileInfo configFileInfo = new ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(MainViewModel.SelectedParam);
            string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(directoryName, configFileInfo["FilePath", featureKey]);
        }

        /// <summary>
        /// Prepares the page each time it is shown. First it resolves the data files, in order,
        /// because each depends on the one before it: ModelDat from the device's model name,
        /// SeriesDat from ModelDat, and ExceptionDat from ModelDat and LangDat. Next it sets the
        /// model interface key, which the installed-module lookups need. Then it splits the target
        /// features into visible and hidden lists, and finally it resets the UI state.
        /// </summary>
        public override void InitPage(Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Select Machine Page -- Feature Select >>>>>");
            _canNext = false;
            HiddenFeatureList.Clear();
            try
            {
                // Searches the model folder and all its subfolders. Any exception ends the scan
                // without a message, and entries already added are kept.
                foreach (string item2 in Directory.GetFiles(settingPath["model"], "*.dat", SearchOption.AllDirectories))
                {
                    IniFile iniFile2 = new IniFile(item2);
                    _ = iniFile2["Model", "ModelName"];
                    DatDictionary.Add(iniFile2["Model", "ModelName"], item2);
                }
            }
            catch
            {
            }
            // Outside the try: if the device's model name was not found among the scanned files,
            // the dictionary lookup throws here.
            MainViewModel.SelectedParam.datFilesInfo["ModelDat"] = DatDictionary[MainViewModel.SelectedParam.deviceInfo.modelName];
            IniFile iniFile = new IniFile(DatDictionary[MainViewModel.SelectedParam.deviceInfo.modelName]);
            MainViewModel.SelectedParam.datFilesInfo["SeriesDat"] = settingPath["series"] + "\\" + iniFile["File", "SeriesFile"];
            MainViewModel.SelectedParam.datFilesInfo["ExceptionDat"] = string.Empty;
            // The exception file name joins the model file's name, without its extension, with the
            // language file's name. For example, "M1.dat" and "en.dat" give "M1_en.dat" in the
            // exception folder. It is used only if it exists; otherwise ExceptionDat stays empty.
            string path = Path.GetFileNameWithoutExtension(MainViewModel.SelectedParam.datFilesInfo["ModelDat"]);
            path = path + "_" + Path.GetFileName(MainViewModel.SelectedParam.datFilesInfo["LangDat"]);
            path = settingPath["exception"] + "\\" + path;
            if (File.Exists(path))
            {
                MainViewModel.SelectedParam.datFilesInfo["ExceptionDat"] = path;
            }
            // A server data file is recorded only on a server OS, and only when a server path was
            // supplied and the file exists.
            if (MainViewModel.SelectedParam.osInfo.IsServerOS() && settingPath.ContainsKey("server"))
            {
                string text = settingPath["server"] + "\\server.dat";
                if (File.Exists(text))
                {
                    MainViewModel.SelectedParam.datFilesInfo["ServerDat"] = text;
                }
            }
            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            MainViewModel.SelectedParam.modelIFKey = brMfInfoRegistry.SetModelIFKey(MainViewModel.SelectedParam.deviceInfo);
            try
            {
                List<AppInfo> list = new List<AppInfo>();
                Dictionary<string, int> dictionary = FeatureSelect.EnumrateTargetFeature(MainViewModel.SelectedParam);
                // InfoSettings is always added with value 2: check bit set, visibility bit clear.
                // Unless it is already installed, it becomes a hidden entry that is checked by
                // default.
                dictionary.Add("InfoSettings", 2);
                Dictionary<string, int> dictionary2 = brMfInfoRegistry.EnumrateInstalledModule(MainViewModel.SelectedParam.modelIFKey);
                foreach (KeyValuePair<string, int> item in dictionary)
                {
                    int num = 0;
                    // A feature counts as installed when the installed-module dictionary has a
                    // nonzero value for it. If there is no dictionary, every feature counts as not
                    // installed.
                    if (dictionary2 != null && dictionary2.ContainsKey(item.Key))
                    {
                        num = dictionary2[item.Key];
                    }
                    if (num != 0)
                    {
                        // Installed UserGuide stays checked according to its check bit, but & -2
                        // clears bit 1. For example, a value of 3 gives Parameter 2, so
                        // HiddenFeatureCheck will not uncheck it later.
                        if (item.Key.Equals("UserGuide", StringComparison.OrdinalIgnoreCase))
                        {
                            HiddenFeatureList.Add(new AppInfo
                            {
                                IsChecked = ((item.Value & 2) != 0),
                                Protect = (item.Value == 0),
                                FeatureKey = item.Key,
                                DisplayName = item.Key,
                                Description = item.Key,
                                Parameter = (item.Value & -2)
                            });
                        }
                        else if (!string.IsNullOrEmpty(iPrintAndScan.GetLocalInstaller(MainViewModel.SelectedParam)) && (item.Key.Equals("iPrint&Scan", StringComparison.OrdinalIgnoreCase) || item.Key.Equals("iPrint&ScanWithoutShortCut", StringComparison.OrdinalIgnoreCase)))
                        {
                            // Installed iPrint&Scan entries are handled like UserGuide, but only
                            // when a local iPrint&Scan installer is available.
                            HiddenFeatureList.Add(new AppInfo
                            {
                                IsChecked = ((item.Value & 2) != 0),
                                Protect = (item.Value == 0),
                                FeatureKey = item.Key,
                                DisplayName = item.Key,
                                Description = item.Key,
                                Parameter = (item.Value & -2)
                            });
                        }
                        else
                        {
                            // Any other installed feature is hidden and unchecked, and keeps its
                            // full value as Parameter. HiddenFeatureCheck relies on that.
                            HiddenFeatureList.Add(new AppInfo
                            {
                                IsChecked = false,
                                Protect = (item.Value == 0),
                                FeatureKey = item.Key,
                                DisplayName = item.Key,
                                Description = item.Key,
                                Parameter = item.Value
                            });
                        }
                        // Installed features never reach the visible list.
                        continue;
                    }
                    // Not installed: bit 1 decides between the visible list, with localized label
                    // and description, and a hidden entry with empty text. Bit 2 gives the default
                    // check state either way.
                    if ((item.Value & 1) != 0)
                    {
                        string text = string.Empty;
                        string text2 = string.Empty;
                        try
                        {
                            // If the resource lookup throws, for example for a key that
                            // GetResouceID does not know, the raw key is shown as the label.
                            text = MainViewModel.ResourceProvider.GetResource()[GetResouceID(item.Key)];
                        }
                        catch
                        {
                            text = item.Key;
                        }
                        try
                        {
                            text2 = MainViewModel.ResourceProvider.GetResource()[GetResouceID(item.Key + "_description")];
                        }
                        catch
                        {
                            text2 = item.Key + "_description";
                        }
                        list.Add(new AppInfo
                        {
                            IsChecked = ((item.Value & 2) != 0),
                            FeatureKey = item.Key,
                            DisplayName = text,
                            Description = text2,
                            Parameter = item.Value
                        });
                    }
                    else
                    {
                        HiddenFeatureList.Add(new AppInfo
                        {
                            IsChecked = ((item.Value & 2) != 0),
                            Protect = (item.Value == 0),
                            FeatureKey = item.Key,
                            DisplayName = "",
                            Description = "",
                            Parameter = item.Value
                        });
                    }
                }
                FeatureList = new ObservableCollection<AppInfo>(list);
                // Copies only key and check state into new objects. Later toggles in FeatureList
                // therefore do not change the Standard selection.
                StandardFeatureList = list.ConvertAll((AppInfo appInfo) => new AppInfo
                {
                    IsChecked = appInfo.IsChecked,
                    FeatureKey = appInfo.FeatureKey
                });
                // The internet notice is shown only when no local iPrint&Scan installer exists and
                // an iPrint&Scan variant is in the visible list.
                if (string.IsNullOrEmpty(iPrintAndScan.GetLocalInstaller(MainViewModel.SelectedParam)))
                {
                    VisibilityRequireInternetMsg = StandardFeatureList.Any((AppInfo x) => x.FeatureKey == "iPrint&Scan" || x.FeatureKey == "iPrint&ScanWithoutShortCut");
                }
                else
                {
                    VisibilityRequireInternetMsg = false;
                }
            }
            catch
            {
            }
            // Custom is set false before Standard is set true, so the list ends up collapsed.
            // Index -1 makes the description pane show the default text set next, not a feature's
            // text.
            Custom = false;
            Standard = true;
            Index = -1;
            Description = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_TXT_DEFAULT].Replace("\\n", "\n");
            // Interface 4 (WLAN) steps back three pages; USB and LAN step back two. Any other
            // value leaves InterfaceName and PreviousStepCount unchanged.
            switch (MainViewModel.SelectedParam.Interface)
            {
                case 1:
                    InterfaceName = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_MSG_USB];
                    PreviousStepCount = 2;
                    break;
                case 2:
                    InterfaceName = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_MSG_LAN];
                    PreviousStepCount = 2;
                    break;
                case 4:
                    InterfaceName = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_MSG_WLAN];
                    PreviousStepCount = 3;
                    break;
            }
            // Next is enabled only here, after all setup is done. This happens even if the feature
            // enumeration above failed and its exception was swallowed.
            _canNext = true;
        }

        /// <summary>
        /// Builds SelectedParam.featureSelected from scratch. It disables navigation, optionally
        /// checks for an iPrint&amp;Scan update, and collects keys from the Custom list or the
        /// Standard copy. It then adds checked hidden features, applies the hidden-feature rules,
        /// and finally moves certain keys to the front of the list.
        /// </summary>
        public override void ExitPage(Dictionary<string, string> settingPath)
        {
            MainViewModel.SelectedParam.featureSelected.Clear();
            _canNext = false;
            _canPrevious = false;
            _canCancel = false;
            // Only in interactive mode is the Next button told to check its enabled state again,
            // so it greys out while the page exits.
            if (!MainViewModel.SelectedParam.Silent)
            {
                (((MainWindow)Application.Current.MainWindow).Next.Command as DelegateCommand).RaiseCanExecuteChanged();
            }
            if (iPrintAndScan.IsSupported(MainViewModel.SelectedParam))
            {
                bool flag = false;
                // In Custom mode with iPrint&Scan not installed, the update check runs only if the
                // user checked one of its variants. In Standard mode, or when it is already
                // installed, the check always runs.
                if (Custom && !iPrintAndScan.IsInstalled())
                {
                    IEnumerable<AppInfo> source = FeatureList.Where((AppInfo x) => (x.FeatureKey == "iPrint&Scan" || x.FeatureKey == "iPrint&ScanWithoutShortCut") && x.IsChecked);
                    if (source != null && source.Count() > 0)
                    {
                        flag = true;
                    }
                }
                else
                {
                    flag = true;
                }
                if (flag)
                {
                    // Waits on the asynchronous update check until it finishes, on the calling
                    // thread.
                    MainViewModel.SelectedParam.ipsUpdateInfo = iPrintAndScan.CheckUpdateExists(MainViewModel.SelectedParam).Result;
                    ExportLogManager.WriteLog("UpdateCheckResultType : " + MainViewModel.SelectedParam.ipsUpdateInfo.Result.ToString());
                    // The user is asked only when an update exists and the run is interactive. Yes
                    // sets ipsUpdate; any other answer clears it.
                    if (MainViewModel.SelectedParam.ipsUpdateInfo.Result == Brooklyn.AppDevKit.UpdateCheck.Models.UpdateCheckResultType.UpdateExists && !MainViewModel.SelectedParam.Silent)
                    {
                        string resource = MainViewModel.ResourceProvider.GetResource("MAIN_STR_TITLE");
                        switch (MessageBox.Show(MainViewModel.ResourceProvider.GetResource("MSG_WRN_NEW_IPRINTANDSCAN"), resource, MessageBoxButton.YesNo, MessageBoxImage.Exclamation))
                        {
                            case MessageBoxResult.Yes:
                                MainViewModel.SelectedParam.ipsUpdate = true;
                                break;
                            default:
                                MainViewModel.SelectedParam.ipsUpdate = false;
                                break;
                        }
                    }
                }
            }
            if (Custom)
            {
                ExportLogManager.WriteLog("      Select Install Type : Custom");
                for (int i = 0; i < FeatureList.Count; i++)
                {
                    if (FeatureList[i].IsChecked)
                    {
                        MainViewModel.SelectedParam.featureSelected.Add(FeatureList[i].FeatureKey);
                    }
                }
            }
            else
            {
                ExportLogManager.WriteLog("      Select Install Type : Standard");
                // In interactive Standard mode, finding modules with newer packages than the
                // installed ones leads to a prompt. Answering Yes triggers the window's Cancel
                // command.
                if (!MainViewModel.SelectedParam.Silent && CheckUpdateFeature().Count > 0)
                {
                    string resource2 = MainViewModel.ResourceProvider.GetResource("MAIN_STR_TITLE");
                    string resource3 = MainViewModel.ResourceProvider.GetResource("MSG_WRN_FIND_NEWERFEATURE");
                    ExportLogManager.WriteLog("      Find Update Feature.");
                    if (MessageBox.Show(resource3, resource2, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    {
                        ExecuteCancel();
                    }
                }
                for (int j = 0; j < StandardFeatureList.Count; j++)
                {
                    if (StandardFeatureList[j].IsChecked)
                    {
                        MainViewModel.SelectedParam.featureSelected.Add(StandardFeatureList[j].FeatureKey);
                    }
                }
            }
            // Must run before hidden entries are collected, so installed modules ticked by
            // dependency rules are not installed again.
            HiddenFeatureCheck();
            for (int k = 0; k < HiddenFeatureList.Count; k++)
            {
                if (HiddenFeatureList[k].IsChecked)
                {
                    MainViewModel.SelectedParam.featureSelected.Add(HiddenFeatureList[k].FeatureKey);
                }
            }
            HiddenFeatureDependency();
            // An accepted iPrint&Scan update forces an iPrint&Scan entry to the front when neither
            // variant was selected.
            if (MainViewModel.SelectedParam.ipsUpdate && !MainViewModel.SelectedParam.featureSelected.Contains("iPrint&Scan") && !MainViewModel.SelectedParam.featureSelected.Contains("iPrint&ScanWithoutShortCut"))
            {
                MainViewModel.SelectedParam.featureSelected.Insert(0, "iPrint&Scan");
            }
            // Remove returns true only when the key was present, so a key is moved to the front
            // only if it was there. Later moves push earlier ones back. For example,
            // [PrinterDriver, VCRuntime, CDLabeler] becomes [CDLabeler, VCRuntime, PrinterDriver].
            if (MainViewModel.SelectedParam.featureSelected.Contains("VCRuntime") && MainViewModel.SelectedParam.featureSelected.Remove("VCRuntime"))
            {
                MainViewModel.SelectedParam.featureSelected.Insert(0, "VCRuntime");
            }
            if (MainViewModel.SelectedParam.featureSelected.Contains("CDLabeler") && MainViewModel.SelectedParam.featureSelected.Remove("CDLabeler"))
            {
                MainViewModel.SelectedParam.featureSelected.Insert(0, "CDLabeler");
            }
            foreach (string item in MainViewModel.SelectedParam.featureSelected)
            {
                ExportLogManager.WriteLog("       -> Select Feature : " + item);
            }
        }

        /// <summary>
        /// Unattended path: runs the same setup and selection a user would pass through, with the
        /// default Standard mode that InitPage sets. In easy-setup silent mode both iPrint&amp;Scan
        /// variants are then removed from the selection.
        /// </summary>
        public override void SilentPage(Dictionary<string, string> settingPath)
        {
            InitPage(settingPath);
            ExitPage(settingPath);
            if (MainViewModel.SelectedParam.GetSilentType() != UiSelectedParameterConstants.SilentType.TYPE_EASYSETUP)
            {
                return;
            }
            try
            {
                if (MainViewModel.SelectedParam.featureSelected.Contains("iPrint&Scan"))
                {
                    MainViewModel.SelectedParam.featureSelected.Remove("iPrint&Scan");
                }
                if (MainViewModel.SelectedParam.featureSelected.Contains("iPrint&ScanWithoutShortCut"))
                {
                    MainViewModel.SelectedParam.featureSelected.Remove("iPrint&ScanWithoutShortCut");
                }
            }
            catch
            {
            }
        }

        public override bool CanNext()
        {
            return _canNext;
        }

        public override bool CanPrevious()
        {
            return _canPrevious;
        }

        public override bool CanCancel()
        {
            return _canCancel;
        }

        /// <summary>
        /// Triggers the main window's Cancel command. UsererCancel is cleared on the window first,
        /// and then the command runs.
        /// </summary>
        private void ExecuteCancel()
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            DelegateCommand delegateCommand = mainWindow.Cancel.Command as DelegateCommand;
            mainWindow.UsererCancel = false;
            delegateCommand.Execute();
        }
    }
}
