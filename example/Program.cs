/*
 * Splits the command line into named options, repeated --reg values and plain words, builds a
 * UiSelectedParameter from the options, and writes any --reg values under its model key. Run then
 * sends the first plain word to one library job and prints the result. The exit code is 1 when
 * there is no word or the word is unknown, 2 when the job throws, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SoftwareInstallLib;
using UiInfoLib;

namespace Example
{
    /// <summary>
    /// Runs one library job from the command line, with a UiSelectedParameter built the way the
    /// wizard fills it (device, .dat files, model key), and prints what the call returned.
    /// </summary>
    class Program
    {
        const string Usage = "usage: Example.exe install <FeatureKey> | launch <Launcher> | firmcheck | updatecheck | buttonreg | devices | mib get <dest> <oid> | mib set <dest> <oid> <value> | removehelp <section> [autorun path]\n"
            + "  options: --series <dat> --model <dat> --lang <dat> --device <n from devices> --modelname <name> --serial <number> --omnijoin <0|1> --ip <address> --node <name> --usbport <port>\n"
            + "           --reg <Name>=<Value> (repeatable) writes a BrMfInfo value of the device first, as the install processes that need the wizard's resources do";

        static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            List<string> words = new List<string>();
            List<string> values = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                // --reg may be given several times, so its values go to a list rather than the
                // options dictionary.
                if (args[i] == "--reg" && i + 1 < args.Length)
                {
                    values.Add(args[++i]);
                }
                else if (args[i].StartsWith("--") && i + 1 < args.Length)
                {
                    // A repeated option keeps its last value. A "--name" that is the last argument
                    // has nothing after it, so it falls through and becomes a plain word.
                    options[args[i].Substring(2)] = args[++i];
                }
                else
                {
                    words.Add(args[i]);
                }
            }
            // Options alone, such as "--series a.dat", leave no word to run, so the usage text is
            // shown.
            if (words.Count < 1)
            {
                Console.WriteLine(Usage);
                return 1;
            }

            // The parameter must be built before the --reg writes, because they are keyed by
            // param.modelIFKey, which BuildParameter sets last.
            UiSelectedParameter param = BuildParameter(options);
            foreach (string value in values)
            {
                // Splits at the first '=', so "Path=C:\a=b" writes Path with the value "C:\a=b". A
                // --reg value must contain '='.
                new BrMfInfoRegistry().WriteRegStringData(value.Substring(0, value.IndexOf('=')), value.Substring(value.IndexOf('=') + 1), param.modelIFKey);
            }
            try
            {
                // Only Run is guarded. Errors in BuildParameter or the --reg writes are not caught
                // here.
                return Run(words, param);
            }
            catch (Exception ex)
            {
                // Reflection's Invoke and Task.Result wrap a job's own exception, so the inner one
                // is printed when there is one. A missing argument word, such as "install" with no
                // feature key, also ends here with code 2.
                Console.WriteLine(words[0] + " failed: " + (ex.InnerException ?? ex).GetType().Name + " " + (ex.InnerException ?? ex).Message);
                return 2;
            }
        }

        static int Run(List<string> words, UiSelectedParameter param)
        {
            switch (words[0])
            {
                case "install":
                    // The feature is added to featureSelected before the factory is called, so the
                    // process it creates sees that feature as chosen.
                    param.featureSelected.Add(words[1]);
                    Console.WriteLine("Install " + words[1] + ": " + new SoftwareInstallProcessFactory(param).Create(words[1]).Install());
                    return 0;
                case "launch":
                    // The true argument makes an unknown launcher name throw instead of returning
                    // null, so it is reported with code 2.
                    Type launcher = typeof(OptionalSoftwareLibrary.LaunchCommon).Assembly.GetType("OptionalSoftwareLibrary." + words[1], true);
                    // Launchers have Run(UiSelectedParameter); CDLabeler has Install(UiSelectedParameter), VCRuntime RuntimeInstall().
                    MethodInfo run = launcher.GetMethod("Run", new[] { typeof(UiSelectedParameter) }) ?? launcher.GetMethod("Install", new[] { typeof(UiSelectedParameter) });
                    // Launchers are looked up as static methods, so Invoke gets a null target.
                    // RuntimeInstall takes no parameters, so its argument array is null. A class
                    // with none of the three methods leaves run null, and the call then fails with
                    // code 2.
                    object[] arguments = { param };
                    if (run == null)
                    {
                        run = launcher.GetMethod("RuntimeInstall", Type.EmptyTypes);
                        arguments = null;
                    }
                    Console.WriteLine(run.Name + " " + words[1] + ": " + run.Invoke(null, arguments));
                    return 0;
                case "firmcheck":
                    // Result blocks until the asynchronous download finishes. A failure is
                    // reported through result.e rather than thrown.
                    FirmUpdateCheck.FirmUpdate.ServiceReturn result = new FirmUpdateCheck.FirmUpdate.FirmUpdateService().DownloadFirmUpdateTool(param.modelIFKey).Result;
                    Console.WriteLine("Firmware update check: " + (result.succeed ? "update tool at " + result.toolPath : "no update" + (result.e != null ? " (" + result.e.Message + ")" : "")));
                    if (result.succeed)
                    {
                        // As the wizard's finish page does: the tool is started only when its signature is trusted.
                        Console.WriteLine("Firmware update tool started: " + new FirmUpdateCheck.FirmUpdate.FirmUpdateService().RunFirmUpdateTool(result.toolPath, result.baseInformation, result.updateInformation, param.IsODM()).Item1);
                    }
                    return 0;
                case "updatecheck":
                    // Result blocks until the update check finishes.
                    var update = OptionalSoftwareLibrary.iPrintAndScan.CheckUpdateExists(param).Result;
                    Console.WriteLine("iPrint&Scan update check: " + update.Result + (update.LatestVersion != null ? ", latest " + update.LatestVersion : ""));
                    return 0;
                case "buttonreg":
                    var registration = new InstUI.SoftwareInstallLibrary.ButtonRegistrationManager().ButtonRegistration(param.deviceInfo);
                    Console.WriteLine("Button registration: " + registration.ProccessResult + ", " + registration.ErrorCode);
                    return 0;
                case "devices":
                    List<SearchDeviceLib.DeviceInfo> found = SearchDevices();
                    for (int i = 0; i < found.Count; i++)
                    {
                        Console.WriteLine(i + ": " + found[i].modelName + " usb=" + found[i].usbPort + " ip=" + found[i].ipAddress + " node=" + found[i].nodeName + " serial=" + found[i].serialNumber);
                    }
                    return 0;
                case "mib":
                    // For "get", value starts at 0 and is passed by ref so that the request can
                    // fill it. For "set", words[4] must be an integer or int.Parse throws.
                    int value = words[1] == "set" ? int.Parse(words[4]) : 0;
                    int code = words[1] == "set" ? MIB.BrMIBCommunication.SetRequest(words[2], words[3], value) : MIB.BrMIBCommunication.GetRequest(words[2], words[3], ref value);
                    Console.WriteLine("MIB " + words[1] + " " + words[3] + ": code " + code + ", value " + value);
                    return 0;
                case "removehelp":
                    FendaTix.RemoveBrotherHelp.RemoveReg(words[1]);
                    // The autorun entry is removed only when a path follows the section.
                    if (words.Count > 2)
                    {
                        FendaTix.RemoveBrotherHelp.RemoveAutorunReg(words[2]);
                    }
                    Console.WriteLine("Removed help registration " + words[1]);
                    return 0;
            }
            // An unknown first word shows the usage text and gives exit code 1, as an empty
            // command line does.
            Console.WriteLine(Usage);
            return 1;
        }

        /// <summary>The devices of the models in the wizard's modellist.dat on every interface, as the device page searches them.</summary>
        static List<SearchDeviceLib.DeviceInfo> SearchDevices()
        {
            // modellist.dat is looked for next to the executable, not in the working directory.
            string modelList = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modellist.dat");
            return SearchDeviceLib.SearchDevice.EnumrateDevice(modelList, false, SearchDeviceLib.ConnectType.LOCAL | SearchDeviceLib.ConnectType.NETWORK, 5, false, false);
        }

        static UiSelectedParameter BuildParameter(Dictionary<string, string> options)
        {
            UiSelectedParameter param = new UiSelectedParameter();
            string value;
            if (options.TryGetValue("device", out value))
            {
                // --device is an index into a new search, so it matches a "devices" listing only
                // if the search finds the same devices in the same order. An index outside the
                // list throws here, before Run's handler.
                param.deviceInfo = SearchDevices()[int.Parse(value)];
            }
            // Each option replaces the value of the found device. Without --device, the options
            // fill an empty DeviceInfo.
            param.deviceInfo.modelName = options.TryGetValue("modelname", out value) ? value : param.deviceInfo.modelName;
            param.deviceInfo.serialNumber = options.TryGetValue("serial", out value) ? value : param.deviceInfo.serialNumber;
            param.deviceInfo.ipAddress = options.TryGetValue("ip", out value) ? value : param.deviceInfo.ipAddress;
            param.deviceInfo.nodeName = options.TryGetValue("node", out value) ? value : param.deviceInfo.nodeName;
            param.deviceInfo.usbPort = options.TryGetValue("usbport", out value) ? value : param.deviceInfo.usbPort;
            param.RunOmnijoin = options.TryGetValue("omnijoin", out value) && value == "1";
            param.Interface = string.IsNullOrEmpty(param.deviceInfo.ipAddress) && string.IsNullOrEmpty(param.deviceInfo.nodeName) ? UiSelectedParameterConstants.USB_INTERFACE : UiSelectedParameterConstants.NETWORK_INTERFACE;
            foreach (string kind in new[] { "series", "model", "lang" })
            {
                if (options.TryGetValue(kind, out value))
                {
                    // "series" becomes "SeriesDat", and likewise ModelDat and LangDat.
                    // UiSelectedParameter returns empty config values until all three keys are
                    // present.
                    param.datFilesInfo[char.ToUpper(kind[0]) + kind.Substring(1) + "Dat"] = value;
                }
            }
            // The model key is derived from deviceInfo, so it is set only after every device field
            // has its final value.
            param.modelIFKey = new BrMfInfoRegistry().SetModelIFKey(param.deviceInfo);
            return param;
        }
    }
}
