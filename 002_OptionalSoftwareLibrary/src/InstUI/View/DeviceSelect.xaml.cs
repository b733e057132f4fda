using System.Windows;
using System.Windows.Controls;
using InstUI.ViewModel;

namespace InstUI.View
{
    /// <summary>
    /// View of DeviceSelectViewModel. When shown it hands the view model the IP search dialog and
    /// starts the device search.
    /// </summary>
    public partial class DeviceSelect : UserControl
    {
        public DeviceSelect()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (DeviceSelectViewModel)DataContext;
            viewModel.IpAddress.IPSearchDialog = () =>
            {
                var window = new IPSearchWindow { Owner = Window.GetWindow(this), DataContext = viewModel.IpAddress };
                // SearchCommand closes the dialog through DialogClose once the address is set.
                viewModel.IpAddress.DialogClose = window.Close;
                return window.ShowDialog();
            };
            viewModel.StartProcess();
        }
    }
}
