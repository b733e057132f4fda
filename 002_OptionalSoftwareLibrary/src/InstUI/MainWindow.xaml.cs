using System.ComponentModel;
using System.Windows;
using InstUI.ViewModel;

namespace InstUI
{
    /// <summary>
    /// The wizard window, bound to MainViewModel. It closes when the view model raises
    /// RequestClose; the title-bar close is refused while the current page disables closing.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainViewModel viewModel;
        private bool closeRequested;

        /// <summary>
        /// Pages that cancel the wizard on their own set this to false before running the Cancel
        /// command.
        /// </summary>
        public bool UsererCancel { get; set; } = true;

        public MainWindow()
        {
            InitializeComponent();
            this.viewModel = new MainViewModel();
            this.viewModel.RequestClose += (sender, e) =>
            {
                this.closeRequested = true;
                Close();
            };
            this.DataContext = this.viewModel;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!this.closeRequested && !this.viewModel.CurrentPage.CloseEnable)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }
    }
}
