/*
 * Reacts to connectivity-change broadcasts by asking MainActivity to recheck the network.
 * MainActivity registers it while resumed, and each broadcast runs a fresh check.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Java.Lang;
using Miromex.MWF;
using Miromex.MWF.Droid;
using Miromex.MWF.Interface;
using Xamarin.Forms;

namespace Miromex.MWF.Droid
{
    [BroadcastReceiver][IntentFilter(new string[] { "android.net.conn.CONNECTIVITY_CHANGE" })]
    public class NetWorkChecker : BroadcastReceiver
    {

        public override void OnReceive(Android.Content.Context context, Intent intent)
        {
            MainActivity.showNetworkError();
        }
    }
}
