/*
 * Backs the last page. It shows whether the installation went through, judged by the exit code
 * the installation page sets on a failure (0 means every feature installed), and starts the
 * options chosen on the launch settings page once, with the firmware update tool that the install
 * downloaded and the one-sided print choice for the device's print queue. Its buttons open the
 * online registration, the trial photo print (shown only when the trial is there), the user guide
 * page and the mobile setup picture. Next shows the finish label here and closes the wizard;
 * Back and Cancel are not offered.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using FirmUpdateCheck.FirmUpdate;
using InstUI.ExportLog;
using InstUI.Service;
using OptionalSoftwareLibrary;
using SoftwareInstallLib;

namespace InstUI.ViewModel
{
    class CompletedInstallationViewModel : PageViewModelBase
    {
        private string _text;
        private string _resultText;
        /// <summary>
        /// Set on the first visit, so the chosen options are not started twice.
        /// </summary>
        private bool _launched = false;
        private bool _tppVisible;
        private DelegateCommand _registCommand;
        private DelegateCommand _tppCommand;
        private DelegateCommand _userGuideCommand;
        private DelegateCommand _mobileSetupCommand;

        public CompletedInstallationViewModel(Step step)
            : base(step)
        {
        }

        public override void InitPage(Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Completed Installation Page >>>>>");

            Text = MainViewModel.ResourceProvider.GetResource(ResourceID.COMPLETE_STR_TOP);
            if (Environment.ExitCode == 0)
            {
                ResultText = MainViewModel.ResourceProvider.GetResource(ResourceID.COMPLETE_STR_FINISH);
            }
            else
            {
                ResultText = MainViewModel.ResourceProvider.GetResource(ResourceID.MSG_ERR_INSTALL);
            }
            ExportLogManager.WriteLog("      Installation result : " + Environment.ExitCode);
            TppVisible = LaunchTrialPhotoPrint.IsSpec(MainViewModel.SelectedParam);

            if (!_launched)
            {
                // Each launcher checks its own flag from the launch settings page and its link.
                LaunchOmniJoinLauncher.Run(MainViewModel.SelectedParam);
                LaunchDiagnosisUrl.Run(MainViewModel.SelectedParam);
                RunFirmUpdateTool();
                SetPrinterParam();
                _launched = true;
            }
        }

        /// <summary>
        /// Starts the update tool that the install downloaded (firmUpdateServiceResult is set only
        /// when the download succeeded); the service checks the tool's signature first.
        /// </summary>
        private void RunFirmUpdateTool()
        {
            ServiceReturn firm = MainViewModel.SelectedParam.firmUpdateServiceResult;
            if (firm != null)
            {
                Tuple<bool, Exception> result = new FirmUpdateService().RunFirmUpdateTool(firm.toolPath, firm.baseInformation, firm.updateInformation, MainViewModel.SelectedParam.IsODM());
                ExportLogManager.WriteLog("      RunFirmUpdateTool : " + result.Item1 + (result.Item2 == null ? string.Empty : " " + result.Item2.Message));
            }
        }

        /// <summary>
        /// Duplex 0 from the launch settings page makes the device's print queue print one-sided
        /// by default.
        /// </summary>
        private void SetPrinterParam()
        {
            int duplex;
            if (!MainViewModel.SelectedParam.SetPrinterParam.TryGetValue("Duplex", out duplex) || duplex != 0)
            {
                return;
            }
            string printerName = new BrMfInfoRegistry().GetBrMfInfoValue(MainViewModel.SelectedParam.modelIFKey, "PrinterName");
            try
            {
                using (var server = new PrintServer())
                using (var queue = new PrintQueue(server, printerName, PrintSystemDesiredAccess.AdministratePrinter))
                {
                    PrintTicket ticket = queue.DefaultPrintTicket;
                    ticket.Duplexing = Duplexing.OneSided;
                    queue.DefaultPrintTicket = ticket;
                    queue.Commit();
                }
                ExportLogManager.WriteLog("      Duplex : OneSided (" + printerName + ")");
            }
            catch (PrintSystemException ex)
            {
                ExportLogManager.WriteLog("      Duplex : " + ex.Message);
            }
        }

        public override bool CanPrevious()
        {
            return false;
        }

        public override bool CanCancel()
        {
            return false;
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

        public bool TppVisible
        {
            get { return _tppVisible; }
            set
            {
                _tppVisible = value;
                RaisePropertyChanged("TppVisible");
            }
        }

        public DelegateCommand RegistCommand
        {
            get { return _registCommand ?? (_registCommand = new DelegateCommand(() => LaunchOnlineRegistration.Run(MainViewModel.SelectedParam))); }
        }

        public DelegateCommand TppCommand
        {
            get { return _tppCommand ?? (_tppCommand = new DelegateCommand(() => LaunchTrialPhotoPrint.Run(MainViewModel.SelectedParam))); }
        }

        public DelegateCommand UserGuideCommand
        {
            get { return _userGuideCommand ?? (_userGuideCommand = new DelegateCommand(() => LaunchUserGuideDownloadPage.Run(MainViewModel.SelectedParam))); }
        }

        public DelegateCommand MobileSetupCommand
        {
            get { return _mobileSetupCommand ?? (_mobileSetupCommand = new DelegateCommand(() => new MobileSetupDialogService().Show())); }
        }

        public string ResultText
        {
            get { return _resultText; }
            set
            {
                _resultText = value;
                RaisePropertyChanged("ResultText");
            }
        }
    }
}
