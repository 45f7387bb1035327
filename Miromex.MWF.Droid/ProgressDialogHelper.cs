/*
 * Holds the activity that progress dialogs are shown on; MainActivity sets it in OnCreate.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;


namespace Miromex.MWF.Droid
{
    public class ProgressDialogHelper
    {
        private ProgressDialogHelper() { }

        public static Activity ActivityContext { get; set; }
    }

}
