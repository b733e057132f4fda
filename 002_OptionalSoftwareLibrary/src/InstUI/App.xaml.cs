using System;
using System.Windows;
using InstUI.ViewModel;
using UiInfoLib;

namespace InstUI
{
    /// <summary>
    /// Starts the wizard: App.xaml holds the language resources and opens MainWindow. The command
    /// line may name a silent type (/silent, /easysetup, /offline), the language (/lang:LangName of
    /// a lang .dat) and the device (/model:ModelName with /usb:Port, /ip:Address or /node:NodeName).
    /// A silent run shows no window: each page that applies runs its SilentPage, then the program
    /// exits with the install's exit code.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var device = new SearchDeviceLib.DeviceInfo();
            foreach (string arg in e.Args)
            {
                int colon = arg.IndexOf(':');
                string value = colon < 0 ? string.Empty : arg.Substring(colon + 1);
                switch ((colon < 0 ? arg : arg.Substring(0, colon)).TrimStart('/', '-').ToLowerInvariant())
                {
                    case "silent":
                        MainViewModel.SelectedParam.silentType = UiSelectedParameterConstants.SilentType.TYPE_SILENT;
                        break;
                    case "easysetup":
                        MainViewModel.SelectedParam.silentType = UiSelectedParameterConstants.SilentType.TYPE_EASYSETUP;
                        break;
                    case "offline":
                        MainViewModel.SelectedParam.silentType = UiSelectedParameterConstants.SilentType.TYPE_OFFLINE;
                        break;
                    case "lang":
                        MainViewModel.SilentLang = value;
                        break;
                    case "model":
                        device.modelName = value;
                        break;
                    case "usb":
                        device.usbPort = value;
                        MainViewModel.SelectedParam.Interface = UiSelectedParameterConstants.USB_INTERFACE;
                        break;
                    case "ip":
                        device.ipAddress = value;
                        MainViewModel.SelectedParam.Interface = UiSelectedParameterConstants.NETWORK_INTERFACE;
                        break;
                    case "node":
                        device.nodeName = value;
                        MainViewModel.SelectedParam.Interface = UiSelectedParameterConstants.NETWORK_INTERFACE;
                        break;
                }
            }
            // The wizard's device page lists SilentDevice beside the devices it finds.
            MainViewModel.SilentDevice = MainViewModel.SelectedParam.deviceInfo = device;
            if (!MainViewModel.SelectedParam.Silent)
            {
                return;
            }

            StartupUri = null;
            MainViewModel main = new MainViewModel();
            foreach (PageViewModelBase page in main.Pages)
            {
                if (page.VisibilityJudge(MainViewModel.SelectedParam))
                {
                    page.SilentPage(MainViewModel.SettingPathDictionary);
                }
                // As MoveToNextPage does on leaving the installation page.
                if (page is RunInstallationViewModel)
                {
                    foreach (PageViewModelBase other in main.Pages)
                    {
                        other.VisibilityChange(MainViewModel.SelectedParam);
                    }
                }
            }
            Shutdown(Environment.ExitCode);
        }
    }
}
