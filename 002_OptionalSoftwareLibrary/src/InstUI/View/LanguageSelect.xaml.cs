using System.Windows.Controls;

namespace InstUI.View
{
    /// <summary>
    /// View of LanguageSelectViewModel; everything goes through bindings.
    /// </summary>
    public partial class LanguageSelect : UserControl
    {
        public LanguageSelect()
        {
            InitializeComponent();
        }
    }
}
