using System.Windows.Controls;

namespace InstUI.View
{
    /// <summary>
    /// View of LicenseAgreementViewModel; everything goes through bindings.
    /// </summary>
    public partial class LicenseAgreement : UserControl
    {
        public LicenseAgreement()
        {
            InitializeComponent();
        }
    }
}
