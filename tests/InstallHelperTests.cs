/*
 * Tests the install counter kept in the local machine registry and the closing of a status monitor
 * process that is found through a device's registry entry.
 */
using System;
using System.Diagnostics;
using System.IO;
using SetupCommonLib;
using SoftwareInstallLib;
using Xunit;

public class InstallHelperTests
{
    [Fact]
    public void InstallCountNeverGoesBelowZero()
    {
        string app = "TestApp" + Guid.NewGuid().ToString("N");
        // The counter does not exist yet, so the final count is 1 only if this first decrement
        // stays at zero instead of going to -1.
        AppUpdateRegistry.DecrementInstallCount(app);
        AppUpdateRegistry.IncrementInstallCount(app);
        AppUpdateRegistry.IncrementInstallCount(app);
        AppUpdateRegistry.DecrementInstallCount(app);

        int count;
        Assert.True(HandleRegistry.TryGetLocalMachineDwordValue(@"SOFTWARE\Brother\AppUpdate\" + app, "InstallCount", out count));
        Assert.Equal(1, count);
    }

    [Fact]
    public void RunningStatusMonitorOfARegisteredDeviceIsClosed()
    {
        string id = Guid.NewGuid().ToString("N");
        string monitor = Path.Combine(Path.GetTempPath(), id, "sm" + id.Substring(0, 8));
        Directory.CreateDirectory(Path.GetDirectoryName(monitor));
        File.Copy("/bin/sleep", monitor);
        new BrMfInfoRegistry().WriteRegStringData("Company", "TestCo" + id, "TestModel LAN" + id);
        HandleRegistry.SetLocalMachineRegistryValue(@"SOFTWARE\TestCo" + id + @"\StatusMonitor", "Path", monitor);

        // A copy of /bin/sleep run with 60 keeps running long enough for CloseStaturMonitor to
        // find it by its registered path, and WaitForExit gives it five seconds to end.
        using (Process running = Process.Start(monitor, "60"))
        {
            CloseApplication.CloseStaturMonitor();
            Assert.True(running.WaitForExit(5000));
        }
    }
}
