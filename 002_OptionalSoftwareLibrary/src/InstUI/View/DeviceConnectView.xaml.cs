using System.Windows.Controls;

namespace InstUI.View
{
    /// <summary>
    /// 機器接続画面のビュー; its DataContext is the DeviceConnectViewModel.
    /// </summary>
    public partial class DeviceConnectView : UserControl
    {
        public DeviceConnectView()
        {
            InitializeComponent();
        }
    }
}
