/*
 * Builds tracking URLs that carry a model, a serial, a per-machine identifier and an optional
 * application tag. One shared instance comes from GetInstance, and its private constructor settles
 * the identifier from the registry once. SetWebTrackingPrameter must be called before
 * GetWebTrackingURL, or the model and serial parts come out empty. GetWebTrackingURL adds only the
 * query parameters the URL does not already carry.
 */
using SetupCommonLib;
using System;
using System.Net.NetworkInformation;

namespace InstUI.SoftwareInstallLibrary
{
    public class WebTracking
    {
        /// <summary>
        /// Bidパラメータ
        /// </summary>
        public string Bid { get; private set; }

        /// <summary>
        /// Modelパラメータ
        /// </summary>
        private string _modelParam;
        public string ModelParam
        {
            get
            {
                return _modelParam;
            }
            set
            {
                try
                {
                    // Stored already escaped, e.g. Model A becomes Model%20A; a null value throws
                    // inside EscapeDataString and is stored as empty.
                    _modelParam = Uri.EscapeDataString(value);
                }
                catch
                {
                    _modelParam = string.Empty;
                }
            }
        }

        /// <summary>
        /// Serialパラメータ
        /// </summary>
        public string SerialParam { get; set; }

        /// <summary>インスタンス</summary>
        private static WebTracking instance;

        public static class AppParam
        {
            public static readonly string WIN_INASTALLER = "installer";
            public static readonly string WIN_UTILITIES = "brlauncher";
            public static readonly string WIN_DESKTOP = "desktop_shortcut";
        }

        /// <summary> 不変の値</summary>
        private static class InConstants
        {
            /// <summary> 識別情報が格納されているレジストリキー</summary>
            public static readonly string BRINFO_REGKEY = @"SOFTWARE\Brother";

            /// <summary> 識別情報の値の名前</summary>
            public static readonly string BID_NAME = "bid";
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        public static WebTracking GetInstance()
        {
            // Creates the instance on the first call and keeps it in the static field, so the
            // registry work in the constructor runs once per process.
            WebTracking webtracking = WebTracking.instance ?? new WebTracking();
            WebTracking.instance = webtracking;
            return webtracking;
        }

        /// <summary>
        /// コンストラクタ
        /// Webトラッキングパラメータを取得する
        /// </summary>
        private WebTracking()
        {
            // Reads the same value through both the plain and the 64 registry methods and
            // reconciles them. If both are empty, a fresh GUID is written to both. If one is
            // empty, the other is copied across. If they differ, the plain read wins and
            // overwrites the 64 one.
            string bidKey32 = HandleRegistry.GetLocalMachineRegistryValue<string>(InConstants.BRINFO_REGKEY, InConstants.BID_NAME);
            string bidKey64 = HandleRegistry.GetLocalMachineRegistryValue64<string>(InConstants.BRINFO_REGKEY, InConstants.BID_NAME);
            string bid = Guid.NewGuid().ToString();
            if (string.IsNullOrEmpty(bidKey32) && string.IsNullOrEmpty(bidKey64))
            {
                HandleRegistry.SetLocalMachineRegistryValue(InConstants.BRINFO_REGKEY, InConstants.BID_NAME, bid);
                HandleRegistry.SetLocalMachineRegistryValue64(InConstants.BRINFO_REGKEY, InConstants.BID_NAME, bid);
                this.Bid = bid;
            }
            else if (string.IsNullOrEmpty(bidKey32) && !string.IsNullOrEmpty(bidKey64))
            {
                HandleRegistry.SetLocalMachineRegistryValue(InConstants.BRINFO_REGKEY, InConstants.BID_NAME, bidKey64);
                this.Bid = bidKey64;
            }
            else if (string.IsNullOrEmpty(bidKey64) && !string.IsNullOrEmpty(bidKey32))
            {
                HandleRegistry.SetLocalMachineRegistryValue64(InConstants.BRINFO_REGKEY, InConstants.BID_NAME, bidKey32);
                this.Bid = bidKey32;
            }
            else if (!bidKey32.Equals(bidKey64))
            {
                HandleRegistry.SetLocalMachineRegistryValue64(InConstants.BRINFO_REGKEY, InConstants.BID_NAME, bidKey32);
                this.Bid = bidKey32;
            }
            else
            {
                this.Bid = bidKey32;
            }

        }

        /// <summary>
        /// WEBトラッキングURLを取得する
        /// </summary>
        /// <param name="url">     URL</param>
        /// <param name="appParam">アプリパラメータ</param>
        /// <returns></returns>
        public string GetWebTrackingURL(string url, string appParam, string prodParamName = "prod", string serialParamName = "serial")
        {
            string trackingUrl = url;        // 戻り値
            string param = string.Empty;

            // A null url throws here. Only one trailing slash is removed, then ? is appended when
            // absent. Example: url p/, model Model A, serial S1, bid G and app installer give
            // p?prod=Model%20A&serial=S1&bid=G&app=installer.
            if (trackingUrl.EndsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                trackingUrl = trackingUrl.Substring(0, url.Length - 1);
            }

            if (trackingUrl.IndexOf('?') == -1)
            {
                trackingUrl += "?";
            }

            // The checks look for the literal text prod=, serial= and sn= even when other
            // parameter names are passed in, so a URL already carrying one of those gets no second
            // copy.
            if (trackingUrl.IndexOf("prod=") == -1)
            {
                param += "&" + prodParamName + "=" + this.ModelParam;
            }

            if (trackingUrl.IndexOf("serial=") == -1 && trackingUrl.IndexOf("sn=") == -1)
            {
                param += "&" + serialParamName + "=" + this.SerialParam;
            }

            param += "&bid=" + this.Bid;

            if (!string.IsNullOrEmpty(appParam))
            {
                param += "&app=" + appParam;
            }

            // When the URL ends with ?, the leading & of the first parameter is dropped; a URL
            // with an existing query keeps the & as separator.
            if (trackingUrl.EndsWith("?"))
            {
                param = param.Substring(1);
            }

            if (!string.IsNullOrEmpty(param))
            {
                trackingUrl += param;
            }

            return trackingUrl;
        }

        public void SetWebTrackingPrameter(string modelParam, string serialParam)
        {
            this.ModelParam = modelParam;
            // Unlike ModelParam, the serial is stored as given, with no escaping.
            this.SerialParam = serialParam;
        }
    }
}
