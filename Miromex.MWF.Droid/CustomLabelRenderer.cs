/*
 * Gives CustomLabel controls on Android a custom typeface. When a label with a non-empty
 * FontFamily is attached, the font is loaded from the app assets at Font/ plus that family name,
 * e.g. Font/X.ttf for FontFamily X.ttf.
 */
using Android.Graphics;
using Miromex.MWF.Controls;
using Miromex.MWF.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomLabel), typeof(CustomLabelRenderer))]

namespace Miromex.MWF.Droid
{
    public class CustomLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (!string.IsNullOrEmpty(e.NewElement.FontFamily))
                {
                    Control.Typeface = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, $"Font/{Element.FontFamily}");
                }
            }
        }
    }
}
