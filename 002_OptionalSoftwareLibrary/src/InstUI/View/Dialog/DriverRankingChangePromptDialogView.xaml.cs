using System.Windows;

namespace InstUI.View.Dialog
{
    /// <summary>
    /// Driver-ranking prompt opened by DriverRankingChangePromptDialogService.
    /// </summary>
    public partial class DriverRankingChangePromptDialogView : Window
    {
        public DriverRankingChangePromptDialogView()
        {
            InitializeComponent();
        }
    }
}
