using InstUI.View.Dialog;
using System.Windows;

namespace InstUI.ViewModel
{
    /// <summary>
    /// Opens the mobile setup picture (MobileSetupViewModel) as a dialog; the user closes it with
    /// the title bar. It sits in InstUI.ViewModel because MobileSetupViewModel names it without a
    /// using directive.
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
