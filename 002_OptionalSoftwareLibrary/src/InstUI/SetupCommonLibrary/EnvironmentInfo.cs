/*
 * Reads printer policy values from the local machine registry. It decides whether setup depends on
 * the environment and whether to prompt about driver ranking. Each read uses the 64-bit registry
 * helper on a 64-bit OS and the plain helper otherwise. Two members read the ranking value: one
 * turns it into a yes or no answer for the prompt, and the other returns the raw number.
 */
using SetupCommonLib;
using System;

namespace InstUI.SetupCommonLibrary
{
    public class EnvironmentInfo
    {
        public static bool IsEnvironmentDependent()
        {
            return IsWPP() || IsArmArchitecture();
        }

        public static bool IsWPP()
        {
            int value = 0;

            if (Environment.Is64BitOperatingSystem)
            {
                value = HandleRegistry.GetLocalMachineRegistryValue64<int>("SOFTWARE\\Policies\\Microsoft\\Windows NT\\Printers\\WPP", "WindowsProtectedPrintMode");
            }
            else
            {
                value = HandleRegistry.GetLocalMachineRegistryValue<int>("SOFTWARE\\Policies\\Microsoft\\Windows NT\\Printers\\WPP", "WindowsProtectedPrintMode");
            }

            // Any nonzero policy value, such as 1, means protected print mode is on; 0, which is
            // also the starting value, means it is off.
            if (value != 0)
            {
                return true;
            }
            
            return false;
        }

        public static bool IsArmArchitecture()
        {
            return false;
        }

        public static bool ShouldPromptDriverRankingChange()
        {
            // Protected print mode wins: no prompt is shown while it is on, whatever the ranking
            // value is.
            if (IsWPP())
            {
                return false;
            }

            int rankingValue;

            bool success;

            if (Environment.Is64BitOperatingSystem)
            {
                success = HandleRegistry.TryGetLocalMachineDwordValue64("SOFTWARE\\Policies\\Microsoft\\Windows NT\\Printers\\DriverRanking", "UseWindowsReadyPrintDriverRanking", out rankingValue);
            }
            else
            {
                success = HandleRegistry.TryGetLocalMachineDwordValue("SOFTWARE\\Policies\\Microsoft\\Windows NT\\Printers\\DriverRanking", "UseWindowsReadyPrintDriverRanking", out rankingValue);
            }

            // The prompt is needed only when the value exists and is nonzero. A stored 1 gives
            // true, while a stored 0 or a failed read gives false.
            if (success)
            {
                if (rankingValue == 0)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        public static int GetDriverRankingRegValue()
        {
            int rankingValue;

            bool success;

            if (Environment.Is64BitOperatingSystem)
            {
                success = HandleRegistry.TryGetLocalMachineDwordValue64("SOFTWARE\\Policies\\Microsoft\\Windows NT\\Printers\\DriverRanking", "UseWindowsReadyPrintDriverRanking", out rankingValue);
            }
            else
            {
                success = HandleRegistry.TryGetLocalMachineDwordValue("SOFTWARE\\Policies\\Microsoft\\Windows NT\\Printers\\DriverRanking", "UseWindowsReadyPrintDriverRanking", out rankingValue);
            }

            if (success)
            {
                return rankingValue;
            }

            // Returns -1 when the value could not be read, which keeps that case apart from a
            // stored 0.
            return -1;
        }
    }
}
