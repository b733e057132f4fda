/*
 * The whole file is loaded into case-insensitive nested dictionaries when the object is built, and
 * every later read comes from memory, so changes made on disk afterwards are not seen. Lines are
 * trimmed, blank lines and lines starting with ; are skipped, and key=value lines before the first
 * section header are dropped. A write updates the copy in memory and then rewrites the entire file
 * from it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SetupCommonLib
{
    /// <summary>
    /// Reads an INI-style file ([section] lines and key=value lines). Section and key names are
    /// compared ignoring case; a missing file, section or key reads as an empty string. Setting a
    /// value writes the file at once, creating it when needed.
    /// </summary>
    public class IniFile
    {
        private readonly Dictionary<string, Dictionary<string, string>> sections
            = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        private readonly string filePath;

        public IniFile(string path)
        {
            filePath = path;
            // With no file, no sections are loaded, but filePath is still kept so a later write
            // through the setter creates the file at that path.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }

            Dictionary<string, string> current = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    // A section header that appears twice reuses the first dictionary, so the keys
                    // of both blocks are merged under one section.
                    if (!sections.TryGetValue(name, out current))
                    {
                        current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        sections.Add(name, current);
                    }
                    continue;
                }

                int separator = line.IndexOf('=');
                // separator > 0 skips lines with no '=' and lines that start with '=', which would
                // give an empty key; "Name=A=B" gives key Name and value "A=B".
                if (current != null && separator > 0)
                {
                    // The first entry of a key wins, as with GetPrivateProfileString.
                    string key = line.Substring(0, separator).Trim();
                    if (!current.ContainsKey(key))
                    {
                        current.Add(key, line.Substring(separator + 1).Trim());
                    }
                }
            }
        }

        public string this[string section, string key]
        {
            get
            {
                Dictionary<string, string> values;
                string value;
                if (sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
                {
                    return value;
                }
                return string.Empty;
            }
            set
            {
                Dictionary<string, string> values;
                if (!sections.TryGetValue(section, out values))
                {
                    values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    sections.Add(section, values);
                }
                // A null value is stored as empty, the same as a missing key reads.
                values[key] = value ?? string.Empty;

                // The file is rebuilt only from the dictionaries, so comment and blank lines read
                // earlier are not written back, and values come out trimmed.
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, Dictionary<string, string>> entry in sections)
                {
                    lines.Add("[" + entry.Key + "]");
                    foreach (KeyValuePair<string, string> pair in entry.Value)
                    {
                        lines.Add(pair.Key + "=" + pair.Value);
                    }
                }
                File.WriteAllLines(filePath, lines);
            }
        }

        public List<string> EnumSections()
        {
            return new List<string>(sections.Keys);
        }

        public Dictionary<string, string> EnumKeyValues(string section)
        {
            Dictionary<string, string> values;
            // A copy is returned, so a caller that changes it leaves the loaded values and the
            // file untouched.
            return sections.TryGetValue(section, out values)
                ? new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }
    }
}
