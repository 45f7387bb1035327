// The start: does Android's part for the app on this machine, which has no Android. It creates the
// application and its main activity as Android does, runs the main thread, prints the screen as
// text and takes typed touches. Used as a console program (Program.cs) and in-process by tests.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.StandIn;
using Firebase.Messaging;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public sealed class Host : IDisposable
    {
        /// <summary>
        /// The assembly that Launch and NewMessagingService search for the application type, the
        /// activity type and the messaging service type.
        /// </summary>
        static readonly Assembly AppAssembly = typeof(Miromex.MWF.Droid.MainApplication).Assembly;
        /// <summary>
        /// Filled by the looper's Crashed event, by crashes that Do catches and by WaitQuiet's
        /// timeout note. Screen appends it and then empties it, so each report is printed once.
        /// </summary>
        readonly StringBuilder _crashes = new StringBuilder();

        public Host(string dataFolder, DeviceOptions options = null)
        {
            // Statics are reset before the Phone is built. Phone's own assembly is among those
            // reset, so doing it afterwards would undo whatever its constructor stored in static
            // fields.
            ResetStatics();
            Phone = new Phone(dataFolder, options, AppAssembly);
            // Only the base exception is kept, so a wrapped failure is reported by its innermost
            // cause.
            Phone.Looper.Crashed += e => _crashes.AppendLine("crash: " + e.GetBaseException());
        }

        public Phone Phone { get; }

        /// <summary>
        /// Taken once per process and shared by every Host, so each later host returns to the same
        /// first-start values.
        /// </summary>
        static Dictionary<FieldInfo, object> _initialStatics;

        /// <summary>The app's code keeps state in static fields; each host starts it afresh, as a new
        /// process would, by putting back the values those fields had before the first start.</summary>
        static void ResetStatics()
        {
            if (_initialStatics == null)
            {
                var assemblies = new[] { AppAssembly, typeof(Miromex.MWF.App).Assembly, typeof(Miromex.MWF.Business.Helpers.SessionHelper).Assembly, typeof(Phone).Assembly };
                var types = assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsGenericTypeDefinition).ToList();
                // Every type's static initializer runs up front, so the snapshot is taken before
                // any app code has changed a field. Generic type definitions are left out because
                // their static fields can't be read without type arguments.
                types.ForEach(t => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle));
                // Constant and readonly fields are skipped and keep whatever they hold. The
                // snapshot stores references, not copies, so a mutable object kept in a field
                // comes back in whatever state it was left.
                _initialStatics = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
            }
            foreach (var field in _initialStatics) field.Key.SetValue(null, field.Value);
            // The lookup is by reflection, and the ?. means nothing happens if Xamarin.Forms has
            // no such private method.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic)?.Invoke(null, null);
        }

        /// <summary>Starts the app as the launcher does: the application (once), then MainActivity.</summary>
        public string Launch(Action<Intent> extras = null)
        {
            // The lambda returns 0 only to give Invoke a result.
            Phone.Looper.Invoke(() =>
            {
                // The application is created and its OnCreate run only on the first Launch of this
                // host. Later launches reuse it and start just the activity.
                if (Phone.Application == null)
                {
                    // Single throws unless exactly one type carries [Application]. That type must
                    // have the (IntPtr, JniHandleOwnership) constructor used here.
                    var type = AppAssembly.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                    var app = (Android.App.Application)Activator.CreateInstance(type, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                    // Context is set before OnCreate, so code in OnCreate can already reach it.
                    Android.App.Application.Context = app;
                    Phone.Application = app;
                    app.OnCreate();
                }
                // Exactly one FormsAppCompatActivity subclass must exist in the assembly, or
                // Single throws.
                var intent = new Intent(Phone.Application, AppAssembly.GetTypes().Single(t => typeof(FormsAppCompatActivity).IsAssignableFrom(t)));
                extras?.Invoke(intent);
                Phone.StartActivity(intent);
                // Firebase makes the device token after the activity's OnCreate, on the first start.
                var tokenFile = Path.Combine(Phone.DataFolder, "firebase-token");
                // The token file lives in the data folder, so a later Host on the same folder gets
                // no new token. A fresh folder gets one on its first launch.
                if (!File.Exists(tokenFile))
                {
                    var token = Guid.NewGuid().ToString("N");
                    File.WriteAllText(tokenFile, token);
                    // Posted rather than called, so OnNewToken runs after the activity start
                    // already under way on the main thread.
                    Phone.Looper.Post(() => NewMessagingService().OnNewToken(token));
                }
                return 0;
            });
            WaitQuiet();
            return Screen();
        }

        FirebaseMessagingService NewMessagingService()
            => (FirebaseMessagingService)Activator.CreateInstance(AppAssembly.GetTypes().Single(t => typeof(FirebaseMessagingService).IsAssignableFrom(t)));

        /// <summary>Runs code on the main thread, as another caller in the app would, then waits.</summary>
        public T OnMain<T>(Func<T> func)
        {
            var result = Phone.Looper.Invoke(func);
            WaitQuiet();
            return result;
        }

        /// <summary>Waits until the app has nothing left to do but wait for the user.</summary>
        public void WaitQuiet(int timeoutMillis = 30000)
        {
            // The app counts as quiet only after 60 ms with no busy sample, checked every 5 ms.
            // For example, quiet at 100 ms, busy at 130 ms and quiet again from 140 ms returns at
            // 200 ms.
            var clock = Stopwatch.StartNew();
            long quietSince = -1;
            while (clock.ElapsedMilliseconds < timeoutMillis)
            {
                // Pending looper operations do not count as busy while a dialog is open, since
                // they may be waiting for the user's answer.
                bool busy = Phone.Looper.HasDueWork || Phone.Progress.Count > 0 || ThreadPool.PendingWorkItemCount > 0
                    || (Phone.Looper.PendingOperations > 0 && Phone.Dialogs.Count == 0);
                if (busy) quietSince = -1;
                else if (quietSince < 0) quietSince = clock.ElapsedMilliseconds;
                else if (clock.ElapsedMilliseconds - quietSince >= 60) return;
                Thread.Sleep(5);
            }
            // A timeout throws nothing; it only adds a note to the next screen. Integer division
            // rounds down, so 2500 ms reads "2 s".
            _crashes.AppendLine("still busy after " + timeoutMillis / 1000 + " s");
        }

        /// <summary>Carries out one typed touch and returns the screen once the app has gone quiet.</summary>
        public string Do(string command)
        {
            // The verb is the first word, matched without regard to case; the rest is everything
            // after it, trimmed.
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            if (verb == "wait")
            {
                // "wait 1.5" sleeps 1.5 s off the main thread, reading a dot decimal in any
                // culture. This parse sits outside the try, so a bad number throws to the caller
                // instead of becoming a "! " line.
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
                WaitQuiet();
                return Screen();
            }
            string error = Phone.Looper.Invoke(() =>
            {
                try
                {
                    // Every verb except push, open, network and home first calls the top
                    // activity's OnUserInteraction.
                    if (verb != "push" && verb != "open" && verb != "network" && verb != "home") Phone.Top?.OnUserInteraction();
                    return Touch(verb, rest);
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
                {
                    return e.Message;
                }
                catch (Exception e)
                {
                    _crashes.AppendLine("crash: " + e);
                    return null;
                }
            });
            WaitQuiet();
            return (error == null ? "" : "! " + error + "\n") + Screen();
        }

        string Touch(string verb, string rest)
        {
            var words = rest.Split(new[] { ' ' }, 2);
            switch (verb)
            {
                case "type":
                    var input = Find(words[0]) as InputView ?? throw new ArgumentException("no text field " + words[0]);
                    // With no text after the name, the field is cleared.
                    input.Text = words.Length > 1 ? words[1] : "";
                    return null;
                case "tap":
                    var target = Find(rest);
                    if (target is Button button)
                    {
                        // Tapping a disabled button is reported as a message, not an error, and
                        // nothing is clicked.
                        if (!button.IsEnabled) return rest + " is not enabled";
                        ((IButtonController)button).SendClicked();
                    }
                    else if (target is ToolbarItem item) ((IMenuItemController)item).Activate();
                    else throw new ArgumentException("nothing to tap: " + rest);
                    return null;
                case "item":
                    var list = Find(words[0]) as ListView ?? throw new ArgumentException("no list " + words[0]);
                    // Rows count from 1, as Rows prints them, so "item orders 3" taps index 2. An
                    // index past the end throws ArgumentOutOfRangeException and is shown as a
                    // message.
                    int index = int.Parse(words[1]) - 1;
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    ((IListViewController)list).NotifyRowTapped(index, cells[index]);
                    return null;
                case "refresh":
                    var refreshed = Find(rest) as ListView ?? throw new ArgumentException("no list " + rest);
                    // With pull-to-refresh off, nothing happens and no error is given.
                    if (refreshed.IsPullToRefreshEnabled) ((IListViewController)refreshed).SendRefreshing();
                    return null;
                case "pick":
                    var picker = Find(words[0]) as Picker ?? throw new ArgumentException("no picker " + words[0]);
                    // Also counts from 1, so "pick colour 0" sets -1, which leaves no item
                    // selected.
                    picker.SelectedIndex = int.Parse(words[1]) - 1;
                    return null;
                case "toggle":
                    var toggle = Find(rest) as Switch ?? throw new ArgumentException("no switch " + rest);
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case "answer":
                    // Only the topmost (last) dialog can be answered, and the button text must
                    // match exactly.
                    var dialog = Phone.Dialogs.LastOrDefault() ?? throw new ArgumentException("no dialog");
                    if (!dialog.Buttons.Contains(rest)) throw new ArgumentException("no button " + rest);
                    dialog.Answer(rest);
                    return null;
                case "back":
                    Back();
                    return null;
                case "home":
                    Phone.Home();
                    return null;
                case "push":
                    // String values are passed without quotes and others as compact JSON. For
                    // {"id":5,"t":"hi"}, id becomes "5" and t becomes "hi".
                    var data = JObject.Parse(rest).Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Newtonsoft.Json.Formatting.None));
                    NewMessagingService().OnMessageReceived(new RemoteMessage(data));
                    return null;
                case "open":
                    Phone.Open(int.Parse(rest));
                    return null;
                case "network":
                    // Only the exact word "on" turns the network on; anything else turns it off.
                    Phone.SetNetwork(rest == "on");
                    return null;
                default:
                    throw new ArgumentException("unknown command " + verb);
            }
        }

        void Back()
        {
            var dialog = Phone.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                // A dialog takes the back press first: a cancelable one is answered with its last
                // button, and one that isn't cancelable swallows it.
                if (dialog.Cancelable) dialog.Answer(dialog.Buttons.LastOrDefault());
                return;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                // The popup is popped only when its own back handling returns false.
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                return;
            }
            Phone.Top?.OnBackPressed();
        }

        /// <summary>The layer the user touches: the top popup, else the shown page (with its toolbar).</summary>
        Page Layer => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? FormsAppCompatActivity.ShownPage;

        /// <summary>
        /// Three passes in priority order: x:Name among visible elements, then shown text, then
        /// toolbar items by text or name. A name match wins even if an earlier element shows the
        /// same text.
        /// </summary>
        object Find(string key)
        {
            var layer = Layer ?? throw new InvalidOperationException("no page shown");
            var names = Names(layer);
            foreach (var element in Visible(layer))
            {
                if (names.TryGetValue(element, out var name) && name == key) return element;
            }
            foreach (var element in Visible(layer))
            {
                if (TextOf(element) == key) return element;
            }
            return layer.ToolbarItems.FirstOrDefault(t => t.Text == key || names.TryGetValue(t, out var n) && n == key)
                ?? throw new ArgumentException("not on the screen: " + key);
        }

        /// <summary>x:Name of each named element: the fields XAML generated on the page.</summary>
        static Dictionary<object, string> Names(Page page)
        {
            var names = new Dictionary<object, string>();
            foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                // Only fields declared in the page's own assembly count, and the first field
                // holding an element gives its name.
                if (field.GetValue(page) is Element element && field.DeclaringType.Assembly == page.GetType().Assembly && !names.ContainsKey(element)) names[element] = field.Name;
            }
            return names;
        }

        static IEnumerable<Element> Visible(Element element)
        {
            // A hidden element hides its whole subtree. A ListView is yielded without its rows,
            // which Rows prints separately.
            if (element is VisualElement visual && !visual.IsVisible) yield break;
            yield return element;
            if (element is ListView) yield break;
            // The children are copied first, so changes made during the walk don't break it.
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (var e in Visible(child)) yield return e;
            }
        }

        /// <summary>
        /// Only buttons, labels and input views have text to match. Other elements can be found
        /// only by name.
        /// </summary>
        static string TextOf(object element)
        {
            switch (element)
            {
                case Button b: return b.Text;
                case Label l: return l.Text;
                case InputView i: return i.Text;
                default: return null;
            }
        }

        /// <summary>The screen as text.</summary>
        public string Screen()
        {
            var text = Phone.Looper.Invoke(() =>
            {
                var s = new StringBuilder();
                var top = Phone.Top;
                if (top == null) s.AppendLine("(no activity: the app is closed)");
                else if (top.State != ActivityState.Resumed) s.AppendLine("(the app is in the background)");
                // The page and its popups are printed only while an activity exists. Dialogs,
                // progress and notifications are printed regardless.
                if (top != null && FormsAppCompatActivity.ShownPage is Page page)
                {
                    Describe(s, "page", page);
                    foreach (var popup in PopupNavigation.Instance.PopupStack) Describe(s, "popup", popup);
                }
                foreach (var d in Phone.Dialogs) s.AppendLine("dialog: " + Quote(d.Title) + " " + Quote(d.Message) + " " + string.Join(" ", d.Buttons.Select(b => "[" + b + "]")));
                foreach (var p in Phone.Progress) s.AppendLine("progress: " + p);
                for (int i = 0; i < Phone.StatusBar.Count; i++) s.AppendLine("notification " + (i + 1) + ": " + Quote(Phone.StatusBar[i].Title) + " " + Quote(Phone.StatusBar[i].Text));
                foreach (var t in Phone.Toasts) s.AppendLine("toast: " + t);
                foreach (var i in Phone.Started) s.AppendLine("started: " + i);
                // Toasts and started intents are emptied after printing, so each appears on one
                // screen only. The other lists stay until the app removes them.
                Phone.Toasts.Clear();
                Phone.Started.Clear();
                return s.ToString();
            });
            var crashes = _crashes.ToString();
            _crashes.Clear();
            return text + crashes;
        }

        /// <summary>
        /// Null becomes nothing at all, so a missing title leaves no empty quotes.
        /// </summary>
        static string Quote(string text) => text == null ? "" : "\"" + text + "\"";

        static void Describe(StringBuilder s, string kind, Page page)
        {
            s.AppendLine(kind + ": " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " " + Quote(page.Title)));
            var names = Names(page);
            foreach (var item in page.ToolbarItems) s.AppendLine("  toolbar " + Quote(item.Text));
            // Skip(1) leaves out the page itself. Elements whose Line is null, such as layouts,
            // empty labels and stopped indicators, get no line, but their children are still
            // listed.
            foreach (var element in Visible(page).Skip(1))
            {
                names.TryGetValue(element, out var name);
                var line = Line(element);
                if (line == null) continue;
                s.AppendLine("  " + element.GetType().Name + (name == null ? "" : " " + name) + line);
                if (element is ListView list) Rows(s, list);
            }
        }

        static string Line(Element element)
        {
            // Only buttons, entries and editors show the disabled marker.
            string state = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Button b: return ": " + Quote(b.Text) + state;
                case Label l: return string.IsNullOrEmpty(l.Text) ? null : ": " + Quote(l.Text);
                case Entry e: return ": " + Quote(e.Text ?? "") + (string.IsNullOrEmpty(e.Placeholder) ? "" : " placeholder " + Quote(e.Placeholder)) + state;
                case Editor ed: return ": " + Quote(ed.Text ?? "") + state;
                case Switch sw: return sw.IsToggled ? ": on" : ": off";
                case Picker p: return ": " + Quote(p.Title) + " items [" + string.Join(", ", p.Items) + "] selected " + Quote(p.SelectedItem?.ToString());
                case ListView _: return ":";
                case ActivityIndicator a: return a.IsRunning ? ": running" : null;
                case WebView w: return ": " + ((FormsAppCompatActivity.GetRenderer(w) as WebViewRenderer)?.Control?.Url ?? "");
                default: return null;
            }
        }

        static void Rows(StringBuilder s, ListView list)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                var texts = cells[i] is ViewCell cell ? Visible(cell.View).OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)) : Enumerable.Empty<string>();
                // Numbered from 1 to match the item command. Only labels inside a ViewCell are
                // shown, so other cell types print just their number.
                s.AppendLine("    " + (i + 1) + ": " + string.Join(" | ", texts));
            }
        }

        /// <summary>
        /// Statics are not reset here; the next Host resets them when it is constructed.
        /// </summary>
        public void Dispose() => Phone.Looper.Quit();
    }
}
