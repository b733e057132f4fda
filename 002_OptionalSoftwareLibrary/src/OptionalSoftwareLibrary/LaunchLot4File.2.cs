/*
 * Locates a file named by the config's Lang/Lot4 entry beside the running assembly and opens it
 * through LaunchCommon.ProcessRun with no arguments. IsSpec reports only whether that file exists.
 * Run also skips the launch when the setup language ID is 0x080A.
 */
using System.IO;
using UiInfoLib;
using System.Reflection;
using SetupCommonLib;
using SetupCommonLib.SingletonFactory;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// LaunchLot4File
    /// </summary>
    public class LaunchLot4File
    {
        #region Public method
        /// <summary>
        /// Decide to lauch or not
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>result</returns>
        public static bool IsSpec(UiSelectedParameter uiParam)
        {
            bool result = false;

            if (File.Exists(GetFilePath(uiParam)))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Lauch specified file
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>result</returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool result = false;

            // get path
            string filePath = GetFilePath(uiParam);
            // Because of the language check, IsSpec can return true while Run still returns false
            // for language ID 0x080A.
            if (File.Exists(filePath) && (InstViewInfo.GetLangId(uiParam) != 0x080A))
            {
                // Run
                result = LaunchCommon.ProcessRun(
                    filePath,
                    string.Empty);     // no arguments
            }

            return result;
        }
        #endregion

        #region Private method
        /// <summary>
        /// Get file path
        /// </summary>
        /// <param name="uiParam">UiSelectedParameter</param>
        /// <returns>file path</returns>
        private static string GetFilePath(UiSelectedParameter uiParam)
        {
            string result = null;

            // An empty config entry combines to the assembly folder itself, which File.Exists
            // rejects because it is not a file.
            string path = Path.Combine(
                    Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                    LaunchCommon.GetConfigFileData(uiParam, "Lang", "Lot4"));
            // Returns null unless the path names an existing file, so callers can pass the result
            // straight to File.Exists.
            if (File.Exists(path))
            {
                result = path;
            }

            return result;
        }
        #endregion
    }
}
