using System;
using InstUI.ExportLog;
using SetupCommonLib;

namespace InstUI.SoftwareInstallLibrary
{
    /// <summary>
    /// Registers an application for the scan-button events of a WIA device through the Windows
    /// Image Acquisition automation library, so that pressing a scan key on the device starts it.
    /// </summary>
    public class WiaEventManager
    {
        /// <summary>Still-image applications: value name is the application, data its command line.</summary>
        private const string RegisteredApplicationsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\StillImage\Registered Applications";

        /// <summary>WiaEventFlag.ActionEvent: events that start an application.</summary>
        private const int ActionEvent = 2;

        private readonly Type deviceManagerType;

        /// <summary>
        /// True when the WIA automation library (wiaaut.dll) is registered on this machine.
        /// </summary>
        public bool IsAvaiable
        {
            get { return deviceManagerType != null; }
        }

        public WiaEventManager()
        {
            deviceManagerType = Type.GetTypeFromProgID("WIA.DeviceManager");
        }

        /// <summary>
        /// Registers the application for the network device whose WIA port names its node name or
        /// IP address.
        /// </summary>
        public bool RegisterWithNetwork(string appKeyName, string nodeName, string ipAddress)
        {
            return Register(appKeyName, "Port", port =>
                (!string.IsNullOrEmpty(nodeName) && port.IndexOf(nodeName, StringComparison.OrdinalIgnoreCase) >= 0)
                || (!string.IsNullOrEmpty(ipAddress) && port.IndexOf(ipAddress, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// Registers the application for the USB device whose Plug and Play ID holds the vendor and
        /// product IDs joined by an ampersand (for example VID_04F9&amp;PID_0123).
        /// </summary>
        public bool RegisterWithUSB(string appKeyName, string vendorID, string productID)
        {
            string hardwareId = vendorID + "&" + productID;
            return Register(appKeyName, "PnP ID String", pnpId => pnpId.IndexOf(hardwareId, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Finds the first WIA device whose property matches and registers the application's
        /// registered command line for each of its action events. False when the application has
        /// no command line, no device matches or the device has no action event.
        /// </summary>
        private bool Register(string appKeyName, string propertyName, Func<string, bool> isTarget)
        {
            string command = Environment.Is64BitOperatingSystem
                ? HandleRegistry.GetLocalMachineRegistryValue64<string>(RegisteredApplicationsKey, appKeyName)
                : HandleRegistry.GetLocalMachineRegistryValue<string>(RegisteredApplicationsKey, appKeyName);
            if (string.IsNullOrEmpty(command))
            {
                ExportLogManager.WriteLog("WiaEvent: no command line for " + appKeyName);
                return false;
            }

            dynamic manager = Activator.CreateInstance(deviceManagerType);
            foreach (dynamic info in manager.DeviceInfos)
            {
                string value = null;
                foreach (dynamic property in info.Properties)
                {
                    if ((string)property.Name == propertyName)
                    {
                        value = Convert.ToString(property.Value);
                    }
                }
                if (string.IsNullOrEmpty(value) || !isTarget(value))
                {
                    continue;
                }

                string deviceId = info.DeviceID;
                bool registered = false;
                foreach (dynamic deviceEvent in info.Connect().Events)
                {
                    if (((int)deviceEvent.Type & ActionEvent) != 0)
                    {
                        manager.RegisterPersistentEvent(command, appKeyName, appKeyName, GetIcon(command), (string)deviceEvent.EventID, deviceId);
                        registered = true;
                    }
                }
                ExportLogManager.WriteLog("WiaEvent: " + appKeyName + " on " + deviceId + " Result:" + registered.ToString());
                return registered;
            }
            ExportLogManager.WriteLog("WiaEvent: no device for " + appKeyName);
            return false;
        }

        /// <summary>
        /// The first icon of the program that the command line starts, as "path,0".
        /// </summary>
        private static string GetIcon(string command)
        {
            string program = command.Trim();
            if (program.StartsWith("\""))
            {
                int close = program.IndexOf('"', 1);
                program = close > 0 ? program.Substring(1, close - 1) : program.Substring(1);
            }
            else if (program.IndexOf(' ') > 0)
            {
                program = program.Substring(0, program.IndexOf(' '));
            }
            return program + ",0";
        }
    }
}
