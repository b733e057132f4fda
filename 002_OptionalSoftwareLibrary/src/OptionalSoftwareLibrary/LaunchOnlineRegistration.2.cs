/*
 * Opens the online-registration URL that LinkInfo builds for the Windows-installer context. The
 * URL itself is passed as the file to start through LaunchCommon.ProcessRun, which lets the shell
 * hand it to the default handler. Run returns false when the URL is empty.
 */
using SetupCommonLib.SingletonFactory;
using UiInfoLib;
using SetupCommonLib;
using InstUI.SoftwareInstallLibrary.WebTracking;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// LaunchOnlineRegistration
    /// </summary>
    public class LaunchOnlineRegistration
    {
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool result = false;

            // get URL
            string Url = SetupCommonLib.LinkInfo.GetOnlineRegistrationUrl(uiParam,AppParam.WIN_INASTALLER);

            // Execute
            if (!string.IsNullOrEmpty(Url))
            {
                result = LaunchCommon.ProcessRun(
                    Url,
                    null,   // no arguments
                    true);
            }

            return result;
        }
    }
}
