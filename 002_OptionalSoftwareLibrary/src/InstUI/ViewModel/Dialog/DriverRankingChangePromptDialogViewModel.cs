/*
 * Backs the driver ranking prompt dialog with commands that its view binds to. OK and Cancel pass
 * the owning service to its listener, so the listener can dismiss the dialog. The other two
 * commands open outside targets through the shell. Each command is built on first access and
 * reused after that.
 */
using System.Diagnostics;
using InstUI.Service;

namespace InstUI.ViewModel.Dialog
{
    internal class DriverRankingChangePromptDialogViewModel : NotificationObject
    {
        DriverRankingChangePromptDialogService dialogService;
    
        private DelegateCommand okCommand;
        public DelegateCommand OKCommand => okCommand ?? (okCommand = new DelegateCommand(() =>
        {
            this.dialogService.GetListener().DriverRankingChangeCompleted(this.dialogService);
        }));

        private DelegateCommand cancelCommand;
        public DelegateCommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(() =>
        {
            this.dialogService.GetListener().DriverRankingChangeCancel(this.dialogService);
        }));

        private DelegateCommand openWindowsSettingCommand;
        public DelegateCommand OpenWindowsSettingCommand => openWindowsSettingCommand ?? (openWindowsSettingCommand = new DelegateCommand(() =>
        {
            // UseShellExecute lets the ms-settings URI open the Windows printers settings page.
            var startInfo = new ProcessStartInfo
            {
                FileName = "ms-settings:printers",
                UseShellExecute = true
            };
            Process.Start(startInfo);
        }));

        private DelegateCommand openFaqCommand;
        public DelegateCommand OpenFaqCommand => openFaqCommand ?? (openFaqCommand = new DelegateCommand(() =>
        {
            // The FAQ address comes from the resource entry DRIVERRANKING_CHANGE_URL.
            var startInfo = new ProcessStartInfo
            {
                FileName = MainViewModel.ResourceProvider.GetResource("DRIVERRANKING_CHANGE_URL"),
                UseShellExecute = true
            };
            Process.Start(startInfo);
        }));

        /// <summary>
        /// True only when the lookup returns something other than the key name itself and the
        /// resource dictionary's entry for that key is not null or empty.
        /// </summary>
        public bool IsFaq => !MainViewModel.ResourceProvider.GetResource("DRIVERRANKING_CHANGE_URL").Equals("DRIVERRANKING_CHANGE_URL") &&
                             !string.IsNullOrEmpty(MainViewModel.ResourceProvider.GetResource()["DRIVERRANKING_CHANGE_URL"]);
        
        public DriverRankingChangePromptDialogViewModel(DriverRankingChangePromptDialogService service)
        {
            this.dialogService = service;
        }
    }
}
