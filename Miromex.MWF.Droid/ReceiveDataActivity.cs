/*
 * Transparent activity that a notification tap opens while the app is in the foreground. It hands
 * the payload to shared code the same way MainActivity does and then closes itself.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

namespace Miromex.MWF.Droid
{
	//Created for open spcific page when application is open and getting new notification.
	[Activity(Label = "ReceiveDataActivity",Theme = "@style/Theme.Transparent")]
	public class ReceiveDataActivity : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			if (Intent.GetStringExtra("_NotificationData") != null)
			{
                string text = Intent.GetStringExtra("_NotificationData");
                Xamarin.Forms.MessagingCenter.Send(App.context, "getNotificationData", text);
				Intent.RemoveExtra("_NotificationData");
				Finish();
			}
		}
	}
}
