using SetupCommonLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// The devices ControlCenter4 serves: one value per modelIFKey under
    /// SOFTWARE\Brother\ControlCenter4\Models holding the program path, empty when the install for
    /// that device failed.
    /// </summary>
    public static class ControlCenter4Setting
    {
        public static void SetControlCenter4Registry(string modelIFKey, string controlCenterPath)
        {
            HandleRegistry.SetLocalMachineRegistryValue(@"SOFTWARE\Brother\ControlCenter4\Models", modelIFKey, controlCenterPath ?? string.Empty);
        }
    }
}
