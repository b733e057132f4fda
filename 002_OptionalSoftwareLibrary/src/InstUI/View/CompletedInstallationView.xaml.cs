using System.Windows.Controls;

namespace InstUI.View
{
    /// <summary>
    /// 完了画面のビュー; its DataContext is the CompletedInstallationViewModel.
    /// </summary>
    public partial class CompletedInstallationView : UserControl
    {
        public CompletedInstallationView()
        {
            InitializeComponent();
        }
    }
}
