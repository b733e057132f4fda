using System.Windows;
using System.Windows.Controls;
using InstUI.ViewModel;

namespace InstUI.View
{
    /// <summary>
    /// View of FeatureSelectViewModel. A click on a feature check box applies the dependency
    /// rules to the other entries.
    /// </summary>
    public partial class FeatureSelectView : UserControl
    {
        public FeatureSelectView()
        {
            InitializeComponent();
        }

        private void OnFeatureClick(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            ((FeatureSelectViewModel)DataContext).FeatureDependencyCheck((AppInfo)checkBox.DataContext, checkBox.IsChecked);
        }
    }
}
