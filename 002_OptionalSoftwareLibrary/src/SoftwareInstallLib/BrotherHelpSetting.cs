using System.Runtime.InteropServices;

namespace SoftwareInstallLib
{
    /// <summary>
    /// Registers the help application for a device, and its autorun entry, through
    /// SetBrHelpReg.dll, the library whose RemoveReg and RemoveAutorunReg (001_FendaTix) take
    /// them away again. The device's section is its modelIFKey.
    /// </summary>
    public static class BrotherHelpSetting
    {
        [DllImport("BrotherHelpReg\\SetBrHelpReg.dll", EntryPoint = "SetReg", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetReg(string section, string modelName, string bscModel);

        [DllImport("BrotherHelpReg\\SetBrHelpReg.dll", EntryPoint = "SetAutorunReg", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetAutorunRegNative(string filePath);

        public static void WriteBrotherHelpReg(string modelIFKey, string modelName, string bscModel)
        {
            SetReg(modelIFKey, modelName ?? string.Empty, bscModel ?? string.Empty);
        }

        /// <summary>An empty path (the install failed) registers nothing to start.</summary>
        public static void SetAutorunReg(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                SetAutorunRegNative(filePath);
            }
        }
    }
}
