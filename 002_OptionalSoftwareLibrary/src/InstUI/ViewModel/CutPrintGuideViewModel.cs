/*
 * Backs the option page that offers the cut-print guide of the chosen model. After the
 * installation, VisibilityChange keeps the page only for a cut-print model whose .dat files name
 * a CutPrintGuide link; otherwise it is collapsed and skipped. The link opens through the shell
 * with the installer's web-tracking parameters.
 */
using System.Collections.Generic;
using System.Windows;
using InstUI.ExportLog;
using InstUI.SoftwareInstallLibrary;
using OptionalSoftwareLibrary;
using UiInfoLib;

namespace InstUI.ViewModel
{
    class CutPrintGuideViewModel : PageViewModelBase
    {
        private string _text;
        private string _linkText;
        private DelegateCommand _openGuideCommand;

        public CutPrintGuideViewModel(Step step)
            : base(step)
        {
            // Shares its step with the launch settings page, which is left only through Finish.
            _bCloseEnable = false;
        }

        public override void InitPage(Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Cut Print Guide Page >>>>>");

            Text = MainViewModel.ResourceProvider.GetResource(ResourceID.CUTPRINT_STR_TOP);
            LinkText = MainViewModel.ResourceProvider.GetResource(ResourceID.CUTPRINT_STR_LINK);
        }

        /// <summary>
        /// Cancel is not offered once the installation has run.
        /// </summary>
        public override bool CanCancel()
        {
            return false;
        }

        /// <summary>
        /// Assigns Visibility only when it changes, because every assignment moves the step's
        /// counter.
        /// </summary>
        public override void VisibilityChange(UiSelectedParameter selectedParam)
        {
            Visibility visibility = Visibility.Collapsed;
            if (selectedParam.IsCutPrint() && GetGuideUrl(selectedParam) != null)
            {
                visibility = Visibility.Visible;
            }
            if (this.Visibility != visibility)
            {
                this.Visibility = visibility;
            }
        }

        private static string GetGuideUrl(UiSelectedParameter selectedParam)
        {
            return SetupCommonLib.LinkInfo.GetCutPrintGuideUrl(selectedParam, WebTracking.AppParam.WIN_INASTALLER);
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                RaisePropertyChanged("Text");
            }
        }

        public string LinkText
        {
            get { return _linkText; }
            set
            {
                _linkText = value;
                RaisePropertyChanged("LinkText");
            }
        }

        public DelegateCommand OpenGuideCommand
        {
            get
            {
                if (_openGuideCommand == null)
                {
                    _openGuideCommand = new DelegateCommand(() =>
                    {
                        string url = GetGuideUrl(MainViewModel.SelectedParam);
                        if (url != null)
                        {
                            LaunchCommon.ProcessRun(url);
                        }
                    });
                }
                return _openGuideCommand;
            }
        }
    }
}
