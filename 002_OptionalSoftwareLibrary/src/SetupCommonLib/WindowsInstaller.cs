/*
 * Wraps msi.dll calls. The three install calls first set the Windows Installer UI level and log
 * for the process through PrepareSession, then start the action and return its result code as an
 * int. The query methods read an installed product's info, open a package file to read one
 * property, or list the product codes under an upgrade code. When a query call fails, it returns
 * an empty string or list rather than an error code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SetupCommonLib
{
    /// <summary>
    /// Installs, repairs and removes Windows Installer packages and reads package and product
    /// properties through msi.dll. Install calls return the Windows Installer error code
    /// (0 success, 3010 success with reboot required).
    /// </summary>
    public static class WindowsInstaller
    {
        /// <summary>
        /// These values are passed to MsiSetInternalUI. The last two are flags ORed onto a base
        /// level, e.g. INSTALLUILEVEL_BASIC | INSTALLUILEVEL_PROGRESSONLY gives 0x43.
        /// </summary>
        public enum INSTALLUILEVEL
        {
            INSTALLUILEVEL_NOCHANGE = 0,
            INSTALLUILEVEL_DEFAULT = 1,
            INSTALLUILEVEL_NONE = 2,
            INSTALLUILEVEL_BASIC = 3,
            INSTALLUILEVEL_REDUCED = 4,
            INSTALLUILEVEL_FULL = 5,
            INSTALLUILEVEL_HIDECANCEL = 0x20,
            INSTALLUILEVEL_PROGRESSONLY = 0x40,
        }

        private const uint ERROR_SUCCESS = 0;
        /// <summary>
        /// Returned when the buffer is too small; the length argument then holds the needed size
        /// without the terminating null.
        /// </summary>
        private const uint ERROR_MORE_DATA = 234;
        private const int INSTALLSTATE_ABSENT = 2;
        private const int INSTALLSTATE_DEFAULT = 5;
        private const uint INSTALLLOGMODE_VERBOSE = 0x1000;
        private const uint INSTALLLOGMODE_DEFAULT = 0x3F8F;
        private const uint MSIOPENPACKAGEFLAGS_IGNOREMACHINESTATE = 1;

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern int MsiSetInternalUI(int dwUILevel, IntPtr phWnd);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiEnableLog(uint dwLogMode, string szLogFile, uint dwLogAttributes);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiInstallProduct(string szPackagePath, string szCommandLine);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiConfigureProduct(string szProduct, int iInstallLevel, int eInstallState);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern int MsiQueryProductState(string szProduct);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiGetProductInfo(string szProduct, string szProperty, StringBuilder lpValueBuf, ref uint pcchValueBuf);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiOpenPackageEx(string szPackagePath, uint dwOptions, out IntPtr hProduct);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiGetProperty(IntPtr hInstall, string szName, StringBuilder szValueBuf, ref uint pchValueBuf);

        [DllImport("msi.dll")]
        private static extern uint MsiCloseHandle(IntPtr hAny);

        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        private static extern uint MsiEnumRelatedProducts(string lpUpgradeCode, uint dwReserved, uint iProductIndex, StringBuilder lpProductBuf);

        public static int Install(string packagePath, string commandLine, INSTALLUILEVEL uiLevel, string logFilePath = null)
        {
            PrepareSession(uiLevel, logFilePath);
            return (int)MsiInstallProduct(packagePath, commandLine);
        }

        /// <summary>
        /// Reinstalls every feature of the installed product from the given (newer) package.
        /// </summary>
        public static int ReinstallFromPackage(string packagePath, string commandLine, INSTALLUILEVEL uiLevel, string logFilePath = null)
        {
            PrepareSession(uiLevel, logFilePath);
            // REINSTALL=ALL with this REINSTALLMODE reinstalls the already installed product from
            // this package instead of doing a fresh install. A null commandLine only leaves these
            // two properties.
            return (int)MsiInstallProduct(packagePath, commandLine + " REINSTALL=ALL REINSTALLMODE=vomus");
        }

        public static int Uninstall(string productCode, INSTALLUILEVEL uiLevel)
        {
            PrepareSession(uiLevel, null);
            // Install level 0 is the default level, and the absent state removes the product.
            return (int)MsiConfigureProduct(productCode, 0, INSTALLSTATE_ABSENT);
        }

        public static bool IsInstalled(string productCode)
        {
            // Only the default (fully installed) state counts as installed. Any other state,
            // including an unknown product, gives false, and an empty code is never passed to
            // msi.dll.
            return !string.IsNullOrEmpty(productCode) && MsiQueryProductState(productCode) == INSTALLSTATE_DEFAULT;
        }

        /// <summary>
        /// A property of an installed product, such as VersionString; empty when it is unknown.
        /// </summary>
        public static string GetProductInfo(string productCode, string property)
        {
            uint length = 256;
            StringBuilder value = new StringBuilder((int)length);
            uint result = MsiGetProductInfo(productCode, property, value, ref length);
            // The second try uses the size reported by the first call plus one for the null. For
            // example, a 300-character value reports 300, so the buffer grows to 301.
            if (result == ERROR_MORE_DATA)
            {
                value = new StringBuilder((int)++length);
                result = MsiGetProductInfo(productCode, property, value, ref length);
            }
            return result == ERROR_SUCCESS ? value.ToString() : string.Empty;
        }

        /// <summary>
        /// A property of a package file, such as ProductCode, ProductVersion or UpgradeCode;
        /// empty when the package cannot be opened or does not set it.
        /// </summary>
        public static string GetPackageInfo(string packagePath, string property)
        {
            IntPtr handle;
            // Ignoring machine state lets the package be opened just to read its properties,
            // without checking it against what is installed.
            if (MsiOpenPackageEx(packagePath, MSIOPENPACKAGEFLAGS_IGNOREMACHINESTATE, out handle) != ERROR_SUCCESS)
            {
                return string.Empty;
            }

            try
            {
                uint length = 256;
                StringBuilder value = new StringBuilder((int)length);
                uint result = MsiGetProperty(handle, property, value, ref length);
                if (result == ERROR_MORE_DATA)
                {
                    value = new StringBuilder((int)++length);
                    result = MsiGetProperty(handle, property, value, ref length);
                }
                return result == ERROR_SUCCESS ? value.ToString() : string.Empty;
            }
            finally
            {
                // The handle is closed in finally so it is released whether or not the property
                // was read.
                MsiCloseHandle(handle);
            }
        }

        /// <summary>
        /// The product codes installed under an upgrade code.
        /// </summary>
        public static List<string> EnumRelatedProducts(string upgradeCode)
        {
            List<string> products = new List<string>();
            // A product code is a 38-character braced GUID, so a size of 39 leaves room for the
            // null.
            StringBuilder product = new StringBuilder(39);
            // The index rises from 0 until msi.dll returns anything other than success. The list
            // therefore ends at the first failure as well as at its real end.
            for (uint index = 0; MsiEnumRelatedProducts(upgradeCode, 0, index, product) == ERROR_SUCCESS; index++)
            {
                products.Add(product.ToString());
            }
            return products;
        }

        private static void PrepareSession(INSTALLUILEVEL uiLevel, string logFilePath)
        {
            MsiSetInternalUI((int)uiLevel, IntPtr.Zero);
            // Mode 0 turns logging off, so a log file set by an earlier call in this process is
            // not written to again. With a path, verbose mode is added to the default flags.
            MsiEnableLog(string.IsNullOrEmpty(logFilePath) ? 0 : INSTALLLOGMODE_DEFAULT | INSTALLLOGMODE_VERBOSE, logFilePath, 0);
        }
    }
}
