/*
 * Tests licensing and option view models: the unlicensed state, trial expiry, licence activation
 * and update checks against a one-shot local HTTP server, and options that reach ProgramSettings
 * only on Apply. Serve gives each network test its own loopback address, either answered once or
 * with nothing listening.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Common.Licensing;
using Pribedex.PrintableCal.Data;
using Pribedex.PrintableCal.Data.Licensing;
using UI.Wpf.ViewModel;
using Xunit;

public class LicensingTests
{
    [Fact]
    public void WithoutALicenceTemplatesCannotBeCustomized()
    {
        // This expects the test machine to have no licence. LicenseValidator.Instance is a shared
        // instance.
        Assert.Equal(LicenseType.Empty, LicenseValidator.Instance.LicenseType);
        Assert.False(LicenseValidator.Instance.IsFeatureAvailable(FeatureType.CanCustomizeTemplates));
        Assert.Equal("the unlicensed version", LicenseValidator.Instance.LicenseType.GetDescription());
    }

    [Theory]
    [InlineData(-1, true)]
    [InlineData(0, false)]
    [InlineData(1, false)]
    public void TrialExpiresTheDayAfterItsExpirationDate(int days, bool expired)
    {
        // The extra hour makes expiry depend on the day, not the clock. Yesterday at 01:00 counts
        // as expired, while today at 01:00 does not, even later in the day.
        var trial = new TrialViewModel(new TrialActivation { Expiration_Date = DateTime.Today.AddDays(days).AddHours(1) });
        Assert.Equal(expired, trial.IsExpired);
    }

    [Fact]
    public async Task AnAcceptingAnswerIsStillARefusalThatOffersTheProxyOptions()
    {
        // The server's "OK" is the whole body, and the test expects activation to count that
        // answer as a refusal.
        var address = Serve("OK");
        var activation = new ActivateLicenseViewModel(new ProgramSettings { LicenseServerAddress = address });
        var offered = false;
        EventHandler handler = (sender, e) => offered = true;
        // The event is static, so the handler is removed before the asserts to keep it from
        // reaching other tests.
        ActivateLicenseViewModel.ShowProxyOptionsCommanded += handler;
        await activation.ActivateAsync();
        activation.ShowProxyOptionsCommand.Execute(null);
        ActivateLicenseViewModel.ShowProxyOptionsCommanded -= handler;
        Assert.True(activation.IsRefused);
        Assert.True(offered);
    }

    [Theory]
    [InlineData("2.1\nFaster legends", true)]
    [InlineData("1.0.0.0", false)]
    [InlineData(null, false)]
    public async Task OnlyANewerVersionIsAnUpdate(string answer, bool available)
    {
        var address = Serve(answer);
        var checker = new UpdateChecker(new ProgramSettings { UpdateAddress = address }, new Version(1, 0, 0, 0));
        UpdateInfo info = null;
        checker.UpdateCheckCompleted += (sender, e) => info = e;
        await checker.CheckForUpdatesAsync();
        Assert.Equal(available, info.UpdateIsAvailable);
        Assert.Equal(available ? "Faster legends" : "", info.ReleaseNotes);
    }

    [Fact]
    public void OptionsAreWrittenBackOnApply()
    {
        var settings = new ProgramSettings();
        var options = new ProgramOptionsViewModel(settings) { PasteFormatType = PasteFormatType.RichText, TargetCurrent = true, InsertDateFormat = "Short", ShowExampleCarousel = false, DefaultTheme = "a.thmx", ProxyAddress = "http://127.0.0.1:1" };
        // Setting view model properties alone leaves the settings at their default of Image.
        Assert.Equal(PasteFormatType.Image, settings.PasteFormatType);
        options.Apply();
        Assert.Equal(new object[] { PasteFormatType.RichText, true, "Short", false, "a.thmx", "http://127.0.0.1:1" },
                     new object[] { settings.PasteFormatType, settings.TargetCurrent, settings.InsertDateFormat, settings.ShowExampleCarousel, settings.DefaultTheme, settings.ProxyAddress });
    }

    /// <summary>
    /// A loopback address that answers one request with the text, or that nothing listens on.
    /// </summary>
    private static string Serve(string answer)
    {
        // Port 0 yields a free loopback port; the probe is stopped so HttpListener can take the
        // same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        // With no answer nothing listens, so a request to the address is refused.
        if (answer != null)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            // Only one GetContextAsync is awaited, so only the first request is answered.
            Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                // The byte array is sent as the body, and the response is then closed.
                context.Response.Close(Encoding.UTF8.GetBytes(answer), true);
            });
        }
        return address;
    }
}
