using InstUI.View.Dialog;
using InstUI.ViewModel.Dialog;
using System.Windows;

namespace InstUI.Service
{
    /// <summary>
    /// Opens the open-source licence dialog from the licence page; its Close command calls Dismiss.
    /// </summary>
    public class OSSLicenseDialogService
    {
        private Window window;

        public void Show()
        {
            this.window = new OSSLicenseDialogView
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            this.window.DataContext = new OSSLisenceDialogViewModel(this);
            this.window.ShowDialog();
        }

        public void Dismiss()
        {
            this.window?.Close();
        }
    }
}
