using System;
using System.Linq;
using UiInfoLib;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using SetupCommonLib;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// Common presentation logic.
    /// </summary>
    public class LaunchCommon
    {
        #region Public method

        /// <summary>
        /// Get Configration data
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <param name="section">Section(INI)</param>
        /// <param name="key">key(INI)</param>
        /// <returns>Configration data</returns>
        public static string GetConfigFileData(UiSelectedParameter uiParam, string section, string key)
        {
            // A new config object is built for each lookup, so repeated calls reread with the
            // current parameters.
            var configFileInfo = new SetupCommonLib.ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);

            return configFileInfo[section, key];
        }

        /// <summary>
        /// Auto running as user
        /// </summary>
        /// <param name="filePath">Process file path</param>
        /// <returns>Process launch result.</returns>
        public static bool AutoRunAsUser(string filePath)
        {
            bool result = false;

            string path = Path.Combine(
                          Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                          "SupportModules", "Stsmon", "BrLaunchSmUserMode.exe");
            // Both the user-mode launcher and the target must exist, otherwise false.
            if ((File.Exists(path)) && (File.Exists(filePath)))
            {
                // Uses the launcher under Stsmon, not the BrLaunchUserMode one used by the
                // overload that takes arguments.
                result = ProcessRun(path, filePath);
            }

            return result;
        }

        /// <summary>
        /// Auto running as user
        /// </summary>
        /// <param name="filePath">Process file path</param>
        /// <param name="cmd"></param>
        /// <returns>Process launch result.</returns>
        public static bool AutoRunAsUser(string filePath, string cmd)
        {
            bool result = false;

            string path = Path.Combine(
                Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                "SupportModules", "BrLaunchUserMode", "BrLaunchUserMode.exe");
            if ((File.Exists(path)) && (File.Exists(filePath)))
            {
                // double pathString
                result = ProcessRun(path, "\"" + filePath + "\"" + " " + cmd, false);
            }

            return result;
        }

        /// <summary>
        /// Function to run the given process as usermode process
        /// </summary>
        /// <param name="filePath">Process file path</param>
        /// <param name="commandLine">Command line</param>
        /// <param name="quoteCheck"></param>
        /// <returns>Process launch result.</returns>
        public static bool ProcessRun(string filePath, string commandLine = null, bool quoteCheck = true)
        {
            // True means the process started; the call never waits for it to exit.
            bool result = false;

            // quotation handling
            if (!string.IsNullOrEmpty(commandLine) & quoteCheck)
            {
                // Only adds a quote at each end that lacks one, e.g. a b becomes "a b"; inner
                // quotes are left unchanged.
                if (!commandLine.StartsWith("\""))
                {
                    commandLine = "\"" + commandLine;
                }
                if (!commandLine.EndsWith("\""))
                {
                    commandLine += "\"";
                }
            }

            Process process = null;
            try
            {
                // Check commandLine
                if (string.IsNullOrEmpty(commandLine))
                {
                    // without commandLine
                    process = Process.Start(filePath);
                }
                else
                {
                    // with commandLine
                    process = Process.Start(filePath, commandLine);
                }


                result = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                if (process != null)
                {
                    // Close releases this handle only; the started process keeps running.
                    process.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Process run from url
        /// </summary>
        /// <param name="url">The url to open</param>
        /// <returns>Process launch result.</returns>
        public static bool ProcessRunUrl(string url)
        {
            bool result = false;

            int ieVer = IEInfomation.InternetExplorerMajorVersion;
            // 0 is read as IE version unknown or not present and takes the shell launch path;
            // versions 1 to 9 use the registered browser command instead.
            if (ieVer > 9 || ieVer == 0)
            {
                // IE10 and ranking is an effective mode
                result = ProcessRun(url);
            }
            else
            {
                // Compatibility mode.
                result = OpenUrl(url);
            }

            return result;
        }
        #endregion

        #region Private method
        /// <summary>
        /// OpenUrl
        /// </summary>
        /// <param name="targetUrl">URL</param>
        /// <returns>result</returns>
        public static bool OpenUrl(string targetUrl)
        {
            bool result = false;
            Process activeIEProcess = null;

            try
            {
                ProcessStartInfo ps = new ProcessStartInfo();

                // Get the open command
                using (Microsoft.Win32.RegistryKey registryKey =
                    Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command"))
                {
                    // Throws if the key or its default value is missing; the catch turns that into
                    // false.
                    string command = registryKey.GetValue(String.Empty).ToString();
                    // "C:\Program Files\Internet Explorer\IEXPLORE.EXE" -- "%1"
                    if (command.StartsWith("\""))
                    {
                        // Get the first "quot" location
                        int iExeEndIndex = command.IndexOf("\"", 1);
                        // Takes the text between the first two quotes as the executable path.
                        ps.FileName = command.Substring(1, iExeEndIndex - 1);
                    }
                    else
                    {
                        String[] splitCommand = command.Split(' ');
                        // Unquoted commands are split at the first space, so an unquoted path that
                        // contains spaces is cut short.
                        ps.FileName = splitCommand[0];
                    }
                }

                // Working directory
                ps.WorkingDirectory = Path.GetDirectoryName(ps.FileName);
                // URL
                ps.Arguments = targetUrl;

                // Be fine to set FALSE
                ps.UseShellExecute = false;

                // Launches target
                activeIEProcess = Process.Start(ps);

                result = true;
            }
            catch
            {
            }
            finally
            {
                if (activeIEProcess != null)
                {
                    activeIEProcess.Close();
                }
            }

            return result;
        }

        #endregion
    }
}
