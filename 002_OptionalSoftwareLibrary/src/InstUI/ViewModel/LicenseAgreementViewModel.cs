/*
 * Backs the licence page. InitPage loads the licence text chosen by the language file picked
 * earlier, the user must tick Agree before Next is enabled, and a command opens the open-source
 * licence dialog. LicenseViewModel holds one expandable licence panel's title, text and
 * visibility, and LicenseExpandChange shows only the panel whose title matches the expanded
 * header.
 */
using InstUI.ExportLog;
using InstUI.Service;
using InstUI.SetupCommonLibrary;
using SetupCommonLib;
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace InstUI.ViewModel
{
    class LicenseAgreementViewModel : PageViewModelBase
    {
        private bool _agree;
        private bool _cautionNoteVisibility;
        public LicenseAgreementViewModel(Step step) : base(step)
        {
            // Three panels are created, but InitPage fills only LicenseAgreement.
            LicenseAgreement = new LicenseViewModel();
            FirewallDetect = new LicenseViewModel();
            Statusmonitor = new LicenseViewModel();
        }
        public LicenseViewModel LicenseAgreement { get; set; }
        public LicenseViewModel FirewallDetect { get; set; }
        public LicenseViewModel Statusmonitor { get; set; }

        public override void InitPage(System.Collections.Generic.Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> License Agreement Page >>>>>");

            LicenseAgreement.LicenseTitle = "LicenseAgreement";

            try
            {
                // LangDat is the path stored by the language page's ExitPage; a missing key throws
                // and is caught below.
                IniFile langDat = new IniFile(MainViewModel.SelectedParam.datFilesInfo["LangDat"]);
                string licensePath;

                // An exact "0x0409" LangID uses a fixed USA licence path; other languages name
                // their file under the license key, relative to the executable's folder.
                if (langDat["Lang", "LangID"].Equals("0x0409"))
                {
                    licensePath = @"license\usa\license.txt";
                }
                else
                {
                    licensePath = langDat["Lang", "license"];
                }

                string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string lpath = Path.Combine(filePath, licensePath);
                // File.ReadAllText detects the encoding from a byte-order mark and otherwise reads
                // the file as UTF-8.
                LicenseAgreement.LicenseString = File.ReadAllText(lpath);
            }
            catch
            {
                // Any failure, such as a missing key or file, leaves the panel empty instead of
                // stopping the page.
                LicenseAgreement.LicenseString = "";
            }

            // The agreement panel is opened on every visit, whether or not the text loaded.
            LicenseAgreement.LicenseVisibility = Visibility.Visible;

            // The caution note appears when GetSendInfomationDefault returns false.
            CautionNoteVisibility = !GeoInfoService.GetSendInfomationDefault();
        }

        public override void ExitPage(System.Collections.Generic.Dictionary<string, string> settingPath)
        {

        }

        /// <summary>
        /// Each of the three panels is shown when its title equals the expanded header and
        /// collapsed otherwise.
        /// </summary>
        public void LicenseExpandChange(string ExpanderHeader)
        {
            if (!string.Equals(LicenseAgreement.LicenseTitle, ExpanderHeader))
            {
                LicenseAgreement.LicenseVisibility = Visibility.Collapsed;
            }
            else
            {
                LicenseAgreement.LicenseVisibility = Visibility.Visible;
            }
            if (!string.Equals(FirewallDetect.LicenseTitle, ExpanderHeader))
            {
                FirewallDetect.LicenseVisibility = Visibility.Collapsed;
            }
            else
            {
                FirewallDetect.LicenseVisibility = Visibility.Visible;
            }
            if (!string.Equals(Statusmonitor.LicenseTitle, ExpanderHeader))
            {
                Statusmonitor.LicenseVisibility = Visibility.Collapsed;
            }
            else
            {
                Statusmonitor.LicenseVisibility = Visibility.Visible;
            }
        }

        public bool Agree
        {
            get { return _agree; }
            set 
            { 
                _agree = value;
                this.RaisePropertyChanged("Agree");
            }
        }

        /// <summary>
        /// Next stays disabled until Agree is true.
        /// </summary>
        public override bool CanNext()
        {
            return Agree;
        }

        public bool CautionNoteVisibility
        {
            get { return _cautionNoteVisibility;  }
            set
            {
                // Raises the notice only when the value changes.
                if (value != _cautionNoteVisibility)
                {
                    _cautionNoteVisibility = value;
                    this.RaisePropertyChanged("CautionNoteVisibility");
                }
            }
        }

        private DelegateCommand ossLinkCommand;
        public DelegateCommand OssLinkCommand
        {
            get
            {
                // The command is created once on first read, and each run opens a new dialog.
                return (ossLinkCommand = ossLinkCommand ?? new DelegateCommand(() =>
                {
                    OSSLicenseDialogService service = new OSSLicenseDialogService();
                    service.Show();
                }));
            }
        }         

    }
    /// <summary>
    /// Holds the data for one licence panel, which starts collapsed until a caller sets
    /// LicenseVisibility.
    /// </summary>
    public class LicenseViewModel : NotificationObject
    {
        private string _licenseTitle;
        private string _licenseString;
        private Visibility _licenseVisibility = Visibility.Collapsed;
        public string LicenseTitle
        {
            get { return _licenseTitle; }
            set
            {
                _licenseTitle = value;
                this.RaisePropertyChanged("LicenseTitle");
            }
        }
        public string LicenseString
        {
            get { return _licenseString; }
            set
            {
                _licenseString = value;
                this.RaisePropertyChanged("LicenseString");
            }
        }
        public Visibility LicenseVisibility
        {
            get { return _licenseVisibility; }
            set
            {
                _licenseVisibility = value;
                this.RaisePropertyChanged("LicenseVisibility");
            }
        }
    }
}
