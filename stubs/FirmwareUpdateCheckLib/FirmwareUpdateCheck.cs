/*
 * Stand-in for the maker's FirmwareUpdateCheckLib, which asks the device for its firmware versions,
 * asks the firmware server for the latest ones and downloads/starts the update tool.
 * Device: FIRMUPDATE_DEVICE (default FirmDevice.txt next to this assembly), tab-separated lines
 *   "modelIFKey model firmId currentVersion".
 * Server: FIRMUPDATE_SERVER = file path or http://127.0.0.1:port/... (asked with ?model=...), tab-separated lines
 *   "model firmId latestVersion downloaderURL". The downloader URL may be http://, file:// or a path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace FirmwareUpdateCheckLib
{
    public class FirmBaseInformation
    {
        public string ModelIFKey { get; set; }
        public string ModelName { get; set; }
    }

    public class FirmUpdateInformation
    {
        public string FirmId { get; set; }
        public string CurrentVersion { get; set; }
        public string LatestVersion { get; set; }
        public string DownloaderURL { get; set; }
        public bool IsExistUpdate { get; set; }
    }

    public class FirmUpdateCheckResult
    {
        public FirmBaseInformation FirmBaseInfo { get; set; }
        public List<FirmUpdateInformation> FirmUpdatedInfoList { get; } = new List<FirmUpdateInformation>();
    }

    public class FirmwareUpdateCheck
    {
        public async Task<FirmUpdateCheckResult> CheckFirmUpdateAsync(string modelIFKey, CancellationToken? cancellationToken, bool isODM, bool isDSModel, bool isDebug)
        {
            string devFile = Environment.GetEnvironmentVariable("FIRMUPDATE_DEVICE");
            if (string.IsNullOrEmpty(devFile))
            {
                devFile = Path.Combine(Path.GetDirectoryName(typeof(FirmwareUpdateCheck).Assembly.Location), "FirmDevice.txt");
            }
            var device = Rows(File.ReadAllText(devFile), 4).Where(r => r[0] == modelIFKey).ToList();
            if (device.Count == 0)
            {
                throw new InvalidOperationException("Device not found : " + modelIFKey);
            }
            var result = new FirmUpdateCheckResult { FirmBaseInfo = new FirmBaseInformation { ModelIFKey = modelIFKey, ModelName = device[0][1] } };

            string server = Environment.GetEnvironmentVariable("FIRMUPDATE_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                throw new InvalidOperationException("FIRMUPDATE_SERVER is not set.");
            }
            string body;
            if (server.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                using (var client = new WebClient())
                using (cancellationToken?.Register(client.CancelAsync))
                {
                    body = await client.DownloadStringTaskAsync(server + (server.Contains("?") ? "&" : "?") + "model=" + Uri.EscapeDataString(device[0][1])).ConfigureAwait(false);
                }
            }
            else
            {
                body = File.ReadAllText(server);
            }
            var served = Rows(body, 4).Where(r => r[0] == device[0][1]).ToList();
            foreach (var firm in device)
            {
                var latest = served.FirstOrDefault(r => r[1] == firm[2]);
                result.FirmUpdatedInfoList.Add(new FirmUpdateInformation
                {
                    FirmId = firm[2],
                    CurrentVersion = firm[3],
                    LatestVersion = latest?[2],
                    DownloaderURL = latest?[3],
                    IsExistUpdate = latest != null && new Version(latest[2]) > new Version(firm[3])
                });
            }
            return result;
        }

        private static IEnumerable<string[]> Rows(string text, int columns)
        {
            return text.Split('\n').Select(l => l.Split('#')[0].TrimEnd('\r').Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries)).Where(r => r.Length >= columns);
        }
    }
}

namespace FirmwareUpdateCheckLib.UpdateTool
{
    public class FirmUpdateToolRunner
    {
        private readonly bool isODM;

        public FirmUpdateToolRunner(FirmBaseInformation baseInformation, FirmUpdateInformation updateInformation, bool isODM)
        {
            this.isODM = isODM;
        }

        /// <summary>Starts the update tool for the model and firmware part and waits for it.</summary>
        public void Run(string toolPath, FirmBaseInformation baseInformation, FirmUpdateInformation updateInformation)
        {
            string args = "\"" + baseInformation.ModelName + "\" " + updateInformation.FirmId + " " + updateInformation.LatestVersion + (isODM ? " /odm" : "");
            using (var p = Process.Start(new ProcessStartInfo(toolPath, args) { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
        }
    }
}

namespace FirmwareUpdateCheckLib.UpdateTool.Download
{
    public class UpdateToolDownloader
    {
        /// <summary>Downloads the tool into %TEMP%\FirmUpdateTool and returns its path.</summary>
        public async Task<string> DownloadAsync(string url, Action<int> progress, CancellationToken? cancellationToken)
        {
            var uri = Uri.IsWellFormedUriString(url, UriKind.Absolute) ? new Uri(url) : new Uri(Path.GetFullPath(url));
            string dir = Path.Combine(Path.GetTempPath(), "FirmUpdateTool");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, Path.GetFileName(uri.LocalPath));
            using (var client = new WebClient())
            using (cancellationToken?.Register(client.CancelAsync))
            {
                client.DownloadProgressChanged += (s, e) => progress(e.ProgressPercentage);
                await client.DownloadFileTaskAsync(uri, path).ConfigureAwait(false);
            }
            return path;
        }
    }
}
