/*
 * Opens the user guide download page URL from LinkInfo through LaunchCommon.ProcessRun without
 * arguments; an empty URL starts nothing and returns false.
 */
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchUserGuideDownloadPage
    {
        /// <summary>
        /// 取扱説明書ダウンロードページを起動します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            string url = SetupCommonLib.LinkInfo.GetUserGuideOnInstallUrl(uiParam);
            if (!string.IsNullOrEmpty(url))
            {
                retval = LaunchCommon.ProcessRun(url, null);
            }

            return retval;
        }
    }
}
