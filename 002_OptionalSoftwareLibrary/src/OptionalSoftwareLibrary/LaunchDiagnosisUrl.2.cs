/*
 * Opens the diagnosis URL from LinkInfo through LaunchCommon.ProcessRunUrl, but only when the URL
 * is non-empty and the user's RunDiagnosis choice is set. Otherwise Run returns false.
 */
using SetupCommonLib.SingletonFactory;
using System.Windows.Documents;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// LaunchDiagnosisUrl
    /// </summary>
    public class LaunchDiagnosisUrl
    {
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool result = false;

            string Url = SetupCommonLib.LinkInfo.GetDiagnosisURL(uiParam);
            if (!string.IsNullOrEmpty(Url) && uiParam.RunDiagnosis)
            {
                result = LaunchCommon.ProcessRunUrl(Url);
            }

            return result;
        }
    }
}
