using InstUI.View.Dialog;
using InstUI.ViewModel;
using System.Windows;

namespace InstUI.Service
{
    /// <summary>
    /// Opens the mobile setup picture (MobileSetupViewModel) as a dialog; the user closes it with
    /// the title bar.
    /// </summary>
    public class MobileSetupDialogService
    {
        public void Show()
        {
            var window = new MobileSetupDialogView
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            window.DataContext = new MobileSetupViewModel(this);
            window.ShowDialog();
        }
    }
}
