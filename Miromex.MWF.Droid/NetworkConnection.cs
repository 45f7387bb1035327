/*
 * Reports network connectivity for shared code. CheckNetworkConnection must be called before
 * reading IsConnected, which stays false until then. It reads the active network from
 * ConnectivityManager: no active network gives false, and a network that is connected or still
 * connecting gives true.
 */
using Miromex.MWF.Interface;
using Android.Net;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.App;

[assembly: Xamarin.Forms.Dependency(typeof(Miromex.MWF.Droid.NetworkConnection))]
namespace Miromex.MWF.Droid
{
    public class NetworkConnection : INetworkConnection
    {
        public bool IsConnected { get; set; }
      
        public void CheckNetworkConnection()
        {
            ConnectivityManager conManager = (ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            NetworkInfo networkInfo = conManager.ActiveNetworkInfo;
            if (networkInfo != null && networkInfo.IsConnectedOrConnecting)
            {
                IsConnected = true;
            }
            else
            {
                IsConnected = false;
            }
        }
    }
}
