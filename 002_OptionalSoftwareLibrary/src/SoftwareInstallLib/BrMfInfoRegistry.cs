using Microsoft.Win32;
using SetupCommonLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// Per-device values that the installed software reads (driver names, status monitor and
    /// ControlCenter paths, ...), kept under SOFTWARE\Brother\BrMfInfo\&lt;modelIFKey&gt;.
    /// </summary>
    public class BrMfInfoRegistry
    {
        private const string BRMFINFO_REGKEY = @"SOFTWARE\Brother\BrMfInfo";

        /// <summary>The value, or null when the device or value is not registered.</summary>
        public string GetBrMfInfoValue(string modelIFKey, string name)
        {
            object value = HandleRegistry.GetLocalMachineRegistryValue<object>(BRMFINFO_REGKEY + @"\" + modelIFKey, name);
            return value?.ToString();
        }

        public void WriteRegStringData(string name, string value, string modelIFKey)
        {
            HandleRegistry.SetLocalMachineRegistryValue(BRMFINFO_REGKEY + @"\" + modelIFKey, name, value ?? string.Empty);
        }

        public void WriteRegNumberData(string name, string value, string modelIFKey)
        {
            HandleRegistry.SetLocalMachineRegistryValue(BRMFINFO_REGKEY + @"\" + modelIFKey, name, int.Parse(value));
        }
    }
}
