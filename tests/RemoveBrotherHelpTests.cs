using System;
using System.IO;
using FendaTix;
using Xunit;

public class RemoveBrotherHelpTests
{
    [Fact]
    public void RemovesOnlyTheNamedRegistrationAndAutorunEntry()
    {
        string store = Path.GetTempFileName();
        File.WriteAllText(store, "Reg\tMFC-A LAN\tMFC-A\nReg\tMFC-B USB\tMFC-B\nAutorun\t/opt/help/BrHelp.exe\n");
        Environment.SetEnvironmentVariable("BRHELPREG_STORE", store);

        RemoveBrotherHelp.RemoveReg("MFC-A LAN");
        RemoveBrotherHelp.RemoveAutorunReg("/opt/help/BrHelp.exe");

        Assert.Equal(new[] { "Reg\tMFC-B USB\tMFC-B" }, File.ReadAllLines(store));
    }
}
