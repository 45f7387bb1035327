/*
 * Receives Firebase push messages and token refreshes. A new token is passed to shared code
 * through MessagingCenter. Each data message is turned into a JSON string whose title and body
 * become a system notification, and the whole string travels in the _NotificationData extra of the
 * tap intent. A tap goes to ReceiveDataActivity when the app is in the foreground and to
 * MainActivity otherwise, and both forward the payload to shared code.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using Firebase.Messaging;
using Org.Json;
using Android.Util;
using Java.Lang;
using Android.Runtime;
using Xamarin.Forms;

namespace Miromex.MWF.Droid
{
    [Service(Name = "com.miromex.synergizemwf.MyFirebaseMessagingService")][IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        private const string TAG = "MyFirebaseMsgService";
        Org.Json.JSONObject notificationJson;
        // Overwritten on every message, so they keep no state between messages.
        private string body = string.Empty, dataMsg = string.Empty, title = string.Empty;
        private System.Random rnd;
        public static string NOTIFICATION_CHANNEL_ID = "com.miromex.synergizewf";
        public override void OnNewToken(string token)
        {
            Android.Util.Log.Debug(TAG, "Refreshed token received");
            SendRegistrationToServer(token);
        }

        void SendRegistrationToServer(string token)
        {
            MessagingCenter.Send(App.context, "OnTokenRefresh", token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            dataMsg = getNotificationData(message);
            Log.Debug(TAG, dataMsg);
            // The data must contain title and body keys, because GetString throws JSONException
            // when one is missing.
            notificationJson = new Org.Json.JSONObject(dataMsg);
            title = notificationJson.GetString("title");
            body = notificationJson.GetString("body");

            SendNotification(title, body, dataMsg, MainApplication.IsApplicationInForeground());
        }
        private void SendNotification(string title, string body, string data, bool isForground)
        {
            PendingIntent pendingIntent = null;
            Intent intent = null;
            if (isForground)
            {
                intent = new Intent(this, typeof(ReceiveDataActivity));
                intent.PutExtra("_NotificationData", data);
                // A random request code keeps each pending intent distinct; pending intents that
                // differ only in their extras would otherwise be treated as the same one.
                pendingIntent = PendingIntent.GetActivity(this, getRandomId(), intent, PendingIntentFlags.OneShot);
            }
            else
            {
                intent = new Intent(this, typeof(MainActivity));
                intent.PutExtra("_NotificationData", data);
                pendingIntent = PendingIntent.GetActivity(this, getRandomId(), intent, PendingIntentFlags.OneShot);
            }

            var notificationBuilder = new Notification.Builder(this)
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);

            var manager = NotificationManager.FromContext(this);
            // Android 8.0 and later require a notification channel. Creating it again with the
            // same id on each message does not replace the existing channel's settings.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                NotificationImportance importance = NotificationImportance.High;
                var notificationChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, "SynergizeMobileWorkflow", importance);
                notificationChannel.EnableVibration(true);
                // Pattern in milliseconds: no delay, vibrate 1000, pause 500, vibrate 1000.
                notificationChannel.SetVibrationPattern(new long[] { 0, 1000, 500, 1000 });
                notificationBuilder.SetChannelId(NOTIFICATION_CHANNEL_ID);
                manager.CreateNotificationChannel(notificationChannel);
            }
            // A random notification id gives each message its own notification instead of
            // replacing the previous one.
            manager.Notify(getRandomId(), notificationBuilder.Build());
        }
        string getNotificationData(RemoteMessage message)
        {
            var dict = message.Data;
            // Every key-value pair of the message data becomes a string field of one JSON object.
            Org.Json.JSONObject dataJson = new Org.Json.JSONObject();
            foreach (var data in dict)
            {
                dataJson.Put(data.Key, data.Value);
            }
            return dataJson.ToString();
        }
        int getRandomId()
        {
            rnd = new System.Random();
            return rnd.Next();
        }
    }
}
