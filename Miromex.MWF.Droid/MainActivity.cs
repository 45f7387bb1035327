/*
 * Hosts the Xamarin.Forms app as its Android activity and keeps static state that other classes
 * reach through static methods. OnCreate initialises Firebase, Forms and popups, loads the App,
 * and creates the shared context, handler and timer runnable, so the static timer and
 * network-dialog methods work only after it has run. The idle timer posts a runnable that sends
 * TimerFinish after timerValueInSec seconds, and every user interaction restarts it. Notification
 * payloads in the launch intent are forwarded to shared code, and connectivity changes, watched
 * while the activity is resumed, raise a reusable network dialog.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Widget;
using Firebase;
using Firebase.Messaging;
using Java.Lang;
using Miromex.MWF.Droid.Helper;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Rg.Plugins.Popup;
using System;
using System.Text;
using Xamarin.Forms;

namespace Miromex.MWF.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        private const string TAG = "MainActivity";
        private string errorMsg = string.Empty;
        /// <summary>
        /// Static so the static network-dialog code can build dialogs. It is set in OnCreate.
        /// </summary>
        private static Context context;
        /// <summary>
        /// One network dialog shared by every showNetworkError call, so repeated connectivity
        /// changes reuse it instead of stacking dialogs.
        /// </summary>
        private static AlertDialog dialog;
        private static Handler handler;
        private static Java.Lang.Runnable runable;
        /// <summary>
        /// Idle timeout in seconds. Zero or less disables the timer, and 300 posts the runnable
        /// after 300000 ms.
        /// </summary>
        public static int timerValueInSec = 0;
        AlertDialog.Builder builder;
        private NetWorkChecker receiver;

        protected override void OnCreate(Bundle bundle)
        {
            // Both resources must be set before base.OnCreate, which builds the tab bar and
            // toolbar from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            try
            {
                // Firebase setup failures are only logged, so the app still starts without push
                // messages.
                FirebaseApp.InitializeApp(this);
                FirebaseMessaging.Instance.SubscribeToTopic("all");
            }
            catch (Java.Lang.Exception e)
            {
                Log.Debug(TAG, e.Message);
            }
            global::Xamarin.Forms.Forms.Init(this, bundle);
            global::Rg.Plugins.Popup.Popup.Init(this);
            var app = new App();
            LoadApplication(app);

            app.LoadHomeOrLoginPage();
            ProgressDialogHelper.ActivityContext = this;
            context = this;
            handler = new Handler();
            receiver = new NetWorkChecker();
            // IsPlayServicesAvailable fills errorMsg as a side effect, so the message is ready
            // when the dialog below is built.
            if (!IsPlayServicesAvailable())
            {
                builder = new AlertDialog.Builder(this);
                builder.SetCancelable(false);
                builder.SetMessage(errorMsg);
                builder.SetPositiveButton("OK", (senderAlert, args) =>
                {
                    const string AppFilePath = "play.google.com/store/apps/details?id=com.google.android.gms&hl=en";
                    try
                    {
                        // Opens the Play services store page through the market scheme and falls
                        // back to the web address when no app handles market links. The activity
                        // then finishes either way.
                        StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://" + AppFilePath)));

                        AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));
                    }
                    catch (Android.Content.ActivityNotFoundException)
                    {
                        StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://" + AppFilePath)));
                    }
                    builder.Dispose();
                    Finish();
                });


                builder.Show();
            }

            // Handles an activity started from a notification tap, which carries the payload in
            // its extras.
            sendNotificationData();

            // Created after the handler, so both exist before any user interaction restarts the
            // timer.
            runable = new Java.Lang.Runnable(() =>
            {
                MessagingCenter.Send(App.context, "TimerFinish");
            });
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        /// <summary>
        /// With SingleTop launch mode, a notification tap on the running activity arrives here.
        /// Replacing Intent lets sendNotificationData in OnResume read the new payload.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Intent = intent;
        }
        protected override void OnStop()
        {
            base.OnStop();
        }
        protected override void OnStart()
        {
            base.OnStart();
        }
        protected override void OnDestroy()
        {
            // The network dialog belongs to this activity's window; a new activity makes its own.
            dialog?.Dismiss();
            dialog = null;
            base.OnDestroy();
        }
        protected override void OnPause()
        {
            // Pairs with the registration in OnResume. Unregistering a receiver that is not
            // registered throws, so the two calls must stay balanced.
            UnregisterReceiver(receiver);
            base.OnPause();
        }
        protected override void OnResume()
        {

            base.OnResume();
            // Network state is also rechecked on every resume, not only when a connectivity
            // broadcast arrives.
            RegisterReceiver(receiver, new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE"));
            sendNotificationData();
            showNetworkError();
            // Asks again on each resume for as long as notifications stay disabled. The button
            // opens this app's details page in system settings.
            if (!NotificationsUtils.IsNotificationEnabled(context))
            {
                builder = new AlertDialog.Builder(this);
                builder.SetCancelable(false);
                builder.SetTitle(GetString(Resource.String.notification_permission));
                builder.SetMessage(GetString(Resource.String.enable_notification));
                builder.SetPositiveButton("ok", (senderalert, args) =>
                {
                    builder.Dispose();
                    StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings,
                          Android.Net.Uri.Parse("package:" + PackageName)));
                });
                builder.Show();
            }

        }
        private void sendNotificationData()
        {
            if (Intent.GetStringExtra("_NotificationData") != null)
            {
                string text = Intent.GetStringExtra("_NotificationData");
                Xamarin.Forms.MessagingCenter.Send(App.context, "getNotificationData", text);
                // Removing the extra stops the same payload from being sent again on the next
                // resume.
                Intent.RemoveExtra("_NotificationData");
            }
        }

        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            // Restarting on each touch or key event means TimerFinish fires only after
            // timerValueInSec seconds without interaction.
            stopHandler();
            startHandler();
        }
        private bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                // A resolvable error gets the platform's own message; any other error gets a fixed
                // unsupported-device text.
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    errorMsg = GoogleApiAvailability.Instance.GetErrorString(resultCode);
                else
                {
                    errorMsg = "This device is not supported";
                }
                return false;
            }
            else
                return true;
        }
        public static void stopHandler()
        {
            // Removes only pending posts of the shared runnable. The handler must already exist
            // from OnCreate.
            handler.RemoveCallbacks(runable);
        }
        public static void startHandler()
        {
            if (timerValueInSec > 0)
                handler.PostDelayed(runable, timerValueInSec * 1000);
        }
        public static void showNetworkError()
        {
            // Posted through a Handler on the calling thread, which for OnResume and the
            // connectivity receiver is the main thread, where dialogs can be shown.
            new Handler().Post(new Java.Lang.Runnable(() =>
            {
                try
                {
                    NetworkConnection networkConnection = new NetworkConnection();
                    networkConnection.CheckNetworkConnection();
                    if (!networkConnection.IsConnected)
                    {
                        // The dialog is built once and afterwards only reshown if hidden. Nothing
                        // here dismisses it when the network returns.
                        if (dialog == null)
                        {
                            AlertDialog.Builder builder = new AlertDialog.Builder(context);
                            builder.SetCancelable(false);
                            builder.SetMessage(context.GetString(Resource.String.network_msg));
                            builder.SetPositiveButton("Go to Settings", (senderAlert, args) =>
                            {
                                dialog.Dismiss();
                                context.StartActivity(new Android.Content.Intent(Android.Provider.Settings.ActionSettings));
                            });
                            builder.SetNegativeButton("Cancel", (senderAlert, args) =>
                            {
                                dialog.Dismiss();

                            });
                            dialog = builder.Create();
                            dialog.Show();
                        }
                        else
                        {
                            if (!dialog.IsShowing)
                            {
                                dialog.Show();
                            }
                        }

                    }
                }
                catch (Java.Lang.Exception e)
                {
                    Log.Debug(TAG, e.Message);
                }
            }));
        }
    }
}
