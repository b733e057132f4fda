using System.Windows;
using System.Windows.Controls;
using InstUI.ViewModel;

namespace InstUI.View
{
    /// <summary>
    /// View of DriverStoreViewModel. Storing starts when the page is shown; the view model moves on
    /// by itself when it ends.
    /// </summary>
    public partial class DriverStore : UserControl
    {
        public DriverStore()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((DriverStoreViewModel)DataContext).StartProcess();
        }
    }
}
