/*
 * Extends WebView with a string Uri property that is stored through the bindable property system,
 * so it can be set from XAML or data binding.
 */
using System;
using Xamarin.Forms;

namespace Miromex.MWF.Controls
{
    public class CustomWebView : WebView
    {
        /// <summary>
        /// Defaults to null and binds one-way, so changes flow only from the source into the view.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(CustomWebView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
