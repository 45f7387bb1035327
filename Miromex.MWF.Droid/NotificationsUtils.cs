using Android.Content;
using Android.Support.V4.App;

namespace Miromex.MWF.Droid
{
    /// <summary>
    /// Asks Android whether the user allows this app's notifications.
    /// </summary>
    public static class NotificationsUtils
    {
        public static bool IsNotificationEnabled(Context context)
        {
            return NotificationManagerCompat.From(context).AreNotificationsEnabled();
        }
    }
}
