/*
 * Builds the component-selection step of the install wizard. InitPage resolves the model, series,
 * exception and environment data files into the shared MainViewModel.SelectedParam, enumerates the
 * target features, and splits them into a selectable FeatureList (with a default-state snapshot in
 * StandardFeatureList) and a HiddenFeatureList. While the user toggles entries,
 * FeatureDependencyCheck applies printer, multifunction or scanner-only rules that pull related
 * entries on or off through GetAppInfo. ExitPage clears and rebuilds SelectedParam.featureSelected
 * from the custom or standard list plus checked hidden entries, prunes dependents, may prompt
 * about newer component versions, and moves a few keys to the front. SilentPage runs InitPage and
 * then ExitPage back to back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Brooklyn.AppDevKit.UpdateCheck.Models;
using InstUI.ExportLog;
using InstUI.SetupCommonLibrary;
using InstUI.View;
using OptionalSoftwareLibrary;
using SetupCommonLib;
using SoftwareInstallLib;
using UiInfoLib;

namespace InstUI.ViewModel
{
    /// <summary>
    /// Page view model whose results live in MainViewModel.SelectedParam rather than in this
    /// object, so InitPage must run before ExitPage or FeatureDependencyCheck, which read the data
    /// file paths and lists it sets up.
    /// </summary>
    partial class FeatureSelectViewModel : PageViewModelBase
    {
        private static class InConstants
        {
            /// <summary>
            /// These bit values match the masks tested on each feature's parameter: 2 marks a
            /// feature checked by default and 1 marks it as shown in the selectable list.
            /// </summary>
            public const int CHECK = 2;
            public const int VISIBILITY = 1;
            /// <summary>
            /// Appended to a feature key to form the lookup key for its description text; for
            /// example, PrinterDriver becomes PrinterDriver_description in GetResouceID.
            /// </summary>
            public const String DESCRIPTION = "_description";
        }
        /// <summary>
        /// Maps the ModelName read from the [Model] section of each model .dat file to that file's
        /// path; InitPage fills it and then looks up the selected device's model file here.
        /// </summary>
        public Dictionary<String, String> DatDictionary;
        /// <summary>
        /// Features that are not installed and have parameter bit 1 set, in enumeration order; the
        /// custom list binds to these entries, and checkbox changes edit them in place.
        /// </summary>
        public ObservableCollection<AppInfo> FeatureList { get; set; }
        /// <summary>
        /// Copies holding only IsChecked and FeatureKey, taken when InitPage builds the list, so a
        /// standard install uses the default checked state whatever the user changed in custom
        /// mode.
        /// </summary>
        public List<AppInfo> StandardFeatureList;
        /// <summary>
        /// Features kept out of the list: bit 1 clear, or already installed. Dependency rules can
        /// still reach them through GetAppInfo, and checked ones are added to the install list on
        /// exit.
        /// </summary>
        public List<AppInfo> HiddenFeatureList = new List<AppInfo>();
        private bool _canPrevious = true;
        /// <summary>
        /// Stays false until InitPage has finished building the lists, and is reset to false on
        /// ExitPage.
        /// </summary>
        private bool _canNext = false;
        private bool _canCancel = true;
        private String _ifName;
        private String _desc;
        private bool _custom;
        /// <summary>
        /// -1 means no row is selected; the Index setter skips the description lookup for it.
        /// </summary>
        private int _index = -1;
        private bool _standard = true;
        /// <summary>
        /// Collapsed by default, which matches the initial Standard mode.
        /// </summary>
        private Visibility _listVisibility = Visibility.Collapsed;
        private bool _visibilityRequireInternetMsg = false;

        public FeatureSelectViewModel(Step step) : base(step)
        {
            // Initial value only; InitPage sets it again per interface, to 2 for USB or wired
            // network and 3 for wireless.
            PreviousStepCount = 2;
            DatDictionary = new Dictionary<string, string>();
        }

        public string InterfaceName
        {
            get { return this._ifName; }
            set
            {
                this._ifName = value;
                this.RaisePropertyChanged("InterfaceName");
            }
        }

        /// <summary>
        /// The setter copies the selected row's description into Description. -1 leaves the current
        /// text unchanged, so the default text set by InitPage stays visible until a row is picked.
        /// </summary>
        public int Index
        {
            get { return this._index; }
            set
            {
                this._index = value;
                if (value != -1)
                {
                    this.Description = FeatureList[this.Index].Description;
                }
                this.RaisePropertyChanged("Index");
            }
        }

        public String Description
        {
            get { return this._desc; }
            set
            {
                this._desc = value;
                this.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Only a true value changes the list visibility. Setting Standard to false does not show
        /// the list, so the radio pair relies on Custom being set true to show it.
        /// </summary>
        public bool Standard
        {
            get { return this._standard; }
            set
            {
                this._standard = value;
                if (value == true)
                {
                    this.ListVisibility = Visibility.Collapsed;
                }
                this.RaisePropertyChanged("Standard");
            }
        }

        /// <summary>
        /// Setting true shows the feature list; false leaves visibility as it is, and Standard=true
        /// collapses it again.
        /// </summary>
        public bool Custom
        {
            get { return this._custom; }
            set
            {
                this._custom = value;
                if (value == true)
                {
                    this.ListVisibility = Visibility.Visible;
                }
                this.RaisePropertyChanged("Custom");
            }
        }

        public Visibility ListVisibility
        {
            get { return this._listVisibility; }
            set
            {
                this._listVisibility = value;
                this.RaisePropertyChanged("ListVisibility");
            }
        }

        public bool VisibilityRequireInternetMsg
        {
            get { return this._visibilityRequireInternetMsg; }
            set
            {
                this._visibilityRequireInternetMsg = value;
                this.RaisePropertyChanged("VisibilityRequireInternetMsg");
            }
        }

        /// <summary>
        /// A null check value produces no change. Each call rereads PrintType and ScannerType from
        /// the series file and picks one rule set: print only uses PrinterDependency, both use
        /// MFCDependency, scan only uses DSDependency, and neither uses none. For example,
        /// PrintType 1 and ScannerType 0 select the printer rules. The rule for the two mutually
        /// exclusive application variants runs in every case. int.Parse throws if either value is
        /// missing or not numeric.
        /// </summary>
        public void FeatureDependencyCheck(AppInfo appInfo, bool? check)
        {
            if (check.HasValue == true)
            {
                // SeriesDat is set by InitPage, so this only works after the page has been
                // initialized.
                IniFile series = new IniFile(MainViewModel.SelectedParam.datFilesInfo["SeriesDat"]);
                int print = int.Parse(series["Series", "PrintType"]);
                int scan = int.Parse(series["Series", "ScannerType"]);

                if(print != 0 && scan == 0)
                {
                    PrinterDependency(appInfo, check);
                }
                else if(print != 0 && scan != 0)
                {
                    MFCDependency(appInfo, check);
                }
                else if(print == 0 && scan != 0)
                {
                    DSDependency(appInfo, check);
                }

                iPSDependency(appInfo, check);
            }
        }

        /// <summary>
        /// Only hidden entries with bit 1 set are unchecked. Installed features are stored with
        /// that bit unchanged and IsChecked false, so this reverts any check a dependency rule
        /// placed on them through GetAppInfo. Installed UserGuide and application entries have bit
        /// 1 cleared and keep their state.
        /// </summary>
        private void HiddenFeatureCheck()
        {
            for (int i = 0; i < HiddenFeatureList.Count; i++)
            {
                if ((HiddenFeatureList[i].Parameter & InConstants.VISIBILITY) != 0)
                {
                    if (HiddenFeatureList[i].IsChecked)
                    {
                        HiddenFeatureList[i].IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// The USB and network/wireless blocks are independent ifs, so an Interface value with
        /// several bits set applies both rule sets in turn.
        /// </summary>
        private void PrinterDependency(AppInfo appInfo, bool? check)
        {
            if ((MainViewModel.SelectedParam.Interface & UiSelectedParameterConstants.USB_INTERFACE) != 0)
            {
                // The printer driver cannot be deselected over USB; the user's uncheck is undone
                // at once.
                if (appInfo.FeatureKey.Equals("PrinterDriver") && check == false)
                {
                    appInfo.IsChecked = true;
                }
                if (appInfo.FeatureKey.Equals("StatusMonitor") && check == false)
                {
                    AppInfo stsIndicator = this.GetAppInfo("StatusIndicator");
                    if (stsIndicator != null)
                    {
                        stsIndicator.IsChecked = false;
                    }
                }
                // Status indicator needs the status monitor, and the status monitor needs nothing
                // over USB, so checking the indicator only turns the monitor on.
                if (appInfo.FeatureKey.Equals("StatusIndicator") && check == true)
                {
                    AppInfo stsMonitor = this.GetAppInfo("StatusMonitor");
                    if (stsMonitor != null)
                    {
                        stsMonitor.IsChecked = true;
                    }
                }
            }
            // Over network or wireless, at least one of the two printer drivers must stay
            // selected. Nothing happens when the other driver is absent from both lists.
            if ((MainViewModel.SelectedParam.Interface & (UiSelectedParameterConstants.NETWORK_INTERFACE | UiSelectedParameterConstants.WLAN_INTERFACE)) != 0)
            {
                // Unchecking PrinterDriver turns on PsDriver when that driver is not protected;
                // otherwise PrinterDriver is re-checked. For example, with PsDriver protected, the
                // uncheck is reverted.
                if (appInfo.FeatureKey.Equals("PrinterDriver") && check == false)
                {
                    AppInfo psDriver = this.GetAppInfo("PsDriver");
                    if (psDriver != null)
                    {
                        if (psDriver.Protect == false)
                        {
                            psDriver.IsChecked = true;
                        }
                        else
                        {
                            appInfo.IsChecked = true;
                        }
                    }
                }
                // Mirror of the rule above for PsDriver: PrinterDriver is turned on if
                // unprotected, or else PsDriver is re-checked.
                if (appInfo.FeatureKey.Equals("PsDriver") && check == false)
                {
                    AppInfo prtDriver = this.GetAppInfo("PrinterDriver");
                    if (prtDriver != null)
                    {
                        if (prtDriver.Protect == false)
                        {
                            prtDriver.IsChecked = true;
                        }
                        else
                        {
                            appInfo.IsChecked = true;
                        }
                    }
                }
                // Checking the status monitor makes sure a driver is selected. PrinterDriver is
                // turned on only when both drivers exist and PsDriver is off, so nothing changes
                // if PsDriver is missing. Unchecking the monitor also unchecks the indicator.
                if (appInfo.FeatureKey.Equals("StatusMonitor"))
                {
                    if (check == true)
                    {
                        AppInfo prtDriver = this.GetAppInfo("PrinterDriver");
                        AppInfo psDriver = this.GetAppInfo("PsDriver");
                        if(prtDriver != null && psDriver != null && psDriver.IsChecked == false)
                        {
                            prtDriver.IsChecked = true;
                        }
                    }
                    else
                    {
                        AppInfo stsIndicator = GetAppInfo("StatusIndicator");
                        if(stsIndicator != null)
                        {
                            stsIndicator.IsChecked = false;
                        }
                    }
                }
                // After forcing the monitor on, the multifunction rules are run for it with a true
                // value, which reaches their status monitor branch and applies its driver check.
                if (appInfo.FeatureKey.Equals("StatusIndicator") && check == true)
                {
                    AppInfo stsMonitor = this.GetAppInfo("StatusMonitor");
                    if (stsMonitor != null)
                    {
                        stsMonitor.IsChecked = true;
                        MFCDependency(stsMonitor, stsMonitor.IsChecked);
                    }
                }
            }
        }

        /// <summary>
        /// USB rules keep both drivers selected and tie the indicator to the monitor. The
        /// network/wireless rules make the monitor, indicator and update notification require a
        /// printer driver, and dropping the last driver drops them.
        /// </summary>
        private void MFCDependency(AppInfo appInfo, bool? check)
        {
            if ((MainViewModel.SelectedParam.Interface & UiSelectedParameterConstants.USB_INTERFACE) != 0)
            {
                if (appInfo.FeatureKey.Equals("PrinterDriver") && check == false)
                {
                    appInfo.IsChecked = true;
                }
                // On a multifunction device over USB the scanner driver also cannot be deselected.
                if (appInfo.FeatureKey.Equals("ScannerDriver") && check == false)
                {
                    appInfo.IsChecked = true;
                }

                if (appInfo.FeatureKey.Equals("StatusMonitor") && check == false)
                {
                    AppInfo stsIndicator = this.GetAppInfo("StatusIndicator");
                    if (stsIndicator != null)
                    {
                        stsIndicator.IsChecked = false;
                    }
                }
                if (appInfo.FeatureKey.Equals("StatusIndicator") && check == true)
                {
                    AppInfo stsMonitor = this.GetAppInfo("StatusMonitor");
                    if (stsMonitor != null)
                    {
                        stsMonitor.IsChecked = true;
                    }
                }
            }
            if ((MainViewModel.SelectedParam.Interface & (UiSelectedParameterConstants.NETWORK_INTERFACE | UiSelectedParameterConstants.WLAN_INTERFACE)) != 0)
            {
                if (appInfo.FeatureKey.Equals("StatusMonitor"))
                {
                    if (check == true)
                    {
                        AppInfo appInfoPrtDrv = this.GetAppInfo("PrinterDriver");
                        AppInfo appInfoPsDrv = this.GetAppInfo("PsDriver");
                        if (appInfoPrtDrv != null && appInfoPsDrv != null && appInfoPsDrv.IsChecked == false)
                        {
                            appInfoPrtDrv.IsChecked = true;
                        }
                    }
                    else
                    {
                        AppInfo appInfoStatusIndicator = this.GetAppInfo("StatusIndicator");
                        if (appInfoStatusIndicator != null)
                        {
                            appInfoStatusIndicator.IsChecked = false;
                        }
                    }
                }
                // The recursive call passes StatusMonitor with true, so it only enters the
                // StatusMonitor branch and ends after one level.
                if (appInfo.FeatureKey.Equals("StatusIndicator") && check == true)
                {
                    AppInfo appInfoStatusMonitor = this.GetAppInfo("StatusMonitor");
                    if (appInfoStatusMonitor != null)
                    {
                        appInfoStatusMonitor.IsChecked = true;
                        MFCDependency(appInfoStatusMonitor, appInfoStatusMonitor.IsChecked);
                    }
                }
                // The update notification needs a printer driver; PrinterDriver is turned on only
                // when both drivers exist and PsDriver is off.
                if (appInfo.FeatureKey.Equals("SoftwareUpdateNotification") && check == true)
                {
                    AppInfo appInfoPrtDrv = this.GetAppInfo("PrinterDriver");
                    AppInfo appInfoPsDrv = this.GetAppInfo("PsDriver");
                    if (appInfoPrtDrv != null && appInfoPsDrv != null && appInfoPsDrv.IsChecked == false)
                    {
                        appInfoPrtDrv.IsChecked = true;
                    }
                }
                // When PrinterDriver is unchecked and PsDriver is missing or off, no printer
                // driver remains, so the monitor, indicator and update notification are all
                // unchecked.
                if (appInfo.FeatureKey.Equals("PrinterDriver") && check == false)
                {
                    AppInfo appInfoPsDrv = this.GetAppInfo("PsDriver");
                    if (appInfoPsDrv == null || appInfoPsDrv.IsChecked == false)
                    {
                        AppInfo appInfoStatusMonitor = this.GetAppInfo("StatusMonitor");
                        if (appInfoStatusMonitor != null)
                        {
                            appInfoStatusMonitor.IsChecked = false;
                        }
                        AppInfo appInfoStatusIndicator = this.GetAppInfo("StatusIndicator");
                        if (appInfoStatusIndicator != null)
                        {
                            appInfoStatusIndicator.IsChecked = false;
                        }
                        AppInfo appInfoSoftware = this.GetAppInfo("SoftwareUpdateNotification");
                        if (appInfoSoftware != null)
                        {
                            appInfoSoftware.IsChecked = false;
                        }
                    }
                }
                // With PsDriver unchecked and PrinterDriver missing or off, the monitor and
                // indicator are unchecked; unlike the rule above, the update notification is left
                // as it is.
                if (appInfo.FeatureKey.Equals("PsDriver") && check == false)
                {
                    AppInfo appInfoPrtDrv = this.GetAppInfo("PrinterDriver");
                    if (appInfoPrtDrv == null || appInfoPrtDrv.IsChecked == false)
                    {
                        AppInfo appInfoStatusMonitor = this.GetAppInfo("StatusMonitor");
                        if (appInfoStatusMonitor != null)
                        {
                            appInfoStatusMonitor.IsChecked = false;
                        }
                        AppInfo appInfoStatusIndicator = this.GetAppInfo("StatusIndicator");
                        if (appInfoStatusIndicator != null)
                        {
                            appInfoStatusIndicator.IsChecked = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scanner-only devices keep the scanner driver selected on every interface.
        /// </summary>
        private void DSDependency(AppInfo appInfo, bool? check)
        {
            if (appInfo.FeatureKey.Equals("ScannerDriver") && check == false)
            {
                appInfo.IsChecked = true;
            }
        }

        /// <summary>
        /// The two application variants are mutually exclusive: checking one unchecks the other if
        /// it is checked. Unchecking either one changes nothing.
        /// </summary>
        private void iPSDependency(AppInfo appInfo, bool? check)
        {
            if (appInfo.FeatureKey.Equals("iPrint&Scan") && check == true)
            {
                AppInfo otherVariant = this.GetAppInfo("iPrint&ScanWithoutShortCut");
                if (otherVariant != null && otherVariant.IsChecked)
                {
                    otherVariant.IsChecked = false;
                }
            }

            if (appInfo.FeatureKey.Equals("iPrint&ScanWithoutShortCut") && check == true)
            {
                AppInfo otherVariant = this.GetAppInfo("iPrint&Scan");
                if (otherVariant != null && otherVariant.IsChecked)
                {
                    otherVariant.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Works on the final featureSelected keys rather than on AppInfo entries, so it also
        /// covers hidden features added in ExitPage; it must run after every list has been copied
        /// in.
        /// </summary>
        private void HiddenFeatureDependency()
        {
            // Set StatusMonitor dependent features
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

            // Set ScannerDriver dependent features
            if (!MainViewModel.SelectedParam.featureSelected.Contains("ScannerDriver") &&
                MainViewModel.SelectedParam.featureSelected.Contains("WiaScannerUtility"))
            {
                MainViewModel.SelectedParam.featureSelected.Remove("WiaScannerUtility");
            }
        }

        /// <summary>
        /// Searches the visible list first and then the hidden list, returning the first entry
        /// whose key matches exactly (case-sensitive), or null. InitPage adds each key to only one
        /// list, so the order only matters for speed.
        /// </summary>
        private AppInfo GetAppInfo(String AppName)
        {
            AppInfo appInfo = null;
            for(int i = 0; i < this.FeatureList.Count(); i++)
            {
                if (FeatureList[i].FeatureKey.Equals(AppName))
                {
                    appInfo = this.FeatureList[i];
                    break;
                }
            }

            if (appInfo == null)
            {
                for (int i = 0; i < this.HiddenFeatureList.Count(); i++)
                {
                    if (HiddenFeatureList[i].FeatureKey.Equals(AppName))
                    {
                        appInfo = this.HiddenFeatureList[i];
                        break;
                    }
                }
            }
            
            return appInfo;
        }

        /// <summary>
        /// Maps a feature key, or the key plus the description suffix, to a resource ID. Several
        /// keys share an ID, such as both ControlCenter4 variants, RemoteSetup_F and PcFaxRx_prev.
        /// Unknown keys return an empty string; when the resource lookup then throws, InitPage
        /// falls back to the raw key text.
        /// </summary>
        private String GetResouceID(String KeyName)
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
                // StatusMonitorDS shares the checkbox label with StatusMonitor but has its own
                // description below.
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

                case "PcFaxRx_prev":
                    return ResourceID.INSTALL_CHK_FAXRX;
                case "PcFaxRx_prev_description":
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
        /// For each module the registry lists as installed for this model and interface key, it
        /// compares the version of the bundled package file with the installed version, and returns
        /// the keys whose bundled version is higher. It must run after InitPage has set modelIFKey.
        /// Modules with an empty version on either side are skipped.
        /// </summary>
        private List<string> CheckUpdateFeature()
        {
            List<string> updateFeatureList = new List<string>();
            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            Dictionary<string, int> featureList = brMfInfoRegistry.EnumrateInstalledModule(MainViewModel.SelectedParam.modelIFKey);
            if (featureList != null)
            {
                foreach (KeyValuePair<string, int> keyValuePair in featureList)
                {
                    string installModulePath = this.GetInstallModulePath(MainViewModel.SelectedParam, keyValuePair.Key);
                    string packageVersion = WindowsInstaller.GetPackageInfo(installModulePath, "ProductVersion");
                    var cacheModuleVersion = string.Empty;
                    // Driver-type modules take their installed version from a registry value named
                    // key plus "_version"; other modules take it from the installed products that
                    // share the package's UpgradeCode.
                    if (this.IsStoreDriverKeyList(keyValuePair.Key))
                    {
                        cacheModuleVersion = brMfInfoRegistry.GetBrMfInfoValue(MainViewModel.SelectedParam.modelIFKey, keyValuePair.Key + "_version");
                    }
                    else
                    {
                        var upgradeCode = WindowsInstaller.GetPackageInfo(installModulePath, "UpgradeCode");
                        cacheModuleVersion = this.GetCacheVersion(upgradeCode);
                    }
                    if (!string.IsNullOrEmpty(packageVersion) && !string.IsNullOrEmpty(cacheModuleVersion))
                    {
                        ExportLogManager.WriteLog("      FeatureName : " + keyValuePair.Key + " ModuleVersion : " + packageVersion + " CacheVersion : " + cacheModuleVersion);
                        // System.Version compares field by field, so a package of 2.1.0 against an
                        // installed 2.0.5 adds the key. A malformed version string makes the
                        // constructor throw, and nothing here catches it.
                        if (new Version(packageVersion) > new Version(cacheModuleVersion))
                        {
                            ExportLogManager.WriteLog("      ListAdd:" + keyValuePair.Key);
                            updateFeatureList.Add(keyValuePair.Key);
                        }
                    }
                }
            }
            return updateFeatureList;
        }

        /// <summary>
        /// Exact, case-sensitive membership test against a fixed set of driver module keys, which
        /// select the registry-based version lookup.
        /// </summary>
        private bool IsStoreDriverKeyList(string key)
        {
            List<string> driverKeys = new List<string>()
            {
                "PrinterDriver",
                "ScannerDriver",
                "ScannerDriver64",
                "PortDriver",
                "IPPoverUSBDriver",
                "PjlDriver",
                "WFDriver",
                "StoreDriver",
                "HttpOverUSBDriver"
            };
            return driverKeys.Contains(key);
        }

        /// <summary>
        /// Returns the highest VersionString among the products related to the upgrade code, or an
        /// empty string when there are none. Version compares numerically, so 1.10 beats 1.2, where
        /// a string comparison would not.
        /// </summary>
        private string GetCacheVersion(string UpgradeCode)
        {
            string moduleVersion = string.Empty;
            List<string> productCodes = WindowsInstaller.EnumRelatedProducts(UpgradeCode);
            if (productCodes != null)
            {
                foreach (string productCode in productCodes)
                {
                    string productInfo = WindowsInstaller.GetProductInfo(productCode, "VersionString");
                    if (string.IsNullOrEmpty(moduleVersion))
                    {
                        moduleVersion = productInfo;
                    }
                    else if (new Version(productInfo) > new Version(moduleVersion))
                    {
                        moduleVersion = productInfo;
                    }
                }
            }
            return moduleVersion;
        }

        /// <summary>
        /// Reads the FilePath entry for the feature key from the configuration built from
        /// MainViewModel.SelectedParam, and resolves it against the folder of the running
        /// executable.
        /// </summary>
        private string GetInstallModulePath(UiSelectedParameter uiParam, string featureKey)
        {
            var configFile = new ConfigFileInfo();
            configFile.AddUiSelectedParameterInfo(MainViewModel.SelectedParam);
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), configFile["FilePath", featureKey]);
        }

        /// <summary>
        /// Order matters: model files are indexed before ModelDat and SeriesDat are set, and
        /// modelIFKey is set before installed modules are enumerated. On return, navigation is
        /// re-enabled, the page is in Standard mode and no row is selected.
        /// </summary>
        public override void InitPage(Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Select Machine Page -- Feature Select >>>>>");
            _canNext = false;
            HiddenFeatureList.Clear();

            try
            {
                // Recursively indexes every .dat file under the model folder. Any exception ends
                // the scan and is swallowed, so only the files read up to that point are indexed.
                var filePaths = Directory.GetFiles(settingPath[MainViewModel.InConstants.KEY_MODEL], MainViewModel.InConstants.ENUMRATE_SETTINGFILE_ARG, SearchOption.AllDirectories);
                foreach (var filePath in filePaths)
                {
                    var modelFile = new IniFile(filePath);
                    var modelName = modelFile["Model", "ModelName"];
                    DatDictionary.Add(modelName, filePath);
                }
            }
            catch
            {
            }

            // Clears optional entries so values from an earlier pass do not survive; each one is
            // added again below only if its file exists.
            MainViewModel.SelectedParam.datFilesInfo.Remove("ExceptionDat");
            MainViewModel.SelectedParam.datFilesInfo.Remove("WppDat");
            MainViewModel.SelectedParam.datFilesInfo.Remove("ArmWppDat");

            // Outside any try block: if the device's model name was not indexed, the dictionary
            // lookup throws out of InitPage.
            MainViewModel.SelectedParam.datFilesInfo["ModelDat"] = DatDictionary[MainViewModel.SelectedParam.deviceInfo.modelName];
            IniFile modelIni = new IniFile(DatDictionary[MainViewModel.SelectedParam.deviceInfo.modelName]);
            MainViewModel.SelectedParam.datFilesInfo["SeriesDat"] = settingPath[MainViewModel.InConstants.KEY_SERIES] + "\\" + modelIni["File", "SeriesFile"];

            MainViewModel.SelectedParam.datFilesInfo["ExceptionDat"] = string.Empty;
            // The exception file name joins the model file's base name with the language file
            // name; for example, ModelA.dat and lang.dat give ModelA_lang.dat in the exception
            // folder. ExceptionDat stays empty if that file is absent.
            string fileName = Path.GetFileNameWithoutExtension(MainViewModel.SelectedParam.datFilesInfo["ModelDat"]);
            fileName = fileName + "_" + Path.GetFileName(MainViewModel.SelectedParam.datFilesInfo["LangDat"]);
            string exceptionPath = settingPath[MainViewModel.InConstants.KEY_EXCEPTION] + "\\" + fileName;
            if (File.Exists(exceptionPath))
            {
                MainViewModel.SelectedParam.datFilesInfo["ExceptionDat"] = exceptionPath;
            }

            // ServerDat is only set on a server OS with a server setting path and an existing
            // server.dat.
            if (MainViewModel.SelectedParam.osInfo.IsServerOS())
            {
                if (settingPath.ContainsKey("server"))
                {
                    string serverDatPath = settingPath["server"] + "\\server.dat";
                    if (File.Exists(serverDatPath))
                    {
                        MainViewModel.SelectedParam.datFilesInfo["ServerDat"] = serverDatPath;
                    }
                }
            }

            // On ARM, the Arm folder is checked first and the EnvironmentDependent folder is the
            // fallback; ArmDat is left unset if neither file exists.
            if (EnvironmentInfo.IsArmArchitecture())
            {
                string armFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Arm", "Arm.dat");
                if (File.Exists(armFilePath))
                {
                    MainViewModel.SelectedParam.datFilesInfo["ArmDat"] = armFilePath;
                }
                else
                {
                    armFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EnvironmentDependent", "Arm.dat");
                    if (File.Exists(armFilePath))
                    {
                        MainViewModel.SelectedParam.datFilesInfo["ArmDat"] = armFilePath;
                    }
                }
            }

            if (EnvironmentInfo.IsWPP() || MainViewModel.SelectedParam.IsUsbAndDriverRankingOn())
            {
                string wppFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EnvironmentDependent", "WPP.dat");
                if (File.Exists(wppFilePath))
                {
                    MainViewModel.SelectedParam.datFilesInfo["WppDat"] = wppFilePath;
                }
            }

            // ArmWppDat needs both conditions, unlike WppDat, which also accepts the USB driver
            // ranking setting.
            if (EnvironmentInfo.IsArmArchitecture() && EnvironmentInfo.IsWPP())
            {
                string armWppPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EnvironmentDependent", "Arm_WPP.dat");
                if (File.Exists(armWppPath))
                {
                    MainViewModel.SelectedParam.datFilesInfo["ArmWppDat"] = armWppPath;
                }
            }

            if (EnvironmentInfo.IsWPP())
            {
                // The nested if has no braces, so the silent-type check applies only when one of
                // the listed interface values matches; the message then cancels back through
                // ExecuteCancel.
                if(MainViewModel.InstallableIF == UiSelectedParameterConstants.USB_INTERFACE ||
                   MainViewModel.InstallableIF == 9)
                    if (MainViewModel.SelectedParam.GetSilentType() == UiSelectedParameterConstants.SilentType.TYPE_OFFLINE)
                    {
                        // Show MOPRIA msg
                        ShowInstallSuspendMessage();
                    }
            }

            BrMfInfoRegistry brMfInfoRegistry = new BrMfInfoRegistry();
            // The model/interface key is stored on SelectedParam because the installed-module
            // lookups here and in CheckUpdateFeature depend on it.
            MainViewModel.SelectedParam.modelIFKey = brMfInfoRegistry.SetModelIFKey(MainViewModel.SelectedParam.deviceInfo);

            try
            {
                List<AppInfo> appInfoList = new List<AppInfo>();
                Dictionary<String, int> featureList = FeatureSelect.EnumrateTargetFeature(MainViewModel.SelectedParam);
                // InfoSettings gets parameter 2: checked by default with bit 1 clear, so when it
                // is not installed it lands in the hidden list and is installed on exit.
                featureList.Add("InfoSettings", InConstants.CHECK);

                Dictionary<String, int> installedFeatureList = brMfInfoRegistry.EnumrateInstalledModule(MainViewModel.SelectedParam.modelIFKey);
                foreach (var item in featureList)
                {
                    // 0 means the registry does not report the feature as installed, including
                    // when no installed list exists at all.
                    int installedState = 0;
                    if (installedFeatureList != null)
                    {
                        if (installedFeatureList.ContainsKey(item.Key) == true)
                        {
                            installedState = installedFeatureList[item.Key];
                        }
                    }

                    if (installedState == 0) // Not installed Feature
                    {
                        // Example parameters: 3 is listed and checked, 1 is listed and unchecked,
                        // 2 is hidden and checked, and 0 is hidden, unchecked and marked Protect.
                        if ((item.Value & InConstants.VISIBILITY) != 0)
                        {
                            // Standard
                            string displayName = string.Empty;
                            string description = string.Empty; 
                            try
                            {
                                // Missing resources throw from the indexer; the raw key is shown
                                // instead, and the description falls back to the key plus the
                                // suffix.
                                displayName = MainViewModel.ResourceProvider.GetResource()[GetResouceID(item.Key)];
                            }
                            catch
                            {
                                displayName = item.Key;
                            }
                            try
                            {
                                description = MainViewModel.ResourceProvider.GetResource()[GetResouceID(item.Key + InConstants.DESCRIPTION)];
                            }
                            catch
                            {
                                description = item.Key + InConstants.DESCRIPTION;
                            }
                            
                            appInfoList.Add(new AppInfo { IsChecked = ((item.Value & InConstants.CHECK) != 0) ? true : false,
                                                          FeatureKey = item.Key,
                                                          DisplayName = displayName,
                                                          Description = description,
                                                          Parameter = item.Value });
                        }
                        else
                        {
                            // Hidden
                            HiddenFeatureList.Add(new AppInfo { IsChecked = ((item.Value & InConstants.CHECK) != 0) ? true : false,
                                                                Protect = (item.Value == 0) ? true : false,
                                                                FeatureKey = item.Key,
                                                                DisplayName = "",
                                                                Description = "",
                                                                Parameter = item.Value });
                        }
                    }
                    else
                    {
                        // An installed UserGuide keeps its default checked state, and bit 1 is
                        // cleared so HiddenFeatureCheck will not uncheck it; a default-checked
                        // UserGuide is therefore installed again.
                        if (item.Key.Equals("UserGuide", StringComparison.OrdinalIgnoreCase))
                        {
                            HiddenFeatureList.Add(new AppInfo { IsChecked = ((item.Value & InConstants.CHECK) != 0) ? true : false,
                                                                Protect = (item.Value == 0) ? true : false,
                                                                FeatureKey = item.Key,
                                                                DisplayName = item.Key,
                                                                Description = item.Key,
                                                                Parameter = item.Value & ~InConstants.VISIBILITY });
                            continue;
                        }

                        // When a local installer for the application exists, installed variants
                        // are handled like UserGuide: hidden, keeping their default check and with
                        // bit 1 cleared.
                        if (!string.IsNullOrEmpty(iPrintAndScan.GetLocalInstaller(MainViewModel.SelectedParam)))
                        {
                            if (item.Key.Equals("iPrint&Scan", StringComparison.OrdinalIgnoreCase) || item.Key.Equals("iPrint&ScanWithoutShortCut", StringComparison.OrdinalIgnoreCase))
                            {
                                HiddenFeatureList.Add(new AppInfo
                                {
                                    IsChecked = ((item.Value & InConstants.CHECK) != 0) ? true : false,
                                    Protect = (item.Value == 0) ? true : false,
                                    FeatureKey = item.Key,
                                    DisplayName = item.Key,
                                    Description = item.Key,
                                    Parameter = item.Value & ~InConstants.VISIBILITY
                                });
                                continue;
                            }
                        }

                        // Every other installed feature is hidden and unchecked with its parameter
                        // unchanged, so HiddenFeatureCheck undoes any check a dependency rule
                        // gives it.
                        HiddenFeatureList.Add(new AppInfo { IsChecked = false, Protect = (item.Value == 0) ? true : false,
                                                            FeatureKey = item.Key,
                                                            DisplayName = item.Key,
                                                            Description = item.Key,
                                                            Parameter = item.Value });
                    }
                }

                FeatureList = new ObservableCollection<AppInfo>(appInfoList);
                // Snapshot taken before the user can edit anything, so the standard install
                // ignores custom edits.
                StandardFeatureList = appInfoList.ConvertAll<AppInfo>((appInfo) =>
                {
                    return new AppInfo { IsChecked = appInfo.IsChecked, FeatureKey = appInfo.FeatureKey };
                });

                if (string.IsNullOrEmpty(iPrintAndScan.GetLocalInstaller(MainViewModel.SelectedParam)))
                {
                    // The internet notice is shown only when no local installer exists and one of
                    // the application variants is among the selectable features.
                    VisibilityRequireInternetMsg = StandardFeatureList.Any(x => x.FeatureKey == "iPrint&Scan" || x.FeatureKey == "iPrint&ScanWithoutShortCut");
                }
                else
                {
                    VisibilityRequireInternetMsg = false;
                }
            }
            catch
            {
            }

            // Custom is cleared before Standard is set, so the final state is Standard with the
            // list collapsed.
            Custom = false;
            Standard = true;
            Index = -1;
            // The resource text holds a literal backslash-n, which is turned into a real line
            // break for display.
            Description = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_TXT_DEFAULT].Replace("\\n", "\n");

            if (MainViewModel.SelectedParam.Interface == UiSelectedParameterConstants.USB_INTERFACE)
            {
                if(!String.IsNullOrEmpty(MainViewModel.SelectedParam.deviceInfo.usbPort))
                {
                    // A USB port name containing LPT, in any case, gets the parallel-port label;
                    // an empty port name falls back to the USB label.
                    if (MainViewModel.SelectedParam.deviceInfo.usbPort.IndexOf("LPT", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        InterfaceName = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_MSG_LPT];
                    }
                    else
                    {
                        InterfaceName = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_MSG_USB];
                    }
                }
                else
                {
                    InterfaceName = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_MSG_USB];
                }
                PreviousStepCount = 2;
            }
            else if (MainViewModel.SelectedParam.Interface == UiSelectedParameterConstants.NETWORK_INTERFACE)
            {
                InterfaceName = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_MSG_LAN];
                PreviousStepCount = 2;
            }
            else if (MainViewModel.SelectedParam.Interface == UiSelectedParameterConstants.WLAN_INTERFACE)
            {
                InterfaceName = MainViewModel.ResourceProvider.GetResource()[ResourceID.INSTALL_MSG_WLAN];
                // The wireless path goes back three steps instead of two.
                PreviousStepCount = 3;
            }
            _canNext = true;
        }

        /// <summary>
        /// Navigation is disabled first, and featureSelected is rebuilt from scratch in this order:
        /// custom or standard picks, then cleanup of hidden entries, checked hidden entries,
        /// dependent pruning, forced application update, and finally reordering.
        /// </summary>
        public override void ExitPage(Dictionary<String, String> settingPath)
        {
            MainViewModel.SelectedParam.featureSelected.Clear();
            _canNext = false;
            _canPrevious = false;
            _canCancel = false;
            // Refreshes the Next button's enabled state; skipped in silent mode, where the window
            // is not used.
            if (!MainViewModel.SelectedParam.Silent)
            {
                (((MainWindow)Application.Current.MainWindow).Next.Command as DelegateCommand).RaiseCanExecuteChanged();
            }
            if (iPrintAndScan.IsSupported(MainViewModel.SelectedParam))
            {
                bool hasInstall = false;
                // In custom mode with the application not yet installed, the update check only
                // runs if a variant is checked; in standard mode, or when it is already installed,
                // it always runs.
                if (this.Custom == true && iPrintAndScan.IsInstalled() == false)
                {
                    var featureList = this.FeatureList.Where(x => (x.FeatureKey == "iPrint&Scan" || x.FeatureKey == "iPrint&ScanWithoutShortCut") && x.IsChecked);
                    bool result = featureList == null ? false : featureList.Count() > 0;
                    if (result == true)
                    {
                        hasInstall = true;
                    }
                }
                else
                {
                    hasInstall = true;
                }                

                if (hasInstall)
                {
                    // Execute Check Update
                    MainViewModel.SelectedParam.ipsUpdateInfo = iPrintAndScan.CheckUpdateExists(MainViewModel.SelectedParam).Result;

                    ExportLogManager.WriteLog("UpdateCheckResultType : " + MainViewModel.SelectedParam.ipsUpdateInfo.Result.ToString());

                    // The user is only asked when the result equals the enum's default value and
                    // the run is interactive; otherwise ipsUpdate keeps whatever value it already
                    // had.
                    if (MainViewModel.SelectedParam.ipsUpdateInfo.Result == default(UpdateCheckResultType) && !MainViewModel.SelectedParam.Silent)
                    {
                        string title = MainViewModel.ResourceProvider.GetResource("MAIN_STR_TITLE");
                        MessageBoxResult result = MessageBox.Show(MainViewModel.ResourceProvider.GetResource("MSG_WRN_NEW_IPRINTANDSCAN"), title, MessageBoxButton.YesNo, MessageBoxImage.Warning);

                        switch (result)
                        {
                            case MessageBoxResult.Yes:
                                MainViewModel.SelectedParam.ipsUpdate = true;
                                break;
                            case MessageBoxResult.No:
                                MainViewModel.SelectedParam.ipsUpdate = false;
                                break;
                        }
                    }
                }
            }

            if (this.Custom == true)
            {
                // Custom Install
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
                // Standard Install
                ExportLogManager.WriteLog("      Select Install Type : Standard");

                if (!MainViewModel.SelectedParam.Silent)
                {
                    // Interactive standard installs look for bundled modules newer than the
                    // installed ones; answering Yes runs the window's cancel command.
                    if (CheckUpdateFeature().Count > 0)
                    {
                        string title = MainViewModel.ResourceProvider.GetResource("MAIN_STR_TITLE");
                        string msg = MainViewModel.ResourceProvider.GetResource("MSG_WRN_FIND_NEWERFEATURE");
                        ExportLogManager.WriteLog("      Find Update Feature.");
                        if (MessageBox.Show(msg, title, MessageBoxButton.YesNo, MessageBoxImage.Warning) ==
                            MessageBoxResult.Yes)
                        {
                            ExecuteCancel();
                        }
                    }
                }

                // Uses the default checked state captured in InitPage, not the custom list.
                for (int i = 0; i < StandardFeatureList.Count; i++)
                {
                    if (StandardFeatureList[i].IsChecked)
                    {
                        MainViewModel.SelectedParam.featureSelected.Add(StandardFeatureList[i].FeatureKey);
                    }
                }
            }

            // Must run before hidden entries are copied, so that installed features checked by
            // dependency rules are dropped.
            HiddenFeatureCheck();

            //Selected Protect App
            for (int i = 0; i < HiddenFeatureList.Count; i++)
            {
                if (HiddenFeatureList[i].IsChecked)
                {
                    MainViewModel.SelectedParam.featureSelected.Add(HiddenFeatureList[i].FeatureKey);
                }
            }

            HiddenFeatureDependency();

            if (MainViewModel.SelectedParam.ipsUpdate)
            {
                if (!MainViewModel.SelectedParam.featureSelected.Contains("iPrint&Scan") && !MainViewModel.SelectedParam.featureSelected.Contains("iPrint&ScanWithoutShortCut"))
                {
                    // An accepted application update forces the main variant to the front when
                    // neither variant was selected.
                    MainViewModel.SelectedParam.featureSelected.Insert(0, "iPrint&Scan");
                }
            }

            // When VCRuntime item exist, shift index at first.
            if (MainViewModel.SelectedParam.featureSelected.Contains("VCRuntime") 
                && MainViewModel.SelectedParam.featureSelected.Remove("VCRuntime"))
            {
                MainViewModel.SelectedParam.featureSelected.Insert(0, "VCRuntime");
            }

            if (MainViewModel.SelectedParam.featureSelected.Contains("CDLabeler")
                && MainViewModel.SelectedParam.featureSelected.Remove("CDLabeler"))
            {
                MainViewModel.SelectedParam.featureSelected.Insert(0, "CDLabeler");
            }

            foreach (string feature in MainViewModel.SelectedParam.featureSelected)
            {
                ExportLogManager.WriteLog("       -> Select Feature : " + feature);
            }
        }

        /// <summary>
        /// Silent runs build the page and finalize it immediately, so the standard defaults plus
        /// checked hidden entries form the install list.
        /// </summary>
        public override void SilentPage(Dictionary<string, string> settingPath)
        {
            InitPage(settingPath);
            ExitPage(settingPath);

            // Easy-setup silent installs drop both application variants after the list is built;
            // any exception during removal is swallowed.
            if(MainViewModel.SelectedParam.GetSilentType() == UiSelectedParameterConstants.SilentType.TYPE_EASYSETUP)
            {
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
                catch { }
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
        /// Clears the window's UsererCancel flag before running the cancel command.
        /// </summary>
        private void ExecuteCancel()
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            var command = mainWindow.Cancel.Command as DelegateCommand;
            mainWindow.UsererCancel = false;
            command.Execute();
        }

        /// <summary>
        /// Shows an OK-only warning. After it is confirmed, the command reads the model's BscModel
        /// entry from the configuration, opens the matching web page in the default handler and
        /// cancels the wizard.
        /// </summary>
        private void ShowInstallSuspendMessage()
        {
            var message = MainViewModel.ResourceProvider.GetResource("MSG_WRN_NON_MOPRIA");
            var caption = MainViewModel.ResourceProvider.GetResource("MAIN_STR_TITLE");

            MessageBoxResult result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            if (result == MessageBoxResult.OK)
            {
                // back to model select
                var configFile = new ConfigFileInfo();
                configFile.AddUiSelectedParameterInfo(MainViewModel.SelectedParam);

                var bscModelName = configFile["Model", "BscModel"];
                
                using (Process process = Process.Start("https://support.vendor.example/g/d/c2f2a/" + bscModelName + "/ ", ""))
                {
                    // back to Model Selection Page
                    ExecuteCancel();
                }                
            }
        }
    }
}
