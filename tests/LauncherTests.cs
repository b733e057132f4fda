/*
 * Tests two launchers that start a program whose path comes from registry or installer data. Shell
 * scripts record in a marker file that they ran, and the second test installs the help package
 * before launching.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using OptionalSoftwareLibrary;
using SoftwareInstallLib;
using UiInfoLib;
using Xunit;

public class LauncherTests
{
    private static readonly string BinDir = Path.GetDirectoryName(typeof(LaunchCommon).Assembly.Location);

    /// <summary>Writes an executable shell script that appends "started" and its arguments to a marker file.</summary>
    internal static string WriteRecorder(string path, string marker)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // The paths are quoted, so folders with spaces such as cc4 test work, and chmod is awaited
        // so the script is executable before any launcher runs it.
        File.WriteAllText(path, "#!/bin/sh\necho started \"$@\" >> '" + marker + "'\n");
        Process.Start("chmod", "+x '" + path + "'").WaitForExit();
        return path;
    }

    /// <summary>
    /// Polls up to 100 times at 50 ms, about five seconds, because the script runs on its own;
    /// returns the trimmed text, or null if the marker never appears.
    /// </summary>
    internal static string WaitForText(string marker)
    {
        for (int i = 0; i < 100 && !File.Exists(marker); i++)
        {
            Thread.Sleep(50);
        }
        return File.Exists(marker) ? File.ReadAllText(marker).Trim() : null;
    }

    [Fact]
    public void ControlCenter4StartsTheRegisteredPathThroughTheUserModeHelper()
    {
        string marker = Path.GetTempFileName();
        // Deleting the temp file means the marker exists only after the script writes it, which
        // WaitForText relies on.
        File.Delete(marker);
        string cc4 = WriteRecorder(Path.Combine(Path.GetTempPath(), "cc4 test", "BrCcBoot.exe"), marker);

        var uiParam = new UiSelectedParameter { modelIFKey = "TestModel LAN" + Guid.NewGuid().ToString("N") };
        // No CCPath is written yet for this new model key, so Run has nothing to start.
        Assert.False(LaunchControlCenter4.Run(uiParam));

        new BrMfInfoRegistry().WriteRegStringData("CCPath", cc4, uiParam.modelIFKey);
        Assert.True(LaunchControlCenter4.Run(uiParam));
        Assert.Equal("started", WaitForText(marker));
    }

    [Fact]
    public void HelpInstalledFromItsPackageIsStartedByItsLauncher()
    {
        Environment.SetEnvironmentVariable("MSI_PRODUCTS", Path.GetTempFileName());
        string marker = Path.GetTempFileName();
        File.Delete(marker);
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        WriteRecorder(Path.Combine(dir, "help.sh"), marker);
        string company;
        UiSelectedParameter param = FactoryTests.WriteModel("BrotherHelp", Path.Combine(dir, "help.msi"), out company);
        // The package declares a registry Path value built from [SourceDir], so installing it
        // registers help.sh from the package folder.
        File.WriteAllText(Path.Combine(dir, "help.msi"), "ProductCode={" + Guid.NewGuid() + "}\nRegistry=HKEY_LOCAL_MACHINE\\SOFTWARE\\" + company + "\\BrotherHelp|Path|[SourceDir]help.sh\n");
        Assert.False(LaunchBrotherHelp.Run(param));

        Assert.Equal(0, new SoftwareInstallProcessFactory(param).Create("BrotherHelp").Install());
        Assert.True(LaunchBrotherHelp.Run(param));
        Assert.Equal("started", WaitForText(marker));

        // Once the script is gone, Run returns false even though nothing was uninstalled.
        File.Delete(Path.Combine(dir, "help.sh"));
        Assert.False(LaunchBrotherHelp.Run(param));
    }
}
