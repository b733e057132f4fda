/*
 * Builds the connection-type buttons (USB, wired, wireless) for the interfaces the installable
 * mask allows, orders them, and records the one chosen. InitPage rebuilds InterfaceList from
 * MainViewModel.InstallableIF and resets navigateNext, and the view then sets Index. ExitPage
 * reads InterfaceList[Index], writes the interface and step count into
 * MainViewModel.SelectedParam, and for USB may show the driver-ranking dialog. CanNavigateNext and
 * navigateNext together hold back one forward move, and the dialog reports back through the two
 * listener callbacks at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using InstUI.Properties;
using InstUI.Service;
using InstUI.SetupCommonLibrary;
using SearchDeviceLib;
using SetupCommonLib;
using UiInfoLib;
using InstUI.ExportLog;

namespace InstUI.ViewModel
{
    class InterfaceSelectViewModel : PageViewModelBase, IDriverRankingChangePromptDialogListener
    {
        /// <summary>
        /// Sort keys for the buttons are WLAN 0, LAN 1, LOCAL 2 and WLAN_OPTION 3, so wireless
        /// comes first unless WlanOption is 1, which moves it last.
        /// </summary>
        private enum ButtonIndex
        {
            WLAN,
            LAN,
            LOCAL,
            WLAN_OPTION
        }

        /// <summary>
        /// Order used for series in SeriesList is LOCAL 0, LAN 1, WLAN 2 and WLAN_OPTION 3, so USB
        /// comes first and wireless last.
        /// </summary>
        private enum ButtonIndexCustom
        {
            LOCAL,
            LAN,
            WLAN,
            WLAN_OPTION
        }
        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap allocates; the DLL lookup is limited
        /// to System32.
        /// </summary>
        [DllImport("gdi32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        private static extern bool DeleteObject(IntPtr hObject);

        public ObservableCollection<ConnectInterface> InterfaceList { get; set;}
        public bool DialogResult { get; private set; }

        // Series List that enables SNMP v3 for LAN interface
        private HashSet<string> SeriesList = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
                "hl13a",
                "m13a",
                "hl14a",
                "m14a",
                "hl12a",
                "m12a",
                "hl14b",
                "m14b",
                "i13i",
                "m10q",
                "s20a"
        };

        /// <summary>
        /// Holds one button's data: interface type, sort key, image and texts. Only ButtonText and
        /// ButtonNote raise change notices, so later changes to Image, IsChecked and Visibility do
        /// not reach the view through notifications.
        /// </summary>
        public class ConnectInterface : NotificationObject
        {
            public SearchDeviceLib.ConnectType InterfaceId;
            public int index;
            protected ImageSource _image;
            protected bool _checked;
            private Visibility _visibility;
            private string _buttonText = string.Empty;
            private string _buttonNote = string.Empty;

            public string AutomationId { get; set; }
            public ConnectInterface()
            {
                IsChecked = false;
                Image = null;

            }
            public ConnectInterface(ImageSource image, string buttonText, SearchDeviceLib.ConnectType interfaceId, int index, string automationId)
            {
                Image = image;
                ButtonText = buttonText;
                InterfaceId = interfaceId;
                this.index = index;
                AutomationId = automationId;

                // Wired and wireless buttons carry a note; if the resource lookup returns the ID
                // itself rather than a text, the note stays empty.
                if (interfaceId != SearchDeviceLib.ConnectType.LOCAL)
                {
                    string note = MainViewModel.ResourceProvider.GetResource(ResourceID.CONNECT_TXT_NOTES);
                    ButtonNote = (!note.Equals(ResourceID.CONNECT_TXT_NOTES)) ? note : string.Empty;
                }
            }

            public ImageSource Image
            {
                get { return _image; }
                set { _image = value; }
            }
            public bool IsChecked
            {
                get { return _checked; }
                set { _checked = value; }
            }
            public Visibility Visibility
            {
                get { return _visibility; }
                set { _visibility = value; }
            }
            public string ButtonText
            {
                get { return _buttonText; }
                set
                {
                    _buttonText = value;
                    this.RaisePropertyChanged("ButtonText");
                }
            }

            public string ButtonNote
            {
                get { return _buttonNote; }
                set
                {
                    _buttonNote = value;
                    this.RaisePropertyChanged("ButtonNote");
                }
            }
        }

        public InterfaceSelectViewModel(Step step) : base(step)
        {
            this.InterfaceList = new ObservableCollection<ConnectInterface>();
        }
        
        int _index = -1;

        public override void InitPage(Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Connection Type Page -- Interface Select >>>>>");

            // The series lookup is case-insensitive, and in this class its result only chooses
            // between the two button orders.
            string seriesId = MainViewModel.SelectedParam.GetSeriesID();
            bool isSNMP3Series = SeriesList.Contains(seriesId);

            // Empties the collection a view may already hold before a fresh one replaces it below.
            InterfaceList.Clear();
            string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string path = Path.Combine(filePath, "image");
            List<ConnectInterface> interfaceList = new List<ConnectInterface>();
           
            // Each ConnectType value is tested as a bit of InstallableIF; with the flags the exit
            // log names (1 USB, 2 LAN, 4 WLAN), a mask of 6 yields wired and wireless buttons
            // only. Values outside the three cases are ignored.
            foreach (var item in Enum.GetValues(typeof(SearchDeviceLib.ConnectType)))
            {
                if ((MainViewModel.InstallableIF & Convert.ToInt64(item)) != 0)
                {
                    string image;
                    int index;
                    switch (item)
                    {
                        case SearchDeviceLib.ConnectType.LOCAL:
                            image = Path.Combine(path, "connectionType_USB.png");
                            index = (isSNMP3Series) ? (int)ButtonIndexCustom.LOCAL : (int)ButtonIndex.LOCAL;
                            interfaceList.Add(new ConnectInterface(GetImageSource(image, SearchDeviceLib.ConnectType.LOCAL),
                                MainViewModel.ResourceProvider.GetResource(ResourceID.CONNECT_RDO_LOCAL), SearchDeviceLib.ConnectType.LOCAL, index, "LocalButton"));
                            break;
                        case SearchDeviceLib.ConnectType.LAN:
                            image = Path.Combine(path, "connectionType_LAN.png");
                            index = (isSNMP3Series) ? (int)ButtonIndexCustom.LAN : (int)ButtonIndex.LAN;
                            interfaceList.Add(new ConnectInterface(GetImageSource(image, SearchDeviceLib.ConnectType.LAN),
                                MainViewModel.ResourceProvider.GetResource(ResourceID.CONNECT_RDO_LAN), SearchDeviceLib.ConnectType.LAN, index, "LanButton"));
                            break;
                        case SearchDeviceLib.ConnectType.WLAN:
                            image = Path.Combine(path, "connectionType_Wifi.png");
                            // WlanOption 1 switches to the alternate label and to sort key 3 in
                            // either order, which places wireless last.
                            index = (MainViewModel.WlanOption == 1) ? (isSNMP3Series ? (int)ButtonIndexCustom.WLAN_OPTION : (int)ButtonIndex.WLAN_OPTION)
                                                                    : (isSNMP3Series ? (int)ButtonIndexCustom.WLAN : (int)ButtonIndex.WLAN);
                            string wlanResourceId = (MainViewModel.WlanOption == 1) ? MainViewModel.ResourceProvider.GetResource(ResourceID.CONNECT_RDO_WLAN_OPTION)
                                                                                    : MainViewModel.ResourceProvider.GetResource(ResourceID.CONNECT_RDO_WLAN);
                            interfaceList.Add(new ConnectInterface(GetImageSource(image, SearchDeviceLib.ConnectType.WLAN),
                                wlanResourceId, SearchDeviceLib.ConnectType.WLAN, index, "WLanButton"));
                            break;
                        default:
                            break;
                    }
                }
            }
            // Example: with all three allowed and WlanOption 0, the default order gives keys WLAN
            // 0, LAN 1, LOCAL 2, while an SNMP series gives LOCAL 0, LAN 1, WLAN 2. The keys are
            // small, so subtraction cannot overflow.
            interfaceList.Sort((button1, button2) => button1.index - button2.index);
            InterfaceList = new ObservableCollection<ConnectInterface>(interfaceList);
            // Arms the one-time hold in CanNavigateNext for this visit.
            navigateNext = false;
        }

        public override void ExitPage(Dictionary<string, string> settingPath)
        {
            // Clears the values the additional-options page tests (bocSupport == 1 and mibSet)
            // whenever an interface is confirmed here.
            MainViewModel.SelectedParam.bocSupport = -256;
            MainViewModel.SelectedParam.mibSet = false;
                      
            // Index is a position in the sorted list, not a sort key, and it must not be -1, which
            // CanNext already refuses.
            MainViewModel.SelectedParam.Interface = (int)InterfaceList[this.Index].InterfaceId;
            // Wireless sets NextStepCount to 3; USB and wired set it to 1.
            if (MainViewModel.SelectedParam.Interface == (int)SearchDeviceLib.ConnectType.WLAN)
            {
                NextStepCount = 3;
            }
            else
            {
                NextStepCount = 1;
            }
            ExportLogManager.WriteLog("      Select Interface : " + MainViewModel.SelectedParam.Interface + " (1:USB 2:LAN 4:WLAN)");

            // On USB, when the environment asks for it and the hold is still armed, the
            // driver-ranking dialog is shown with this view model as listener and navigateNext
            // stays false; in every other case the hold is released.
            if (MainViewModel.SelectedParam.Interface == (int)SearchDeviceLib.ConnectType.LOCAL)
            {
                // USB is checked
                if (EnvironmentInfo.ShouldPromptDriverRankingChange())
                {
                    if (navigateNext == false)
                    {
                        this.service = new DriverRankingChangePromptDialogService();
                        this.service.Show(this);
                    }
                    else
                    {
                        navigateNext = true;
                    }
                }
                else
                {
                    navigateNext = true;
                }
            }
            else
            {
                // USB not checked. Ignore
                navigateNext = true;
            }

        }

        private DriverRankingChangePromptDialogService service = null;
        bool navigateNext = false;
        /// <summary>
        /// Returns false once whenever navigateNext is false and flips it, so the next call returns
        /// true. After InitPage, or after ExitPage showed the dialog, the first forward attempt is
        /// therefore held back.
        /// </summary>
        public override bool CanNavigateNext()
        {
            if (navigateNext == false)
            {
                navigateNext = true;
                return false;
            }

            return true;
        }

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }
        }
        
        /// <summary>
        /// Next is enabled only after the view has moved Index away from its initial -1.
        /// </summary>
        public override bool CanNext()
        {
            return (this.Index != -1);
        }

        /// <summary>
        /// Builds a button from a System.Drawing bitmap: the pixels go into a WPF BitmapSource, the
        /// GDI handle is freed, and the button is collapsed when Type's bit is absent from
        /// InstallableIF. The caller keeps ownership of Bitmap.
        /// </summary>
        public ConnectInterface ButtonSetting(System.Drawing.Bitmap Bitmap, SearchDeviceLib.ConnectType Type)
        {
            ConnectInterface button = new ConnectInterface();
            IntPtr h = Bitmap.GetHbitmap();

            button.Image = Imaging.CreateBitmapSourceFromHBitmap(
                h,
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(h);
            button.Visibility = ((MainViewModel.InstallableIF & (int)Type) != 0) ? Visibility.Visible : Visibility.Collapsed;
            return button;
        }

        /// <summary>
        /// Converts the picture for WPF. The finally block frees the GDI handle even if conversion
        /// throws, and the using block disposes the System.Drawing bitmap afterwards.
        /// </summary>
        private ImageSource GetImageSource(string imagePath, SearchDeviceLib.ConnectType connectionType)
        {
            using (System.Drawing.Bitmap originalBitmap = GetImage(imagePath, connectionType))
            {
                IntPtr h = originalBitmap.GetHbitmap();
                try
                {
                    return Imaging.CreateBitmapSourceFromHBitmap(
                        h,
                        IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(h);
                }
            }
        }

        private System.Drawing.Bitmap GetImage(string imagePath, SearchDeviceLib.ConnectType connectionType)
        {
            // A file in the image folder beside the executable takes precedence over the embedded
            // resource.
            if (File.Exists(imagePath))
            {
                return new System.Drawing.Bitmap(imagePath);
            }
            else  // if asset folder does not exist, load it from resource
            {

                // A clone is returned because the caller's using block disposes whatever it
                // receives. Types other than LAN and WLAN get the USB picture.
                switch (connectionType)
                {
                    case SearchDeviceLib.ConnectType.LAN:
                        return (System.Drawing.Bitmap)Resources.connectionType_LAN.Clone();

                    case SearchDeviceLib.ConnectType.WLAN:
                        return (System.Drawing.Bitmap)Resources.connectionType_Wifi.Clone();

                    case SearchDeviceLib.ConnectType.LOCAL:
                    default:
                        return (System.Drawing.Bitmap)Resources.connectionType_USB.Clone();
                }
            }
        }
        /// <summary>
        /// The dialog callbacks set DialogResult true on completion or false on cancel, and each
        /// closes the dialog through the service it passes in.
        /// </summary>
        public void DriverRankingChangeCompleted(DriverRankingChangePromptDialogService service)
        {
            this.DialogResult = true;
            service.Dismiss();
        }

        public void DriverRankingChangeCancel(DriverRankingChangePromptDialogService service)
        {
            this.DialogResult = false;
            service.Dismiss();
        }
    }

}
