/*
 * Extends ViewCell with a SelectedBackgroundColor property that XAML or data binding can set, held
 * in the bindable property store.
 */
using Xamarin.Forms;

namespace Miromex.MWF.Controls
{
    public class ExtendedViewCell : ViewCell
    {
        /// <summary>
        /// Starts as Color.Default, meaning no explicit color, and binds one-way from the source
        /// into the cell.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(
            propertyName: "SelectedBackgroundColor",
            returnType: typeof(Color),
            declaringType: typeof(ExtendedViewCell),
            defaultValue: Color.Default,
            defaultBindingMode: BindingMode.OneWay);

        public Color SelectedBackgroundColor
        {
            // The cast holds because the property is registered with return type Color.
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
    }
}
