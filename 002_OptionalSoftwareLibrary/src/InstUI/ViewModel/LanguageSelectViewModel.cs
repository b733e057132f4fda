/*
 * Lists the languages found as .dat files under the lang folder, preselects one, and applies the
 * choice. InitPage reads each file's Lang section into langList, sorted by display name, and picks
 * a default through SetIndex. ExitPage stores the chosen LangID and file in
 * MainViewModel.SelectedParam and switches the resource culture. SilentPage matches a given
 * language name instead of user input and then runs ExitPage, so it needs InitPage to have filled
 * langList first.
 */
using System; 
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using UiInfoLib;
using SetupCommonLib;
using System.Globalization;
using InstUI.ExportLog;

namespace InstUI.ViewModel
{
    class LanguageSelectViewModel : PageViewModelBase
    {
        public ObservableCollection<LanguageInfo> langList { get; set; }

        protected int _selectIndex;
        /// <summary>
        /// Describes one language file: its display name, two hex IDs parsed from the file, and the
        /// file's path. Id is what gets applied, and IdEx is what default selection compares
        /// against.
        /// </summary>
        public class LanguageInfo
        {
            private string _name;
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public int Id { get; set; }
            public int IdEx { get; set; }
            public string DatName { get; set; }
        }

        public LanguageSelectViewModel(Step step) : base(step)
        {
        }

        public override void InitPage(Dictionary<string, string> SettingPath)
        {
            ExportLogManager.WriteLog(">>>>> Language Select Page >>>>>");

            // Without a lang path the list is not built.
            if (SettingPath.ContainsKey("lang"))
            {
                string[] datFiles = Directory.GetFiles(SettingPath["lang"], "*.dat", SearchOption.AllDirectories);
                List<LanguageInfo> list = new List<LanguageInfo>();
                foreach (var DatItem in datFiles)
                {
                    IniFile ini = new IniFile(DatItem);
                    // LangID and LangIDEx are hexadecimal, and an optional 0x prefix is accepted,
                    // so "0x0409" parses to 1033. Text that is not hex throws out of InitPage.
                    list.Add(new LanguageInfo() { Name = ini["Lang", "DisplayLangName"], 
                                                  Id = Convert.ToInt32(ini["Lang", "LangID"].ToString(), 16),
                                                  IdEx = Convert.ToInt32(ini["Lang", "LangIDEx"].ToString(), 16),
                                                  DatName = DatItem });

                }
                // The list is ordered by display name with culture-sensitive comparison, so
                // SelectIndex refers to this sorted order.
                list.Sort((lang1, lang2) => string.Compare(lang1.Name, lang2.Name));
                langList = new ObservableCollection<LanguageInfo>(list);
                SelectIndex = SetIndex(list);
              
            }
        }

        public override void ExitPage(Dictionary<string, string> SettingPath)
        {
            MainViewModel.SelectedParam.langID = LangID;
            // The stored LangDat path is what SetIndex reuses on a later visit and what the
            // licence page reads.
            MainViewModel.ResourceProvider.ChangeCulture(LangID);
            MainViewModel.SelectedParam.datFilesInfo["LangDat"] = string.Empty;
            MainViewModel.SelectedParam.datFilesInfo["LangDat"] = DatName;
            // The ID is logged as four lower-case hex digits, so 1033 appears as 0x0409.
            ExportLogManager.WriteLog("      Select Language : 0x" + LangID.ToString("x4"));
        }
        public override void SilentPage(Dictionary<string, string> settingPath)
        {
            List<LanguageInfo> list = new List<LanguageInfo>(this.langList);
            // The name is compared case-insensitively with each file's LangName key, rereading
            // every file; with no match, the index set by InitPage stays.
            if (!string.IsNullOrEmpty(MainViewModel.SilentLang))
            {
                int silentIndex = list.FindIndex(lang =>
                {
                    IniFile ini = new IniFile(lang.DatName);
                    return ini["Lang", "LangName"].Equals(MainViewModel.SilentLang, StringComparison.OrdinalIgnoreCase);
                });
                if (silentIndex != -1)
                {
                    this.SelectIndex = silentIndex;
                }
            }
            ExitPage(settingPath);
        }
        /// <summary>
        /// Chooses the default in this order: the previously chosen LangDat file's LangIDEx, then
        /// langID matched exactly, then its primary language, then a listed regional variant of
        /// that primary language, and finally the first entry.
        /// </summary>
        private int SetIndex(List<LanguageInfo> list)
        {
            int index = 0;
            if (MainViewModel.SelectedParam.datFilesInfo.ContainsKey("LangDat"))
            {
                IniFile ini = new IniFile(MainViewModel.SelectedParam.datFilesInfo["LangDat"]);
                int langid = Convert.ToInt32(ini["Lang", "LangIDEx"].ToString(), 16);
                index = list.FindIndex(lang => lang.IdEx == langid);
            }
            else
            {
                index = list.FindIndex(lang => lang.IdEx == MainViewModel.SelectedParam.langID);
                if (index == -1)
                {
                    // An invalid langID falls back to culture 1033.
                    CultureInfo tempCulture = CultureInfo.GetCultureInfo(1033);
                    try
                    {
                        tempCulture = CultureInfo.GetCultureInfo(MainViewModel.SelectedParam.langID);
                    }
                    catch
                    {
                        tempCulture = CultureInfo.GetCultureInfo(1033);
                    }
                    // LCID & 1023 keeps the low ten bits, the primary language, so 3084 (0xC0C)
                    // gives 12.
                    index = list.FindIndex(lang => lang.IdEx == (tempCulture.LCID & 1023));
                    if (index == -1)
                    {
                        CultureInfo EngCulture = new CultureInfo(2057);
                        CultureInfo FreCulture = new CultureInfo(1036);
                        CultureInfo PorCulture = new CultureInfo(2070);
                        CultureInfo ChnCulture = new CultureInfo(1028);
                        CultureInfo AruCulture = new CultureInfo(14337);
                        CultureInfo HrvCulture = new CultureInfo(1050);
                        // Primary languages with several variants map to one preferred LCID: 3084
                        // masks to 12, which equals 1036 masked, so IdEx 1036 is sought. Any other
                        // primary language looks for 2057.
                        if ((tempCulture.LCID & 1023) == (EngCulture.LCID & 1023))
                        {
                            index = list.FindIndex(lang => lang.IdEx == EngCulture.LCID);
                        }
                        else if ((tempCulture.LCID & 1023) == (FreCulture.LCID & 1023))
                        {
                            index = list.FindIndex(lang => lang.IdEx == FreCulture.LCID);
                        }
                        else if ((tempCulture.LCID & 1023) == (PorCulture.LCID & 1023))
                        {
                            index = list.FindIndex(lang => lang.IdEx == PorCulture.LCID);
                        }
                        else if ((tempCulture.LCID & 1023) == (ChnCulture.LCID & 1023))
                        {
                            index = list.FindIndex(lang => lang.IdEx == ChnCulture.LCID);
                        }
                        else if ((tempCulture.LCID & 1023) == (AruCulture.LCID & 1023))
                        {
                            index = list.FindIndex(lang => lang.IdEx == AruCulture.LCID);
                        }
                        else if ((tempCulture.LCID & 1023) == (HrvCulture.LCID & 1023))
                        {
                            index = list.FindIndex(lang => lang.IdEx == HrvCulture.LCID);
                        }
                        else
                        {
                            index = list.FindIndex(lang => lang.IdEx == EngCulture.LCID);
                        }
                    }
                }
            }
            // If no stage finds a match, the first sorted entry is selected.
            if (index == -1)
            {
                index = 0;
            }
            return index;
        }
        /// <summary>
        /// The index is set without a change notice.
        /// </summary>
        public int SelectIndex
        {
            get { return _selectIndex; }
            set 
            {  
                _selectIndex = value;
            }
        }

        /// <summary>
        /// LangID reads langList at SelectIndex, so it needs a built, non-empty list.
        /// </summary>
        public int LangID
        {
            get
            {
                return langList[SelectIndex].Id;
            }
        }
        public string DatName
        {
            get
            {
                return langList[SelectIndex].DatName;
            }
        }
    }
}
