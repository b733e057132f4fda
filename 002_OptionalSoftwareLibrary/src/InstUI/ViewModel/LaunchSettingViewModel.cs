/*
 * Drives the additional-options page: whether to run the joining service and the diagnosis tool,
 * whether to print one-sided, and whether to offer the BOC setting prompt. VisibilityChange
 * decides from the same URL and printer checks whether the whole page is shown. InitPage sets the
 * defaults and which controls appear, and ExitPage copies the choices into
 * MainViewModel.SelectedParam. The options depend on bocSupport, mibSet and the printer parameters
 * that earlier pages store there.
 */
using InstUI.ExportLog;
using System.Diagnostics;
using System.Windows;
using UiInfoLib;

namespace InstUI.ViewModel
{
    class LaunchSettingViewModel : PageViewModelBase
    {
        private Visibility _twoSidePrintVisibility = Visibility.Collapsed;
        /// <summary>
        /// Latches after the first InitPage, so the visibility of the BOC check is decided once per
        /// view model and kept on later visits.
        /// </summary>
        private bool bocVisibilityFixed = false;
        private Visibility _ominijoinVisibility;
        private bool _runOmnijoin;
        private Visibility _diagnosisVisibility;
        private bool _runDiagnosis;
        /// <summary>
        /// Duplex and Simplex are separate flags, and ExitPage reads only Simplex.
        /// </summary>
        private bool _duplex = true;
        private bool _simplex = false;
        private Visibility _bocServiceCheckVisibility;
        private DelegateCommand _bocMesseageCommand = null;
        private DelegateCommand _showPrivacyPolicyCommand;

        public LaunchSettingViewModel(Step step) : base(step)
        {
            _bCloseEnable = false;
        }

        public override void InitPage(System.Collections.Generic.Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Additional Options Page >>>>>");

            // bocSupport counts only when it equals 1; the interface page writes -256, which reads
            // as unsupported.
            bool bocSupport = MainViewModel.SelectedParam.bocSupport == 1;

            // Each option starts checked exactly when it is available: the joining service when
            // its URL exists, and the diagnosis tool when a URL exists and BOC is unsupported.
            RunOmnijoin = IsOmnijoin();
            RunDiagnosis = IsDiagnosis(bocSupport);

            if (IsOmnijoin())
            {
                RunOmnijoinVisibility = Visibility.Visible;
            }
            else
            {
                RunOmnijoinVisibility = Visibility.Collapsed;
            }

            if (!bocVisibilityFixed)
            {
                // The BOC check needs both bocSupport 1 and mibSet true.
                BOCServiceCheckVisibility = (bocSupport && MainViewModel.SelectedParam.mibSet) ? Visibility.Visible : Visibility.Collapsed;
                bocVisibilityFixed = true;
            }
            // Diagnosis visibility follows the default set above, so the control is hidden
            // whenever that default is off.
            if (RunDiagnosis)
            {
                RunDiagnosisVisibility = Visibility.Visible;
            }
            else
            {
                RunDiagnosisVisibility = Visibility.Collapsed;
            }

            if (ShowTwoSidePrintControl())
            {
                TwoSidedPrintVisibility = Visibility.Visible;
            }
            else
            {
                TwoSidedPrintVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only a null URL counts as absent; an empty string still counts as available.
        /// </summary>
        private bool IsOmnijoin()
        {
            string url = SetupCommonLib.LinkInfo.GetOmnijoinUrl(MainViewModel.SelectedParam);
            if (url == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// BOC support rules the tool out at once; otherwise a null or empty URL means it is
        /// unavailable.
        /// </summary>
        private bool IsDiagnosis(bool bocSupport)
        {
            if (bocSupport)
            {
                return false;
            }
            string diagUrl = SetupCommonLib.LinkInfo.GetDiagnosisURL(MainViewModel.SelectedParam);
            return !string.IsNullOrEmpty(diagUrl);
        }

        /// <summary>
        /// Returns true only when the printer parameters hold CopiedQueue 0 and Duplex 1 and
        /// addPrintQueue is 1. A missing key gives false, and CopiedQueue 1 hides the control
        /// whatever the other values are.
        /// </summary>
        private bool ShowTwoSidePrintControl()
        {
            bool showDuplexControl = false;
            if ((MainViewModel.SelectedParam.CurrentPrinterParam.ContainsKey("CopiedQueue") && MainViewModel.SelectedParam.CurrentPrinterParam["CopiedQueue"] == 0)
                    && MainViewModel.SelectedParam.CurrentPrinterParam.ContainsKey("Duplex") && MainViewModel.SelectedParam.CurrentPrinterParam["Duplex"] == 1)
            {
                showDuplexControl = (MainViewModel.SelectedParam.addPrintQueue == 1);
            }
            return showDuplexControl;
        }

        public override void ExitPage(System.Collections.Generic.Dictionary<string, string> settingPath)
        {
            MainViewModel.SelectedParam.RunOmnijoin = RunOmnijoin;
            MainViewModel.SelectedParam.RunDiagnosis = RunDiagnosis;
            // Simplex stores Duplex 0; Remove comes first because Dictionary.Add throws on an
            // existing key. Otherwise any Duplex entry is dropped.
            if (Simplex)
            {
                MainViewModel.SelectedParam.SetPrinterParam.Remove("Duplex");
                MainViewModel.SelectedParam.SetPrinterParam.Add("Duplex", 0);
            }
            else
            {
                if (MainViewModel.SelectedParam.SetPrinterParam.ContainsKey("Duplex"))
                {
                    MainViewModel.SelectedParam.SetPrinterParam.Remove("Duplex");
                }
            }
        }

        /// <summary>
        /// Cancel is never offered on this page.
        /// </summary>
        public override bool CanCancel()
        {
            return false;
        }

        public Visibility RunOmnijoinVisibility
        {
            get { return _ominijoinVisibility; }
            set
            {
                _ominijoinVisibility = value;
                RaisePropertyChanged("RunOmnijoinVisibility");
            }
        }
        public bool RunOmnijoin
        {
            get 
            {  
                return _runOmnijoin;
            }
            set
            {
                _runOmnijoin = value;
                RaisePropertyChanged("RunOmnijoin");
            }
        }
        public Visibility RunDiagnosisVisibility
        {
            get
            {
                return _diagnosisVisibility;
            }
            set
            {
                _diagnosisVisibility = value;
                RaisePropertyChanged("RunDiagnosisVisibility");
            }
        }
        public bool RunDiagnosis
        {
            get
            {
                return _runDiagnosis;
            }
            set
            {
                _runDiagnosis = value;
                RaisePropertyChanged("RunDiagnosis");
            }
        }
        public Visibility TwoSidedPrintVisibility
        {
            get { return _twoSidePrintVisibility; }
            set
            {
                _twoSidePrintVisibility = value;
                RaisePropertyChanged("TwoSidedPrintVisibility");
            }
        }
        public bool Duplex
        {
            get
            {
                return _duplex;
            }
            set
            {
                _duplex = value;
                RaisePropertyChanged("Duplex");
            }
        }

        public bool Simplex
        {
            get
            {
                return _simplex;
            }
            set
            {
                _simplex = value;
                RaisePropertyChanged("Simplex");
            }
        }
        public Visibility BOCServiceCheckVisibility
        {
            get
            {
                return _bocServiceCheckVisibility;
            }
            set
            {
                _bocServiceCheckVisibility = value;
                RaisePropertyChanged("BOCServiceCheckVisibility");
            }
        }
        /// <summary>
        /// The command is created on first use and reused after that.
        /// </summary>
        public DelegateCommand BOCMessageCommand
        {
            get
            {
                if (_bocMesseageCommand == null)
                {
                    _bocMesseageCommand = new DelegateCommand(this.ShowBOCSettingMessage);
                }
                return _bocMesseageCommand;
            }
        }
        /// <summary>
        /// The message shown depends on setParam, and only a Yes answer calls SetMibSetParam.
        /// </summary>
        private void ShowBOCSettingMessage()
        {
            string str;
            if (MainViewModel.SelectedParam.setParam)
            {
                str = MainViewModel.ResourceProvider.GetResource(ResourceID.OPTION_MSG_BOC_DISABLE);
            }
            else
            {
                str = MainViewModel.ResourceProvider.GetResource(ResourceID.OPTION_MSG_BOC_ENABLE);
            }
            string title = MainViewModel.ResourceProvider.GetResource(ResourceID.MAIN_STR_TITLE);
            if (MessageBox.Show(str, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                MainViewModel.SelectedParam.SetMibSetParam();
            }
        }

        public DelegateCommand ShowPrivacyPolicyCommand
        {
            get
            {
                if (_showPrivacyPolicyCommand == null)
                {
                    // The privacy page opens through the system's default handler, and any failure
                    // to start it is swallowed so the wizard keeps running.
                    _showPrivacyPolicyCommand = new DelegateCommand(() =>
                    {
                        try
                        {
                            Process.Start("https://www.vendor.example/device-research/privacy/html/index.html");
                        }
                        catch
                        {
                        }
                    });
                }
                return _showPrivacyPolicyCommand;
            }
        }
        /// <summary>
        /// Hides the whole page when none of its three options applies, but only once the model
        /// file (ModelDat) is known; without it, the base result stands.
        /// </summary>
        public override void VisibilityChange(UiSelectedParameter selectedParam)
        {
            base.VisibilityChange(selectedParam);
            if (selectedParam.datFilesInfo.ContainsKey("ModelDat"))
            {
                bool TwoSidePrintPage = ShowTwoSidePrintControl();
                bool diagnosisPage = true;
                // With BOC support the diagnosis option counts only if mibSet is true; without it,
                // only if a diagnosis URL is non-empty. The URL lookups and
                // ShowTwoSidePrintControl read MainViewModel.SelectedParam rather than the
                // argument.
                if (selectedParam.bocSupport == 1)
                {
                    if (!selectedParam.mibSet)
                    {
                        diagnosisPage = false;
                    }
                    else
                    {
                        diagnosisPage = true;
                    }
                }
                else
                {
                    string str = SetupCommonLib.LinkInfo.GetDiagnosisURL(MainViewModel.SelectedParam);
                    if (string.IsNullOrEmpty(str))
                    {
                        diagnosisPage = false;
                    }
                }
                // Example: no joining-service URL, bocSupport 1 with mibSet false, and no
                // two-sided control together collapse the page, while any one of the three keeps
                // it visible.
                if (((SetupCommonLib.LinkInfo.GetOmnijoinUrl(MainViewModel.SelectedParam) == null) && (!diagnosisPage)) && (!TwoSidePrintPage))
                {
                    this.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
