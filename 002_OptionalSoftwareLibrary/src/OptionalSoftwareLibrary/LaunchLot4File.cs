/*
 * Opens a per-language Lot4 file named by the config file's Lang/Lot4 entry, resolved against this
 * assembly's folder. IsSpec only checks that the file exists, while Run also refuses language id
 * 0x080A before handing the path to LaunchCommon.ProcessRun.
 */
using System.IO;
using System.Reflection;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchLot4File
    {
        /// <summary>
        /// Lot4ファイルを起動するための対象かどうか判定します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool IsSpec(UiSelectedParameter uiParam)
        {
            bool retval = false;

            if (File.Exists(GetFilePath(uiParam)))
            {
                retval = true;
            }

            return retval;
        }

        /// <summary>
        /// Lot4ファイルを起動します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            string filePath = GetFilePath(uiParam);
            // Language id 0x080A blocks the launch even when IsSpec reported true; the empty
            // argument string makes ProcessRun start the path alone.
            if (File.Exists(filePath) && SetupCommonLib.InstViewInfo.GetLangId(uiParam) != 0x080A)
            {
                retval = LaunchCommon.ProcessRun(filePath, string.Empty);
            }

            return retval;
        }

        /// <summary>
        /// 起動対象のLot4ファイルへのパスを返します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        private static string GetFilePath(UiSelectedParameter uiParam)
        {
            string filePath = null;

            string absolutePath = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                LaunchCommon.GetConfigFileData(uiParam, "Lang", "Lot4"));

            // Returns null when the file is missing, which callers' File.Exists checks treat as
            // absent.
            if (File.Exists(absolutePath))
            {
                filePath = absolutePath;
            }

            return filePath;
        }
    }
}
