// Stand-in for the Android device itself: its main thread, its state (network, notifications,
// Play services, storage permission, folders), its activity stack and what it shows (dialogs,
// progress, toasts, status-bar notifications, intents handed to other apps). stubs/AndroidHost
// drives it; the Android.* stand-ins report to it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.StandIn
{
    /// <summary>The main thread: callbacks run one at a time, in order, as on Android's main looper.</summary>
    public sealed class MainLooper : SynchronizationContext
    {
        class Item { public Action Action; public long Due; public long Seq; public object Token; }

        readonly List<Item> _items = new List<Item>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        readonly Thread _thread;
        long _seq;
        int _operations;
        volatile bool _running, _quit;

        /// <summary>Runs after each callback (the Forms platform follows the shown page here).</summary>
        public event Action AfterEach;
        /// <summary>An exception that left a callback: on a phone the app would crash.</summary>
        public event Action<Exception> Crashed;

        public MainLooper()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        public void Post(Action action, long delayMillis = 0, object token = null)
        {
            lock (_items)
            {
                _items.Add(new Item { Action = action, Due = _clock.ElapsedMilliseconds + Math.Max(0, delayMillis), Seq = _seq++, Token = token });
                Monitor.PulseAll(_items);
            }
        }

        public void Remove(object token)
        {
            lock (_items) { _items.RemoveAll(i => Equals(i.Token, token)); }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        /// <summary>Async void methods started on this thread that have not finished yet.</summary>
        public int PendingOperations => Volatile.Read(ref _operations);

        /// <summary>True while a callback runs or one is due now.</summary>
        public bool HasDueWork
        {
            get
            {
                lock (_items) { return _running || _items.Any(i => i.Due <= _clock.ElapsedMilliseconds); }
            }
        }

        /// <summary>Runs the function on the main thread and waits for it.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread) return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw new TargetInvocationException(error);
            return result;
        }

        public void Quit()
        {
            _quit = true;
            lock (_items) { Monitor.PulseAll(_items); }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (!_quit)
            {
                Item next;
                lock (_items)
                {
                    next = _items.OrderBy(i => i.Due).ThenBy(i => i.Seq).FirstOrDefault();
                    long wait = next == null ? 1000 : next.Due - _clock.ElapsedMilliseconds;
                    if (wait > 0)
                    {
                        Monitor.Wait(_items, (int)Math.Min(wait, 1000));
                        continue;
                    }
                    _items.Remove(next);
                    _running = true;
                }
                try
                {
                    next.Action();
                    AfterEach?.Invoke();
                }
                catch (Exception e)
                {
                    Crashed?.Invoke(e);
                }
                finally
                {
                    _running = false;
                }
            }
        }
    }

    /// <summary>A dialog on the screen: an Android AlertDialog or a Xamarin.Forms alert.</summary>
    public class ShownDialog
    {
        public string Title, Message;
        public List<string> Buttons = new List<string>();
        public Action<string> Answer;
        public bool Cancelable;
    }

    public class DeviceOptions
    {
        public bool NetworkOn = true;
        public bool NotificationsEnabled = true;
        public bool PlayServices = true;
        /// <summary>What the user answers when the app asks for storage access.</summary>
        public bool GrantStorage = true;
        /// <summary>Intents (by action, data scheme or MIME type) that no app on the phone handles.</summary>
        public HashSet<string> NoAppFor = new HashSet<string>();
    }

    public sealed class Phone
    {
        public static Phone Current { get; private set; }

        public Phone(string dataFolder, DeviceOptions options, Assembly appAssembly)
        {
            Options = options ?? new DeviceOptions();
            AppAssembly = appAssembly;
            DataFolder = Path.GetFullPath(dataFolder);
            // Android gives each app its own home: SpecialFolder.Personal is the app's files folder.
            System.Environment.SetEnvironmentVariable("HOME", DataFolder);
            FilesFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.DoNotVerify);
            ExternalFolder = Path.Combine(DataFolder, "external");
            Directory.CreateDirectory(FilesFolder);
            Directory.CreateDirectory(ExternalFolder);
            Looper = new MainLooper();
            Current = this;
        }

        public DeviceOptions Options { get; }
        public Assembly AppAssembly { get; }
        public string DataFolder { get; }
        public string FilesFolder { get; }
        public string ExternalFolder { get; }
        public MainLooper Looper { get; }
        public Application Application { get; set; }
        public bool StorageGranted { get; private set; }
        bool _storageDenied;

        public readonly List<Activity> Activities = new List<Activity>();
        public readonly List<ShownDialog> Dialogs = new List<ShownDialog>();
        public readonly List<string> Progress = new List<string>();
        public readonly List<string> Toasts = new List<string>();
        public readonly List<Intent> Started = new List<Intent>();
        public readonly List<Notification> StatusBar = new List<Notification>();
        public readonly Dictionary<string, PendingIntent> PendingIntents = new Dictionary<string, PendingIntent>();
        readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> _receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        public Activity Top => Activities.LastOrDefault();

        // ---- resources ----

        public string GetString(int id)
        {
            var strings = AppAssembly.GetTypes().FirstOrDefault(t => t.Name == "String" && t.DeclaringType?.Name == "Resource");
            var field = strings?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id);
            if (field == null) throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            // Reads only the default values/strings.xml resource, so the device language plays no
            // part. Android picks a localized values folder when one matches.
            var name = AppAssembly.GetManifestResourceNames().First(n => n.Replace('\\', '/').EndsWith("values/strings.xml"));
            using (var stream = AppAssembly.GetManifestResourceStream(name))
            {
                var value = XDocument.Load(stream).Root.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == field.Name);
                if (value == null) throw new Android.Content.Res.Resources.NotFoundException(field.Name);
                return value.Value;
            }
        }

        // ---- activities ----

        public void StartActivity(Intent intent)
        {
            if (intent.ComponentType != null)
            {
                Looper.Post(() => Launch(intent.ComponentType, intent));
                return;
            }
            var keys = new[] { intent.Action, intent.Data?.Scheme, intent.Type };
            if (keys.Any(k => k != null && Options.NoAppFor.Contains(k)))
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            }
            Started.Add(intent);
        }

        public void Launch(Type activityType, Intent intent)
        {
            var top = Top;
            var launchMode = activityType.GetCustomAttribute<ActivityAttribute>()?.LaunchMode;
            if (top != null && top.GetType() == activityType && launchMode == LaunchMode.SingleTop)
            {
                // Android pauses a resumed activity before handing it a new intent and resumes it
                // afterwards. Here the intent arrives while the activity stays resumed, and
                // BringToFront then finds nothing to do.
                top.PerformNewIntent(intent);
                BringToFront(top);
                return;
            }
            if (top != null && top.State == ActivityState.Resumed) top.PerformPause();
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent;
            Activities.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing)
            {
                activity.PerformDestroy();
                Activities.Remove(activity);
                if (top != null) BringToFront(top);
                return;
            }
            activity.PerformStart();
            activity.PerformResume();
            var theme = activityType.GetCustomAttribute<ActivityAttribute>()?.Theme ?? "";
            if (top != null && top.State == ActivityState.Paused && !theme.Contains("Transparent")) top.PerformStop();
        }

        void BringToFront(Activity activity)
        {
            if (activity.State == ActivityState.Stopped) activity.PerformStart();
            if (activity.State != ActivityState.Resumed) activity.PerformResume();
        }

        public void Finish(Activity activity)
        {
            Looper.Post(() =>
            {
                if (!Activities.Contains(activity)) return;
                if (activity.State == ActivityState.Resumed) activity.PerformPause();
                if (activity.State == ActivityState.Paused) activity.PerformStop();
                activity.PerformDestroy();
                Activities.Remove(activity);
                // Android starts and resumes the activity underneath before the finishing one is
                // stopped and destroyed, and restarts it even if it was stopped. Here the
                // finishing activity is torn down first, and an activity left stopped underneath
                // stays stopped.
                if (Top != null && Top.State != ActivityState.Stopped) BringToFront(Top);
            });
        }

        /// <summary>The Home key: the app goes to the background.</summary>
        public void Home()
        {
            var top = Top;
            if (top == null) return;
            if (top.State == ActivityState.Resumed) top.PerformPause();
            if (top.State == ActivityState.Paused) top.PerformStop();
        }

        // ---- broadcasts and network ----

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => _receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (_receivers.RemoveAll(r => r.Key == receiver) == 0) throw new ArgumentException("Receiver not registered: " + receiver);
        }

        public void SetNetwork(bool on)
        {
            Options.NetworkOn = on;
            var intent = new Intent("android.net.conn.CONNECTIVITY_CHANGE");
            foreach (var r in _receivers.Where(r => r.Value.Actions.Contains(intent.Action)).ToList())
            {
                Looper.Post(() => r.Key.OnReceive(Application, intent));
            }
        }

        // ---- permissions ----

        public const string StoragePermission = "android.permission.WRITE_EXTERNAL_STORAGE";

        /// <summary>
        /// Answers with the storage state whatever permission is named, whereas Android tracks each
        /// permission separately.
        /// </summary>
        public Permission CheckPermission(string permission) => StorageGranted ? Permission.Granted : Permission.Denied;

        public bool ShouldShowRationale(string permission) => _storageDenied && !StorageGranted;

        public void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // No system dialog is shown. The answer comes from Options.GrantStorage, stays granted
            // once granted, and applies to every requested permission.
            Looper.Post(() =>
            {
                if (!StorageGranted)
                {
                    StorageGranted = Options.GrantStorage;
                    _storageDenied = !Options.GrantStorage;
                }
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(CheckPermission).ToArray());
            });
        }

        // ---- notifications ----

        public void Notify(int id, Notification notification)
        {
            if (!Options.NotificationsEnabled) return;
            notification.Id = id;
            StatusBar.RemoveAll(n => n.Id == id);
            StatusBar.Add(notification);
        }

        /// <summary>The user taps notification number index (from 1) in the status bar.</summary>
        public void Open(int index)
        {
            var notification = StatusBar[index - 1];
            if (notification.AutoCancel) StatusBar.Remove(notification);
            notification.ContentIntent?.Send();
        }

        public void ShowToast(string text) => Toasts.Add(text);
    }
}
