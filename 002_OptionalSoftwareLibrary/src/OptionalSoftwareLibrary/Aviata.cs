/*
 * Installs and starts a device monitoring agent from MSI packages shipped beside this assembly.
 * Run follows a fixed chain: validate the model name and serial number, locate both packages,
 * install them silently, have the agent write device data with its json command, then start it
 * with scheduled-run. IsExistAviataModules stores the package paths in static fields that Install
 * reads, so it must run before Install, and Run keeps that order. A failing step returns its own
 * negative ErrorCode and stops the chain, while exceptions reach the caller unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UiInfoLib;
using SetupCommonLib;

namespace OptionalSoftwareLibrary
{
    public class Aviata
    {
        /// <summary>
        /// Registry key whose InstallDir value gives the agent's install folder; both launch steps
        /// join it with the executable name.
        /// </summary>
        private const string REG_KEY = @"SOFTWARE\Microsoft\PowerENGAGE";
        private const string REG_NAME = "InstallDir";

        private static string powerEngageMsi;
        private static string brandMsi;

        /// <summary>
        /// A negative value names the step of Run that stopped the chain; only Success is zero.
        /// </summary>
        public enum ErrorCode
        {
            ParameterError = -1,
            ExistError = -2,
            InstallError = -3,
            GenerateJsonError = -4,
            RunPowerEngage = -5,
            Success = 0,
        }

        public static ErrorCode Run(UiSelectedParameter selectedParam)
        {
            try
            {
                // Both device identifiers are required because GenerateJsonFile passes them on the
                // agent's command line.
                if (string.IsNullOrEmpty(selectedParam.deviceInfo.modelName) ||
                    string.IsNullOrEmpty(selectedParam.deviceInfo.serialNumber))
                {
                    return ErrorCode.ParameterError;
                }

                if (!IsExistAviataModules())
                {
                    return ErrorCode.ExistError;
                }

                if (!Install()) {
                    return ErrorCode.InstallError;
                }

                if (!GenerateJsonFile(selectedParam.deviceInfo.modelName, selectedParam.deviceInfo.serialNumber)) {
                    return ErrorCode.GenerateJsonError;
                }

                if (!RunPowerEngage()) {
                    return ErrorCode.RunPowerEngage;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return ErrorCode.Success;
        }

        /// <summary>
        /// Returns true only when an Aviata folder next to this assembly holds at least one file
        /// for each pattern; when several files match, the first name GetFiles lists is used. The
        /// static fields are assigned whenever the folder exists, even if the result is false.
        /// </summary>
        public static bool IsExistAviataModules()
        {
            string directory = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "Aviata");

            if (Directory.Exists(directory))
            {
                powerEngageMsi =
                    Directory.GetFiles(directory, @"PowerEngage*.msi").FirstOrDefault();
                brandMsi =
                    Directory.GetFiles(directory, @"Brother*.msi").FirstOrDefault();

                if (powerEngageMsi != null && brandMsi != null)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Install()
        {
            // Installs the agent package and then the brand package with no installer UI; the
            // method returns true once both calls have returned.
            WindowsInstaller.Install(
                powerEngageMsi,
                string.Empty,
                WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE);
            WindowsInstaller.Install(
                brandMsi,
                string.Empty,
                WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE);

            return true;
        }

        private static bool GenerateJsonFile(string modelName, string serialNumber)
        {
            // Serial and model are each wrapped in double quotes, so values containing spaces stay
            // single arguments.
            string arg = string.Format(@"json brother /serial=""{0}"" /brand=brother /model=""{1}""", serialNumber, modelName);

            string powerEngageExePath = Path.Combine(
                HandleRegistry.GetLocalMachineRegistryValue<string>(
                    REG_KEY, REG_NAME),
                "PowerENGAGE.exe");

            // A missing executable at the registry-derived path returns false, which Run maps to
            // GenerateJsonError.
            if (!File.Exists(powerEngageExePath))
            {
                return false;
            }

            bool result = false;
            try
            {
                using (Process ps = Process.Start(powerEngageExePath, arg))
                {
                    // Waits for the json command to finish, so it has completed before
                    // RunPowerEngage starts the agent.
                    ps.WaitForExit();
                    result = true;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        private static bool RunPowerEngage()
        {
            string arg = "scheduled-run";
            string powerEngageExePath = Path.Combine(
                HandleRegistry.GetLocalMachineRegistryValue<string>(
                    REG_KEY, REG_NAME),
                "PowerENGAGE.exe");

            if (!File.Exists(powerEngageExePath))
            {
                return false;
            }

            bool result = false;
            try
            {
                // Unlike GenerateJsonFile this does not wait; disposing the Process object only
                // releases its handle and leaves the agent running.
                using (Process ps = Process.Start(powerEngageExePath, arg))
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
    }
}
