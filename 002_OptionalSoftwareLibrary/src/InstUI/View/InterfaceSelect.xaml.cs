using System.Windows.Controls;

namespace InstUI.View
{
    /// <summary>
    /// View of InterfaceSelectViewModel; everything goes through bindings.
    /// </summary>
    public partial class InterfaceSelect : UserControl
    {
        public InterfaceSelect()
        {
            InitializeComponent();
        }
    }
}
