/*
 * Tests of the first launch and the Settings page: an app with no configured host disables login
 * and offers Settings, and the values saved there are written to Settings.json and read back by
 * the next launch on the same data folder.
 */
using Xunit;

namespace Miromex.MWF.Tests
{
    /// <summary>Start and Settings, through the app on the stand-in phone.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstLaunch_AsksForHost_AndOpensSettings()
        {
            // configured: false starts with no web service host, so the login page asks for one.
            using var app = new AppSession(configured: false);

            Assert.Contains("page: LoginPage", app.Screen);
            Assert.Contains("placeholder \"User Name\"", app.Screen);
            // The login button stays disabled until a host is set.
            Assert.Contains("Button LoginButton: \"Login\" (disabled)", app.Screen);
            Assert.Contains("dialog: \"Invalid host\"", app.Screen);

            Assert.Contains("page: SettingsPage", app.Do("answer Go to Settings"));
        }

        [Fact]
        public void Settings_AreSaved_ShownAgain_AndUsedByTheNextLaunch()
        {
            using var app = new AppSession(configured: false);
            app.Do("answer Go to Settings", "type EntryIPAddressEntry SRV01", "type EntryIdleMinEntry 0.5", "back");
            Assert.Contains("\"WebServiceUrl\":\"http://srv01/\"", app.SettingsFile);
            // Once a host is set, login is enabled.
            Assert.Contains("Button LoginButton: \"Login\"\n", app.Screen);

            app.Do("tap SettingsButton");
            // The page shows the host without its scheme, as "srv01/".
            Assert.Contains("Entry EntryIPAddressEntry: \"srv01/\"", app.Screen);
            Assert.Contains("Entry EntryIdleMinEntry: \"0.5\"", app.Screen);
            // Turning SwitchEncrypt on changes the scheme to https; clearing the idle entry leaves
            // it empty.
            app.Do("toggle SwitchEncrypt", "type EntryIdleMinEntry", "back");
            Assert.Contains("\"WebServiceUrl\":\"https://srv01/\"", app.SettingsFile);

            using var next = new AndroidHost.Host(app.Data);
            var screen = next.Launch();
            Assert.Contains("Button LoginButton: \"Login\"\n", screen);
            Assert.DoesNotContain("dialog:", screen);
            // The cleared idle time comes back as the value 5.
            Assert.Contains("Entry EntryIdleMinEntry: \"5\"", next.Do("tap SettingsButton"));
            Assert.Contains("Switch SwitchEncrypt: on", next.Screen());
        }
    }
}
