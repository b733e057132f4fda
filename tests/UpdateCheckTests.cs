/*
 * Tests the update check by serving versions from the key=value file named by UPDATECHECK_FILE and
 * comparing them with the bundled installer's file version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brooklyn.AppDevKit.UpdateCheck.Models;
using OptionalSoftwareLibrary;
using UiInfoLib;
using Xunit;

public class UpdateCheckTests
{
    [Fact]
    public void BundledInstallerVersionIsComparedWithTheServedOne()
    {
        string company;
        // The bundled installer's file version is this test assembly's, 1.0.0.0.
        UiSelectedParameter param = FactoryTests.WriteModel("iPrint&ScanInstaller", typeof(UpdateCheckTests).Assembly.Location, out company);
        string served = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("UPDATECHECK_FILE", served);
        try
        {
            File.WriteAllText(served, "IPSW=1.0.0.0\n");
            Assert.Equal(UpdateCheckResultType.Uptodate, iPrintAndScan.CheckUpdateExists(param).Result.Result);

            File.WriteAllText(served, "IPSW=1.0.0.0\nIPSWV2/IPSW=1.1.0.0\nIPSWV1/IPSW=1.1.0.0\n");
            UpdateInformation update = iPrintAndScan.CheckUpdateExists(param).Result;
            Assert.Equal(UpdateCheckResultType.UpdateExists, update.Result);
            Assert.Equal("1.1.0.0", update.LatestVersion);

            // No answer from the service is not an update.
            File.Delete(served);
            Assert.Equal(UpdateCheckResultType.Uptodate, iPrintAndScan.CheckUpdateExists(param).Result.Result);
        }
        finally
        {
            // Clearing the variable keeps later tests from reading this file.
            Environment.SetEnvironmentVariable("UPDATECHECK_FILE", null);
        }
    }
}
