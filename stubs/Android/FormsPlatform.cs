// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android), which needs a
// device: Forms.Init sets up Xamarin.Forms' own services on the stand-in phone, the activity shows
// the application's page, follows its navigation and creates the registered renderers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static readonly object AlertSubscriber = new object();

        public static Android.Content.Context Context { get; private set; }

        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Unsubscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName, (page, args) =>
            {
                var shown = new ShownDialog { Title = args.Title, Message = args.Message, Cancelable = true };
                if (args.Accept != null) shown.Buttons.Add(args.Accept);
                if (args.Cancel != null) shown.Buttons.Add(args.Cancel);
                shown.Answer = button =>
                {
                    Phone.Current.Dialogs.Remove(shown);
                    args.SetResult(args.Accept != null && button == args.Accept);
                };
                Phone.Current.Dialogs.Add(shown);
            });
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Animations end at once: the stand-in screen has no frames to draw.</summary>
        class NoAnimationTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Phone.Current.Looper.IsMainThread;
            /// <summary>
            /// Always Light, whatever the device setting, whereas Android reports the system's dark
            /// or light mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => Phone.Current.Looper.Post(action);
            public Ticker CreateTicker() => new NoAnimationTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }
            /// <summary>
            /// Fixed sizes are used: Large gives 22, Small 12 and every other size 14, for any
            /// element type and with useOldSizes ignored. Xamarin.Forms on Android picks between
            /// old and new size tables by useOldSizes.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size == NamedSize.Large ? 22 : size == NamedSize.Small ? 12 : 14;
            public Color GetNamedColor(string name) => Color.Default;
            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var client = new HttpClient();
                var response = await client.GetAsync(uri, cancellationToken);
                return await response.Content.ReadAsStreamAsync();
            }
            /// <summary>
            /// Throws here, whereas Xamarin.Forms on Android gives the application's isolated
            /// storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => Phone.Current.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                void Tick()
                {
                    if (callback()) Phone.Current.Looper.Post(Tick, (long)interval.TotalMilliseconds);
                }
                Phone.Current.Looper.Post(Tick, (long)interval.TotalMilliseconds);
            }
            public void QuitApplication() { }
            /// <summary>
            /// Returns a fixed 100 by 40 whatever the view and constraints, whereas Android
            /// measures the native view against the constraints.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : class, new()
    {
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null) Control = new TNativeView();
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView> { }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView> { }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView> { }

    /// <summary>Shows the application's page: follows MainPage and its navigation, sends Appearing and
    /// Disappearing, and gives each element with a registered renderer its renderer.</summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static Page _shown;

        public Application FormsApplication { get; private set; }

        public static IVisualElementRenderer GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var r) ? r : null;

        /// <summary>The page the user sees under any popups.</summary>
        public static Page ShownPage => _shown;

        protected void LoadApplication(Application application)
        {
            FormsApplication = application;
            Phone.Current.Looper.AfterEach -= FollowPage;
            Phone.Current.Looper.AfterEach += FollowPage;
        }

        void FollowPage()
        {
            if (State != global::Android.App.ActivityState.Resumed) return;
            Page page = FormsApplication?.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null) page = container.CurrentPage;
            if (page == _shown) return;
            var old = _shown;
            _shown = page;
            old?.SendDisappearing();
            if (page == null) return;
            CreateRenderers(page);
            EnablePlatform(page);
            page.SendAppearing();
        }

        /// <summary>Marks the page as shown by a platform, which lets its queued alerts through.</summary>
        static void EnablePlatform(Page page) => page.IsPlatformEnabled = true;

        public static void CreateRenderers(Element element)
        {
            if (element is VisualElement visual && !Renderers.TryGetValue(visual, out _))
            {
                var type = Registrar.Registered.GetHandlerType(element.GetType());
                if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, true);
                    Renderers.Add(visual, renderer);
                    renderer.SetElement(visual);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) CreateRenderers(child);
        }

        public override void OnBackPressed()
        {
            if (FormsApplication?.MainPage?.SendBackButtonPressed() != true) base.OnBackPressed();
        }
    }
}
