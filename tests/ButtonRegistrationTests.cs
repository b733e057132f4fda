/*
 * Registers one USB device and one network device with ButtonRegistrationManager, then reads back
 * the store file named by BUTTONREG_STORE, which holds one line per registration in call order.
 */
using System;
using System.IO;
using InstUI.SoftwareInstallLibrary;
using SearchDeviceLib;
using Xunit;

public class ButtonRegistrationTests
{
    [Fact]
    public void ToolGetsUsbIdsInDecimalOrTheNetworkAddress()
    {
        string store = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("BUTTONREG_STORE", store);
        try
        {
            var manager = new ButtonRegistrationManager();
            var usb = new DeviceInfo { modelName = "Model 100", serialNumber = "U1", usbPort = "USB001", venderId = "VID_FFFF", productId = "PID_0010" };
            var network = new DeviceInfo { modelName = "Model 100", ipAddress = "127.0.0.1", nodeName = "PRN-1" };
            Assert.Equal(ButtonRegistrationErrorCode.Success, manager.ButtonRegistration(usb).ErrorCode);
            Assert.Equal(ButtonRegistrationErrorCode.Success, manager.ButtonRegistration(network).ErrorCode);

            // The USB IDs go in as decimal: VID_FFFF gives 65535 and PID_0010 gives 16. The
            // network line leaves the serial and ID fields empty, puts the IP address in the fifth
            // field and TRUE in the sixth.
            Assert.Equal(new[] { "Model 100\tU1\t65535\t16\t\tFALSE\tREGISTER", "Model 100\t\t\t\t127.0.0.1\tTRUE\tREGISTER" }, File.ReadAllLines(store));
        }
        finally
        {
            Environment.SetEnvironmentVariable("BUTTONREG_STORE", null);
        }
    }
}
