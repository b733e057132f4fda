/*
 * Starts the bundled OJLauncher executable with no arguments, but only when LinkInfo yields a
 * non-empty OmniJoin URL and the user chose RunOmnijoin. The URL serves only as a condition and is
 * never passed to the process.
 */
using SetupCommonLib.SingletonFactory;
using UiInfoLib;
using System.IO;
using System.Reflection;


namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// LaunchOmniJoinLauncher
    /// </summary>
    public class LaunchOmniJoinLauncher
    {
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool result = false;

            string Url = SetupCommonLib.LinkInfo.GetOmnijoinUrl(uiParam);

            if (!string.IsNullOrEmpty(Url) && uiParam.RunOmnijoin)
            {
                string path = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "SupportModules", "OJLauncher", "OmniJoinTrial.exe");

                if (File.Exists(path))
                {
                    result = LaunchCommon.ProcessRun(path,null,true);
                }
            }

            return result;
        }
    }
}
