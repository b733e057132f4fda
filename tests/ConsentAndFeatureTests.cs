/*
 * Checks two things. LAMgmtService reports a consent post as failed or recorded depending on
 * whether LAMGMT_CONSENT_FILE is set. FeatureSelect builds its feature list from the series and
 * model .dat files, reading the section that matches the device's interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using InstUI.ConsentManagement;
using SearchDeviceLib;
using SoftwareInstallLib;
using UiInfoLib;
using Xunit;

public class ConsentAndFeatureTests
{
    [Fact]
    public async Task ConsentIsRecordedByTheServerAndFailsWhenItIsOutOfReach()
    {
        string file = Path.GetTempFileName();
        var device = new DeviceInfo { modelName = "Model-T1", serialNumber = "E12345" };
        try
        {
            // With the setting cleared, ConsentServer returns a faulted task, and the service
            // reports it as CommunicationError in its result instead of letting the await throw.
            Environment.SetEnvironmentVariable("LAMGMT_CONSENT_FILE", null);
            Assert.Equal(LAMgmtResultCode.CommunicationError, (await new LAMgmtService(device, 1041, false, true).TrySendAgreementAsync()).ResultCode);

            Environment.SetEnvironmentVariable("LAMGMT_CONSENT_FILE", file);
            Assert.Equal(LAMgmtResultCode.Success, (await new LAMgmtService(device, 1041, false, true).TrySendAgreementAsync()).ResultCode);
            string line = File.ReadAllText(file);
            // The record is one appended line of tab-separated fields, checked by substring, so
            // the field between lang and agreed is not pinned.
            Assert.Contains("model=Model-T1\tserial=E12345\tlang=1041\t", line);
            Assert.Contains("agreed=True\tsilent=False", line);
        }
        finally
        {
            Environment.SetEnvironmentVariable("LAMGMT_CONSENT_FILE", null);
            File.Delete(file);
        }
    }

    [Fact]
    public void FeaturesComeFromTheInterfaceSectionAndLaterDatFilesWin()
    {
        string dir = Path.Combine(Path.GetTempPath(), "features" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // ScannerDriver is set in both files: the model's 0 replaces the series' 3 but keeps its
        // place in the key order. Bad=x is not a number and does not appear in the result.
        File.WriteAllText(Path.Combine(dir, "series.dat"), "[FeatureU]\nPrinterDriver=3\nScannerDriver=3\n[FeatureL]\nRemoteSetup=1\n");
        File.WriteAllText(Path.Combine(dir, "model.dat"), "[FeatureU]\nScannerDriver=0\nUserGuide=2\nBad=x\n");
        File.WriteAllText(Path.Combine(dir, "lang.dat"), "[Lang]\nLangName=English\n");
        var uiParam = new UiSelectedParameter();
        uiParam.datFilesInfo["SeriesDat"] = Path.Combine(dir, "series.dat");
        uiParam.datFilesInfo["ModelDat"] = Path.Combine(dir, "model.dat");
        uiParam.datFilesInfo["LangDat"] = Path.Combine(dir, "lang.dat");

        var usb = FeatureSelect.EnumrateTargetFeature(uiParam);
        Assert.Equal(new[] { "PrinterDriver", "ScannerDriver", "UserGuide" }, usb.Keys);
        Assert.Equal(new[] { 3, 0, 2 }, usb.Values);

        // An IP address makes the device a network one, so only the FeatureL section is read.
        uiParam.deviceInfo.ipAddress = "127.0.0.1";
        Assert.Equal(new Dictionary<string, int> { { "RemoteSetup", 1 } }, FeatureSelect.EnumrateTargetFeature(uiParam));
        Directory.Delete(dir, true);
    }
}
