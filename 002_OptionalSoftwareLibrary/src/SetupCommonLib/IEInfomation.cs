using System;
using System.Globalization;

namespace SetupCommonLib
{
    /// <summary>
    /// The installed Internet Explorer's major version, 0 when it is not installed.
    /// </summary>
    public static class IEInfomation
    {
        public static int InternetExplorerMajorVersion
        {
            get
            {
                // Newer versions keep their real version in svcVersion; Version then says 9.11...
                string version = HandleRegistry.GetLocalMachineRegistryValue<string>(@"SOFTWARE\Microsoft\Internet Explorer", "svcVersion");
                if (string.IsNullOrEmpty(version))
                {
                    version = HandleRegistry.GetLocalMachineRegistryValue<string>(@"SOFTWARE\Microsoft\Internet Explorer", "Version");
                }

                int major;
                return !string.IsNullOrEmpty(version)
                    && int.TryParse(version.Split('.')[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major)
                    ? major : 0;
            }
        }
    }
}
