using System;
using System.IO;
using System.Reflection;
using BolService;
using BolService.Data;
using InstUI.ExportLog;
using SetupCommonLib;

namespace InstUI.SoftwareInstallLibrary
{
    /// <summary>
    /// Asks the maker's online subscription service about the chosen model. The series it serves
    /// are listed in BolService.ini beside the program, [BolService] TargetSeries, separated by
    /// commas.
    /// </summary>
    public class Subscription
    {
        /// <summary>
        /// Answer of the service. The default is the answer for a model without a subscription.
        /// </summary>
        public class SubscriptionReturn
        {
            public bool succeed = false;
            public ResultCode resultCode = ResultCode.RC_NOT_APPLICABLE;
        }

        private readonly SubscriptionClient client;

        private readonly string[] targetSeries;

        /// <param name="serverConfig">BolService.ini's ServerConfig: which server to ask.</param>
        public Subscription(int serverConfig)
        {
            client = new SubscriptionClient(serverConfig);
            string iniPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "BolService.ini");
            targetSeries = new IniFile(iniPath)["BolService", "TargetSeries"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// True when BolService.ini lists the series, ignoring case and blanks.
        /// </summary>
        public bool IsSubscriptionServiceSeries(string seriesID)
        {
            foreach (string series in targetSeries)
            {
                if (string.Equals(series.Trim(), seriesID, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the service for the model's subscription; succeed is true only for RC_SUCCESS.
        /// </summary>
        public SubscriptionReturn GetSubscriptionParam(string modelName, int langID)
        {
            ResultCode code = client.GetSubscription(modelName, langID);
            ExportLogManager.WriteLog("Subscription " + modelName + " Result:" + code.ToString());
            return new SubscriptionReturn { succeed = code == ResultCode.RC_SUCCESS, resultCode = code };
        }
    }
}
