/*
 * Opens the app information redirect URL from LinkInfo through LaunchCommon.ProcessRunUrl; an
 * empty URL returns false without starting anything.
 */
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchAppinfoRedirectUrl
    {
        /// <summary>
        /// AppinfoRedirectUrlを起動します
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            string url = SetupCommonLib.LinkInfo.GetAppinfoRedirectURL(uiParam);
            if (!string.IsNullOrEmpty(url))
            {
                retval = LaunchCommon.ProcessRunUrl(url);
            }

            return retval;
        }
    }
}
