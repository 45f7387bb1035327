// Stand-in for Android's own API (Mono.Android), which exists only on a device: the members the app
// calls, each reporting to the stand-in phone (Phone.cs) as Android would act.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    /// <summary>The ids in the app's Resource class are final here: there is nothing to update.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        static int Write(string level, string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(level + "/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports P (28) in this stub, whereas on a device SdkInt is the API level of
            /// the running system.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    /// <summary>Posts to the main thread's queue.</summary>
    public class Handler : Java.Lang.Object
    {
        public bool Post(Java.Lang.IRunnable runnable) { Phone.Current.Looper.Post(runnable.Run, 0, runnable); return true; }
        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis) { Phone.Current.Looper.Post(runnable.Run, delayMillis, runnable); return true; }
        public void RemoveCallbacks(Java.Lang.IRunnable runnable) => Phone.Current.Looper.Remove(runnable);
    }

    public static class Environment
    {
        /// <summary>
        /// Fixed at "mounted" here, while Android reports the current state of external storage,
        /// which can be unmounted or removed.
        /// </summary>
        public static string ExternalStorageState => "mounted";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Phone.Current.ExternalFolder);
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object { }

    public class Resources
    {
        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Content
{
    using Android.App;

    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";

        public virtual string PackageName => "com.miromex.synergizemwf";
        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();

        /// <summary>
        /// Only the connectivity service is built in this stub; any other name gives null, whereas
        /// Android returns the matching system service, such as the notification manager.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent) => Phone.Current.StartActivity(intent);

        public string GetString(int resId) => Phone.Current.GetString(resId);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Phone.Current.RegisterReceiver(receiver, filter);
            // Always returns null here, unlike Android, which returns the current sticky broadcast
            // that matches the filter, if any.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Phone.Current.UnregisterReceiver(receiver);
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearWhenTaskReset = 0x80000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { ComponentType = type; }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public Type ComponentType { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var v) ? v : null;
        public void RemoveExtra(string name) => _extras.Remove(name);
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public override string ToString()
        {
            var parts = new[] { Action == null ? null : "act=" + Action, Data == null ? null : "dat=" + Data, Type == null ? null : "typ=" + Type, ComponentType == null ? null : "cmp=" + ComponentType.Name };
            return "Intent { " + string.Join(" ", parts.Where(p => p != null)) + " }";
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Actions.Add(action); }
        public List<string> Actions { get; } = new List<string>();
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;
        Uri(string text) { _text = text; }
        public static Uri Parse(string text) => new Uri(text);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public string Scheme => _text.Contains(":") ? _text.Substring(0, _text.IndexOf(':')) : null;
        public override string ToString() => _text;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Always true in this stub; on Android it reflects whether the network is actually up or
        /// coming up.
        /// </summary>
        public bool IsConnectedOrConnecting => true;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>Null when the phone has no network, as on Android.</summary>
        public NetworkInfo ActiveNetworkInfo => Phone.Current.Options.NetworkOn ? new NetworkInfo() : null;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Views
{
    public class WindowManagerBadTokenException : Java.Lang.Exception
    {
        public WindowManagerBadTokenException(string message) : base(message) { }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;
        Toast(string text) { _text = text; }
        /// <summary>
        /// The context and the duration are ignored here, so Long and Short toasts behave the same.
        /// </summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Phone.Current.ShowToast(_text);
    }

    public class TextView : Java.Lang.Object
    {
        public Android.Graphics.Typeface Typeface { get; set; }
    }

    public class ListView : Java.Lang.Object
    {
        public bool VerticalScrollBarEnabled { get; set; } = true;
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }

    public class WebView : Java.Lang.Object
    {
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        /// <summary>
        /// Only records the address; nothing is fetched or rendered, unlike a real WebView.
        /// </summary>
        public void LoadUrl(string url) => Url = url;
    }
}

namespace Android.Graphics
{
    public class Typeface : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the path and always succeeds here, whereas Android throws when the font asset
        /// does not exist.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager assets, string path) => new Typeface();
    }
}
