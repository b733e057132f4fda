using System;
using System.Collections.Generic;
using SetupCommonLib;
using UiInfoLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// The features offered for the chosen device, read from its .dat files.
    /// </summary>
    public static class FeatureSelect
    {
        /// <summary>
        /// Returns each feature key of the FeatureU section (a device with neither address nor node
        /// name) or the FeatureL section (a network device) with its parameter: bit 1 shown in the
        /// list, bit 2 checked by default, 0 hidden and protected. Keys come in the order the .dat
        /// files first name them; a later file's value replaces an earlier one, as in
        /// ConfigFileInfo, and a value that is not a number leaves the feature out.
        /// </summary>
        public static Dictionary<string, int> EnumrateTargetFeature(UiSelectedParameter uiParam)
        {
            string section = string.IsNullOrEmpty(uiParam.deviceInfo.ipAddress) && string.IsNullOrEmpty(uiParam.deviceInfo.nodeName)
                ? "FeatureU"
                : "FeatureL";

            ConfigFileInfo configData = new ConfigFileInfo();
            configData.AddUiSelectedParameterInfo(uiParam);

            Dictionary<string, int> features = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (string featureKey in configData.EnumKeys(section))
            {
                int parameter;
                if (int.TryParse(configData[section, featureKey], out parameter))
                {
                    features.Add(featureKey, parameter);
                }
            }
            return features;
        }
    }
}
