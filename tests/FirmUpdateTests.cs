/*
 * Checks the firmware tool download against two tab-separated files that the service reads through
 * FIRMUPDATE_DEVICE and FIRMUPDATE_SERVER: one gives each part's installed version, the other
 * gives the served version and the tool path.
 */
using System;
using System.IO;
using FirmUpdateCheck.FirmUpdate;
using Xunit;

public class FirmUpdateTests
{
    [Fact]
    public void ToolOfTheFirstOutdatedPartIsDownloadedAndAFailedCheckComesBackInTheResult()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        // MAIN matches the served 1.10 but SUB is at 1.9, so the test passes only if SUB counts as
        // older than 1.10.
        File.WriteAllText(Path.Combine(dir, "device.txt"), "M1 USB\tM1\tMAIN\t1.10\nM1 USB\tM1\tSUB\t1.9\n");
        File.WriteAllText(Path.Combine(dir, "server.txt"), "M1\tMAIN\t1.10\t" + Path.Combine(dir, "main.sh") + "\nM1\tSUB\t1.10\t" + Path.Combine(dir, "sub.sh") + "\n");
        File.WriteAllText(Path.Combine(dir, "main.sh"), "main");
        File.WriteAllText(Path.Combine(dir, "sub.sh"), "sub");
        Environment.SetEnvironmentVariable("FIRMUPDATE_DEVICE", Path.Combine(dir, "device.txt"));
        Environment.SetEnvironmentVariable("FIRMUPDATE_SERVER", Path.Combine(dir, "server.txt"));
        try
        {
            ServiceReturn found = new FirmUpdateService().DownloadFirmUpdateTool("M1 USB").Result;
            Assert.True(found.succeed);
            Assert.Equal("SUB", found.updateInformation.FirmId);
            Assert.Equal("sub", File.ReadAllText(found.toolPath));

            // No device line matches M2 USB, so the failure is reported through succeed and e of
            // the result instead of being thrown by the task.
            ServiceReturn failed = new FirmUpdateService().DownloadFirmUpdateTool("M2 USB").Result;
            Assert.False(failed.succeed);
            Assert.IsType<InvalidOperationException>(failed.e);
        }
        finally
        {
            // Clearing the variables keeps later tests from reading this test's files.
            Environment.SetEnvironmentVariable("FIRMUPDATE_DEVICE", null);
            Environment.SetEnvironmentVariable("FIRMUPDATE_SERVER", null);
        }
    }
}
