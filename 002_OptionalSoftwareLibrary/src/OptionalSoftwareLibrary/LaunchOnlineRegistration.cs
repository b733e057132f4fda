/*
 * Opens the online registration URL built for AppParam.WIN_INASTALLER by passing it to
 * LaunchCommon.ProcessRun, which leaves opening it to the shell and skips ProcessRunUrl's browser
 * version check; an empty URL returns false.
 */
using static InstUI.SoftwareInstallLibrary.WebTracking;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchOnlineRegistration
    {
        /// <summary>
        /// オンライン登録を起動します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            string url = SetupCommonLib.LinkInfo.GetOnlineRegistrationUrl(uiParam, AppParam.WIN_INASTALLER);
            if (!string.IsNullOrEmpty(url))
            {
                retval = LaunchCommon.ProcessRun(url, null);
            }

            return retval;
        }
    }
}
