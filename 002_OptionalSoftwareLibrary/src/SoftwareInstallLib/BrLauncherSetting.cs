using System.IO;
using Microsoft.Win32;
using UiInfoLib;

namespace SoftwareInstallLib
{
    /// <summary>
    /// Writes the device's model registry values (SOFTWARE\Brother\BrMfInfo\&lt;modelIFKey&gt;)
    /// into ModelInfo.ini of the launcher's folder, one section per modelIFKey, so the launcher
    /// finds the device's programs without reading the registry. Writes nothing when the launcher
    /// is not installed for the device.
    /// </summary>
    public class BrLauncherSetting
    {
        private const string INI_NAME = "ModelInfo.ini";

        private readonly UiSelectedParameter uiParam;

        public BrLauncherSetting(UiSelectedParameter uiParam)
        {
            this.uiParam = uiParam;
        }

        public void CreateModelInfoFile()
        {
            string launcherPath = new BrMfInfoRegistry().GetBrMfInfoValue(uiParam.modelIFKey, "BrLauncherPath");
            if (string.IsNullOrEmpty(launcherPath) || !Directory.Exists(Path.GetDirectoryName(launcherPath)))
            {
                return;
            }

            var ini = new SetupCommonLib.IniFile(Path.Combine(Path.GetDirectoryName(launcherPath), INI_NAME));
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey key = baseKey.OpenSubKey(BrMfInfoRegistry.BRMFINFO_REGKEY + @"\" + uiParam.modelIFKey))
            {
                foreach (string name in key.GetValueNames())
                {
                    ini[uiParam.modelIFKey, name] = key.GetValue(name).ToString();
                }
            }
        }
    }
}
