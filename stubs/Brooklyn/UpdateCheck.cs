/*
 * Stand-in for the maker's update-check SDK (Brooklyn.AppDevKit.UpdateCheck), which asks the update
 * server whether a newer application exists. The "server" is a local source named by a setting:
 * UPDATECHECK_URL (http://127.0.0.1:port/path, asked with a GET carrying the request in the query)
 * or UPDATECHECK_FILE (default UpdateCheck.txt next to this assembly). Both answer with lines
 * "modelId/appId=version" or "appId=version" (the model-specific line wins); '#' starts a comment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Brooklyn.AppDevKit.UpdateCheck.Communication;
using Brooklyn.AppDevKit.UpdateCheck.Interfaces;
using Brooklyn.AppDevKit.UpdateCheck.Models;
using Brooklyn.AppDevKit.UpdateCheck.Models.Applications;

namespace Brooklyn.AppDevKit.UpdateCheck.Models
{
    /// <summary>Its caller offers the update when the result is the default value, so UpdateExists comes first.</summary>
    public enum UpdateCheckResultType
    {
        UpdateExists,
        Uptodate
    }

    /// <summary>One application's answer; one that no answer has filled reads as up to date.</summary>
    public class UpdateInformation
    {
        public UpdateCheckResultType Result { get; set; } = UpdateCheckResultType.Uptodate;
        public string ApplicationId { get; set; }
        public string LatestVersion { get; set; }
    }

    public class ApplicationsUpdateInformation
    {
        public List<KeyValuePair<string, UpdateInformation>> UpdateCheckResults { get; } = new List<KeyValuePair<string, UpdateInformation>>();
    }
}

namespace Brooklyn.AppDevKit.UpdateCheck.Models.Applications
{
    public class ApplicationVersion
    {
        public ApplicationVersion(string applicationId, string version)
        {
            ApplicationId = applicationId;
            Version = version;
        }

        public string ApplicationId { get; }
        public string Version { get; }
    }

    public class ApplicationsInformation
    {
        public ApplicationsInformation(string modelId, string serialNumber, string lcid, ApplicationVersion maintenance)
        {
            ModelId = modelId;
            SerialNumber = serialNumber;
            Lcid = lcid;
            Maintenance = maintenance;
        }

        public string ModelId { get; }
        public string SerialNumber { get; }
        public string Lcid { get; }
        public ApplicationVersion Maintenance { get; }
    }
}

namespace Brooklyn.AppDevKit.UpdateCheck.Interfaces
{
    public interface IEnviroment
    {
        string OSVersion { get; }
    }
}

namespace Brooklyn.AppDevKit.UpdateCheck.Enviroment
{
    public class OSEnviroment : IEnviroment
    {
        public string OSVersion => Environment.OSVersion.Version.ToString();
    }
}

namespace Brooklyn.AppDevKit.UpdateCheck.Communication
{
    /// <summary>Normal asks the release server, WebInspect the inspection one (sent as "mode").</summary>
    public enum InspectMode
    {
        Normal,
        WebInspect,
        Operation = Normal,
        Debug = WebInspect
    }
}

namespace Brooklyn.AppDevKit.UpdateCheck.Communication.Proxy
{
    public static class WebProxyCreater
    {
        public static IWebProxy CreateDefault()
        {
            return WebRequest.DefaultWebProxy;
        }
    }
}

namespace Brooklyn.AppDevKit.UpdateCheck
{
    public class UpdateChecker
    {
        public async Task<ApplicationsUpdateInformation> CheckUpdatesForUpdateFileAsnyc(ApplicationsInformation information, IEnviroment environment, IWebProxy webProxy, InspectMode mode)
        {
            var app = information.Maintenance;
            string url = Environment.GetEnvironmentVariable("UPDATECHECK_URL");
            string body;
            if (!string.IsNullOrEmpty(url))
            {
                using (var client = new WebClient { Proxy = webProxy })
                {
                    string query = "model=" + Uri.EscapeDataString(information.ModelId) + "&app=" + Uri.EscapeDataString(app.ApplicationId)
                        + "&version=" + Uri.EscapeDataString(app.Version) + "&lcid=" + information.Lcid + "&os=" + environment.OSVersion + "&mode=" + mode;
                    body = await client.DownloadStringTaskAsync(url + (url.Contains("?") ? "&" : "?") + query).ConfigureAwait(false);
                }
            }
            else
            {
                string file = Environment.GetEnvironmentVariable("UPDATECHECK_FILE");
                if (string.IsNullOrEmpty(file))
                {
                    file = Path.Combine(Path.GetDirectoryName(typeof(UpdateChecker).Assembly.Location), "UpdateCheck.txt");
                }
                body = File.ReadAllText(file);
            }

            var served = body.Split('\n').Select(l => l.Split('#')[0].Trim()).Where(l => l.Contains("="))
                .ToLookup(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
            string latest = served[information.ModelId + "/" + app.ApplicationId].Concat(served[app.ApplicationId]).FirstOrDefault();
            var result = new ApplicationsUpdateInformation();
            if (latest != null)
            {
                var info = new UpdateInformation
                {
                    ApplicationId = app.ApplicationId,
                    LatestVersion = latest,
                    Result = new Version(latest) > new Version(app.Version) ? UpdateCheckResultType.UpdateExists : UpdateCheckResultType.Uptodate
                };
                result.UpdateCheckResults.Add(new KeyValuePair<string, UpdateInformation>(app.ApplicationId, info));
            }
            return result;
        }
    }
}
