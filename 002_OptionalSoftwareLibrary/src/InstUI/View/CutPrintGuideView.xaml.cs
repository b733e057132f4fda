using System.Windows.Controls;

namespace InstUI.View
{
    /// <summary>
    /// カットプリントガイド画面のビュー; its DataContext is the CutPrintGuideViewModel.
    /// </summary>
    public partial class CutPrintGuideView : UserControl
    {
        public CutPrintGuideView()
        {
            InitializeComponent();
        }
    }
}
