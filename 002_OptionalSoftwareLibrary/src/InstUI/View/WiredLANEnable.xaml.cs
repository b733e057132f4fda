/*
 * Code-behind for the LAN connection screen's user control; its constructor only loads the
 * XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace InstUI.View
{
    /// <summary>
    /// LANの接続先選択画面のビュー
    /// </summary>
    public partial class WiredLANEnable : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WiredLANEnable()
        {
            InitializeComponent();
        }
    }
}
