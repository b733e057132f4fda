/*
 * Opens the diagnosis web page through LaunchCommon.ProcessRunUrl, only when LinkInfo yields a URL
 * and the RunDiagnosis flag is set.
 */
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchDiagnosisUrl
    {
        /// <summary>
        /// URLを起動します
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            string url = SetupCommonLib.LinkInfo.GetDiagnosisURL(uiParam);
            if (!string.IsNullOrEmpty(url) && uiParam.RunDiagnosis)
            {
                retval = LaunchCommon.ProcessRunUrl(url);
            }

            return retval;
        }
    }
}
