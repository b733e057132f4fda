/*
 * Runs the bundled installer named by the config's FilePath/CDLabeler entry in silent mode and
 * blocks until it exits. The config's Lang/LangID value chooses which language switch is passed.
 * Install returns true only when the installer file exists, starts and exits; its exit code is not
 * checked.
 */
using System;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// CD-Labor
    /// </summary>
    public class CDLabeler
    {
        #region public method
        /// <summary>
        /// Installing the CD Labeler.
        /// </summary>
        /// <param name="uiParam">UiParameter</param>
        public static bool Install(UiInfoLib.UiSelectedParameter uiParam)
        {
            bool result = false;

            var configFileInfo = new SetupCommonLib.ConfigFileInfo();
            configFileInfo.AddUiSelectedParameterInfo(uiParam);

            // The configured path is relative and is resolved against the running assembly's
            // folder, not the current directory.
            string filePath = configFileInfo["FilePath", "CDLabeler"];
            string Path = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                filePath);
            if (System.IO.File.Exists(Path))
            {
                // Initialize arguments
                string args = "/l0009";
                // Only a LangID of exactly "0x0011" (case ignored) selects "/l0011"; any other,
                // empty or missing value keeps the "/l0009" default.
                string sCurLang = configFileInfo["Lang", "LangID"];
                if (!string.IsNullOrEmpty(sCurLang) && string.Equals(sCurLang, "0x0011", StringComparison.OrdinalIgnoreCase))
                {
                    // Call switching installer process
                    args = "/l0011";
                }
                // Example: for LangID "0x0011" the final argument string is "/clone_wait /silent
                // /l0011".
                args = "/clone_wait /silent " + args;

                System.Diagnostics.Process Launcher = null;
                try
                {
                    Launcher = System.Diagnostics.Process.Start(Path, args);
                    //CD Please wait until the Labeler's installation is complete.
                    Launcher.WaitForExit();
                    // Reached only after the child process exits; an exception from starting or
                    // waiting is swallowed and leaves the result false.
                    result = true;
                }
                catch
                {
                }
                finally
                {
                    // Launcher stays null when Process.Start threw, so Close runs only on a
                    // process that was actually started.
                    if (Launcher != null)
                    {
                        Launcher.Close();
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
