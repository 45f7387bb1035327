/*
 * Tests of login, the pending-workflow list on the home page, search and logout, driven through
 * AppSession and checked against the screen text, Settings.json and the service. Several tests
 * also call the business library's managers directly, such as WorkflowManager and
 * AuthenticateManager, to change state on the service behind the app's back. A new
 * AndroidHost.Host on the same data folder stands for the next launch of the app.
 */
using Miromex.MWF.Business.Data;
using Miromex.MWF.Business.Helpers;
using Xunit;

namespace Miromex.MWF.Tests
{
    /// <summary>Login, the home list, search and logout, through the app on the stand-in phone.</summary>
    public class LoginHomeTests
    {
        /// <summary>
        /// Expected text of the first home-list row: index, type, invoice number, vendor and date,
        /// separated by " | ".
        /// </summary>
        const string Row1 = "1: INVOICE | INV-2024-001 | Alder Paper Co | 2024-03-04";

        [Fact]
        public void Login_SendsDeviceToken_OpensHome_SavesCredentials_AndStartsIdleTimer()
        {
            using var app = new AppSession();
            var token = File.ReadAllText(Path.Combine(app.Data, "firebase-token"));

            // Login returns the screen after the login steps, so the home page can be checked at
            // once.
            Assert.Contains("page: HomePage", app.Login());
            Assert.Equal("Android_" + token, SessionHelper.LoggedInUserInfo.DeviceToken);
            // The raw token, without the "Android_" prefix, is saved to the settings file.
            Assert.Contains("\"DeviceToken\":\"" + token + "\"", app.SettingsFile);
            // User name and password are saved only after a successful login; the wrong-password
            // test checks that no "User" entry is written.
            Assert.Contains("\"User\":\"alice\",\"Password\":\"YWxpY2UxMjM=\"", app.SettingsFile);

            // The next launch (no new Firebase token) fills the fields in and sends the saved token.
            var settings = Path.Combine(app.Host.Phone.FilesFolder, "Settings.json");
            // Lowering Idle from 5 to 0.05 minutes gives a 3 second limit for the relaunch below.
            File.WriteAllText(settings, app.SettingsFile.Replace("\"Idle\":\"5\"", "\"Idle\":\"0.05\""));
            // A second host on the same data folder starts from the saved settings, with no new
            // Firebase token written.
            using var next = new AndroidHost.Host(app.Data);
            var screen = next.Launch();
            Assert.Contains("Entry UserNameEntry: \"alice\"", screen);
            Assert.Contains("Entry PasswordEntry: \"alice123\"", screen);
            // The saved credentials are filled in, so a single tap logs in and shows the list.
            Assert.Contains(Row1, next.Do("tap LoginButton"));
            Assert.Equal("Android_" + token, SessionHelper.LoggedInUserInfo.DeviceToken);

            // Idle for 3 s (0.05 min): the timer started at login logs out.
            Assert.Contains("page: LoginPage", next.Do("wait 4"));
            Assert.DoesNotContain("progress:", next.Screen());
        }

        [Fact]
        public void Login_EmptyFieldOrWrongPassword_ShowsAlert_AndStaysOnLogin()
        {
            using var app = new AppSession();

            // A user name without a password is refused before any call to the service.
            app.Do("type UserNameEntry alice", "tap LoginButton");
            Assert.Contains("dialog: \"Alert\" \"Please enter your user name and password.\" [OK]", app.Screen);
            // "type" with no text clears UserNameEntry, so the empty user name is refused the same
            // way.
            app.Do("answer OK", "type UserNameEntry", "type PasswordEntry alice123", "tap LoginButton");
            Assert.Contains("dialog: \"Alert\" \"Please enter your user name and password.\" [OK]", app.Screen);

            app.Do("answer OK", "type UserNameEntry alice", "type PasswordEntry wrong", "tap LoginButton");
            // A wrong password keeps LoginPage, closes the progress indicator and saves no
            // credentials.
            Assert.Contains("page: LoginPage", app.Screen);
            Assert.Contains("dialog: \"Login failed\" \"Authentication Failed! Username or Password is incorrect.\" [OK]", app.Screen);
            Assert.DoesNotContain("progress:", app.Screen);
            Assert.DoesNotContain("\"User\"", app.SettingsFile);
        }

        [Fact]
        public void Home_ListsPendingWorkflows_AndPullToRefreshReloads()
        {
            using var app = new AppSession();
            app.Login();

            Assert.Contains(Row1, app.Screen);
            // Vendor names are cut to 17 characters plus "...": "Cedar Office Supplies" shows as
            // "Cedar Office Supp...".
            Assert.Contains("3: INVOICE | INV-2024-023 | Cedar Office Supp... | 2024-03-15", app.Screen);
            Assert.Contains("4: INVOICE | INV-2024-031 | Birchwood Transport | 2024-03-20", app.Screen);
            // INV-2024-044 exists on the service but is not in alice's pending list.
            Assert.DoesNotContain("INV-2024-044", app.Screen);
            Assert.Contains("Button btnLogOut: \"Log Out\"", app.Screen);

            // Another caller approves 1003 on the service; the list changes only on refresh.
            var manager = new WorkflowManager();
            // Approving needs the workflow's current record stamp, so the details are read first.
            var stamp = manager.GetWorkflowDetails("1003").WorkFlowDetails.In_RecStamp;
            Assert.True(manager.ApproveWorkflow("1003", stamp, "129.90", "CC-100").IsProcessed);
            // The list on screen still shows 1003 until it is refreshed.
            Assert.Contains("INV-2024-023", app.Host.Screen());

            app.Do("refresh listView");
            Assert.DoesNotContain("INV-2024-023", app.Screen);
            // Rows are renumbered after the reload, so INV-2024-031 moves from 4 to 3.
            Assert.Contains("3: INVOICE | INV-2024-031 | Birchwood Transport", app.Screen);
            Assert.DoesNotContain("progress:", app.Screen);
        }

        [Fact]
        public void ExpiredSession_OnRefreshOrLogout_EndsOnLoginPage()
        {
            using var app = new AppSession();
            app.Login();

            // The session ends on the service: refreshing shows the error and logs out.
            Assert.True(new AuthenticateManager().LogOff().IsLogout);
            app.Do("refresh listView");
            Assert.Contains("page: LoginPage", app.Screen);
            Assert.Contains("dialog: \"Error\" \"Session does not exist\" [OK]", app.Screen);
            Assert.DoesNotContain("progress:", app.Screen);
            Assert.DoesNotContain("still busy", app.Screen);

            // Logging out of a session the service has already ended still ends at login.
            app.Do("answer OK");
            // After the error, logging in again starts a new session and a full list.
            Assert.Contains(Row1, app.Login());
            Assert.True(new AuthenticateManager().LogOff().IsLogout);
            // Logout goes through its confirm dialog even when the service has already ended the
            // session.
            app.Do("tap btnLogOut", "answer Log Out");
            Assert.Contains("page: LoginPage", app.Screen);
            Assert.DoesNotContain("dialog:", app.Screen);
            Assert.DoesNotContain("progress:", app.Screen);
        }

        [Fact]
        public void Search_ByVendorOrInvoice_OpensResults_AndBackReturns()
        {
            using var app = new AppSession();
            app.Login();

            Assert.Contains("page: WorkflowSearchPage", app.Do("tap Search"));
            app.Do("type VendorNameEntry cedar office", "tap btnSearch");
            Assert.Contains("page: HomePage", app.Screen);
            Assert.Contains("1: INVOICE | INV-2024-023 | Cedar Office Supp...", app.Screen);
            // Only one row matches "cedar office".
            Assert.DoesNotContain("2: ", app.Screen);
            // The results are shown on a HomePage without the logout button.
            Assert.DoesNotContain("btnLogOut", app.Screen);

            Assert.Contains("page: WorkflowSearchPage", app.Do("back"));
            // Clearing the vendor and typing part of an invoice number, "017", finds INV-2024-017.
            app.Do("type VendorNameEntry", "type InvoiceNumberEntry 017", "tap btnSearch");
            Assert.Contains("1: INVOICE | INV-2024-017 | Alder Paper Co | 2024-03-11", app.Screen);
            Assert.DoesNotContain("2: ", app.Screen);

            // Two backs go from the results to the search page and then to the original home list.
            app.Do("back", "back");
            Assert.Contains(Row1, app.Screen);
            Assert.Contains("Button btnLogOut", app.Screen);
            // The home list itself ignores back.
            Assert.Contains("Button btnLogOut", app.Do("back"));
        }

        [Fact]
        public void Search_BothEmptyOrNoMatch_ShowsMessage()
        {
            using var app = new AppSession();
            app.Login();

            // Searching with both fields empty shows a validation dialog and stays on the search
            // page.
            app.Do("tap Search", "tap btnSearch");
            Assert.Contains("page: WorkflowSearchPage", app.Screen);
            Assert.Contains("dialog: \"Validation error\" \"Please enter a vendor name or an invoice number.\" [OK]", app.Screen);

            // A valid number with no pending match shows "No records found" and no rows.
            app.Do("answer OK", "type InvoiceNumberEntry INV-2024-044", "tap btnSearch");
            Assert.Contains("dialog: \"Error\" \"No records found\" [OK]", app.Screen);
            Assert.DoesNotContain("1: ", app.Screen);
            Assert.DoesNotContain("progress:", app.Screen);
        }

        [Fact]
        public async Task Logout_AsksToConfirm_EndsSessionOnService_AndShowsLogin()
        {
            using var app = new AppSession();
            app.Login();
            // The token is kept so the service can be asked with it once the app has logged out.
            var token = SessionHelper.BellatrixToken;

            app.Do("tap btnLogOut");
            Assert.Contains("dialog: \"Log Out\" \"Are you sure you want to log out?\" [Log Out] [Cancel]", app.Screen);
            // Cancel leaves the user logged in, on the home list.
            Assert.Contains(Row1, app.Do("answer Cancel"));

            app.Do("tap btnLogOut", "answer Log Out");
            Assert.Contains("page: LoginPage", app.Screen);
            // After logout the saved user name is still filled in.
            Assert.Contains("Entry UserNameEntry: \"alice\"", app.Screen);
            Assert.DoesNotContain("dialog:", app.Screen);
            Assert.DoesNotContain("progress:", app.Screen);

            using var http = new HttpClient();
            http.DefaultRequestHeaders.Add("BellatrixToken", token);
            // The old token sent in the BellatrixToken header is refused, so logout ended the
            // session on the service and not only in the app.
            Assert.Contains("Session does not exist", await http.GetStringAsync(app.Service.Url + "/api/SearchWorkflows"));
        }
    }
}
