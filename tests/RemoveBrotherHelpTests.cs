/*
 * Checks that removing one registration and one autorun entry rewrites the store named by
 * BRHELPREG_STORE, so that only the Model-B line is left.
 */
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
        File.WriteAllText(store, "Reg\tModel-A LAN\tModel-A\nReg\tModel-B USB\tModel-B\nAutorun\t/opt/help/BrHelp.exe\n");
        Environment.SetEnvironmentVariable("BRHELPREG_STORE", store);

        // The match is on the key field Model-A LAN, not on the model name.
        RemoveBrotherHelp.RemoveReg("Model-A LAN");
        RemoveBrotherHelp.RemoveAutorunReg("/opt/help/BrHelp.exe");

        Assert.Equal(new[] { "Reg\tModel-B USB\tModel-B" }, File.ReadAllLines(store));
    }
}
