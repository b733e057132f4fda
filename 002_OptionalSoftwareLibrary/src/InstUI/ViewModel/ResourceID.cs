/*
 * Holds, as static readonly strings, the keys used to look up localized text for each installer
 * page, grouped by the page named in each group's summary. Field names and key strings differ in
 * places, so callers should go through the field rather than retype the text. Because the fields
 * are static readonly rather than const, the values are read at run time and cannot serve as case
 * labels or attribute arguments.
 */
namespace InstUI.ViewModel
{
    /// <summary>
    /// The class has no state or methods. RunInstallationViewModel indexes the resource set from
    /// MainViewModel.ResourceProvider.GetResource() with MAIN_STR_TITLE and MSG_ERR_INSTALL from
    /// here.
    /// </summary>
    public static class ResourceID
    {
        /// <summary>リソース名 共通言語(MainWindow)</summary>
        public static readonly string MAIN_STR_TITLE = "MAIN_STR_TITLE";
        /// <summary>
        /// The button key strings keep the MAIN_BTN_ prefix, but the field names drop it.
        /// </summary>
        public static readonly string NEXT = "MAIN_BTN_NEXT";
        public static readonly string BACK = "MAIN_BTN_BACK";
        public static readonly string CANCEL = "MAIN_BTN_CANCEL";
        public static readonly string FINISH = "MAIN_BTN_FINISH";

        /// <summary>リソース名 StepList(MainWindow)</summary>
        public static readonly string STEP_LANGSELECT = "STEP_LANGSELECT";
        public static readonly string STEP_LICENSE = "STEP_LICENSE";
        public static readonly string STEP_CONNECT = "STEP_CONNECT";
        public static readonly string STEP_DEVICESELECT = "STEP_DEVICESELECT";
        public static readonly string STEP_INSTALL = "STEP_INSTALL";
        public static readonly string STEP_ADDSOFT = "STEP_ADDSOFT";
        public static readonly string STEP_OPTION = "STEP_OPTION";
        public static readonly string STEP_COMPLETE = "STEP_COMPLETE";

        /// <summary>リソース名 言語選択(LanguageSelect.xaml)</summary>
        public static readonly string LANGSELECT_STR_TOP = "LANGSELECT_STR_TOP";
        public static readonly string LANGSELECT_STR_MAIN = "LANGSELECT_STR_MAIN";
        public static readonly string LANGSELECT_STR_SELECT = "LANGSELECT_STR_SELECT";

        /// <summary>リソース名 使用許諾契約内容(LicenseAgreement.xaml)</summary>
        public static readonly string LICENSE_STR_TOP = "LICENSE_STR_TOP";
        public static readonly string LICENSE_CHK_AGREE = "LICENSE_CHK_AGREE=";

        /// <summary>リソース名 接続IF選択(ConnectSelect.xaml)</summary>
        public static readonly string CONNECT_STR_TOP_IF = "CONNECT_STR_TOP_PAGE1";
        public static readonly string CONNECT_RDO_WLAN = "CONNECT_RDO_WLAN";
        public static readonly string CONNECT_RDO_WLAN_OPTION = "CONNECT_RDO_WLAN_OPTION";
        public static readonly string CONNECT_RDO_LAN = "CONNECT_RDO_LAN";
        public static readonly string CONNECT_RDO_LOCAL = "CONNECT_RDO_LOCAL";
        /// <summary>
        /// The notes key sits beside the four radio keys, including a separate WLAN option key.
        /// </summary>
        public static readonly string CONNECT_TXT_NOTES = "CONNECT_TXT_NOTES";

        public static readonly string CONNECT_STR_TOP_LAN = "CONNECT_STR_TOP_PAGE2_LAN";
        public static readonly string CONNECT_STR_TOP_LOCAL = "CONNECT_STR_TOP_PAGE2_LOCAL";

        /// <summary>リソース名 対象機器選択(DeviceSelect.xaml)</summary>
        public static readonly string DEVICESELECT_STR_TOP = "DEVICESELECT_STR_TOP";
        /// <summary>
        /// There is one column key each for model, node, IP address, MAC address, USB port and
        /// serial.
        /// </summary>
        public static readonly string DEVICESELECT_VIEW_COLUMN_MODEL = "DEVICESELECT_VIEW_COLUMN_MODEL";
        public static readonly string DEVICESELECT_VIEW_COLUMN_NODE = "DEVICESELECT_VIEW_COLUMN_NODE";
        public static readonly string DEVICESELECT_VIEW_COLUMN_IPADDRESS = "DEVICESELECT_VIEW_COLUMN_IPADDRESS";
        public static readonly string DEVICESELECT_VIEW_COLUMN_MACADDRESS = "DEVICESELECT_VIEW_COLUMN_MACADDRESS";
        public static readonly string DEVICESELECT_VIEW_COLUMN_USBPORT = "DEVICESELECT_VIEW_COLUMN_USBPORT";
        public static readonly string DEVICESELECT_VIEW_COLUMN_SERIAL = "DEVICESELECT_VIEW_COLUMN_SERIAL";
        public static readonly string DEVICESELECT_BTN_WLANSETUP = "DEVICESELECT_BTN_WLANSETUP";
        public static readonly string DEVICESELECT_BTN_IPSEARCH = "DEVICESELECT_BTN_IPSEARCH";
        public static readonly string DEVICESELECT_BTN_REFRESH = "DEVICESELECT_BTN_REFRESH";
        /// <summary>
        /// Besides the single no-device message, the explanatory text has one key per connection
        /// type: WLAN, LAN and local.
        /// </summary>
        public static readonly string DEVICESELECT_MSG_NODEVICE = "DEVICESELECT_MSG_NODEVICE";
        public static readonly string DEVICESELECT_TXT_NODEVICE_WLAN = "DEVICESELECT_TXT_NODEVICE_WLAN";
        public static readonly string DEVICESELECT_TXT_NODEVICE_LAN = "DEVICESELECT_TXT_NODEVICE_LAN";
        public static readonly string DEVICESELECT_TXT_NODEVICE_LOCAL = "DEVICESELECT_TXT_NODEVICE_LOCAL";
        /// <summary>
        /// The message and its link text are separate keys, so each is localized on its own.
        /// </summary>
        public static readonly string DEVICESELECT_MSG_WEB = "DEVICESELECT_MSG_WEB";
        public static readonly string DEVICESELECT_MSG_LINK = "DEVICESELECT_MSG_LINK";

        /// <summary>リソース名 IP検索(IPSearchWindow.xaml)</summary>
        public static readonly string IPSEARCH_STR_TOP = "IPSEARCH_STR_TOP";
        public static readonly string IPSEARCH_BTN_SEARCH = "IPSEARCH_BTN_SEARCH";

        /// <summary>リソース名 ソフトウェアインストール(InstallSoftware.xaml)</summary>
        public static readonly string INSTALL_STR_TOP_PAGE1 = "INSTALL_STR_TOP_PAGE1";
        /// <summary>
        /// The model and interface keys are followed by one key per interface type: USB, LAN, WLAN
        /// and LPT.
        /// </summary>
        public static readonly string INSTALL_MSG_MODEL = "INSTALL_MSG_MODEL";
        public static readonly string INSTALL_MSG_IF = "INSTALL_MSG_IF";
        public static readonly string INSTALL_MSG_USB = "INSTALL_MSG_USB";
        public static readonly string INSTALL_MSG_LAN = "INSTALL_MSG_LAN";
        public static readonly string INSTALL_MSG_WLAN = "INSTALL_MSG_WLAN";
        public static readonly string INSTALL_MSG_LPT = "INSTALL_MSG_LPT";
        public static readonly string INSTALL_RDO_STANDARD = "INSTALL_RDO_STANDARD";
        public static readonly string INSTALL_RDO_CUSTOM = "INSTALL_RDO_CUSTOM";
        /// <summary>
        /// Each CHK_ key below has a matching TXT_ key later in this group, except the two IPS
        /// check keys, which share INSTALL_TXT_IPS; INSTALL_TXT_DEFAULT has no check key.
        /// </summary>
        public static readonly string INSTALL_CHK_PRTDRV = "INSTALL_CHK_PRTDRV";
        public static readonly string INSTALL_CHK_SCNDRV = "INSTALL_CHK_SCNDRV";
        public static readonly string INSTALL_CHK_PSDRV = "INSTALL_CHK_PSDRV";
        public static readonly string INSTALL_CHK_CC4 = "INSTALL_CHK_CC4";
        public static readonly string INSTALL_CHK_STSMON = "INSTALL_CHK_STSMON";
        public static readonly string INSTALL_CHK_STSMON_DS = "INSTALL_CHK_STSMON_DS";
        public static readonly string INSTALL_CHK_RSP = "INSTALL_CHK_RSP";
        public static readonly string INSTALL_CHK_FAXRX = "INSTALL_CHK_FAXRX";
        public static readonly string INSTALL_CHK_FAXTX = "INSTALL_CHK_FAXTX";
        public static readonly string INSTALL_CHK_STSIND = "INSTALL_CHK_STSIND";
        public static readonly string INSTALL_CHK_BRHELP = "INSTALL_CHK_BRHELP";
        public static readonly string INSTALL_CHK_LABELER = "INSTALL_CHK_LABELER";
        public static readonly string INSTALL_CHK_IPS_WITH_SC = "INSTALL_CHK_IPS_WITH_SC";
        public static readonly string INSTALL_CHK_IPS_WITHOUT_SC = "INSTALL_CHK_IPS_WITHOUT_SC";
        public static readonly string INSTALL_CHK_SOFTWAREUPDATE = "INSTALL_CHK_SOFTWAREUPDATE";
        public static readonly string INSTALL_CHK_USERGUIDE = "INSTALL_CHK_USERGUIDE";
        public static readonly string INSTALL_TXT_DEFAULT = "INSTALL_TXT_DEFAULT";

        public static readonly string INSTALL_TXT_PRTDRV = "INSTALL_TXT_PRTDRV";
        public static readonly string INSTALL_TXT_SCNDRV = "INSTALL_TXT_SCNDRV";
        public static readonly string INSTALL_TXT_PSDRV = "INSTALL_TXT_PSDRV";
        public static readonly string INSTALL_TXT_CC4 = "INSTALL_TXT_CC4";
        public static readonly string INSTALL_TXT_STSMON = "INSTALL_TXT_STSMON";
        public static readonly string INSTALL_TXT_STSMON_DS = "INSTALL_TXT_STSMON_DS";
        public static readonly string INSTALL_TXT_RSP = "INSTALL_TXT_RSP";
        public static readonly string INSTALL_TXT_FAXRX = "INSTALL_TXT_FAXRX";
        public static readonly string INSTALL_TXT_FAXTX = "INSTALL_TXT_FAXTX";
        public static readonly string INSTALL_TXT_STSIND = "INSTALL_TXT_STSIND";
        public static readonly string INSTALL_TXT_BRHELP = "INSTALL_TXT_BRHELP";
        public static readonly string INSTALL_TXT_LABELER = "INSTALL_TXT_LABELER";
        public static readonly string INSTALL_TXT_IPS = "INSTALL_TXT_IPS";
        public static readonly string INSTALL_TXT_SOFTWAREUPDATE = "INSTALL_TXT_SOFTWAREUPDATE";
        public static readonly string INSTALL_TXT_USERGUIDE = "INSTALL_TXT_USERGUIDE";
        /// <summary>
        /// The second-page heading closes the group, separate from the first-page heading at its
        /// start.
        /// </summary>
        public static readonly string INSTALL_STR_TOP_PAGE2 = "INSTALL_STR_TOP_PAGE2";

        /// <summary>リソース名 追加ソフトウェア(AdditionalSoftware.xaml)</summary>
        public static readonly string ADDSOFT_STR_TOP = "ADDSOFT_STR_TOP";
        /// <summary>
        /// Each product in this group has a name key and a matching _DESC key; ADDSOFT_BTN_INSTALL
        /// is the only button key.
        /// </summary>
        public static readonly string ADDSOFT_STR_PM = "ADDSOFT_STR_PM";
        public static readonly string ADDSOFT_STR_PM_DESC = "ADDSOFT_STR_PM_DESC";
        public static readonly string ADDSOFT_STR_PP = "ADDSOFT_STR_PP";
        public static readonly string ADDSOFT_STR_PP_DESC = "ADDSOFT_STR_PP_DESC";
        public static readonly string ADDSOFT_STR_FR_SPRINT = "ADDSOFT_STR_FR_SPRINT";
        public static readonly string ADDSOFT_STR_FR_SPRINT_DESC = "ADDSOFT_STR_FR_SPRINT_DESC";
        public static readonly string ADDSOFT_STR_FR_PRO = "ADDSOFT_STR_FR_PRO";
        public static readonly string ADDSOFT_STR_FR_PRO_DESC = "ADDSOFT_STR_FR_PRO_DESC";
        public static readonly string ADDSOFT_STR_PDF = "ADDSOFT_STR_PDF";
        public static readonly string ADDSOFT_STR_PDF_DESC = "ADDSOFT_STR_PDF_DESC";
        public static readonly string ADDSOFT_STR_YMFE4 = "ADDSOFT_STR_YMFE4";
        public static readonly string ADDSOFT_STR_YMFE4_DESC = "ADDSOFT_STR_YMFE4_DESC";
        public static readonly string ADDSOFT_STR_POWERPDF = "ADDSOFT_STR_POWERPDF";
        public static readonly string ADDSOFT_STR_POWERPDF_DESC = "ADDSOFT_STR_POWERPDF_DESC";
        public static readonly string ADDSOFT_STR_BIZCARD6 = "ADDSOFT_STR_BIZCARD6";
        public static readonly string ADDSOFT_STR_BIZCARD6_DESC = "ADDSOFT_STR_BIZCARD6_DESC";
        public static readonly string ADDSOFT_STR_IMAGEFOLIO = "ADDSOFT_STR_IMAGEFOLIO";
        public static readonly string ADDSOFT_STR_IMAGEFOLIO_DESC = "ADDSOFT_STR_IMAGEFOLIO_DESC";
        public static readonly string ADDSOFT_BTN_INSTALL = "ADDSOFT_BTN_INSTALL";

        /// <summary>リソース名 追加オプション(AdditionalSoftware.xaml)</summary>
        public static readonly string OPTION_STR_TOP = "OPTION_STR_TOP";
        /// <summary>
        /// Each option has a CHK_ key and a STR_ key.
        /// </summary>
        public static readonly string OPTION_CHK_OMNIJOIN = "OPTION_CHK_OMNIJOIN";
        public static readonly string OPTION_STR_OMNIJOIN = "OPTION_STR_OMNIJOIN";
        public static readonly string OPTION_CHK_DIAGNOSIS = "OPTION_CHK_DIAGNOSIS";
        public static readonly string OPTION_STR_DIAGNOSIS = "OPTION_STR_DIAGNOSIS";
        /// <summary>
        /// The ENABLE and DISABLE texts are separate keys, not one text with a placeholder.
        /// </summary>
        public static readonly string OPTION_MSG_BOC_ENABLE = "OPTION_MSG_BOC_ENABLE";
        public static readonly string OPTION_MSG_BOC_DISABLE = "OPTION_MSG_BOC_DISABLE";

        /// <summary>リソース名 完了(Complete.xaml)</summary>
        public static readonly string COMPLETE_STR_TOP = "COMPLETE_STR_TOP";
        /// <summary>
        /// REGIST, TPP and UG come as BTN_/STR_ pairs, IPS and UTILITIES have STR_ and _DESC keys,
        /// and MOBILE_SETUP has a button key only.
        /// </summary>
        public static readonly string COMPLETE_BTN_REGIST = "COMPLETE_BTN_REGIST";
        public static readonly string COMPLETE_STR_REGIST = "COMPLETE_STR_REGIST";
        public static readonly string COMPLETE_BTN_TPP = "COMPLETE_BTN_TPP";
        public static readonly string COMPLETE_STR_TPP = "COMPLETE_STR_TPP";
        public static readonly string COMPLETE_BTN_UG = "COMPLETE_BTN_UG";
        public static readonly string COMPLETE_STR_UG = "COMPLETE_STR_UG";
        public static readonly string COMPLETE_STR_IPS = "COMPLETE_STR_IPS";
        public static readonly string COMPLETE_BTN_MOBILE_SETUP = "COMPLETE_BTN_MOBILE_SETUP";
        public static readonly string COMPLETE_STR_UTILITIES = "COMPLETE_STR_UTILITIES";

        public static readonly string COMPLETE_STR_IPS_DESC = "COMPLETE_STR_IPS_DESC";
        public static readonly string COMPLETE_STR_UTILITIES_DESC = "COMPLETE_STR_UTILITIES_DESC";
        public static readonly string COMPLETE_STR_FINISH = "COMPLETE_STR_FINISH";

        /// <summary>リソース名 画面検査ツール用 追加開始(MainWindow/Complete.xaml)</summary>
        public static readonly string PAGE_COMPLETE = "CompletedInstallation";
        public static readonly string PAGE_ADDITIONAL = "AdditionalSoftware";
        public static readonly string PAGE_DEVICE_CONNECT = "DeviceConnect";
        public static readonly string PAGE_DEVICE_SEARCH = "DeviceSearch";
        public static readonly string PAGE_DEVICE_SELECT = "DeviceSelect";
        /// <summary>
        /// The DeviceSelect_ values use a TXT2 segment for header, local, LAN and WLAN, while
        /// DEVICE_SELECT_TXT_LINK maps to DeviceSelect_LINK without it.
        /// </summary>
        public static readonly string DEVICE_SELECT_HEADER = "DeviceSelect_TXT2_HEADER";
        public static readonly string DEVICE_SELECT_TXT_LOCAL = "DeviceSelect_TXT2_LOCAL";
        public static readonly string DEVICE_SELECT_TXT_LAN = "DeviceSelect_TXT2_LAN";
        public static readonly string DEVICE_SELECT_TXT_WLAN = "DeviceSelect_TXT2_WLAN";
        public static readonly string DEVICE_SELECT_TXT_LINK = "DeviceSelect_LINK";
        public static readonly string PAGE_FEATURE_SELECT = "FeatureSelect";
        public static readonly string PAGE_INTERFACE_SELECT = "InterfaceSelect";
        public static readonly string PAGE_LANGUAGE_SELECT = "LanguageSelect";
        public static readonly string PAGE_LICENSE_AGREEMENT = "LicenseAgreement";
        public static readonly string PAGE_RUN_INSTALLATION = "RunInstallation";

        /// <summary>リソース名 カットプリントガイド(CutPrintGuideView.xaml)</summary>
        public static readonly string CUTPRINT_STR_TOP = "CUTPRINT_STR_TOP";
        /// <summary>
        /// Also the name of the desktop shortcut that the install process creates for the guide.
        /// </summary>
        public static readonly string CUTPRINT_STR_LINK = "CUTPRINT_STR_LINK";

        /// <summary>
        /// Error text of a failed install; the complete page shows it instead of the finish text.
        /// </summary>
        public static readonly string MSG_ERR_INSTALL = "MSG_ERR_INSTALL";
    }
}
