// Stand-in for Android.App (Mono.Android): application, activities and their life cycle, dialogs and
// notifications, reporting to the stand-in phone (Phone.cs) as Android would act.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        /// <summary>The application's context, set by the phone when it creates the application.</summary>
        public static Context Context { get; set; }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

        internal static void Report(Action<IActivityLifecycleCallbacks> report)
        {
            foreach (var callback in Phone.Current.Application?.Callbacks.ToList() ?? new List<IActivityLifecycleCallbacks>()) report(callback);
        }
    }

    public enum ActivityState { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public ActivityState State { get; private set; }

        /// <summary>
        /// Android throws SuperNotCalledException when an override of a life-cycle method such as
        /// OnCreate, OnStart or OnResume does not call the base method. This stub has no such
        /// check, and the base method only reports to the application's registered callbacks.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Report(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application.Report(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application.Report(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application.Report(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application.Report(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application.Report(c => c.OnActivityDestroyed(this));
        protected virtual void OnNewIntent(Intent intent) { }
        public virtual void OnUserInteraction() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            // Finishing inside OnCreate is handled by the launch itself.
            if (State != ActivityState.Initialized) Phone.Current.Finish(this);
        }

        public void RequestPermissions(string[] permissions, int requestCode) => Phone.Current.RequestPermissions(this, permissions, requestCode);
        public Permission CheckSelfPermission(string permission) => Phone.Current.CheckPermission(permission);
        public bool ShouldShowRequestPermissionRationale(string permission) => Phone.Current.ShouldShowRationale(permission);

        internal void PerformCreate(Bundle bundle) { OnCreate(bundle); State = ActivityState.Created; }
        internal void PerformStart() { OnStart(); State = ActivityState.Started; }
        internal void PerformResume() { OnResume(); State = ActivityState.Resumed; }
        internal void PerformPause() { OnPause(); State = ActivityState.Paused; }
        internal void PerformStop() { OnStop(); State = ActivityState.Stopped; }
        internal void PerformDestroy() { OnDestroy(); State = ActivityState.Destroyed; }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    public class Service : Context { }

    public class AlertDialog : Java.Lang.Object
    {
        readonly ShownDialog _shown = new ShownDialog();
        Context _context;

        public bool IsShowing => Phone.Current.Dialogs.Contains(_shown);

        public void Show()
        {
            // A dialog lives in the window of the activity it was built for.
            if (_context is Activity activity && activity.State == ActivityState.Destroyed)
                throw new Android.Views.WindowManagerBadTokenException("Unable to add window -- token is not valid; is your activity running?");
            if (!IsShowing) Phone.Current.Dialogs.Add(_shown);
        }

        public void Dismiss() => Phone.Current.Dialogs.Remove(_shown);

        public class Builder : Java.Lang.Object
        {
            readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> _buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();
            string _title, _message;
            bool _cancelable = true;
            readonly Context _context;

            public Builder(Context context) { _context = context; }
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Insert(0, new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler)); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler)); return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog { _context = _context };
                var buttons = _buttons.ToList();
                dialog._shown.Title = _title;
                dialog._shown.Message = _message;
                dialog._shown.Cancelable = _cancelable;
                dialog._shown.Buttons = buttons.Select(b => b.Key).ToList();
                // A button closes the dialog, then its listener runs.
                dialog._shown.Answer = text =>
                {
                    dialog.Dismiss();
                    var index = buttons.FindIndex(b => b.Key == text);
                    buttons[index].Value?.Invoke(dialog, new DialogClickEventArgs(index == 0 ? -1 : -2));
                };
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : Java.Lang.Object
    {
        string _message;
        public ProgressDialog(Context context) { }
        public bool Indeterminate { get; set; }
        public bool IsShowing { get; private set; }
        /// <summary>
        /// The argument is ignored, so nothing in this stub lets the user cancel a progress dialog.
        /// Android uses it to decide whether Back or a tap outside cancels the dialog.
        /// </summary>
        public void SetCancelable(bool cancelable) { }
        public void SetMessage(string message) => _message = message;
        public void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            Phone.Current.Progress.Add(_message);
        }
        public void Hide()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Phone.Current.Progress.Remove(_message);
        }
        public void Dismiss() => Hide();
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000 }

    public class PendingIntent : Java.Lang.Object
    {
        readonly Intent _intent;
        readonly string _key;
        readonly PendingIntentFlags _flags;
        PendingIntent(Intent intent, string key, PendingIntentFlags flags) { _intent = intent; _key = key; _flags = flags; }

        /// <summary>As on Android, asking again for the same request code and target (extras aside)
        /// gives back the pending intent the system still holds, with its first extras.</summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var key = requestCode + " " + intent;
            if (!Phone.Current.PendingIntents.TryGetValue(key, out var held)) Phone.Current.PendingIntents[key] = held = new PendingIntent(intent, key, flags);
            return held;
        }

        public void Send()
        {
            // On Android a one-shot pending intent is cancelled after its first send, and a later
            // Send throws CanceledException. Here only the held entry is dropped, so every Send on
            // this same object starts the activity again.
            if (_flags.HasFlag(PendingIntentFlags.OneShot)) Phone.Current.PendingIntents.Remove(_key);
            Phone.Current.StartActivity(_intent);
        }
    }

    public enum NotificationImportance { Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// Name and importance are ignored, and the vibration setters do nothing. Android keeps all
        /// of these in the channel for the system to use.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
        public void EnableVibration(bool vibration) { }
        public void SetVibrationPattern(long[] pattern) { }
    }

    public class Notification : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();
            public Builder(Context context) { }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetChannelId(string channelId) => this;
            public Notification Build() => _n;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public static NotificationManager FromContext(Context context) => new NotificationManager();
        public bool AreNotificationsEnabled() => Phone.Current.Options.NotificationsEnabled;
        /// <summary>
        /// Creates nothing. Notify also shows a notification whatever channel it names, and even
        /// one built without a small icon. On Android 8 and later, a notification whose channel was
        /// never created is dropped, and Android refuses one with no small icon by throwing.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
        public void Notify(int id, Notification notification) => Phone.Current.Notify(id, notification);
    }
}

namespace Android.Support.V4.App
{
    public class NotificationManagerCompat
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public bool AreNotificationsEnabled() => Android.App.NotificationManager.FromContext(null).AreNotificationsEnabled();
    }
}
