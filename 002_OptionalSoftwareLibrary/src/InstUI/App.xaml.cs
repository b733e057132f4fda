using System.Windows;

namespace InstUI
{
    /// <summary>
    /// Starts the wizard: App.xaml holds the language resources and opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
