using Xamarin.Forms;

namespace Miromex.MWF.Controls
{
    /// <summary>
    /// Adds nothing to Label; it exists as a distinct type so the Android head can give it its own
    /// renderer (a font from the app's assets).
    /// </summary>
    public class CustomLabel : Label
    {
    }
}
