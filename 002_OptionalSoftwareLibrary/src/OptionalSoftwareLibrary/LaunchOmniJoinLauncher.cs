/*
 * Starts a bundled trial launcher with no arguments when LinkInfo.GetOmnijoinUrl returns a
 * non-empty URL and the RunOmnijoin flag is set; the URL only gates the launch and is not passed
 * on, and a missing executable returns false.
 */
using System.IO;
using System.Reflection;
using UiInfoLib;

namespace OptionalSoftwareLibrary
{
    public class LaunchOmniJoinLauncher
    {
        /// <summary>
        /// OmniJoinランチャーを起動します。
        /// </summary>
        /// <param name="uiParam"></param>
        /// <returns></returns>
        public static bool Run(UiSelectedParameter uiParam)
        {
            bool retval = false;

            if (!string.IsNullOrEmpty(SetupCommonLib.LinkInfo.GetOmnijoinUrl(uiParam))
                && uiParam.RunOmnijoin)
            {
                string filePath = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    @"SupportModules\OJLauncher\OmniJoinTrial.exe");

                if (File.Exists(filePath))
                {
                    retval = LaunchCommon.ProcessRun(filePath, null);
                }
            }

            return retval;
        }
    }
}
