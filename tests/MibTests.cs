/*
 * Tests the MIB requests: without a destination they fail and leave the value alone, and with one
 * they read back what was set, using the file named by BRMIB_STORE.
 */
using System;
using System.IO;
using MIB;
using Xunit;

public class MibTests
{
    [Fact]
    public void GetAndSetRequestWithoutDestinationReturnInternalError()
    {
        int data = 7;
        Assert.Equal((int)BrMIBCommunication.ReturnCode.InternalError, BrMIBCommunication.GetRequest(null, BrMIBCommunication.MIB_BOC_SUPPORT, ref data));
        Assert.Equal(7, data);
        // The SetRequest failure is checked against the raw value -200, while the GetRequest
        // failure is checked against the InternalError code.
        Assert.Equal(-200, BrMIBCommunication.SetRequest(null, BrMIBCommunication.MIB_BOC_ENABLE, 1));
    }

    [Fact]
    public void GetRequestReadsWhatSetRequestStoredAndFailsForAnUnsetOid()
    {
        Environment.SetEnvironmentVariable("BRMIB_STORE", Path.GetTempFileName());
        int data = BrMIBCommunication.INIT_VALUE;
        // The store is new, so reading MIB_BOC_ENABLE reports NoSuchError before anything is set.
        Assert.Equal((int)BrMIBCommunication.ReturnCode.NoSuchError, BrMIBCommunication.GetRequest("localhost", BrMIBCommunication.MIB_BOC_ENABLE, ref data));

        Assert.Equal(0, BrMIBCommunication.SetRequest("localhost", BrMIBCommunication.MIB_BOC_ENABLE, (int)BrMIBCommunication.BOCServicesEnable.Enable));
        Assert.Equal(0, BrMIBCommunication.GetRequest("localhost", BrMIBCommunication.MIB_BOC_ENABLE, ref data));
        Assert.Equal((int)BrMIBCommunication.BOCServicesEnable.Enable, data);
    }
}
