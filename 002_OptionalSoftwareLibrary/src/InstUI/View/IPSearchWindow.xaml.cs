using System.Windows;

namespace InstUI.View
{
    /// <summary>
    /// IP address input dialog opened from the device page; bound to IPAddressSearchViewModel.
    /// </summary>
    public partial class IPSearchWindow : Window
    {
        public IPSearchWindow()
        {
            InitializeComponent();
        }
    }
}
