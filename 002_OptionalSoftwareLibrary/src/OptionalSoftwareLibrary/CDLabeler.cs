/*
 * Runs the disc labeler installer named by the config file's FilePath/CDLabeler entry, resolved
 * against this assembly's folder, silently and waits for it to finish; it returns false when the
 * file is missing or starting it throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UiInfoLib;
using SetupCommonLib;

namespace OptionalSoftwareLibrary
{
    public class CDLabeler {

        /// <summary>
        /// CDラベラーのインストーラーを起動します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Install(UiSelectedParameter uiParam)
        {
            bool result = false;

            ConfigFileInfo configFileInfo = new ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);

            string relativePath = configFileInfo["FilePath", "CDLabeler"];
            string filePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                relativePath);

            if (File.Exists(filePath))
            {
                // The language switch defaults to /l0009; only a LangID equal to 0x0011, ignoring
                // case, selects /l0011, giving for example /clone_wait /silent /l0011.
                string argument = "/l0009";
                string lang = configFileInfo["Lang", "LangID"];
                if (!string.IsNullOrEmpty(lang)
                    && String.Equals(lang, "0x0011", StringComparison.OrdinalIgnoreCase))
                {
                    argument = "/l0011";
                }

                argument = "/clone_wait /silent " + argument;

                Process p = null;
                // Exceptions are swallowed so result stays false, and finally closes the handle
                // whether or not waiting succeeded.
                try
                {
                    p = Process.Start(filePath, argument);
                    p.WaitForExit();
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
            }

            return result;
        }
    }
}
