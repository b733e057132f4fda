using System;
using System.Collections.Generic;
using System.IO;
using SoftwareInstallLib;
using UiInfoLib;
using Xunit;

public class FactoryTests
{
    private static UiSelectedParameter WriteModel(string package, out string company)
    {
        company = "TestVendor" + Guid.NewGuid().ToString("N");
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "series.dat"), "[Series]\nCompany=" + company + "\nSeriesID=S1\n");
        File.WriteAllText(Path.Combine(dir, "model.dat"), "[Model]\nModelName=Model 100\n[FilePath]\nStatusIndicator=" + package + "\n");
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
        Environment.SetEnvironmentVariable("MSI_PRODUCTS", Path.GetTempFileName());
        string package = Path.GetTempFileName();
        string productCode = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
        File.WriteAllText(package, "ProductName=Indicator\nProductCode=" + productCode + "\nProductVersion=1.0.0\n");
        string company;
        UiSelectedParameter param = WriteModel(package, out company);

        int result = new SoftwareInstallProcessFactory(param).Create("StatusIndicator").Install();

        Assert.Equal(0, result);
        Assert.True(SetupCommonLib.WindowsInstaller.IsInstalled(productCode));
        Assert.Equal(1, new InstalledInformationRegistry().GetFeatureInstalledStatus("StatusIndicator", param.modelIFKey, company));
    }

    [Fact]
    public void AFailedPackageIsRecordedAsNotInstalled()
    {
        Environment.SetEnvironmentVariable("MSI_PRODUCTS", Path.GetTempFileName());
        string company;
        UiSelectedParameter param = WriteModel(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".msi"), out company);

        Assert.Equal(20, new SoftwareInstallProcessFactory(param).Create("StatusIndicator").Install());
        Assert.Equal(0, new InstalledInformationRegistry().GetFeatureInstalledStatus("StatusIndicator", param.modelIFKey, company));
    }

    [Fact]
    public void AnUnknownFeatureKeyIsRefused()
    {
        Assert.Throws<NotSupportedException>(() => new SoftwareInstallProcessFactory(new UiSelectedParameter()).Create("NoSuchFeature"));
    }
}
