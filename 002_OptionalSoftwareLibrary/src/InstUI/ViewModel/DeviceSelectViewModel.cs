/*
 * Lets the user pick one detected device and stores it in MainViewModel.SelectedParam for the
 * later steps. StartProcess runs a BackgroundWorker that either enumerates devices or, when the
 * nested IP dialog view model holds an address, queries only that address. Results are added to
 * DeviceList on the UI thread, and the completion handler may launch the wireless setup wizard,
 * which refreshes the search once it exits. Navigation and the refresh, IP search and wizard
 * commands all check the same worker, so they stay disabled while a search runs. On Next, ExitPage
 * writes the chosen entry, handles node-name problems for network interfaces and reads the BOC
 * values that decide mibSet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Reflection;
using ConnectType = SearchDeviceLib.ConnectType;
using DeviceInfo = SearchDeviceLib.DeviceInfo;
using InstUI.ExportLog;
using InstUI.SetupCommonLibrary;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using InstUI.SoftwareInstallLibrary;
using UiInfoLib;

namespace InstUI.ViewModel
{
    /// <summary>
    /// <para>DeviceSelectのビューモデルクラス</para>
    /// </summary>
    internal class DeviceSelectViewModel : PageViewModelBase
    {
        /// <summary>
        /// <para>デバイス情報（検出時利用）</para>
        /// </summary>
        public List<DeviceInfo> DetectedDevices;

        /// <summary>
        /// <para>デバイス検出のためのバックグラウンド処理コンポーネント</para>
        /// </summary>
        private BackgroundWorker _worker;

        /// <summary>
        /// <para>ワイヤレス設定ウィザード起動用のコマンド</para>
        /// </summary>
        private DelegateCommand _executeWlanWizardCommand;

        /// <summary>
        /// <para>更新用のコマンド</para>
        /// </summary>
        private DelegateCommand _refreshCommand;

        /// <summary>
        /// <para>IPアドレス検索ダイアログ起動用のコマンド</para>
        /// </summary>
        private DelegateCommand _portSearchCommand;

        /// <summary>
        /// <para>Web表示用のコマンド</para>
        /// </summary>
        private DelegateCommand _showWebCommand;

        /// <summary>
        /// <para>Web表示用のボタンの表示フラグ</para>
        /// </summary>
        private Visibility _toWebVisibility;

        /// <summary>
        /// <para>検出デバイスの選択のインデックス</para>
        /// </summary>
        private int _index;

        /// <summary>
        /// <para>自動起動用のフラグ</para>
        /// </summary>
        private bool AutoWizard = true;

        /// <summary>
        /// <para>通信方式の選択</para>
        /// </summary>
        public int Interface { get; set; }

        /// <summary>
        /// <para>検出デバイスのリスト</para>
        /// </summary>
        public ObservableCollection<DeviceInfo> DeviceList { get; set; }

        /// <summary>
        /// <para>IPアドレス検索のビューモデル</para>
        /// </summary>
        public IPAddressSearchViewModel IpAddress { get; set; }

        /// <summary>
        /// <para>IPアドレス検索のビューモデルクラス</para>
        /// </summary>
        public class IPAddressSearchViewModel : NotificationObject
        {
            /// <summary>
            /// Holds the dotted address built by SetIPAddress. The device page reads it after the
            /// dialog returns, and its worker sets it back to null after one targeted search, so an
            /// empty value means a normal enumeration.
            /// </summary>
            public string IPAddress;

            /// <summary>
            /// <para>IPアドレス入力欄</para>
            /// </summary>
            private string _ipAddress1;

            /// <summary>
            /// <para>IPアドレス入力欄</para>
            /// </summary>
            private string _ipAddress2;

            /// <summary>
            /// <para>IPアドレス入力欄</para>
            /// </summary>
            private string _ipAddress3;

            /// <summary>
            /// <para>IPアドレス入力欄</para>
            /// </summary>
            private string _ipAddress4;

            /// <summary>
            /// <para>Search用のコマンド</para>
            /// </summary>
            private DelegateCommand _searchCommand;

            /// <summary>
            /// <para>IPアドレス入力欄</para>
            /// </summary>
            public string IPAddress1
            {
                get { return _ipAddress1; }
                set
                {
                    // An entry is kept only if it is all digits and, when not empty, parses to
                    // 0–255. Otherwise the setter does nothing and the field keeps its previous
                    // value, so typing 256 after 25 leaves 25 stored. An empty string passes both
                    // checks, so a box can be cleared.
                    if (IsAvaiableInputText(value) && IsAvaiableIPAddress(value))
                    {
                        _ipAddress1 = value;
                        RaisePropertyChanged("IPAddress1");
                    }
                }
            }

            /// <summary>
            /// <para>IPアドレス入力欄</para>
            /// </summary>
            public string IPAddress2
            {
                get { return _ipAddress2; }
                set
                {
                    // Same rule as IPAddress1, plus a skip when the value is unchanged so no
                    // redundant change notification is raised.
                    if (_ipAddress2 != value && IsAvaiableInputText(value) && IsAvaiableIPAddress(value))
                    {
                        _ipAddress2 = value;
                        RaisePropertyChanged("IPAddress2");
                    }
                }
            }

            /// <summary>
            /// <para>IPアドレス入力欄</para>
            /// </summary>
            public string IPAddress3
            {
                get { return _ipAddress3; }
                set
                {
                    if (_ipAddress3 != value && IsAvaiableInputText(value) && IsAvaiableIPAddress(value))
                    {
                        _ipAddress3 = value;
                        RaisePropertyChanged("IPAddress3");
                    }
                }
            }

            /// <summary>
            /// <para>IPアドレス入力欄</para>
            /// </summary>
            public string IPAddress4
            {
                get { return _ipAddress4; }
                set
                {
                    if (_ipAddress4 != value && IsAvaiableInputText(value) && IsAvaiableIPAddress(value))
                    {
                        _ipAddress4 = value;
                        RaisePropertyChanged("IPAddress4");
                    }
                }
            }

            /// <summary>
            /// <para>IPアドレス検索ダイアログの呼び出し</para>
            /// </summary>
            public Func<bool?> IPSearchDialog { get; set; }

            /// <summary>
            /// <para>ダイアログを閉じる</para>
            /// </summary>
            public Action DialogClose { get; set; }

            /// <summary>
            /// <para>Search用のコマンド</para>
            /// </summary>
            public DelegateCommand SearchCommand
            {
                get
                {
                    if (_searchCommand == null)
                    {
                        // CanExecute is CanIPSearch, so Search is enabled only when all four boxes
                        // are filled and the address is not one of the rejected ones.
                        _searchCommand = new DelegateCommand(
                            () => SetIPAddress(),
                            () => CanIPSearch
                            );
                    }

                    return _searchCommand;
                }
            }

            /// <summary>
            /// <para>IPアドレスを設定し、IPアドレス検索ダイアログを閉じる。</para>
            /// </summary>
            private void SetIPAddress()
            {
                // int.Parse drops leading zeros, so boxes holding 192, 168, 001, 010 give
                // 192.168.1.10. The inputs are already digit strings in range, because CanIPSearch
                // gated the command.
                this.IPAddress = string.Format("{0}.{1}.{2}.{3}",
                    int.Parse(this.IPAddress1),
                    int.Parse(this.IPAddress2),
                    int.Parse(this.IPAddress3),
                    int.Parse(this.IPAddress4)
                    );

                // ログに記録する
                ExportLog.ExportLogManager.WriteLog("      Insert IP Address : " + this.IPAddress);

                // DialogClose is supplied by the view. The device page's PortSearch continues once
                // the dialog it opened returns.
                DialogClose();
            }

            /// <summary>
            /// <para>IP検索ボタンの入力チェック</para>
            /// </summary>
            private bool CanIPSearch
            {
                get
                {
                    // The && chain short-circuits, so IPAddressCheck and its int.Parse calls run
                    // only after every box is known to be non-empty. The setters already keep
                    // non-digits out.
                    return (!string.IsNullOrEmpty(this.IPAddress1) &&
                            !string.IsNullOrEmpty(this.IPAddress2) &&
                            !string.IsNullOrEmpty(this.IPAddress3) &&
                            !string.IsNullOrEmpty(this.IPAddress4) &&
                            IPAddressCheck()
                           );
                }
            }

            /// <summary>
            /// <para>入力した文字列が使用不可のIPアドレスかどうかをチェック</para>
            /// </summary>
            /// <returns>True:使用可/False:使用不可</returns>

            private bool IPAddressCheck()
            {
                var badIPList = new List<string>();
                badIPList.Add("0.0.0.0");
                badIPList.Add("255.255.255.255");

                var isUsable = true;

                string textIPAddress = string.Format("{0}.{1}.{2}.{3}",
                    int.Parse(this.IPAddress1),
                    int.Parse(this.IPAddress2),
                    int.Parse(this.IPAddress3),
                    int.Parse(this.IPAddress4));

                if (badIPList.Contains(textIPAddress))
                {
                    isUsable = false;
                }

                return isUsable;
            }

            /// <summary>
            /// <para>入力文字が数値かをチェックする</para>
            /// </summary>
            /// <param name="value">入力文字</param>
            /// <returns>True:数値/False:非数値</returns>

            private bool IsAvaiableInputText(string value)
            {
                // The pattern matches any single non-digit character, so a match means the text is
                // not purely numeric. An empty string has no match and passes. Signs, spaces and
                // dots are all refused.
                var regex = new System.Text.RegularExpressions.Regex("[^0-9]");
                return !regex.IsMatch(value);
            }

            /// <summary>
            /// <para>入力された数値がIPアドレスで使用する数値の範囲（0～255）で収まっているかをチェックする</para>
            /// </summary>
            /// <param name="value">入力文字</param>
            /// <returns>True:IPアドレス範囲内/False:IPアドレス範囲外</returns>

            private bool IsAvaiableIPAddress(string value)
            {
                // Empty input is accepted so a box can be cleared. CanIPSearch then keeps Search
                // disabled until the box is filled again.
                if(string.IsNullOrEmpty(value))
                {
                    return true;
                }

                bool isNumber = false;
                int ipValue;

                isNumber = int.TryParse(value, out ipValue);

                // TryParse fails on digit strings beyond the int range, so a very long entry is
                // refused here rather than throwing. Only 0 through 255 inclusive pass.
                return (isNumber && ipValue >= 0 && ipValue <= 255);               
            }
        }

        /// <summary>
        /// Both hints start hidden. InitPage switches them to Collapsed, and StartProcess and the
        /// completion handler toggle them around each search.
        /// </summary>
        private Visibility _animationVisibility = System.Windows.Visibility.Hidden;
        private Visibility _noDeviceVisibility = System.Windows.Visibility.Hidden;

        /// <summary>
        /// <para>コンストラクタ</para>
        /// </summary>
        /// <param name="step">インストール進行用dotステップ番号</param>

        public DeviceSelectViewModel(Step step)
            : base(step)
        {
            this.DeviceList = new ObservableCollection<DeviceInfo>();
            this.IpAddress = new IPAddressSearchViewModel();

            // The worker is kept in _worker for every later IsBusy check and RunWorkerAsync call.
            // The three handlers are attached once here, so each search reuses them.
            using (var worker = this._worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            })
            {
                this.DetectedDevices = new List<DeviceInfo>();

                worker.DoWork += this.worker_DoWork;
                worker.ProgressChanged += this.worker_ProgressChanged;
                worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// <para>DeviceSelect画面をInsert後に初期化する</para>
        /// </summary>

        /// <param name="settingPath">SettingFileパスリスト</param>
        public override void InitPage(Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Device Select Page >>>>>");

            // The page keeps its own copy of the interface chosen earlier. The worker and ExitPage
            // read MainViewModel.SelectedParam.Interface directly.
            this.Interface = MainViewModel.SelectedParam.Interface;

            // -1 means no row is selected, which keeps CanNext false until the user picks one.
            this.Index = -1;
            this.AnimationVisibility = System.Windows.Visibility.Collapsed;
            this.NoDeviceVisibility = System.Windows.Visibility.Collapsed;

            // Interface 4 makes Previous go back two steps instead of one.
            if (MainViewModel.SelectedParam.Interface == UiSelectedParameterConstants.WLAN_INTERFACE)
            {
                PreviousStepCount = 2;
            }
            else
            {
                PreviousStepCount = 1;
            }

            // The web-search button is hidden only for interface 1 and shown for every other
            // value.
            if (this.Interface == UiSelectedParameterConstants.USB_INTERFACE)
            {
                this.ToWebVisibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.ToWebVisibility = System.Windows.Visibility.Visible;
            }

            // Evaluated once per visit: the wizard button shows only when a usable wizard file
            // exists for the current device type.
            this.WlanWizButtonVisibility = IsWlanWizard();

            // Passes a freshly constructed DeviceInfo rather than any device picked on an earlier
            // visit. ExitPage later passes the chosen one.
            SetWebTrackingParam(new DeviceInfo());
        }

        /// <summary>
        /// <para>DeviceSelect画面からNextボタンで抜ける時の処理</para>
        /// <para>[SelectedParam.deviceInfo]に[DeviceList]から選択デバイスデータを取り出して書き込む</para>
        /// </summary>
        /// <param name="settingPath">SettingFileパスリスト</param>

        public override void ExitPage(Dictionary<string, string> settingPath)
        {
            // Index is valid here because CanNext allows Next only when Index is at least 0 and no
            // search is running.
            MainViewModel.SelectedParam.deviceInfo = this.DeviceList[this.Index];
            SetWebTrackingParam(this.DeviceList[this.Index]);

            //選択したInterfaceが無線LANまたは有線LANだったら、NodeName解決チェック
            if ((MainViewModel.SelectedParam.Interface & 6) != 0)
            {
                // The mask accepts any interface value with bit 2 or bit 4 set (2, 4 or 6).
                // Interface 1 skips this whole block, including the BOC reads. isMdns records that
                // the node name was dropped, so the name-resolution check below is skipped for
                // that device.
                bool isMdns = false;

                // 選択したデバイスのIPメソッドが7:MDNSならnodeNameは無効とする
                if (!string.IsNullOrEmpty(this.DeviceList[this.Index].ipMethod))
                {
                    // A null or empty ipMethod skips this test and keeps the node name. Only the
                    // exact text 7 counts.
                    if (DeviceList[this.Index].ipMethod.Equals("7", StringComparison.OrdinalIgnoreCase))
                    {
                        DeviceInfo tmpDevInfo = new DeviceInfo();
                        tmpDevInfo = this.DeviceList[this.Index];
                        tmpDevInfo.nodeName = "";
                        MainViewModel.SelectedParam.deviceInfo = tmpDevInfo;
                        isMdns = true;
                    }
                }

                // CheckNodeNameResolution gets both the IP address and the node name. When it
                // returns true, the listed entry stands unchanged and no prompt appears.
                if (!isMdns && !SearchDeviceLib.SearchNetworkDevice.CheckNodeNameResolution(this.DeviceList[this.Index].ipAddress, this.DeviceList[this.Index].nodeName))
                {
                    string messageWithNodeName = MainViewModel.ResourceProvider.GetResource()["MSG_WRN_NAME_RESOLUTION1"];
                    string messageCommon = MainViewModel.ResourceProvider.GetResource()["MSG_WRN_NAME_RESOLUTION2"];
                    string title = MainViewModel.ResourceProvider.GetResource()["MAIN_STR_TITLE"];

                    MessageBoxResult ret;

                    // Two-stage prompt. Yes on the first box goes straight to the Yes case; No
                    // opens a second box whose Yes, No or Cancel becomes the final ret. So No then
                    // No keeps the node name, and No then Cancel ends the installer.
                    ret = MessageBox.Show(messageWithNodeName, title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
                    if (ret == MessageBoxResult.No)
                    {
                        ret = MessageBox.Show(messageCommon, title, System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Warning);
                    }

                    switch (ret)
                    {
                        // 検出したノード名を使用しない。検出した無線LANが所属しているネットワークで推奨されるIPアドレスを選択デバイスに設定する
                        case MessageBoxResult.Yes:
                            // The recommended address is looked up by MAC address. An empty result
                            // means none was found, and the installer is cancelled after an error
                            // box.
                            string recommendedIp = SearchDeviceLib.SearchNetworkDevice.SetRecommendedIP(DeviceList[this.Index].macAddress);
                            if (!string.IsNullOrEmpty(recommendedIp))
                            {
                                DeviceInfo tmpDevInfo = this.DeviceList[this.Index];
                                tmpDevInfo.ipAddress = recommendedIp;
                                // NodeNameは空にしておく
                                //（利用デバイスの検出処理では、NodeNameが解決できるかどうかのチェックを行っていない）
                                tmpDevInfo.nodeName = String.Empty;
                                MainViewModel.SelectedParam.deviceInfo = tmpDevInfo;
                            }
                            else
                            {
                                MessageBox.Show(MainViewModel.ResourceProvider.GetResource()["MSG_ERR_INSTALL"], title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
                                // Control returns here after the Cancel command, and the rest of
                                // ExitPage, including the BOC reads and logging, still runs.
                                ExecuteCancel();
                            }
                            break;
                        // 使用する利用デバイスはNodeNameを使用する
                        case MessageBoxResult.No:
                            MainViewModel.SelectedParam.deviceInfo = this.DeviceList[this.Index];
                            break;
                        // インストーラ終了
                        case MessageBoxResult.Cancel:
                            ExecuteCancel();
                            break;

                        default:
                            // Any other result keeps the listed device unchanged, as No does.
                            MainViewModel.SelectedParam.deviceInfo = this.DeviceList[this.Index];
                            break;
                    }
                }

                // BOC対応チェック
                string bocIpAddress = string.IsNullOrEmpty(MainViewModel.SelectedParam.deviceInfo.nodeName) ? MainViewModel.SelectedParam.deviceInfo.ipAddress : MainViewModel.SelectedParam.deviceInfo.nodeName;
                // The BOC queries go to the node name when one is set and otherwise to the IP
                // address. So an MDNS device, or one given a recommended IP, is reached by
                // address. These locals start at INIT_VALUE, so a value whose query fails or is
                // never sent still holds INIT_VALUE when mibSet is decided.
                int bocEnable = MIB.BrMIBCommunication.INIT_VALUE;
                int mySoraClient = MIB.BrMIBCommunication.INIT_VALUE;
                int bocOpeHistory = MIB.BrMIBCommunication.INIT_VALUE;
                int mibEnable = MIB.BrMIBCommunication.INIT_VALUE;
                // Called before the reads so BOC values from an earlier ExitPage do not survive.
                // bocSupport is then written in place through ref.
                MainViewModel.SelectedParam.BocParamInitialize();
                // Every check here treats a GetRequest return of 0 as success. The three follow-up
                // reads run only when this query succeeds and reports 1. Each one stores its
                // value, with a true flag, in BocParam only if its own read succeeds.
                if (MIB.BrMIBCommunication.GetRequest(bocIpAddress, MIB.BrMIBCommunication.MIB_BOC_SUPPORT, ref MainViewModel.SelectedParam.bocSupport) == 0)
                {
                    if (MainViewModel.SelectedParam.bocSupport == 1)
                    {
                        if (MIB.BrMIBCommunication.GetRequest(bocIpAddress, MIB.BrMIBCommunication.MIB_BOC_ENABLE, ref bocEnable) == 0)
                        {
                            MainViewModel.SelectedParam.BocParam.bocEnable = new Tuple<int, bool>(bocEnable, true);
                        }
                        if (MIB.BrMIBCommunication.GetRequest(bocIpAddress, MIB.BrMIBCommunication.MIB_MYSORA_ENABLE, ref mySoraClient) == 0)
                        {
                            MainViewModel.SelectedParam.BocParam.mySoraClient = new Tuple<int, bool>(mySoraClient, true);
                        }
                        // The status code is kept in mibEnable because the decision below also
                        // accepts code 2 from this read in place of a history value of 1.
                        mibEnable = MIB.BrMIBCommunication.GetRequest(bocIpAddress, MIB.BrMIBCommunication.MIB_BOC_OPE_ENABLE, ref bocOpeHistory);
                        if (mibEnable == 0)
                        {
                            MainViewModel.SelectedParam.BocParam.bocOpeHistory = new Tuple<int, bool>(bocOpeHistory, true);
                        }
                    }
                }
                if (MainViewModel.SelectedParam.bocSupport == 1)
                {
                    // mibSet is false only when support, enable and client are all 1 and either
                    // history is 1 or its read returned code 2. Example: support 1, enable 1,
                    // client 1 and a history read returning 2 give false. Support 1 with enable 0
                    // gives true, and support other than 1 always gives false.
                    if (bocEnable == 1 && mySoraClient == 1 && (bocOpeHistory == 1 || mibEnable == 2))
                    {
                        MainViewModel.SelectedParam.mibSet = false;
                    }
                    else
                    {
                        MainViewModel.SelectedParam.mibSet = true;
                    }
                }
                else
                {
                    MainViewModel.SelectedParam.mibSet = false;
                }

            }

            // Logged for every interface, after any change made by the prompts above, so the log
            // shows the final selection.
            ExportLogManager.WriteLog("      === Select Device Information =============");
            ExportLogManager.WriteLog("        ModelName  : " + MainViewModel.SelectedParam.deviceInfo.modelName);
            ExportLogManager.WriteLog("        USB Port   : " + MainViewModel.SelectedParam.deviceInfo.usbPort);
            ExportLogManager.WriteLog("        IP Address : " + MainViewModel.SelectedParam.deviceInfo.ipAddress);
            ExportLogManager.WriteLog("        Node Name  : " + MainViewModel.SelectedParam.deviceInfo.nodeName);
            ExportLogManager.WriteLog("        MAC Address: " + MainViewModel.SelectedParam.deviceInfo.macAddress);
            ExportLogManager.WriteLog("        IP Method  : " + MainViewModel.SelectedParam.deviceInfo.ipMethod);
            ExportLogManager.WriteLog("      ===========================================");
        }

        /// <summary>
        /// <para>メゾットExitPageの代理(サイレントインストール)</para>
        /// </summary>
        /// <param name="settingPath">SettingFileパスリスト</param>
        public override void SilentPage(Dictionary<string, string> settingPath)
        {
            // SelectedParam.deviceInfo is used as it is; nothing is picked from DeviceList in
            // silent mode.
            SetWebTrackingParam(MainViewModel.SelectedParam.deviceInfo);

            // 選択したInterfaceが無線LANまたは有線LANだったら、BOC対応チェック
            if ((MainViewModel.SelectedParam.GetSilentType() == UiSelectedParameterConstants.SilentType.TYPE_EASYSETUP) && (MainViewModel.SelectedParam.Interface & 6) != 0)
            {

                // BOC対応チェック
                string bocIpAddress = string.IsNullOrEmpty(MainViewModel.SelectedParam.deviceInfo.nodeName) ? MainViewModel.SelectedParam.deviceInfo.ipAddress : MainViewModel.SelectedParam.deviceInfo.nodeName;
                // Only the easy-setup silent type on a network interface reaches this. Only the
                // support flag is read; the other BOC values and mibSet are not touched here.
                MainViewModel.SelectedParam.BocParamInitialize();
                MIB.BrMIBCommunication.GetRequest(bocIpAddress, MIB.BrMIBCommunication.MIB_BOC_SUPPORT, ref MainViewModel.SelectedParam.bocSupport);
            }
        }

        /// <summary>
        /// <para>カスタムクラスのキャンセル処理を実行する</para>
        /// </summary>
        /// 
        private void ExecuteCancel()
        {
            // Reuses the main window's Cancel command, so cancelling from this page goes through
            // the same path as the Cancel button, with UsererCancel set to false first.
            var mainWindow = ((MainWindow)System.Windows.Application.Current.MainWindow);
            var command = mainWindow.Cancel.Command as DelegateCommand;

            mainWindow.UsererCancel = false;
            command.Execute();
        }

        /// <summary>
        /// <para>Next押下時に使用不能になる値に対してチェックを行う</para>
        /// </summary>
        /// <returns>True:Next押下可/False:Next押下不可</returns>

        public override bool CanNext()
        {
            bool ret = true;
            // Next needs both a selected row and an idle worker.
            if (this.Index >= 0 && !this._worker.IsBusy)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// <para>Previous押下時に使用不能になる値に対してチェックを行う</para>
        /// </summary>
        /// <returns>True:Previous押下可/False:Previous押下不可</returns>

        public override bool CanPrevious()
        {
            // Previous and Cancel are blocked for the whole search, so the page can't be left
            // while the worker still adds to DeviceList.
            return !this._worker.IsBusy;
        }

        /// <summary>
        /// <para>Cancel押下時に使用不能になる値に対してチェックを行う</para>
        /// </summary>
        /// <returns>True:Cancel押下可/False:Cancel押下不可</returns>

        public override bool CanCancel()
        {
            return !this._worker.IsBusy;
        }

        /// <summary>
        /// <para>各デバイスに対して、問い合わせを行ってDeviceInfoを作成し、リストに格納していく別スレッドの処理を開始する</para>
        /// </summary>

        public void StartProcess()
        {
            // A second call during a search is ignored, since RunWorkerAsync throws if the worker
            // is already busy.
            if (!this._worker.IsBusy)
            {
                if (this.DeviceList != null)
                {
                    // Both lists are emptied before the worker starts, so results from a previous
                    // search never mix with the new ones.
                    this.DeviceList.Clear();
                }

                if (DetectedDevices != null)
                {
                    DetectedDevices.Clear();
                }

                // RunWorkerAsync returns at once. The spinner shows and the no-device text stays
                // hidden until the completion handler runs.
                this._worker.RunWorkerAsync();

                this.NoDeviceVisibility = System.Windows.Visibility.Hidden;
                this.AnimationVisibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// <para>情報検出スレッドのメソッド</para>
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">DoWorkイベント引数</param>

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            int i;
            // modellist.dat is expected beside the executing assembly. It is passed to both search
            // calls and read again below for the silent-device check.
            var modellistPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "modellist.dat");

            // An empty IPAddress means no address was entered in the dialog, so every device on
            // the selected interface is enumerated. Otherwise only that address is queried.
            if (string.IsNullOrEmpty(this.IpAddress.IPAddress))
            {
                // Bit 8 of InstallableIF is passed on to the search as supportLpr.
                bool supportLpr = (MainViewModel.InstallableIF & 8) != 0;
                // The fifth argument is true only after the automatic wizard launch has been used
                // and the interface is 4. In every other case it is false.
                if (AutoWizard || MainViewModel.SelectedParam.Interface != UiSelectedParameterConstants.WLAN_INTERFACE)
                {
                    this.DetectedDevices = SearchDeviceLib.SearchDevice.EnumrateDevice(modellistPath, MainViewModel.SelectedParam.IsCheckPort(), (ConnectType)MainViewModel.SelectedParam.Interface, 5, false, supportLpr);
                }
                else
                {
                    this.DetectedDevices = SearchDeviceLib.SearchDevice.EnumrateDevice(modellistPath, MainViewModel.SelectedParam.IsCheckPort(), (ConnectType)MainViewModel.SelectedParam.Interface, 5, true, supportLpr);
                }

                for (i = 0; i < this.DetectedDevices.Count; i++)
                {
                    // DeviceList is bound to the view, so items are added through the dispatcher.
                    // Invoke blocks until the add finishes, so each callback reads the loop
                    // variable i before the loop advances it.
                    Application.Current.Dispatcher.Invoke(new Action(delegate ()
                        {
                            this.DeviceList.Add(this.DetectedDevices[i]);
                        }));
                }

                // サイレント出力フォルダからサイレント出力されたモデルが対応モデルリストに記載されているか確認します。
                if (!string.IsNullOrEmpty(MainViewModel.SilentDevice.modelName))
                {
                    // A model named on SilentDevice is added after the detected devices only if it
                    // appears as a section name in modellist.dat. A null section list skips the
                    // add.
                    SetupCommonLib.IniFile modelListFile = new SetupCommonLib.IniFile(modellistPath);

                    // modellist.datにあるセクションの名前をリストに取得
                    List<string> sectionNames = modelListFile.EnumSections();
                    if (sectionNames != null)
                    {
                        if (sectionNames.Contains(MainViewModel.SilentDevice.modelName))
                        {
                            Application.Current.Dispatcher.Invoke(new Action(delegate ()
                            {
                                this.DeviceList.Add(MainViewModel.SilentDevice);
                            }));
                        }
                    }
                }
            }
            else
            {
                // Targeted search over the network only, whatever interface was selected.
                var device = SearchDeviceLib.SearchDevice.SearchSpecifiedDevice(modellistPath, this.IpAddress.IPAddress, ConnectType.NETWORK);

                // A null modelName means nothing answered at that address. Nothing is added, and
                // the completion handler then shows the no-device text.
                if (device.modelName != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(delegate ()
                    {
                        this.DeviceList.Add(device);
                    }));
                }
                // Cleared so the next refresh enumerates normally instead of repeating this
                // address.
                this.IpAddress.IPAddress = null;
            }
            // The result is not read by the completion handler.
            e.Result = 0;
        }

        /// <summary>
        /// <para>情報検出スレッドの進捗通知受信用</para>
        /// </summary>
        /// <remarks>今回はスレッド側で進捗通知しないので、処理の実装はしない</remarks>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">進捗通知イベント引数</param>

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// <para>情報検出スレッドの終了通知受信用</para>
        /// </summary>
        /// <remarks>しかるべき形で、進捗状況を示す用語の変更を行う</remarks>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">終了通知イベント引数</param>

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The refresh command's CanExecute depends on IsBusy, which is false by now, so the
            // button is told to re-query and becomes enabled again.
            this.RefreshCommand.RaiseCanExecuteChanged();

            this.AnimationVisibility = System.Windows.Visibility.Collapsed;

            // ここで対応すべきデバイス検出したかの対応を行う
            if (this.DeviceList.Count > 0)
            {
                // Resetting to -1 leaves no row selected in the new list, so Next stays disabled
                // until the user chooses.
                Index = -1;
            }
            else
            {
                // With an empty list the no-device text shows. The wizard opens automatically only
                // while AutoWizard is still true, the interface is 4 and a usable wizard exists.
                // ExecuteWlanWizard clears AutoWizard, so this happens at most once per page
                // instance.
                this.NoDeviceVisibility = System.Windows.Visibility.Visible;

                // 自動起動かつ無線LANの場合、ワイヤレス設定ウィザードを起動する
                if (AutoWizard == true && MainViewModel.SelectedParam.Interface == UiSelectedParameterConstants.WLAN_INTERFACE && IsWlanWizard())
                {
                    ExportLog.ExportLogManager.WriteLog("      -> research using WLAN Wizard.");
                    this.ExecuteWlanWizard();
                }
            }
        }

        /// <summary>
        /// <para>ワイヤレス設定ウィザードを起動用のコマンド</para>
        /// </summary>

        public DelegateCommand ExecuteWlanWizardCommand
        {
            get
            {
                if (this._executeWlanWizardCommand == null)
                {
                    // The button runs ClickExecute, which logs the click before launching. It is
                    // disabled during a search.
                    this._executeWlanWizardCommand = new DelegateCommand(
                    () => { this.ClickExecute(); },
                    () => { return this.CanWlanWizard; }
                    );
                }

                return this._executeWlanWizardCommand;
            }
        }

        /// <summary>
        /// <para>ワイヤレス設定ウィザードを起動する</para>
        /// </summary>

        private void ClickExecute()
        {
            ExportLogManager.WriteLog("      ->Click the [WLAN Wizard] button. >>>>>");
            this.ExecuteWlanWizard();
        }

        /// <summary>
        /// <para>ワイヤレス設定ウィザードの起動処理</para>
        /// <para>この処理中は、InstallerのMainWindowの右上の処理をキャンセル化する</para>
        /// <para>ウィザードは、外部プロセスとして起動する</para>
        /// </summary>
        private void ExecuteWlanWizard()
        {
            ExportLogManager.WriteLog(">>>>> WLAN Wizard Open. >>>>>");
            // The window is fetched first so its grid can be disabled and re-enabled after the
            // wizard exits.
            var mainWindow = ((MainWindow)System.Windows.Application.Current.MainWindow);
            // Pumps pending UI work before the blocking WaitForExit below, so the window is
            // redrawn first.
            DoEvent();

            string arguments = string.Empty;
            string exePath = string.Empty;

            // Scanners use a single fixed wizard. Other device types prefer WlanSetupWizard.exe
            // and fall back to BrWPrWiz.exe, each with its own language argument format.
            if (MainViewModel.SelectedParam.GetDeviceType() == UiSelectedParameterConstants.DeviceType.SCANNER)
            {
                exePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"wlan_wiz", @"WirelessSetupWizard.exe");
                string langName = GetLanguageName();
                if (!string.IsNullOrEmpty(langName))
                {
                    arguments = @"/Lang=" + langName;
                }
            }
            else
            {
                try
                {
                    string wlanWizardFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"wlan_wiz");
                    if (File.Exists(Path.Combine(wlanWizardFolder, @"WlanSetupWizard.exe")))
                    {
                        exePath = Path.Combine(wlanWizardFolder, @"WlanSetupWizard.exe");
                        string langId = GetLaunguageID();
                        if (!string.IsNullOrEmpty(langId))
                        {
                            // WlanSetupWizard.exe gets the decimal language ID from
                            // GetLaunguageID. Without one it starts with no arguments.
                            arguments = @"-lang=" + langId;
                        }
                    }
                    else if (File.Exists(Path.Combine(wlanWizardFolder, @"BrWPrWiz.exe")))
                    {
                        exePath = Path.Combine(wlanWizardFolder, @"BrWPrWiz.exe");
                        string langName = GetLanguageName();
                        if (!string.IsNullOrEmpty(langName))
                        {
                            // BrWPrWiz.exe always gets /inst, with /Lang= in front when a language
                            // name is known.
                            arguments = @"/Lang=" + langName + @" /inst";
                        }
                        else
                        {
                            arguments = @"/inst";
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    ExportLogManager.WriteLog(ex.ToString());
                }
            }
            Process wizardProcess = null;
            try
            {
                // If no wizard file was found, exePath is empty and nothing starts. The code below
                // still re-enables the window and refreshes.
                if (File.Exists(exePath))
                {
                    ExportLogManager.WriteLog("ExecuteWlanWizard() exePath : " + exePath + " , arguments : " + arguments);
                    wizardProcess = Process.Start(exePath, arguments);
                    // WaitForExit blocks the UI thread until the wizard closes. The window handles
                    // no input and does not redraw in the meantime.
                    wizardProcess.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ExportLogManager.WriteLog(ex.ToString());
            }
            finally
            {
                // The process handle is released whether or not starting or waiting threw.
                if (wizardProcess != null)
                {
                    wizardProcess.Close();
                    wizardProcess.Dispose();
                }
            }

            // The grid is disabled and closing turned off while DoEvent pumps the input queued
            // during WaitForExit. So clicks made while the wizard ran reach a disabled window and
            // have no effect. Both are re-enabled afterwards.
            _bCloseEnable = false;
            mainWindow.MainGrid.IsEnabled = false;
            DoEvent();
            _bCloseEnable = true;
            mainWindow.MainGrid.IsEnabled = true;
            // Clearing AutoWizard stops the completion handler from launching the wizard again and
            // changes the enumeration flag for interface 4. The refresh then searches again, after
            // whatever the wizard configured.
            AutoWizard = false;
            this.RefreshCommand.Execute();
            ExportLogManager.WriteLog("<<<<< WLAN Wizard Closed. <<<<<");
        }

        /// <summary>
        /// <para>ワイヤレス設定ウィザードの起動可不可の判定</para>
        /// <para>デバイス検出中は起動不可とする</para>
        /// </summary>
        ///<returns>True:起動可能/False:起動不可</returns>

        private bool CanWlanWizard
        {
            get
            {
                return !this._worker.IsBusy;
            }
        }

        /// <summary>
        /// <para>ワイヤレス設定ウィザードの起動ボタンの表示判定</para>
        /// </summary>
        public bool WlanWizButtonVisibility { get; private set; }

        /// <summary>
        /// Decides whether a wizard executable exists and may be used for the current device type.
        /// For non-scanners the first existing file of WlanSetupWizard.exe and BrWPrWiz.exe is
        /// taken. BrWPrWiz.exe is refused when IsWPP or ShouldPromptDriverRankingChange is true,
        /// while WlanSetupWizard.exe is never refused for that reason.
        /// </summary>
        private bool IsWlanWizard()
        {
            string exeName = string.Empty;
            string exeDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"wlan_wiz");

            if (MainViewModel.SelectedParam.GetDeviceType() == UiSelectedParameterConstants.DeviceType.SCANNER)
            {
                exeName = "WirelessSetupWizard.exe";
            }
            else
            {
                exeName = new[] { "WlanSetupWizard.exe", "BrWPrWiz.exe" }.FirstOrDefault(name => File.Exists(Path.Combine(exeDir, name)));
                if (exeName == null)
                {
                    return false;
                }
                if (EnvironmentInfo.IsWPP() || EnvironmentInfo.ShouldPromptDriverRankingChange())
                {
                    // WPP60x3以降ではBrWPrWiz.exeを起動しない
                    // driverのランキングが4以上(WPP60x3以降)の場合はBrWPrWiz.exeを起動しない
                    if (string.Equals("BrWPrWiz.exe", exeName, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }

            var exePath = Path.Combine(exeDir, exeName);
            try
            {
                // Existence is checked again for the final path. For the scanner file this is the
                // only existence check.
                return File.Exists(exePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ExportLogManager.WriteLog(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Takes the LangDat file name without its extension and removes every occurrence of lang.
        /// For example, a file named langabc.dat gives abc. A failure in the replace returns null,
        /// and callers then omit /Lang=.
        /// </summary>
        private string GetLanguageName()
        {
            string langName = null;
            string langDat = Path.GetFileNameWithoutExtension(MainViewModel.SelectedParam.datFilesInfo["LangDat"]);
            try
            {
                langName = langDat.Replace("lang", "");
            }
            catch
            {
                langName = null;
            }
            return langName;
        }

        /// <summary>
        /// Reads Lang/LangID from a config built from the current selection and converts it from
        /// hexadecimal to a decimal string, e.g. 1A becomes 26. Any parse failure returns null, and
        /// the caller then omits -lang=.
        /// </summary>
        private string GetLaunguageID()
        {
            string langId = null;
            SetupCommonLib.ConfigFileInfo configFileInfo = new SetupCommonLib.ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(MainViewModel.SelectedParam);
            try
            {
                langId = Convert.ToInt32(configFileInfo["Lang", "LangID"].ToString(), 16).ToString();
            }
            catch
            {
                langId = null;
            }
            return langId;
        }

        /// <summary>
        /// <para>スキャン更新用のコマンド</para>
        /// </summary>

        public DelegateCommand RefreshCommand
        {
            get
            {
                if (this._refreshCommand == null)
                {
                    // Refresh restarts the search through StartProcess and is disabled while the
                    // worker runs.
                    this._refreshCommand = new DelegateCommand(
                    () => { this.DeviceSearchRefresh(); },
                    () => { return this.CanRefresh(); }
                    );
                }

                return this._refreshCommand;
            }
        }

        /// <summary>
        /// <para>スキャン更新実行</para>
        /// </summary>

        private void DeviceSearchRefresh()
        {
            this.StartProcess();
        }

        /// <summary>
        /// <para>スキャン更新の入力チェック</para>
        /// </summary>
        /// <returns>True:押下可/False:押下不可</returns>

        private bool CanRefresh()
        {
            return !this._worker.IsBusy;
        }

        /// <summary>
        /// <para>IPアドレス入力ダイアログの起動用のコマンド</para>
        /// </summary>

        public DelegateCommand PortSearchCommand
        {
            get
            {
                if (this._portSearchCommand == null)
                {
                    this._portSearchCommand = new DelegateCommand(
                    () => { this.PortSearch(); },
                    () => { return this.CanPortSearch(); }
                    );
                }

                return this._portSearchCommand;
            }
        }

        /// <summary>
        /// <para>IPアドレス入力ダイアログの起動</para>
        /// </summary>

        private void PortSearch()
        {
            // ダイアログの表示
            this.IpAddress.IPSearchDialog();

            // IPアドレスがnullでなければ、デバイス検索を行う
            if (!string.IsNullOrEmpty(this.IpAddress.IPAddress))
            {
                // A non-empty address means Search was pressed in the dialog. The worker then
                // queries only that address and clears it afterwards.
                this.StartProcess();
            }
            else
            {
                // The dialog closed without Search, so the address is reset to null and the next
                // refresh enumerates normally.
                this.IpAddress.IPAddress = null;
            }
        }

        /// <summary>
        /// <para>IPアドレス入力ダイアログの起動入力チェック</para>
        /// </summary>
        /// <returns>True:押下可/False:押下不可</returns>

        private bool CanPortSearch()
        {
            return !this._worker.IsBusy;
        }

        /// <summary>
        /// <para>Web表示用のコマンド</para>
        /// </summary>

        public DelegateCommand ShowWebCommand
        {
            get
            {
                if (this._showWebCommand == null)
                {
                    // The button is enabled only when a device-search link exists for the current
                    // selection. ShowWeb asks for the URL again when run.
                    this._showWebCommand = new DelegateCommand(
                    () => { this.ShowWeb(); },
                    () => { return (!string.IsNullOrEmpty(SetupCommonLib.LinkInfo.GetDeviceSearchLinkUrl(MainViewModel.SelectedParam))); }
                    );
                }

                return this._showWebCommand;
            }
        }

        /// <summary>
        /// <para>Web表示</para>
        /// </summary>

        private void ShowWeb()
        {
            string url = SetupCommonLib.LinkInfo.GetDeviceSearchLinkUrl(MainViewModel.SelectedParam);
            if (!string.IsNullOrEmpty(url))
            {
                // Process.Start with a URL hands it to the system's default handler.
                Process.Start(url);
            }
        }

        /// <summary>
        /// <para>RotationBorderの表示設定用のプロパティ</para>
        /// </summary>

        public Visibility AnimationVisibility
        {
            get
            {
                return this._animationVisibility;
            }
            set
            {
                this._animationVisibility = value;
                this.RaisePropertyChanged("AnimationVisibility");
            }
        }

        /// <summary>
        /// <para>デバイスが見つからない時のテキストの表示設定用のプロパティ</para>
        /// </summary>

        public Visibility NoDeviceVisibility
        {
            get
            {
                return this._noDeviceVisibility;
            }
            set
            {
                this._noDeviceVisibility = value;
                this.RaisePropertyChanged("NoDeviceVisibility");
            }
        }

        /// <summary>
        /// <para>Web表示ボタンの表示設定用のプロパティ</para>
        /// </summary>

        public Visibility ToWebVisibility
        {
            get
            {
                return this._toWebVisibility;
            }
            set
            {
                this._toWebVisibility = value;
                this.RaisePropertyChanged("ToWebVisibility");
            }
        }

        /// <summary>
        /// <para>インデックス用のプロパティ</para>
        /// </summary>

        public int Index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
                this.RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// Runs the dispatcher until everything queued above Background priority, such as input and
        /// rendering, has been processed. A nested frame is pushed, and a Background-priority
        /// callback ends it, so PushFrame returns once the higher-priority work is done.
        /// </summary>
        private void DoEvent()
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperation oper = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback((param) => { ((DispatcherFrame)param).Continue = false; return null; }), frame);
            try
            {
                Dispatcher.PushFrame(frame);
            }
            catch { }

            // The pending callback is aborted if it has not run, so it does not stay queued.
            if (oper.Status != DispatcherOperationStatus.Completed)
            {
                oper.Abort();
            }
        }

        /// <summary>
        /// <para>WebTrakingのパラメータセット処理</para>
        /// </summary>
        /// <param name="devinfo">同期終了後のデバイス情報</param>
        private void SetWebTrackingParam(SearchDeviceLib.DeviceInfo devinfo)
        {
            WebTracking.GetInstance().SetWebTrackingPrameter(devinfo.modelName, devinfo.serialNumber);
        }
    }
}
