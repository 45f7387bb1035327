/*
 * Popup page that builds its compiled XAML layout and overrides the back button handler, returning
 * true so the press counts as handled and the popup stays open.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace Miromex.MWF.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPopupPage : PopupPage
    {
        public LoadingPopupPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Prevent hardware back button.
            return true;
        }
    }
}
