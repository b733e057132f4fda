/*
 * Runs the installer wizard. The constructor opens the install log, logs the access rules of the
 * vendor folders, picks the UI language from the current culture, reads InstUI.ini and
 * BolService.ini, adjusts TLS, then builds the page list and shows the first page. Static fields
 * hold state shared with the page view models: SelectedParam gathers choices,
 * SettingPathDictionary goes to every InitPage and ExitPage, and InstallableIF decides which pages
 * exist. Back and Next move by each page's step counts and keep going while the page they land on
 * reports itself not applicable. Finishing or cancelling raises RequestClose for the view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Net;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;

using InstUI.ExportLog;

using UiInfoLib;
using SearchDeviceLib;
using SetupCommonLib;

using System.Security.Cryptography;
using System.Threading;



namespace InstUI.ViewModel
{
    class MainViewModel : NotificationObject
    {
        //SNMPサイレントインストール フラグ
        public bool silent = false;

        #region サイレントインストール用変数

        /// <summary>
        /// SettingPath情報保持用Dictionary
        /// </summary>
        public static Dictionary<string, string> SettingPathDictionary;

        //サイレントインストール用情報
        public static SearchDeviceLib.DeviceInfo SilentDevice;    //選択機器（SSDP専用)
        public static string SilentLang;                          //選択言語
        /// <summary>
        /// Stays _NotSupported until GetSetting parses the Interface key. CreatePages compares it
        /// with _Usb and _Other to decide whether the interface page is built, so GetSetting must
        /// run first.
        /// </summary>
        public static int InstallableIF = (int)InterfaceCapability.InterfaceCapabilityUNavailableType._NotSupported;                  //InstUI.ini読み込み時にセットされる。NW未対応、USBのみ対応する場合は1。
        /// <summary>
        /// GetSetting overwrites this from the WlanOption key, or resets it to Normal when that key
        /// is empty.
        /// </summary>
        public static int WlanOption = (int)DriverStoreProvider.WifiType.Normal;                         // InstUI.iniのWlanOption値 

        #endregion

        /// 現在言語
        public static LangResourceProvider ResourceProvider;

        /// <summary>
        /// Assigned only through the CurrentPage setter, so step highlighting and InitPage run on
        /// every page change.
        /// </summary>
        private PageViewModelBase _currentPage;

        //選択された情報
        public static UiSelectedParameter SelectedParam = new UiSelectedParameter();

        private DelegateCommand _movePreviousCommand;
        private DelegateCommand _moveNextCommand;
        private DelegateCommand _cancelCommand;

        public event EventHandler RequestClose;

        public ObservableCollection<PageViewModelBase> Pages { get; set; }
        public ObservableCollection<Step> Steps { get; set; }

        /// <summary>
        /// The order of steps matters. The log must be initialized before FolderSecurityLog writes
        /// to it. GetSetting must fill InstallableIF before CreatePages, and the first CurrentPage
        /// assignment calls InitPage, which needs Pages and the settings to exist.
        /// </summary>
        public MainViewModel()
        {
            //インストーラーログファイル出力
            ExportLogManager.InitializeExportLogManager();
            // An empty entry and a banner mark where this session's output starts in the log.
            ExportLogManager.WriteLog("");
            ExportLogManager.WriteLog("**************** Debug Write Start ****************");
            ExportLogManager.WriteLog("    Copyright (C) 2014 ExampleVendor");
            ExportLogManager.WriteLog("***************************************************");

            string AppDataFolder;

            // common application data folder.
            AppDataFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            AppDataFolder = System.IO.Path.Combine(AppDataFolder, "ExampleVendor");
            // Folders that do not exist are skipped without a log entry, and any error while
            // reading access rules is logged rather than thrown.
            FolderSecurityLog(AppDataFolder);

            // BrLog まで
            FolderSecurityLog(System.IO.Path.Combine(AppDataFolder,"BrLog"));

            // Get program files vendor folder path.
            var PrgFilesFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "ExampleVendor");
            FolderSecurityLog(PrgFilesFolder);

            //UIで使用する言語を選択
            SelectedParam.langID = System.Threading.Thread.CurrentThread.CurrentCulture.LCID;

            // The application resource with this key must be a LangResourceProvider, or the as
            // cast gives null and ChangeCulture throws on the next line.
            ResourceProvider = Application.Current.Resources["ResourceProvider"] as LangResourceProvider;
            ResourceProvider.ChangeCulture(SelectedParam.langID);

            //Setting.ini 読み込み処理
            GetSetting();

            //サポートOSを判別し、SecurityProtocolを変更する。
            SetSecurityProtocol();

            // BolService.ini is optional here; when it is missing, subscriptionServerConfig keeps
            // whatever value it already had.
            GetBolServiceSetting();

            //ユーザー選択情報初期化
            SelectedParam.featureSelected = new List<string>();
            // These selections are created empty after the settings are read and before the pages
            // exist, so the first InitPage starts with nothing chosen.
            SelectedParam.datFilesInfo = new Dictionary<string, string>();
 
            //CurrentPageの内部で使用するので、こちらを先に初期化
            CreatePages();
            // Pages[0] is the language page. The setter highlights its step and calls its
            // InitPage.
            CurrentPage = Pages[0];

        }

        /// <summary>
        /// Clears the page list and drops the static ResourceProvider when this instance is
        /// finalized. Because the field is static, the provider reference is gone for every reader.
        /// </summary>
        ~MainViewModel()
        {
            if (Pages != null)
            {
                Pages.Clear();
            }
            if (ResourceProvider != null)
            {
                ResourceProvider = null;
            }
        }

        #region サイレントインストール
        /// <summary>
        /// Each SettingFolder value is joined to the assembly folder. Path.Combine returns a rooted
        /// value unchanged.
        /// </summary>
        public void GetSetting()
        {
            // get executable assembly folder
            var assemblyFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string strIniFilePath = System.IO.Path.Combine(assemblyFolder, InConstants.INSTUI_INI);

            //Setting.iniファイル存在チェック
            if (File.Exists(strIniFilePath))
            {
                //設定値を格納するdictionary
                SettingPathDictionary = new Dictionary<string, string>();

                IniFile structIniFile = new IniFile(strIniFilePath);
                Dictionary<string, string> dicSetting;

                // ＜SettingFolderセクション＞
                // Gets the list of keys in the setting folder.
                dicSetting = structIniFile.EnumKeyValues(InConstants.SECTION_SETTINGFOLDER);

                // KeyEnumで取得したkeyの数分繰り返し処理を行う
                foreach (string strKey in dicSetting.Keys)
                {
                    // Example: with the assembly in C:\Setup, a SettingFolder entry whose value is
                    // Data maps its key to C:\Setup\Data.
                    SettingPathDictionary.Add(strKey, Path.Combine(assemblyFolder, dicSetting[strKey]));
                }


                // ＜SETTINGセクション＞
                // 対応Interfaceの取得
                if (!structIniFile[InConstants.SECTION_SETTING, InConstants.KEY_INTERFACE].Equals(String.Empty))
                {
                    // int.Parse throws FormatException on a non-numeric value. The parsed value is
                    // also passed to SetMopriaSupport.
                    InstallableIF = int.Parse(
                        structIniFile[InConstants.SECTION_SETTING, InConstants.KEY_INTERFACE]);

                    SelectedParam.SetMopriaSupport(InstallableIF);
                }
                else
                {
                    // A missing Interface value only shows a message box. Setup continues with
                    // InstallableIF still at _NotSupported.
                    MessageBox.Show("GetKeyError(Interface)");
                }

                // ＜AdditionalSoft＞セクション
                //追加ソフト情報 オプションソフトウェアのインストーラ名を格納するリストを生成
                SelectedParam.addSoftware = new List<string>();

                //dicSettingにはkey名にインストーラ名が、valueには0（非インストール）、1（インストール）がセットされてくる
                dicSetting = structIniFile.EnumKeyValues(InConstants.SECTION_ADDSOFT);

                // Only keys whose value is exactly "1" (case-insensitive) are queued. If the
                // section has entries but none are "1", the list stays empty. The two default
                // installer names are added only when the section has no entries at all.
                if (dicSetting.Count != 0)
                {
                    foreach (string key in dicSetting.Keys)
                    {
                        if (String.Equals("1", dicSetting[key], StringComparison.OrdinalIgnoreCase))
                        {
                            SelectedParam.addSoftware.Add(key);
                        }
                    }
                }
                else
                {
                    //ini内記述が何もなかった場合デフォルトで、PaperPortとPage Managerをinstする。
                    SelectedParam.addSoftware.Add("PaperPort14");
                    SelectedParam.addSoftware.Add("PageManager9");
                }

                // ＜SETTINGセクション＞
                // WLAN option未指定(= 0)設定
                if (!structIniFile[InConstants.SECTION_SETTING, InConstants.WLAN_OPTION].Equals(String.Empty))
                {
                    // Throws FormatException on a non-numeric WlanOption value.
                    WlanOption = int.Parse(
                        structIniFile[InConstants.SECTION_SETTING, InConstants.WLAN_OPTION]);
                }
                else
                {
                    WlanOption = (int)DriverStoreProvider.WifiType.Normal;
                }
            }
            else
            {
                // Raised before SettingPathDictionary is created, so nothing from the file is
                // applied.
                throw new System.IO.FileNotFoundException();
            }
        }

        /// <summary>
        /// Reads ServerConfig from BolService.ini next to the assembly. A missing file or an empty
        /// value leaves subscriptionServerConfig unchanged, and a non-numeric value throws
        /// FormatException.
        /// </summary>
        private void GetBolServiceSetting()
        {
            var assemblyFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string strIniFilePath = System.IO.Path.Combine(assemblyFolder, InConstants.BOLSERVICE_INI);

            //BolService.iniファイル存在チェック
            if (File.Exists(strIniFilePath))
            {
                IniFile structIniFile = new IniFile(strIniFilePath);

                // ＜BolServiceセクション＞
                // Online ServiceのサーバConfig種別を取得
                if (!structIniFile[InConstants.SECTION_BOLSERVICE, InConstants.KEY_SERVERCONFIG].Equals(String.Empty))
                {
                    var ret = int.Parse(
                        structIniFile[InConstants.SECTION_BOLSERVICE, InConstants.KEY_SERVERCONFIG]);

                    SelectedParam.subscriptionServerConfig = ret;
                }

            }
        }
        #endregion サイレントインストール

        /// <summary>
        /// Several pages share one Step, so moving between pages of the same step turns it off and
        /// then straight back on.
        /// </summary>
        public PageViewModelBase CurrentPage
        {
            get
            {
                return _currentPage;
            }
            // Old step: white text, zero background opacity, normal weight. New step: dark grey
            // text, full opacity, bold. NextButtonContent is raised too, because its label depends
            // on the new index.
            private set
            {
                //もし現在のページがnullではなかったら
                if (CurrentPage != null)
                {
                    //現在のページを白、透明にセットする
                    CurrentPage.step.SetColor(System.Windows.Media.Colors.White, 0);
                    CurrentPage.step.TextWeight = System.Windows.FontWeights.Normal;
                }
                _currentPage = value;

                //次に移るページを黒、不透明にセットする
                CurrentPage.step.SetColor(System.Windows.Media.Color.FromArgb(255, 64, 64, 64), 1);
                CurrentPage.step.TextWeight = System.Windows.FontWeights.Bold;
 
                CurrentPage.InitPage(SettingPathDictionary);

                RaisePropertyChanged("CurrentPage");
                RaisePropertyChanged("NextButtonContent");
            }
        }
        
        /// <summary>
        /// Recomputed with IndexOf on every read. Returns -1 while CurrentPage is not in Pages.
        /// </summary>
        public int CurrentPageIndex
        {
            get
            {
                return Pages.IndexOf(CurrentPage);
            }
        }

        /// <summary>
        /// Example: with all 12 pages built, index 11 shows FINISH and every other index shows
        /// NEXT. Without the interface page there are 11 pages, so index 10 shows FINISH.
        /// </summary>
        public string NextButtonContent
        {
            get
            {
                if (CurrentPageIndex == Pages.Count - 1)
                {
                    return ResourceProvider.GetResource()[ResourceID.FINISH];
                }
                else
                {
                    return ResourceProvider.GetResource()[ResourceID.NEXT];
                }
            }
        }
        
        /// <summary>
        /// Created once and cached. WPF re-checks CanMoveToPreviousPage whenever CommandManager
        /// suggests a requery.
        /// </summary>
        public DelegateCommand MovePreviousCommand
        {
            get
            {
                if (_movePreviousCommand == null)
                {
                    _movePreviousCommand = new DelegateCommand(() 
                            => MoveToPreviousPage()
                         , () => CanMoveToPreviousPage
                    );
                }

                return _movePreviousCommand;
            }
        }

        /// <summary>
        /// Back is allowed only past the first page, when the page agrees, and when the
        /// installation page is not directly behind it, counting across hidden pages.
        /// </summary>
        private bool CanMoveToPreviousPage
        {
            get
            {
                return 0 < CurrentPageIndex &&
                    CurrentPage.CanPrevious() &&
                    CanCancelInstalledFirstPage( CurrentPageIndex );
            }
        }

        /// <summary>
        /// Jumps back PreviousStepCount pages and recurses while the landing page is not
        /// applicable. Example: from index 5 with a step count of 1, if page 4 is hidden, it ends
        /// on page 3. InitPage runs in the setter and again here, so the landing page is
        /// initialized twice.
        /// </summary>
        private void MoveToPreviousPage()
        {
            CurrentPage = Pages[CurrentPageIndex - CurrentPage.PreviousStepCount];

            if(!CurrentPage.VisibilityJudge(SelectedParam))
            {
                // The next page is not applicable.
                MoveToPreviousPage(); 
            }
            CurrentPage.InitPage(SettingPathDictionary);
            ExportLogManager.WriteLog("<<<<< pressed the [BACK] button. <<<<<");
        }

        /// <summary>
        /// Looks only at the page just before index. If that is the installation page, it returns
        /// false, whether or not that page is visible. If it is hidden, the check moves one further
        /// back; otherwise it returns true. Example with 12 pages: at index 8, page 7 is the
        /// installation page, so the result is false. At index 9 with page 8 hidden, the result is
        /// also false.
        /// </summary>
        private bool CanCancelInstalledFirstPage( int index )
        {
            bool ret = true;

            if (0 < index)
            {
                if (Pages[index - 1] is RunInstallationViewModel)
                {
                    ret = false;
                }
                else if (!Pages[index - 1].VisibilityJudge(SelectedParam))
                {
                    ret = CanCancelInstalledFirstPage(index - 1);
                }
            }

            return ret;
        }

        /// <summary>
        /// Created once and cached; enablement follows CanNext of whatever page is current.
        /// </summary>
        public DelegateCommand MoveNextCommand
        {
            get
            {
                if (_moveNextCommand == null)
                {
                    _moveNextCommand = new DelegateCommand(() 
                        => MoveToNextPage(), () => CanMoveToNextPage);
                }

                return _moveNextCommand;
            }
        }

        private bool CanMoveToNextPage
        {
            get{
                return CurrentPage.CanNext();
            }
        }

        /// <summary>
        /// Example: with 12 pages at index 11 and NextStepCount 1, 11 &lt; 11 fails, so Next acts
        /// as Finish and closes. ExitPage runs before any move, so selections it records are seen
        /// by VisibilityChange and VisibilityJudge. When the recursion skips a hidden page, that
        /// page's ExitPage runs too.
        /// </summary>
        private void MoveToNextPage()
        {
            if (CurrentPageIndex < Pages.Count - CurrentPage.NextStepCount)
            {
                CurrentPage.ExitPage(SettingPathDictionary);

                // Leaving the installation page makes every page recompute its visibility from
                // what was selected and installed.
                if (CurrentPage is RunInstallationViewModel)
                {
                    for (int i = 0; i < Pages.Count; i++)
                    {
                        Pages[i].VisibilityChange(SelectedParam);
                    }
                }

                // When CanNavigateNext returns false, CurrentPage stays where it is. If that page
                // is still visible, the user remains on it.
                if (CurrentPage.CanNavigateNext())
                {
                    CurrentPage = Pages[CurrentPageIndex + CurrentPage.NextStepCount];
                }

                if(!CurrentPage.VisibilityJudge(SelectedParam))
                {
                    // The next page is not applicable.
                    MoveToNextPage(); 
                }
            }
            else
            {
                OnRequestClose();
            }
        }
        
        /// <summary>
        /// Created once and cached; Cancel is enabled only while the current page's CanCancel
        /// returns true.
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(() 
                            => Cancel(), () => CanCancelPage);
                }

                return _cancelCommand;
            }
        }

        private bool CanCancelPage
        {
            get
            {
                return CurrentPage.CanCancel();
            }
        }

        private void Cancel()
        {
            OnRequestClose();
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnRequestClose()
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The list order is the navigation order. Each Step is one left-menu entry shared by one
        /// or more pages. Every page constructor starts the page Visible, which counts toward its
        /// Step, so a step stays shown while any of its pages is visible.
        /// </summary>
        private void CreatePages()
        {
            List<Step> steps = new List<Step>();
            List<PageViewModelBase> pages = new List<PageViewModelBase>();

            //言語選択
            Step stepLang = new Step(ResourceID.STEP_LANGSELECT);
            steps.Add(stepLang);
            LanguageSelectViewModel vmLanguage = new LanguageSelectViewModel(stepLang);
            pages.Add(vmLanguage);

            //使用許諾契約
            Step stepLicense = new Step(ResourceID.STEP_LICENSE);
            steps.Add(stepLicense);
            LicenseAgreementViewModel vmLicense = new LicenseAgreementViewModel(stepLicense);
            pages.Add(vmLicense);

            //機器選択
            Step stepConnect = new Step(ResourceID.STEP_CONNECT);
            steps.Add(stepConnect);

            {
                //機器接続方法の選択
                //対応OSをINIファイルから読み取り、UI画面のVisibilityを変更する
                if (InstallableIF == (int)InterfaceCapability.InterfaceCapabilityUNavailableType._Usb ||
                    InstallableIF == (int)InterfaceCapability.InterfaceCapabilityUNavailableType._Other)
                {
                    // USBのみサポートするモデルの場合は、InterfaceSelectをスキップし、
                    // Usbを選択する
                    SelectedParam.Interface = (int)UiConstants.UiInterfaceSelectedType._Usb;
                }
                else
                {
                    // UD,WNWモデルおよびALLモデルは、InterfaceSelectを表示させる。
                    InterfaceSelectViewModel vmIF = new InterfaceSelectViewModel(stepConnect);
                    // Built only when InstallableIF is neither _Usb nor _Other. For those two
                    // values, USB is preset instead and every later page sits one index lower.
                    pages.Add(vmIF);
                }
                {
                    // These are always built and share the connect step with the interface page.
                    DriverStoreViewModel vmDriverStore = new DriverStoreViewModel(stepConnect);
                    pages.Add(vmDriverStore);
                    DeviceConnectViewModel vmConnect = new DeviceConnectViewModel(stepConnect);
                    pages.Add(vmConnect);
                }

                //機器選択
                Step stepDevice = new Step(ResourceID.STEP_DEVICESELECT);
                steps.Add(stepDevice);
                // Device and feature selection share one step entry.
                DeviceSelectViewModel vmSelect = new DeviceSelectViewModel(stepDevice);
                pages.Add(vmSelect);
                FeatureSelectViewModel vmFeature = new FeatureSelectViewModel(stepDevice);
                pages.Add(vmFeature);
            }

            //インストール
            Step stepInstall = new Step(ResourceID.STEP_INSTALL);
            steps.Add(stepInstall);
            // Once the user is past this page, Back cannot return across it, and leaving it
            // triggers VisibilityChange on every page.
            RunInstallationViewModel vmRunInstall = new RunInstallationViewModel(stepInstall);
            pages.Add(vmRunInstall);

            //その他ソフト
            Step stepAddSoft = new Step(ResourceID.STEP_ADDSOFT);
            steps.Add(stepAddSoft);
            AdditionalSoftwareViewModel vmAddSoft = new AdditionalSoftwareViewModel(stepAddSoft);
            pages.Add(vmAddSoft);

            //その他オプション
            Step stepOption = new Step(ResourceID.STEP_OPTION);
            steps.Add(stepOption);
            // Both option pages share one step entry.
            CutPrintGuideViewModel vmCutPrint = new CutPrintGuideViewModel(stepOption);
            pages.Add(vmCutPrint);
            LaunchSettingViewModel vmLaunchSetting = new LaunchSettingViewModel(stepOption);

            pages.Add(vmLaunchSetting);

            //完了
            Step stepComp = new Step(ResourceID.STEP_COMPLETE);
            steps.Add(stepComp);
            // The last page, so Next shows the finish label here.
            CompletedInstallationViewModel vmComp = new CompletedInstallationViewModel(stepComp);
            pages.Add(vmComp);


            // ページ情報
            Pages = new ObservableCollection<PageViewModelBase>(pages);
            
            //ステップ情報（左メニュー）
            Steps = new ObservableCollection<Step>(steps);
        }

        //フォルダのアクセス権をログに出力する。
        private void FolderSecurityLog(string path)
        {
            // Logs a header line, then one line per rule, explicit and inherited, as type,
            // account, rights and inherited flag (for example
            // Allow,BUILTIN\Administrators,FullControl,True), then a blank line.
            try
            {
                if (Directory.Exists(path))
                {
                    ExportLogManager.WriteLog("FoloderSecurityLog : " + path);

                    DirectorySecurity security = Directory.GetAccessControl(path);
                    foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(NTAccount)))
                    {
                        ExportLogManager.WriteLog(rule.AccessControlType + "," +
                            (rule.IdentityReference as NTAccount).Value + "," +
                            rule.FileSystemRights.ToString() + "," +
                            rule.IsInherited.ToString());
                    }
                    ExportLogManager.WriteLog("");
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as missing read permission, is written to the log instead of
                // being thrown.
                ExportLogManager.WriteLog(ex.ToString());
            }
        }

        //サポートOSを判別し、SecurityProtocolを変更する。
        private void SetSecurityProtocol()
        {
            // Only versions below 6.2 are changed (for example 6.1 qualifies); newer systems keep
            // the default. If an assignment throws, it retries with fewer protocols, down to TLS
            // 1.0 alone.
            Version version = Environment.OSVersion.Version;
            //win8未満の場合TLS1.1とTLS1.2を有効にする
            if (version.Major < 6 || (version.Major == 6 && version.Minor < 2))
            {
                try
                {
                    ServicePointManager.SecurityProtocol = 
                        SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }
                catch
                {
                    try
                    {
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11;
                    }
                    catch
                    {
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                    }
                }
            }
        }

        /// <summary>
        /// File, section and key names for the ini files, plus the .dat extension and its wildcard
        /// pattern.
        /// </summary>
        public static class InConstants
        {
            /* Software configuration file name */
            public const string INSTUI_INI = "InstUI.ini";  

            /* Online Service configuration file name */
            public const string BOLSERVICE_INI = "BolService.ini"; 

            /* InstUI.ini secssion name */
            public const string SECTION_SETTINGFOLDER = "SettingFolder";
            public const string SECTION_SETTING = "Setting";
            public const string SECTION_ADDSOFT = "AdditionalSoft";
            public const string SECTION_BOLSERVICE = "BolService";

            /* InstUI.ini key name */
            public const string KEY_INTERFACE = "Interface";
            public const string WLAN_OPTION = "WlanOption";
            public const string KEY_LANGUAGE = "lang";
            public const string KEY_MODEL = "model";
            public const string KEY_SERIES = "series";
            public const string KEY_EXCEPTION = "exception";
            public const string KEY_LICENSE = "license";

            /* BolService.ini key name */
            public const string KEY_SERVERCONFIG = "ServerConfig";

            /* *.dat extention */
            public const string SETTINGFILE_EXTENTION = ".dat";

            /* Enumerate setting file arg */
            public const string ENUMRATE_SETTINGFILE_ARG = "*" + SETTINGFILE_EXTENTION;
        }
    }
}
