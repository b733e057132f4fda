/*
 * Backs the page after the installation that offers the additional software listed in the
 * AdditionalSoft section of InstUI.ini (SelectedParam.addSoftware). Each entry shows a title and
 * description found by its name and starts its own installer, setup.exe in a folder named after
 * the entry under AdditionalSoft beside the assembly. With no entries the page is collapsed and
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;
using InstUI.ExportLog;
using OptionalSoftwareLibrary;

namespace InstUI.ViewModel
{
    class AdditionalSoftwareViewModel : PageViewModelBase
    {
        /// <summary>
        /// Name prefix of an entry, then its title and description keys. Example: PaperPort14 takes
        /// ADDSOFT_STR_PP. An entry matching no prefix shows its own name.
        /// </summary>
        private static readonly string[,] _resourceIDs =
        {
            { "PaperPort", ResourceID.ADDSOFT_STR_PP, ResourceID.ADDSOFT_STR_PP_DESC },
            { "PageManager", ResourceID.ADDSOFT_STR_PM, ResourceID.ADDSOFT_STR_PM_DESC },
            { "PowerPDF", ResourceID.ADDSOFT_STR_POWERPDF, ResourceID.ADDSOFT_STR_POWERPDF_DESC },
            { "BizCard", ResourceID.ADDSOFT_STR_BIZCARD6, ResourceID.ADDSOFT_STR_BIZCARD6_DESC },
            { "ImageFolio", ResourceID.ADDSOFT_STR_IMAGEFOLIO, ResourceID.ADDSOFT_STR_IMAGEFOLIO_DESC },
        };

        private string _text;
        private string _installText;

        public AdditionalSoftwareViewModel(Step step)
            : base(step)
        {
            // InstUI.ini has been read before the pages are built, so the list is known here.
            if (MainViewModel.SelectedParam.addSoftware == null || MainViewModel.SelectedParam.addSoftware.Count == 0)
            {
                this.Visibility = Visibility.Collapsed;
            }
            // Like the other pages after the installation, the window is left through Finish.
            _bCloseEnable = false;
            SoftwareList = new ObservableCollection<AdditionalSoftware>();
        }

        public ObservableCollection<AdditionalSoftware> SoftwareList { get; set; }

        public override void InitPage(Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Additional Software Page >>>>>");

            Text = MainViewModel.ResourceProvider.GetResource(ResourceID.ADDSOFT_STR_TOP);
            InstallText = MainViewModel.ResourceProvider.GetResource(ResourceID.ADDSOFT_BTN_INSTALL);

            string folder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AdditionalSoft");
            SoftwareList.Clear();
            foreach (string name in MainViewModel.SelectedParam.addSoftware)
            {
                string title = name;
                string description = string.Empty;
                for (int i = 0; i < _resourceIDs.GetLength(0); i++)
                {
                    if (name.StartsWith(_resourceIDs[i, 0], StringComparison.OrdinalIgnoreCase))
                    {
                        title = MainViewModel.ResourceProvider.GetResource(_resourceIDs[i, 1]);
                        description = MainViewModel.ResourceProvider.GetResource(_resourceIDs[i, 2]);
                        break;
                    }
                }
                SoftwareList.Add(new AdditionalSoftware(name, title, description, Path.Combine(folder, name, "setup.exe")));
            }
        }

        /// <summary>
        /// Cancel is not offered once the installation has run.
        /// </summary>
        public override bool CanCancel()
        {
            return false;
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                RaisePropertyChanged("Text");
            }
        }

        public string InstallText
        {
            get { return _installText; }
            set
            {
                _installText = value;
                RaisePropertyChanged("InstallText");
            }
        }

        /// <summary>
        /// One offered entry. Install is enabled while its installer file exists and starts it
        /// without waiting for it.
        /// </summary>
        public class AdditionalSoftware
        {
            private string _installerPath;

            public AdditionalSoftware(string name, string title, string description, string installerPath)
            {
                Name = name;
                Title = title;
                Description = description;
                _installerPath = installerPath;
                InstallCommand = new DelegateCommand(Install, () => File.Exists(_installerPath));
            }

            public string Name { get; private set; }
            public string Title { get; private set; }
            public string Description { get; private set; }
            public DelegateCommand InstallCommand { get; private set; }

            private void Install()
            {
                ExportLogManager.WriteLog("      Additional Software : " + Name + " " + LaunchCommon.ProcessRun(_installerPath));
            }
        }
    }
}
