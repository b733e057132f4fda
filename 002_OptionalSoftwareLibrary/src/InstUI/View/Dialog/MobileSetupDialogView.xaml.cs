using System.Windows;

namespace InstUI.View.Dialog
{
    /// <summary>
    /// Mobile setup picture opened by MobileSetupDialogService.
    /// </summary>
    public partial class MobileSetupDialogView : Window
    {
        public MobileSetupDialogView()
        {
            InitializeComponent();
        }
    }
}
