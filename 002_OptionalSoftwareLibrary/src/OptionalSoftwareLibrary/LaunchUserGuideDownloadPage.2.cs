/*
 * Opens the user-guide URL from LinkInfo by passing it as the file to start through
 * LaunchCommon.ProcessRun. Run returns false without launching when the URL is empty.
 */
using SetupCommonLib;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// Class to launch user guide download page
    /// </summary>
    public class LaunchUserGuideDownloadPage
    {
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool result = false;

            string Url = LinkInfo.GetUserGuideOnInstallUrl(uiParam);
            if (!string.IsNullOrEmpty(Url))
            {
                result = LaunchCommon.ProcessRun(Url, null, true);
            }

            return result;
        }
    }
}
