using System.Collections.Generic;
using System.IO;
using UiInfoLib;

namespace SetupCommonLib
{
    /// <summary>
    /// The installer's layered configuration: the series, model and language .dat files and the
    /// optional exception / Arm / Wpp files, read in the order they are added. A later file
    /// replaces the values of an earlier one when added with overwrite; a value found nowhere
    /// reads as an empty string.
    /// </summary>
    public class ConfigFileInfo
    {
        private static readonly string[] optionalDatKeys = { "ExceptionDat", "ArmDat", "WppDat", "ArmWppDat" };

        private readonly List<KeyValuePair<IniFile, bool>> files = new List<KeyValuePair<IniFile, bool>>();

        public void AddFileInfo(string path, bool overwrite)
        {
            files.Add(new KeyValuePair<IniFile, bool>(new IniFile(path), overwrite));
        }

        /// <summary>
        /// Adds the .dat files that the wizard chose so far: SeriesDat, ModelDat and LangDat (before
        /// the feature page only LangDat is chosen), then each optional file that is listed and
        /// present on disk.
        /// </summary>
        public void AddUiSelectedParameterInfo(UiSelectedParameter uiParam)
        {
            foreach (string key in new[] { "SeriesDat", "ModelDat", "LangDat" })
            {
                if (uiParam.datFilesInfo.ContainsKey(key))
                {
                    AddFileInfo(uiParam.datFilesInfo[key], true);
                }
            }
            foreach (string key in optionalDatKeys)
            {
                if (uiParam.datFilesInfo.ContainsKey(key) && File.Exists(uiParam.datFilesInfo[key]))
                {
                    AddFileInfo(uiParam.datFilesInfo[key], true);
                }
            }
        }

        /// <summary>The keys of a section in all the files, in the order the files first name them.</summary>
        public List<string> EnumKeys(string section)
        {
            HashSet<string> seen = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            List<string> keys = new List<string>();
            foreach (KeyValuePair<IniFile, bool> file in files)
            {
                foreach (string key in file.Key.EnumKeyValues(section).Keys)
                {
                    if (seen.Add(key))
                    {
                        keys.Add(key);
                    }
                }
            }
            return keys;
        }

        public string this[string section, string key]
        {
            get
            {
                string result = string.Empty;
                foreach (KeyValuePair<IniFile, bool> file in files)
                {
                    string value = file.Key[section, key];
                    if (!string.IsNullOrEmpty(value) && (file.Value || string.IsNullOrEmpty(result)))
                    {
                        result = value;
                    }
                }
                return result;
            }
        }
    }
}
