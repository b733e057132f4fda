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

    /// <summary>Writes an executable shell script that appends its arguments to a marker file.</summary>
    internal static string WriteRecorder(string path, string marker)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, "#!/bin/sh\necho \"$@\" >> '" + marker + "'\n");
        Process.Start("chmod", "+x '" + path + "'").WaitForExit();
        return path;
    }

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
        File.Delete(marker);
        WriteRecorder(Path.Combine(BinDir, "SupportModules", "Stsmon", "BrLaunchSmUserMode.exe"), marker);
        string cc4 = Path.Combine(Path.GetTempPath(), "cc4 test", "BrCcBoot.exe");
        WriteRecorder(cc4, marker + ".cc4");

        var uiParam = new UiSelectedParameter { modelIFKey = "TestModel LAN" + Guid.NewGuid().ToString("N") };
        Assert.False(LaunchControlCenter4.Run(uiParam));

        new BrMfInfoRegistry().WriteRegStringData("CCPath", cc4, uiParam.modelIFKey);
        Assert.True(LaunchControlCenter4.Run(uiParam));
        Assert.Equal(cc4, WaitForText(marker));
    }
}
