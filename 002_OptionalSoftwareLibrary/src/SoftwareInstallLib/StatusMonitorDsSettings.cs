namespace SoftwareInstallLib
{
    /// <summary>
    /// The scanner-side status monitor's entry for a driver, with the same values as the
    /// printer side, under SOFTWARE\Brother\StatusMonitorDS\Devices\&lt;driver name&gt;.
    /// </summary>
    public static class StatusMonitorDsSettings
    {
        public static void WriteStatusMonitorReg(string modelIFKey, string driverName, string modelName, int printerType, string bscModel, string statusMonitorPath, string brStsMonIni)
        {
            StatusMonitorSettings.WriteDeviceReg(@"SOFTWARE\Brother\StatusMonitorDS\Devices\" + driverName, modelIFKey, modelName, printerType, bscModel, statusMonitorPath, brStsMonIni);
        }
    }
}
