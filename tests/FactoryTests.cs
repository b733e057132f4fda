/*
 * Tests SoftwareInstallProcessFactory. Each test writes series, model and language .dat files for
 * one feature, creates that feature's process, and checks Install's return code. It also checks
 * what the install leaves behind: the product store named by MSI_PRODUCTS, the feature status in
 * InstalledInformationRegistry, registry values, the SearchDevice log or an INI file. In these
 * tests a return of 0 goes with status 1, and a return of 20 goes with status 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SoftwareInstallLib;
using UiInfoLib;
using Xunit;

public class FactoryTests
{
    /// <summary>
    /// Uses StatusIndicator as the feature key.
    /// </summary>
    private static UiSelectedParameter WriteModel(string package, out string company)
    {
        return WriteModel("StatusIndicator", package, out company);
    }

    /// <summary>Series, model and language .dat files in a new folder; the model names the feature's package.</summary>
    internal static UiSelectedParameter WriteModel(string feature, string package, out string company, string modelLines = "")
    {
        // A new company name on each call keeps each test's installed-status records and registry
        // keys apart from those of earlier runs.
        company = "TestVendor" + Guid.NewGuid().ToString("N");
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "series.dat"), "[Series]\nCompany=" + company + "\nSeriesID=S1\nVendorID=VID_FFFF\n");
        // modelLines go into the [Model] section, and [FilePath] maps the feature key to its
        // package path.
        File.WriteAllText(Path.Combine(dir, "model.dat"), "[Model]\nModelName=Model 100\n" + modelLines + "[FilePath]\n" + feature + "=" + package + "\n");
        File.WriteAllText(Path.Combine(dir, "lang.dat"), "[Lang]\nLangName=eng\n");
        return new UiSelectedParameter
        {
            modelIFKey = "Model 100 USB",
            datFilesInfo = new Dictionary<string, string>
            {
                { "SeriesDat", Path.Combine(dir, "series.dat") },
                { "ModelDat", Path.Combine(dir, "model.dat") },
                { "LangDat", Path.Combine(dir, "lang.dat") }
            }
        };
    }

    [Fact]
    public void CreatedProcessInstallsThePackageAndRecordsTheFeature()
    {
        // Points MSI_PRODUCTS at a new, empty product store, so IsInstalled can only see what this
        // Install added.
        Environment.SetEnvironmentVariable("MSI_PRODUCTS", Path.GetTempFileName());
        string package = Path.GetTempFileName();
        string productCode = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
        // The package is read as key=value lines, and its ProductCode is the one IsInstalled is
        // asked about.
        File.WriteAllText(package, "ProductName=Indicator\nProductCode=" + productCode + "\nProductVersion=1.0.0\n");
        string company;
        UiSelectedParameter param = WriteModel(package, out company);

        int result = new SoftwareInstallProcessFactory(param).Create("StatusIndicator").Install();

        Assert.Equal(0, result);
        Assert.True(SetupCommonLib.WindowsInstaller.IsInstalled(productCode));
        Assert.Equal(1, new InstalledInformationRegistry().GetFeatureInstalledStatus("StatusIndicator", param.modelIFKey, company));
    }

    /// <summary>RemoteSetup and PcFaxRx_prev also write an INI into the installed folder, which a failure leaves empty.</summary>
    [Theory]
    [InlineData("StatusIndicator")]
    [InlineData("RemoteSetup")]
    [InlineData("PcFaxRx_prev")]
    public void AFailedPackageIsRecordedAsNotInstalled(string feature)
    {
        Environment.SetEnvironmentVariable("MSI_PRODUCTS", Path.GetTempFileName());
        string company;
        // The package path names a file that does not exist, so Install returns 20 and the feature
        // is recorded as not installed.
        UiSelectedParameter param = WriteModel(feature, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".msi"), out company);

        Assert.Equal(20, new SoftwareInstallProcessFactory(param).Create(feature).Install());
        Assert.Equal(0, new InstalledInformationRegistry().GetFeatureInstalledStatus(feature, param.modelIFKey, company));
    }

    [Fact]
    public void NetworkScannerDriverPackageGetsEachProperty()
    {
        Environment.SetEnvironmentVariable("MSI_PRODUCTS", Path.GetTempFileName());
        string package = Path.GetTempFileName();
        string company;
        UiSelectedParameter param = WriteModel("ScannerDriver", package, out company);
        string key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\" + company + "\\Scanner";
        // Each Registry line is key|value name|data. The bracketed names are installer properties
        // filled in by the process: here the model key and, for this network device, a push scan
        // type of 0.
        File.WriteAllText(package, "ProductCode={" + Guid.NewGuid() + "}\nRegistry=" + key + "|Model|[BRMFINFOMODELIFKEY]\nRegistry=" + key + "|PushScan|[PUSHSCANTYPE]\n");
        param.deviceInfo.ipAddress = "127.0.0.1";

        Assert.Equal(0, new SoftwareInstallProcessFactory(param).Create("ScannerDriver").Install());

        Assert.Equal(param.modelIFKey, Microsoft.Win32.Registry.GetValue(key, "Model", null));
        Assert.Equal("0", Microsoft.Win32.Registry.GetValue(key, "PushScan", null));
    }

    [Fact]
    public void AnUnknownFeatureKeyIsRefused()
    {
        // Even an empty UiSelectedParameter with no .dat files gets NotSupportedException for an
        // unknown key.
        Assert.Throws<NotSupportedException>(() => new SoftwareInstallProcessFactory(new UiSelectedParameter()).Create("NoSuchFeature"));
    }

    [Fact]
    public void PortDriverReenumeratesOnlyAConnectedUsbDevice()
    {
        string devices = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("SEARCHDEVICE_DATA", devices);
        string company;
        UiSelectedParameter param = WriteModel("PortDriver", "none.msi", out company, "ProductID=PID_0001\nPortDriverName=Sample Port\n");
        param.deviceInfo.usbPort = "USB001";
        try
        {
            // The device file is still empty, so no connected USB device matches and the port
            // driver install returns 20.
            Assert.Equal(20, new SoftwareInstallProcessFactory(param).Create("PortDriver").Install());
            Assert.Equal(0, new InstalledInformationRegistry().GetFeatureInstalledStatus("PortDriver", param.modelIFKey, company));

            // Adds a LOCAL device with a USB port, VID_FFFF (the series' VendorID) and PID_0001
            // (the model's ProductID). The fields are connect type, model, node, IP, MAC, serial,
            // port, IP method, vendor ID and product ID.
            File.WriteAllText(devices, "LOCAL\tSample Printer-100\t\t\t\t\tUSB001\t\tVID_FFFF\tPID_0001\n");
            Assert.Equal(0, new SoftwareInstallProcessFactory(param).Create("PortDriver").Install());
            Assert.Equal(1, new InstalledInformationRegistry().GetFeatureInstalledStatus("PortDriver", param.modelIFKey, company));
            // The single logged re-enumeration names the port class, both IDs and the
            // PortDriverName from model.dat. Trim drops the newline that the log append adds.
            Assert.Equal("SetupDiPortClass\tVID_FFFF\tPID_0001\tSample Port", File.ReadAllText(Path.ChangeExtension(devices, ".log")).Trim());
        }
        finally
        {
            Environment.SetEnvironmentVariable("SEARCHDEVICE_DATA", null);
        }
    }

    [Fact]
    public void FaxReceiveInstallWritesTheDeviceIntoTheIniBesideTheProgram()
    {
        Environment.SetEnvironmentVariable("MSI_PRODUCTS", Path.GetTempFileName());
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string company;
        UiSelectedParameter param = WriteModel("PcFaxRx_prev", Path.Combine(dir, "faxrx.msi"), out company);
        // The Path value puts FaxRx.exe under [SourceDir], which here is the package's folder, and
        // the test expects Pcfaxrx.ini in that same folder.
        File.WriteAllText(Path.Combine(dir, "faxrx.msi"), "ProductCode={" + Guid.NewGuid() + "}\nRegistry=HKEY_LOCAL_MACHINE\\SOFTWARE\\" + company + "\\PCFaxRx|Path|[SourceDir]FaxRx.exe\n");
        param.deviceInfo.ipAddress = "127.0.0.1";

        Assert.Equal(0, new SoftwareInstallProcessFactory(param).Create("PcFaxRx_prev").Install());

        var ini = new SetupCommonLib.IniFile(Path.Combine(dir, "Pcfaxrx.ini"));
        // The INI section is the model key. A device with an IP address gives Interface=LAN, and
        // ForceIP is 1.
        Assert.Equal("LAN", ini[param.modelIFKey, "Interface"]);
        Assert.Equal("1", ini[param.modelIFKey, "ForceIP"]);
    }
}
