using System.Windows;

namespace InstUI.View.Dialog
{
    /// <summary>
    /// Open-source licence dialog opened by OSSLicenseDialogService.
    /// </summary>
    public partial class OSSLicenseDialogView : Window
    {
        public OSSLicenseDialogView()
        {
            InitializeComponent();
        }
    }
}
