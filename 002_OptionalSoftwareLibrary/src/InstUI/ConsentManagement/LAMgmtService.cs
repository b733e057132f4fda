using System;
using System.Globalization;
using System.Threading.Tasks;
using InstUI.ExportLog;
using InstUI.SetupCommonLibrary;
using LAMgmtServer;
using SearchDeviceLib;

namespace InstUI.ConsentManagement
{
    public enum LAMgmtResultCode
    {
        Success,
        CommunicationError
    }

    public class LAMgmtResult
    {
        public LAMgmtResultCode ResultCode { get; }

        public LAMgmtResult(LAMgmtResultCode resultCode)
        {
            ResultCode = resultCode;
        }
    }

    /// <summary>
    /// Sends the user's licence-agreement consent for the device to the maker's consent server.
    /// </summary>
    public class LAMgmtService
    {
        private readonly DeviceInfo deviceInfo;
        private readonly int langID;
        private readonly bool silent;
        private readonly bool agreed;

        /// <param name="silent">True for a silent install, where nobody saw the licence page.</param>
        /// <param name="agreed">True when the user ticked Agree on the licence page.</param>
        public LAMgmtService(DeviceInfo deviceInfo, int langID, bool silent, bool agreed)
        {
            this.deviceInfo = deviceInfo;
            this.langID = langID;
            this.silent = silent;
            this.agreed = agreed;
        }

        /// <summary>
        /// Sends one record: UTC time, model, serial number, language ID, home location and the two
        /// flags, as tab-separated name=value pairs. Never throws: a failed send gives
        /// CommunicationError.
        /// </summary>
        public async Task<LAMgmtResult> TrySendAgreementAsync()
        {
            string record = string.Join("\t",
                "time=" + DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture),
                "model=" + deviceInfo.modelName,
                "serial=" + deviceInfo.serialNumber,
                "lang=" + langID.ToString(CultureInfo.InvariantCulture),
                "region=" + GeoInfoService.GetGeoInfo_ISO2(),
                "agreed=" + agreed.ToString(),
                "silent=" + silent.ToString());
            try
            {
                // The installer waits on .Result, so the rest must not need its UI thread.
                await ConsentServer.PostAgreementAsync(record).ConfigureAwait(false);
                return new LAMgmtResult(LAMgmtResultCode.Success);
            }
            catch (Exception ex)
            {
                ExportLogManager.WriteLog("LAMgmt: " + ex.Message);
                return new LAMgmtResult(LAMgmtResultCode.CommunicationError);
            }
        }
    }
}
