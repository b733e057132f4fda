using System;
using UiInfoLib;

namespace SetupCommonLib
{
    /// <summary>
    /// What the installer's views show for the chosen language.
    /// </summary>
    public static class InstViewInfo
    {
        /// <summary>
        /// The language id of the chosen language .dat ([Lang] LangID, hex such as 0x0409), or 0
        /// when it is missing or not a number.
        /// </summary>
        public static int GetLangId(UiSelectedParameter uiParam)
        {
            ConfigFileInfo configFileInfo = new ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);
            try
            {
                return Convert.ToInt32(configFileInfo["Lang", "LangID"], 16);
            }
            catch
            {
                return 0;
            }
        }
    }
}
