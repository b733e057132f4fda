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
        Assert.Equal(-200, BrMIBCommunication.SetRequest(null, BrMIBCommunication.MIB_BOC_ENABLE, 1));
    }
}
