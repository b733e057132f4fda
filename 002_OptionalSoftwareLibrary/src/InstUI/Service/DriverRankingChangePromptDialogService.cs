/*
 * Shows a modal driver ranking prompt and sends the user's answer to a listener that the caller
 * supplies. Show stores the listener, builds the window and gives this service to the view model.
 * The view model's commands fetch the listener through GetListener and pass this service back to
 * it, so the listener can call Dismiss.
 */
using InstUI.View.Dialog;
using InstUI.ViewModel.Dialog;
using System.Windows;

namespace InstUI.Service
{
    public class DriverRankingChangePromptDialogService
    {
        private IDriverRankingChangePromptDialogListener listener;
        private Window window;

        public void Show(IDriverRankingChangePromptDialogListener listener)
        {
            this.listener = listener;

            this.window = CreateWindow();

            this.window.DataContext = new DriverRankingChangePromptDialogViewModel(this);

            // ShowDialog blocks until the window closes, so Show returns only after Dismiss is
            // called or the user closes the window.
            this.window.ShowDialog();
        }

        private static Window CreateWindow()
        {
            return new DriverRankingChangePromptDialogView
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
        }

        public void Dismiss()
        {
            // The null-conditional call makes Dismiss do nothing if Show has not yet created a
            // window.
            this.window?.Close();
        }

        public IDriverRankingChangePromptDialogListener GetListener()
        {
            return this.listener;
        }
    }

    public interface IDriverRankingChangePromptDialogListener
    {
        void DriverRankingChangeCompleted(DriverRankingChangePromptDialogService service);
        
        void DriverRankingChangeCancel(DriverRankingChangePromptDialogService service);
    }
}
