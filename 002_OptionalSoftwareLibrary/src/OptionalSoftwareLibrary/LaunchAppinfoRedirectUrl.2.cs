/*
 * Opens the app-info redirect URL that LinkInfo builds from the UI parameters through
 * LaunchCommon.ProcessRunUrl, and returns false without launching when that URL is empty.
 */
using SetupCommonLib.SingletonFactory;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// LaunchAppinfoRedirectUrl
    /// </summary>
    public class LaunchAppinfoRedirectUrl
    {
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool result = false;

            string Url = SetupCommonLib.LinkInfo.GetAppinfoRedirectURL(uiParam);
            if (!string.IsNullOrEmpty(Url))
            {
                result = LaunchCommon.ProcessRunUrl(Url);
            }

            return result;
        }
    }
}
