/*
 * Stores one printer model's PC fax receive settings in an ini file inside an existing folder,
 * then changes the file's access control for everyone. If the folder is missing, the method
 * silently does nothing. Values go into the section named by modelIFKey.
 */
using SetupCommonLib;
using System.IO;

namespace SoftwareInstallLib
{
    public class PCFaxRxSetting
    {
        private static class InConstants
        {
            public const string INI_NAME = "Pcfaxrx.ini";

            // Category
            public const string MODELNAME = "ModelName";

            // Keys
            public const string KEY_NODENAME = "NodeName";
            public const string KEY_IPADDRESS = "IpAddress";
            public const string INTREFACE = "Interface";
            public const string FORCE_IP = "ForceIP";
        }
              
        /// <summary>
        /// Write PCFax RX Ini
        /// </summary>
        public static void WritePCFaxRxIni(string folderPath, string modelName, string modelIFKey, string nodeName, string ipAddress)
        {
            // Folder exists
            if (Directory.Exists(folderPath))
            {
                // File path
                var filePath = Path.Combine(folderPath, InConstants.INI_NAME);

                var ini = new IniFile(filePath);

                // Set values
                ini[modelIFKey, InConstants.MODELNAME] = modelName;
                ini[modelIFKey, InConstants.KEY_NODENAME] = nodeName;
                ini[modelIFKey, InConstants.KEY_IPADDRESS] = ipAddress;
                // USB is chosen only when both nodeName and ipAddress are null or empty. Any node
                // name or address gives LAN.
                ini[modelIFKey, InConstants.INTREFACE] = string.IsNullOrEmpty(nodeName) && string.IsNullOrEmpty(ipAddress) ? "USB" : "LAN";
                ini[modelIFKey, InConstants.FORCE_IP] = string.IsNullOrEmpty(nodeName) && !string.IsNullOrEmpty(ipAddress) ? "1" : "0";

                FileFolderOperation.FileAccessControlEveryone(filePath);
            }
        }
    }
}
