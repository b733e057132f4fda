/*
 * Builds a dictionary of interface strings for one language from INI-style files whose section
 * names are language IDs in decimal. GetResource picks a section, falling back from the exact
 * LangID to its primary-language part and then to 0x409, and stores the chosen ID back in LangID.
 * Entries from the additional file only fill keys the main file lacks. ChangeCulture refreshes the
 * ObjectDataProvider stored under the application resource key GetResource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SetupCommonLib;
using MIB;
using System.Reflection;
using InstUI.ExportLog;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.ServiceProcess;

namespace InstUI
{
    public class LangResourceProvider
    {
        public IniFile LangDat;
        public IniFile AdditionalLangDat;
        public Int32 LangID = 0x0409;

        public LangResourceProvider()
        {
            this.LangDat = new IniFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resource.dat"));
            this.AdditionalLangDat = new IniFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AdditionalResource.dat"));
            this.LangID = 0x0409;
        }

        public LangResourceProvider(string resouceFile, int langID, string addresourceFile)
        {
            this.LangDat = new IniFile(resouceFile);
            // A null or empty addresourceFile leaves AdditionalLangDat null, and GetResource then
            // skips the merge.
            if (!string.IsNullOrEmpty(addresourceFile))
            {
                this.AdditionalLangDat = new IniFile(addresourceFile);
            }
            this.LangID = langID;
        }

        public Dictionary<string, string> GetResource()
        {
            Dictionary<string, string> idList = new Dictionary<string, string>();

            List<string> iniSectionList = LangDat.EnumSections();
            // With no section list, no matching is done: LangID is reset to 0x409 (1033) and that
            // section is read.
            if (iniSectionList == null)
            {
                LangID = 0x409;
            }
            else if (iniSectionList.FindAll(delegate(string id)
            {
                if (id.Equals(String.Empty))
                {
                    return false;
                }
                // Section names are parsed as integers, so a non-empty, non-numeric section name
                // makes int.Parse throw out of GetResource.
                if (int.Parse(id) == LangID)
                {
                    return true;
                }
                return false;
            }).Count == 0)
            {
                // GetCultureInfo throws for an unknown ID, and the catch then uses 1033. Masking
                // the LCID with 0x3ff keeps its primary-language bits: 0x0C0C (3084) gives 0x0C,
                // so section 12 is tried. If that section is absent too, LangID becomes 0x409.
                CultureInfo tempCulture = CultureInfo.GetCultureInfo(1033);
                try
                {
                    tempCulture = System.Globalization.CultureInfo.GetCultureInfo(LangID);
                }
                catch
                {
                    tempCulture = System.Globalization.CultureInfo.GetCultureInfo(1033);
                }
                if (iniSectionList.FindAll(delegate(string id)
                {
                    if (id.Equals(String.Empty))
                    {
                        return false;
                    }
                    if (int.Parse(id) == (tempCulture.LCID & 0x3ff))
                    {
                        return true;
                    }
                    return false;
                }).Count == 0)
                {
                    LangID = 0x409;
                }
                else
                {
                    LangID = (tempCulture.LCID & 0x3ff);
                }
            }

            if (LangID.ToString() != String.Empty)
            {
                // LangID now holds the resolved ID, so later calls and ChangeCulture compare
                // against it rather than the ID first requested.
                Dictionary<string, string> iniList = LangDat.EnumKeyValues(LangID.ToString());

                foreach (string key in iniList.Keys)
                {
                    // Two-character backslash-n sequences in the file become real line breaks.
                    idList.Add(key, iniList[key].Replace("\\n", "\n"));
                }

                if (AdditionalLangDat != null)
                {
                    Dictionary<string, string> additionalIniList = AdditionalLangDat.EnumKeyValues(LangID.ToString());
                    foreach (string key in additionalIniList.Keys)
                    {
                        if (!idList.ContainsKey(key))
                        {
                            idList.Add(key, additionalIniList[key].Replace("\\n", "\n"));
                        }
                    }
                }
            }
            return idList;
        }

        public string GetResource(string id)
        {
            // Rebuilds the whole dictionary from the files on every call. An id that is not found
            // is returned unchanged as its own text.
            Dictionary<string, string> idList = GetResource();

            if (idList.ContainsKey(id))
            {
                return idList[id];
            }
            else
            {
                return id;
            }
        }

        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                // Cache ObjectDataProvider so we don't recreate
                if (provider == null &&
                    Application.Current != null)
                {
                    // FindResource throws if no resource has the key GetResource. While
                    // Application.Current is null, the property returns null and retries the
                    // lookup on the next access.
                    provider = (ObjectDataProvider)Application.Current.FindResource("GetResource");
                }
                return provider;
            }
        }
        private static ObjectDataProvider provider = null;

        public void ChangeCulture(int newLangID)
        {
            // Refresh runs only when the ID actually changes, and it re-queries the provider so
            // bindings to it update.
            if (this.LangID != newLangID)
            {
                this.LangID = newLangID;
                ResourceProvider.Refresh();
            }
        }
    }
}
