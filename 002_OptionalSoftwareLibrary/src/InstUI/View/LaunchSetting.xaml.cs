using System.Windows.Controls;

namespace InstUI.View
{
    /// <summary>
    /// View of LaunchSettingViewModel; everything goes through bindings.
    /// </summary>
    public partial class LaunchSetting : UserControl
    {
        public LaunchSetting()
        {
            InitializeComponent();
        }
    }
}
