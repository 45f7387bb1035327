// Stand-ins for packages that exist only on Android and are not served here: Firebase messaging,
// Google Play services' availability check, AppCenter, Plugin.CurrentActivity and
// Plugin.Permissions. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.StandIn;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        /// <summary>
        /// Does nothing in this stub, while the real call subscribes the device to the topic with
        /// Firebase.
        /// </summary>
        public void SubscribeToTopic(string topic) { }
    }

    /// <summary>A message as it reaches the app: the sender's data fields.</summary>
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// Reads a host option instead of the device and gives only Success or ServiceMissing,
        /// while the real check can also report other codes, such as an outdated or disabled
        /// service.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => Phone.Current.Options.PlayServices ? ConnectionResult.Success : ConnectionResult.ServiceMissing;
        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing;
        /// <summary>
        /// Any code other than ServiceMissing, Success included, gives "UNKNOWN_ERROR_CODE" here;
        /// the real method names each known code.
        /// </summary>
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.ServiceMissing ? "SERVICE_MISSING" : "UNKNOWN_ERROR_CODE";
    }
}

namespace Microsoft.AppCenter
{
    /// <summary>Analytics and crash reports have nowhere to go here; Start only records the call.</summary>
    public static class AppCenter
    {
        public static bool Started { get; private set; }
        public static void Start(string appSecret, params Type[] services) => Started = true;
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes { }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();
        public Activity Activity { get; set; }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Storage }
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    using Plugin.CurrentActivity;
    using Plugin.Permissions.Abstractions;

    public class CrossPermissions
    {
        public static PermissionsImplementation Current => PermissionsImplementation.Current;
    }

    /// <summary>Asks the current activity, which asks the phone; the answer comes back through the
    /// activity's OnRequestPermissionsResult.</summary>
    public class PermissionsImplementation
    {
        const int RequestCode = 25;
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        TaskCompletionSource<Dictionary<Permission, PermissionStatus>> _request;

        /// <summary>
        /// Ignores its argument: every permission maps to the phone's storage permission.
        /// </summary>
        static string AndroidName(Permission permission) => Phone.StoragePermission;

        static PermissionStatus Status(Android.Content.PM.Permission granted) => granted == Android.Content.PM.Permission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            => Task.FromResult(Status(CrossCurrentActivity.Current.Activity.CheckSelfPermission(AndroidName(permission))));

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
            => Task.FromResult(CrossCurrentActivity.Current.Activity.ShouldShowRequestPermissionRationale(AndroidName(permission)));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            _request = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>();
            _permissions = permissions;
            CrossCurrentActivity.Current.Activity.RequestPermissions(permissions.Select(AndroidName).ToArray(), RequestCode);
            return _request.Task;
        }

        Permission[] _permissions;

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode != RequestCode || _request == null) return;
            var results = new Dictionary<Permission, PermissionStatus>();
            for (int i = 0; i < _permissions.Length && i < grantResults.Length; i++) results[_permissions[i]] = Status(grantResults[i]);
            _request.TrySetResult(results);
        }
    }
}
