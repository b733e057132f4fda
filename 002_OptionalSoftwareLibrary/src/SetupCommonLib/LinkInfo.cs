/*
 * Looks up a named URL in the [Link] section of the chosen model's config. Each lookup builds a
 * new ConfigFileInfo from the selection, and no state is kept between calls. Three of the links
 * are then passed, with the caller's application parameter, to the WebTracking singleton.
 */
using InstUI.SoftwareInstallLibrary;
using UiInfoLib;

namespace SetupCommonLib
{
    /// <summary>
    /// Web links of the chosen model, read from the [Link] section of its .dat files. A link that
    /// the files do not name is null. Links opened from the installer or a shortcut carry the
    /// web-tracking parameters.
    /// </summary>
    public static class LinkInfo
    {
        public static string GetOmnijoinUrl(UiSelectedParameter uiParam)
        {
            return GetLink(uiParam, "OmniJoin");
        }

        public static string GetDiagnosisURL(UiSelectedParameter uiParam)
        {
            return GetLink(uiParam, "Diagnosis");
        }

        public static string GetDeviceSearchLinkUrl(UiSelectedParameter uiParam)
        {
            return GetLink(uiParam, "DeviceSearch");
        }

        public static string GetAppinfoRedirectURL(UiSelectedParameter uiParam)
        {
            return GetLink(uiParam, "AppinfoRedirect");
        }

        public static string GetUserGuideOnInstallUrl(UiSelectedParameter uiParam)
        {
            return GetLink(uiParam, "UserGuideOnInstall");
        }

        public static string GetOnlineRegistrationUrl(UiSelectedParameter uiParam, string appParam)
        {
            return GetTrackingLink(uiParam, "OnlineRegistration", appParam);
        }

        public static string GetCutPrintGuideUrl(UiSelectedParameter uiParam, string appParam)
        {
            return GetTrackingLink(uiParam, "CutPrintGuide", appParam);
        }

        public static string GetCreativeCenterUrl(UiSelectedParameter uiParam, string appParam)
        {
            return GetTrackingLink(uiParam, "CreativeCenter", appParam);
        }

        /// <summary>
        /// A link that the config does not name stays null here and is never handed to WebTracking.
        /// Callers therefore get null for missing plain links and missing tracked links alike.
        /// </summary>
        private static string GetTrackingLink(UiSelectedParameter uiParam, string name, string appParam)
        {
            string url = GetLink(uiParam, name);
            return url == null ? null : WebTracking.GetInstance().GetWebTrackingURL(url, appParam);
        }

        private static string GetLink(UiSelectedParameter uiParam, string name)
        {
            ConfigFileInfo configFileInfo = new ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);
            string url = configFileInfo["Link", name];
            // An empty value counts as missing, so GetTrackingLink and other callers only need to
            // test for null.
            return string.IsNullOrEmpty(url) ? null : url;
        }
    }
}
