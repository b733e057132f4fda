/*
 * Checks that the link helpers add device tracking parameters to URLs read from the model's [Link]
 * section.
 */
using InstUI.SoftwareInstallLibrary;
using SetupCommonLib;
using UiInfoLib;
using Xunit;

public class WebTrackingTests
{
    [Fact]
    public void TrackingLinksCarryTheDeviceAndSkipParametersTheLinkHas()
    {
        string company;
        UiSelectedParameter param = FactoryTests.WriteModel("StatusIndicator", "none.msi", out company);
        // No CutPrintGuide entry is written, so that URL comes back null.
        System.IO.File.AppendAllText(param.datFilesInfo["ModelDat"], "[Link]\nOnlineRegistration=https://example.com/reg/\nCreativeCenter=https://example.com/cc?prod=X\n");
        WebTracking tracking = WebTracking.GetInstance();
        tracking.SetWebTrackingPrameter("Model 100", "E1");

        // The expected URLs show three rules: the slash before the query is dropped, the space in
        // Model 100 becomes %20, and the link's own prod=X is kept instead of the device name.
        Assert.Equal("https://example.com/reg?prod=Model%20100&serial=E1&bid=" + tracking.Bid + "&app=installer",
            LinkInfo.GetOnlineRegistrationUrl(param, WebTracking.AppParam.WIN_INASTALLER));
        Assert.Equal("https://example.com/cc?prod=X&serial=E1&bid=" + tracking.Bid + "&app=desktop_shortcut",
            LinkInfo.GetCreativeCenterUrl(param, WebTracking.AppParam.WIN_DESKTOP));
        Assert.Null(LinkInfo.GetCutPrintGuideUrl(param, WebTracking.AppParam.WIN_DESKTOP));
        Assert.False(string.IsNullOrEmpty(tracking.Bid));
    }
}
