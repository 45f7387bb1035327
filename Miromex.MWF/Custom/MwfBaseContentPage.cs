/*
 * Abstract base page whose subclasses supply ContentPageName; GetResourceText pairs that name with
 * a key to fetch text through ResourceTextHelper.
 */
using Miromex.MWF.Business.Helpers;
using Xamarin.Forms;

namespace Miromex.MWF.Custom
{
    public abstract class MwfBaseContentPage : ContentPage
    {
        public abstract string ContentPageName { get; }

        public string GetResourceText(string keyName)
        {
            return ResourceTextHelper.GetResourceText(ContentPageName, keyName);
        }
    }
}
