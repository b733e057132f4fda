/*
 * Shared launch helpers for the optional software classes. Config lookups build a fresh
 * ConfigFileInfo from the UI selection on each call. The two AutoRunAsUser overloads start a
 * target through different bundled helper executables, and both end in ProcessRun, which starts a
 * process, closes its handle and reports whether starting threw. ProcessRunUrl opens URLs either
 * through the shell or through the browser command read from the registry, chosen by the reported
 * browser version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using InstUI.ExportLog;
using SetupCommonLib;
using UiInfoLib;
using Microsoft.Win32;

namespace OptionalSoftwareLibrary
{
    public class LaunchCommon
    {
        /// <summary>
        /// 設定ファイルからの情報を返す
        /// </summary>
        /// <param name="uiParam"></param>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetConfigFileData(UiSelectedParameter uiParam, string section, string key)
        {
            // A new ConfigFileInfo is filled on every call, so repeated lookups repeat that work
            // and reflect the current selection.
            ConfigFileInfo configFileInfo = new ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);
            return configFileInfo[section, key];
        }

        /// <summary>
        /// ファイルをユーザーモードで起動する
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool AutoRunAsUser(string filePath)
        {
            bool result = false;

            // The helper in SupportModules\Stsmon receives the target path as its whole command
            // line, and ProcessRun wraps it in quotes, e.g. C:\A B\x.exe becomes "C:\A B\x.exe".
            string brLaunchSmUserModeFilePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "SupportModules", "Stsmon", "BrLaunchSmUserMode.exe");

            // Both the helper and the target must exist; otherwise false is returned without
            // starting anything.
            if (File.Exists(brLaunchSmUserModeFilePath) && File.Exists(filePath))
            {
                result = LaunchCommon.ProcessRun(brLaunchSmUserModeFilePath, filePath);
            }

            return result;
        }

        /// <summary>
        /// ファイルをユーザーモードで起動する
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool AutoRunAsUser(string filePath, string cmd)
        {
            bool result = false;

            string brLaunchUserModeFilePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "SupportModules", "BrLaunchUserMode", "BrLaunchUserMode.exe");

            if (File.Exists(brLaunchUserModeFilePath) && File.Exists(filePath))
            {
                // This overload uses a different helper and passes the quoted path followed by cmd
                // with quoteCheck false; a null cmd leaves the quoted path with a trailing space.
                result = LaunchCommon.ProcessRun(brLaunchUserModeFilePath, "\"" + filePath + "\" " + cmd, false);
            }

            return result;
        }

        /// <summary>
        /// ファイルを呼び出し元のアカウントで起動する
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool ProcessRun(string filePath, string commandLine = null, bool quoteCheck = true)
        {
            bool result = false;

            // With quoteCheck true a missing leading or trailing quote is added: abc becomes
            // "abc", and abc" also becomes "abc". Both operands of & are evaluated, which has no
            // effect for two bools.
            if (!string.IsNullOrEmpty(commandLine) & quoteCheck)
            {
                if (!commandLine.StartsWith("\""))
                {
                    commandLine = "\"" + commandLine;
                }
                if (!commandLine.EndsWith("\""))
                {
                    commandLine = commandLine + "\"";
                }
            }

            Process p = null;
            try
            {
                // An empty command line starts the path alone; Process.Start uses the shell by
                // default on .NET Framework, so documents and URLs open through their
                // associations.
                if (string.IsNullOrEmpty(commandLine))
                {
                    p = Process.Start(filePath);
                }
                else
                {
                    p = Process.Start(filePath, commandLine);
                }

                // True means Start returned without throwing; the process is not waited for, and
                // Close only releases the handle.
                result = true;
            }
            catch (Exception)
            {
                //例外は呼出し元には送らない。
            }
            finally
            {
                if (p != null)
                {
                    p.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// urlを開きます
        /// </summary>
        /// <param name="url"></param>
        public static bool ProcessRunUrl(string url)
        {
            //起動できたらtrue
            bool result = false;

            //IEのバージョンチェック
            int ieVer = SetupCommonLib.IEInfomation.InternetExplorerMajorVersion;

            //IE10以上など
            if (ieVer > 9 || ieVer == 0)
            {
                // A reported major version above 9, or 0, opens the URL through the shell;
                // versions 1 to 9 start the registered browser directly through OpenUrl.
                result = ProcessRun(url);
            }
            else
            {
                result = OpenUrl(url);
            }

            return result;
        }

        /// <summary>
        /// urlを開きます
        /// </summary>
        /// <param name="targetUrl"></param>
        /// <returns></returns>
        public static bool OpenUrl(string targetUrl)
        {
            //起動できたらtrue
            bool result = false;
            Process p = null;

            // Any failure, such as a missing key, an unmatched quote or a start error, is caught
            // and returns false.
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                // The default value of HKCR http\shell\open\command holds the command line
                // registered for http links.
                using (RegistryKey regkey = Registry.ClassesRoot.OpenSubKey("http\\shell\\open\\command"))
                {
                    string ieCommand = regkey.GetValue("").ToString();

                    // A quoted command takes the text between its first two quotes, e.g. "C:\P
                    // F\b.exe" -- "%1" yields C:\P F\b.exe; otherwise everything before the first
                    // space is used.
                    if (ieCommand.StartsWith("\""))
                    {
                        int closingQuoteIndex = ieCommand.IndexOf("\"", 1);
                        psi.FileName = ieCommand.Substring(1, closingQuoteIndex - 1);
                    }
                    else
                    {
                        string[] commandArray = ieCommand.Split(' ');
                        psi.FileName = commandArray[0];
                    }
                }

                psi.WorkingDirectory = Path.GetDirectoryName(psi.FileName);
                psi.Arguments = targetUrl;
                // The URL becomes the only argument, and the shell is bypassed so the executable
                // starts directly with its own folder as working directory.
                psi.UseShellExecute = false;
                p = Process.Start(psi);
                result = true;
            }
            catch
            {
                //例外は呼出し元には送らない。
            }
            finally
            {
                if (p != null)
                {
                    p.Close();
                }
            }
            return result;
        }
    }
}
