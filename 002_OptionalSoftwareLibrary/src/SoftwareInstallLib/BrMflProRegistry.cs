using SetupCommonLib;
using UiInfoLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// The model profile the suite keeps for each device it set up, under
    /// SOFTWARE\Brother\BrMflPro\&lt;modelIFKey&gt;: model name, model code, series and the
    /// language the software was installed in.
    /// </summary>
    public static class BrMflProRegistry
    {
        private const string BRMFLPRO_REGKEY = @"SOFTWARE\Brother\BrMflPro";

        public static void SetupRegistry(UiSelectedParameter uiParam)
        {
            ConfigFileInfo config = new ConfigFileInfo();
            config.AddUiSelectedParameterInfo(uiParam);
            string key = BRMFLPRO_REGKEY + @"\" + uiParam.modelIFKey;
            HandleRegistry.SetLocalMachineRegistryValue(key, "ModelName", config["Model", "ModelName"]);
            HandleRegistry.SetLocalMachineRegistryValue(key, "BscModel", config["Model", "BscModel"]);
            HandleRegistry.SetLocalMachineRegistryValue(key, "SeriesID", config["Series", "SeriesID"]);
            HandleRegistry.SetLocalMachineRegistryValue(key, "LangName", config["Lang", "LangName"]);
        }
    }
}
