using System.Windows.Controls;

namespace InstUI.View
{
    /// <summary>
    /// 追加ソフトウェア画面のビュー; its DataContext is the AdditionalSoftwareViewModel.
    /// </summary>
    public partial class AdditionalSoftwareView : UserControl
    {
        public AdditionalSoftwareView()
        {
            InitializeComponent();
        }
    }
}
