using System.Windows;
using System.Windows.Controls;
using InstUI.ViewModel;

namespace InstUI.View
{
    /// <summary>
    /// View of RunInstallationViewModel. The installation starts when the page is shown; the view
    /// model moves on by itself when it ends.
    /// </summary>
    public partial class RunInstallation : UserControl
    {
        public RunInstallation()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((RunInstallationViewModel)DataContext).StartProcess();
        }
    }
}
