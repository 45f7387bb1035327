/*
 * Tests of the app's Android-side behaviour: idle logout, push notifications, the network,
 * notification and Play Services dialogs, storage permission, saving and opening files, and the
 * loading popup. Each test makes its own AppSession with DeviceOptions, drives it with text
 * commands through Do, and asserts on the rendered screen text. The session is disposed by using,
 * so no state carries between tests. RequestStorage, Open and OpenFile call app code directly on
 * the host's main thread through OnMain. Those calls bypass Do, so their screen is read afresh
 * from app.Host.Screen().
 */
using Android.StandIn;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Interface;
using Miromex.MWF.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Miromex.MWF.Tests
{
    /// <summary>The Android side: idle logout, push notifications, device dialogs, files, popup.</summary>
    public class DeviceTests
    {
        /// <summary>
        /// Prefix of a push command whose JSON carries a title, a body and msgparam key/value
        /// pairs; the documentId value is left open for PushFor to finish.
        /// </summary>
        const string Push = "push {\"title\":\"New invoice\",\"body\":\"INV\",\"msgparam\":[{\"Key\":\"notificationType\",\"Value\":\"NewDocumentToApprove\"},{\"Key\":\"documentId\",\"Value\":\"";

        /// <summary>
        /// Closes the open documentId string and the JSON, so PushFor("1003") ends in
        /// "Value":"1003"}]}.
        /// </summary>
        static string PushFor(string documentId) => Push + documentId + "\"}]}";

        [Fact]
        public void IdleTime_LogsOut_AndEachTouchRestartsTheWait()
        {
            using var app = new AppSession();
            // An idle limit of 0.1 minutes is 6 seconds.
            app.Do("tap SettingsButton", "type EntryIdleMinEntry 0.1", "back");
            app.Login();
            // Each 3.5 s wait is under the 6 s limit, and the refresh in between restarts the
            // count, so 7 s in total still leaves the user on HomePage.
            Assert.Contains("page: HomePage", app.Do("wait 3.5", "refresh listView", "wait 3.5"));
            // 3.5 s since the refresh plus 4.5 s is 8 s, over the 6 s limit, so the idle timer
            // logs out.
            Assert.Contains("page: LoginPage", app.Do("wait 4.5"));
        }

        [Fact]
        public void PushNotification_TokenSentAtLogin_OpensWorkflowInFrontAndFromBackground()
        {
            using var app = new AppSession();
            // The host writes the Firebase token into the session's data folder; the app must have
            // picked it up at launch.
            var token = File.ReadAllText(Path.Combine(app.Data, "firebase-token"));
            Assert.Equal(token, App.FirebaseDeviceToken);

            // Logged out, opening the notification shows nothing new.
            Assert.Contains("notification 1: \"New invoice\" \"INV\"", app.Do(PushFor("1003")));
            // Opening a notification before login stays on LoginPage and removes it from the tray.
            Assert.Contains("page: LoginPage", app.Do("open 1"));
            Assert.DoesNotContain("notification 1", app.Screen);

            app.Login();
            // The token sent at login carries an "Android_" prefix in front of the raw Firebase
            // token.
            Assert.Equal("Android_" + token, SessionHelper.LoggedInUserInfo.DeviceToken);

            app.Do(PushFor("1003"), "open 1");
            Assert.Contains("page: WorkflowDetailPage", app.Screen);
            Assert.Contains("Label: \"INV-2024-023\"", app.Screen);

            // After "home" the app is in the background, and opening the notification brings it
            // back to the front on that workflow.
            app.Do("home", PushFor("1001"));
            Assert.Contains("(the app is in the background)", app.Screen);
            app.Do("open 1");
            Assert.DoesNotContain("background", app.Screen);
            Assert.Contains("Label: \"INV-2024-001\"", app.Screen);

            // A second notification while the first is still untapped opens its own workflow.
            app.Do(PushFor("1002"), PushFor("1003"), "open 2");
            Assert.Contains("Label: \"INV-2024-023\"", app.Screen);
        }

        [Fact]
        public void NetworkLoss_ShowsDialog_OnResumeAndOnChange()
        {
            // With the network off from the start, the dialog appears at launch without any
            // command.
            using var app = new AppSession(options: new DeviceOptions { NetworkOn = false });
            Assert.Contains("dialog:  \"No network connection. Please check your network settings.\" [Go to Settings] [Cancel]", app.Screen);
            Assert.DoesNotContain("dialog:", app.Do("answer Cancel"));
            // Turning the network back on shows no dialog, but losing it again does.
            Assert.DoesNotContain("dialog:", app.Do("network on"));
            Assert.Contains("No network connection", app.Do("network off"));
            app.Do("answer Go to Settings");
            // "Go to Settings" starts the system settings intent and dismisses the dialog.
            Assert.Contains("started: Intent { act=android.settings.SETTINGS }", app.Screen);
            Assert.DoesNotContain("dialog:", app.Screen);

            // Closed and started again, the app warns in its new activity.
            app.Do("network on", "back");
            // "back" closes the activity, and Launch starts a new one; the change listener must be
            // attached to that new activity for the warning to appear.
            app.Host.Launch();
            Assert.Contains("No network connection", app.Do("network off"));
        }

        [Fact]
        public void NotificationsOff_AsksToEnable_AndOpensAppSettings()
        {
            using var app = new AppSession(options: new DeviceOptions { NotificationsEnabled = false });
            Assert.Contains("dialog: \"Notifications are turned off\" \"Please enable notifications for MobileWorkflow in the app settings.\" [ok]", app.Screen);
            app.Do("answer ok");
            // The intent's data is the app's own package, so the system opens this app's details
            // screen.
            Assert.Contains("started: Intent { act=android.settings.APPLICATION_DETAILS_SETTINGS dat=package:com.miromex.synergizemwf }", app.Screen);
        }

        [Fact]
        public void PlayServicesMissing_OpensStore_ElseStorePage_AndCloses()
        {
            // Shared tail of the store URL, used with both the market: and https: schemes.
            const string Store = "play.google.com/store/apps/details?id=com.google.android.gms&hl=en }";
            using (var app = new AppSession(options: new DeviceOptions { PlayServices = false }))
            {
                Assert.Contains("dialog:  \"SERVICE_MISSING\" [OK]", app.Screen);
                app.Do("answer OK");
                Assert.Contains("(no activity: the app is closed)", app.Screen);
                // Answering OK both closes the app and opens the Play Services page in the store
                // app through a market: link.
                Assert.Contains("started: Intent { act=android.intent.action.VIEW dat=market://" + Store, app.Screen);
            }
            // NoAppFor "market" leaves no handler for market: links, so the app falls back to the
            // https: store page.
            using (var app = new AppSession(options: new DeviceOptions { PlayServices = false, NoAppFor = { "market" } }))
            {
                app.Do("answer OK");
                Assert.Contains("(no activity: the app is closed)", app.Screen);
                Assert.Contains("started: Intent { act=android.intent.action.VIEW dat=https://" + Store, app.Screen);
            }
        }

        /// <summary>
        /// Calls the login page's permission request on the main thread; the lambda returns 0 only
        /// so that OnMain gets a result value.
        /// </summary>
        static void RequestStorage(AppSession app) => app.Host.OnMain(() =>
        {
            ((LoginPage)FormsAppCompatActivity.ShownPage).requestForPermissions();
            return 0;
        });

        [Fact]
        public void StoragePermission_GrantedIsQuiet_DeniedIsShown_AndAskedAgainWithReason()
        {
            using (var app = new AppSession())
            {
                RequestStorage(app);
                // With storage granted the request shows no dialog and the phone records the
                // grant.
                Assert.DoesNotContain("dialog:", app.Host.Screen());
                Assert.True(app.Host.Phone.StorageGranted);
            }
            using (var app = new AppSession(options: new DeviceOptions { GrantStorage = false }))
            {
                RequestStorage(app);
                // Assigning app.Screen keeps the session's cached screen in step, so the "answer
                // OK" that follows acts on this dialog.
                Assert.Contains("dialog: \"Storage Permission Denied\" \"Can not continue, try again.\" [OK]", app.Screen = app.Host.Screen());
                app.Do("answer OK");
                RequestStorage(app);
                // A second request after a denial first shows a reason dialog, and answering it
                // leads to the denial dialog again.
                Assert.Contains("dialog: \"Need Storage Permission\"", app.Screen = app.Host.Screen());
                Assert.Contains("dialog: \"Storage Permission Denied\"", app.Do("answer OK"));
            }
        }

        /// <summary>
        /// Pushes the new page onto the current main page's navigation stack on the main thread.
        /// </summary>
        static void Open(AppSession app, Func<Page> page) => app.Host.OnMain(() => Application.Current.MainPage.Navigation.PushAsync(page()));

        [Fact]
        public void LoadFilePage_SavesAndLoadsText()
        {
            using var app = new AppSession();
            Open(app, () => new LoadFile());
            // On the first open the load button is disabled.
            Assert.Contains("Button LoadFileButton: \"Load file\" (disabled)", app.Screen = app.Host.Screen());
            app.Do("type EntryInput remember 1003", "tap SaveFileButton");
            // Saving writes the entry text to SynergizeTempFile.txt in the phone's files folder.
            Assert.Equal("remember 1003", File.ReadAllText(Path.Combine(app.Host.Phone.FilesFolder, "SynergizeTempFile.txt")));
            Assert.Contains("Label LoadFileLabel: \"remember 1003\"", app.Do("tap LoadFileButton"));

            Open(app, () => new LoadFile());
            // A fresh LoadFile page, opened once the file exists, shows the button with no
            // "(disabled)" marker; the "\n" makes sure nothing follows the title.
            Assert.Contains("Button LoadFileButton: \"Load file\"\n", app.Screen = app.Host.Screen());
        }

        static void OpenFile(AppSession app, string path, string name) => app.Host.OnMain(() =>
        {
            // Resolves the platform ISaveAndLoadFile through Xamarin.Forms' DependencyService and
            // opens the file with the given display name.
            DependencyService.Get<ISaveAndLoadFile>().OpenFile(path, name);
            return 0;
        });

        [Fact]
        public void OpenFile_CopiesToExternalStorage_AndStartsViewer_ElseToast()
        {
            using var app = new AppSession(options: new DeviceOptions { NoAppFor = { "application/pdf" } });
            var files = app.Host.Phone.FilesFolder;
            File.WriteAllText(Path.Combine(files, "a.docx"), "doc");
            File.WriteAllText(Path.Combine(files, "b.pdf"), "%PDF");

            OpenFile(app, Path.Combine(files, "a.docx"), "Contract");
            // The copy takes the display name and keeps the source extension: a.docx opened as
            // "Contract" becomes Contract.docx in the external folder.
            var copy = Path.Combine(app.Host.Phone.ExternalFolder, "Contract.docx");
            Assert.Equal("doc", File.ReadAllText(copy));
            Assert.Contains("started: Intent { act=android.intent.action.VIEW dat=file://" + copy + " typ=application/msword }", app.Host.Screen());

            OpenFile(app, Path.Combine(files, "b.pdf"), "Invoice");
            // No app is registered for application/pdf, so the app shows a toast and starts no
            // viewer.
            Assert.Contains("toast: There's no app to open pdf files", app.Host.Screen());
        }

        [Fact]
        public void LoadingPopup_ShowsOverThePage_AndIgnoresBack()
        {
            using var app = new AppSession();
            // Rg.Plugins.Popup shows the popup above the current page, which stays on the
            // navigation stack.
            app.Host.OnMain(() => PopupNavigation.Instance.PushAsync(new LoadingPopupPage()));
            Assert.Contains("page: LoginPage", app.Screen = app.Host.Screen());
            Assert.Contains("popup: LoadingPopupPage\n  ActivityIndicator: running", app.Screen);
            // "back" leaves the popup in place over LoginPage.
            Assert.Contains("popup: LoadingPopupPage", app.Do("back"));
            Assert.Contains("page: LoginPage", app.Screen);
        }
    }
}
