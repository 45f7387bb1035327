// Stand-in for the Rg.Plugins.Popup package (not served here): popup pages are kept on a stack
// that stands above the app's page, as the real plug-in shows them. Written from the app's calls.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>Called by the Android activity at start; clears any popups of an earlier start.</summary>
        public static void Init(object context)
        {
            Services.PopupNavigation.Instance.Clear();
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack.ToList();

        internal void Clear() => _stack.Clear();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            // The popup navigates through the app's page, so its PushAsync reaches the app's
            // navigation page.
            if (Application.Current?.MainPage is Page main)
            {
                page.Parent = Application.Current;
                page.NavigationProxy.Inner = main.Navigation;
            }
            _stack.Add(page);
            // Shown by the platform: the page's alerts now reach the screen.
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            page.SendAppearingAnimationEnd();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count > 0)
            {
                Remove(_stack[_stack.Count - 1]);
            }
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            foreach (var page in _stack.ToList())
            {
                Remove(page);
            }
            return Task.CompletedTask;
        }

        void Remove(PopupPage page)
        {
            if (_stack.Remove(page))
            {
                page.SendDisappearingAnimationBegin();
                page.SendDisappearing();
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
            => PopupNavigation.Instance.PopAllAsync(animate);
    }
}

namespace Rg.Plugins.Popup.Pages
{
    using Rg.Plugins.Popup.Animations;

    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }

        public ScaleAnimation Animation { get; set; }

        protected virtual void OnAppearingAnimationEnd() { }

        protected virtual void OnDisappearingAnimationBegin() { }

        /// <summary>Return true to keep the popup open when its background is tapped.</summary>
        protected virtual bool OnBackgroundClicked() => false;

        internal void SendAppearingAnimationEnd() => OnAppearingAnimationEnd();

        internal void SendDisappearingAnimationBegin() => OnDisappearingAnimationBegin();
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions { Center, Bottom }

    public class ScaleAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public Easing EasingIn { get; set; }
    }
}
