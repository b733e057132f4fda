/*
 * Tests the installer wrapper against package files written as key=value text and a product list
 * named by MSI_PRODUCTS. The constructor points that list at a new temp file, so each test starts
 * with nothing installed.
 */
using System;
using System.IO;
using SetupCommonLib;
using Xunit;

public class WindowsInstallerTests
{
    private const string ProductCode = "{6B1F3C2A-0D4E-4A5B-9C7D-1E2F3A4B5C6D}";
    private const string UpgradeCode = "{0A1B2C3D-4E5F-4061-8293-A4B5C6D7E8F9}";

    public WindowsInstallerTests()
    {
        Environment.SetEnvironmentVariable("MSI_PRODUCTS", Path.GetTempFileName());
    }

    [Fact]
    public void InstallsAPackageAndUninstallsTheProduct()
    {
        string package = Path.GetTempFileName();
        File.WriteAllText(package, "ProductName=Help\nProductCode=" + ProductCode + "\nUpgradeCode=" + UpgradeCode + "\nProductVersion=1.2.0\n");
        Assert.Equal(ProductCode, WindowsInstaller.GetPackageInfo(package, "ProductCode"));

        Assert.Equal(0, WindowsInstaller.Install(package, string.Empty, WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE));
        Assert.True(WindowsInstaller.IsInstalled(ProductCode));
        Assert.Equal("1.2.0", WindowsInstaller.GetProductInfo(ProductCode, "VersionString"));
        // After the install, the product is also found through its UpgradeCode.
        Assert.Equal(new[] { ProductCode }, WindowsInstaller.EnumRelatedProducts(UpgradeCode));

        Assert.Equal(0, WindowsInstaller.Uninstall(ProductCode, WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE));
        Assert.False(WindowsInstaller.IsInstalled(ProductCode));
        // Uninstalling a product that is no longer installed returns 1605 instead of 0.
        Assert.Equal(1605, WindowsInstaller.Uninstall(ProductCode, WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE));
    }

    [Fact]
    public void AMissingPackageFailsToOpen()
    {
        string package = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".msi");

        // A missing package gives an empty string from GetPackageInfo and 1619 from Install, not
        // an exception.
        Assert.Equal(string.Empty, WindowsInstaller.GetPackageInfo(package, "ProductCode"));
        Assert.Equal(1619, WindowsInstaller.Install(package, string.Empty, WindowsInstaller.INSTALLUILEVEL.INSTALLUILEVEL_NONE));
    }
}
