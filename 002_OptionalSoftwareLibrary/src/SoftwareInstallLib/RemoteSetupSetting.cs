using SetupCommonLib;
using System.IO;

namespace SoftwareInstallLib
{
    /// <summary>
    /// Writes the device's connection into BrMfRsIf.ini of the remote setup folder, one section
    /// per modelIFKey. Writes nothing when the folder does not exist (install failed).
    /// </summary>
    public static class RemoteSetupSetting
    {
        private const string INI_NAME = "BrMfRsIf.ini";

        public static void WriteBrMfRsIfIni(string folderPath, string modelName, string modelIFKey, string nodeName, string ipAddress)
        {
            if (Directory.Exists(folderPath))
            {
                var ini = new IniFile(Path.Combine(folderPath, INI_NAME));
                ini[modelIFKey, "ModelName"] = modelName;
                ini[modelIFKey, "NodeName"] = nodeName;
                ini[modelIFKey, "IpAddress"] = ipAddress;
                // No node name and no address: the device is reached over USB.
                ini[modelIFKey, "Interface"] = string.IsNullOrEmpty(nodeName) && string.IsNullOrEmpty(ipAddress) ? "USB" : "LAN";
            }
        }
    }
}
