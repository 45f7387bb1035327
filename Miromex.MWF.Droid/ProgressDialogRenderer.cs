/*
 * Shows and hides a blocking, indeterminate progress dialog for shared code on the activity held
 * in ProgressDialogHelper, which must be set first. Each ShowDialog builds a new dialog and keeps
 * only that one, so HideDialog dismisses the latest. Errors in either call are logged and
 * swallowed.
 */
using System;
using Android.App;
using Android.Util;
using Miromex.MWF.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(Miromex.MWF.Droid.ProgressDialogRenderer))]
namespace Miromex.MWF.Droid
{
    public class ProgressDialogRenderer : IProgressIndicator
    {
        private const string TAG = "ProgressIndicator";
        ProgressDialog progressDialog;
        public void ShowDialog(string messageText)
        {
            try
            {
                progressDialog = new ProgressDialog(ProgressDialogHelper.ActivityContext);
                progressDialog.Indeterminate = true;
                progressDialog.SetCancelable(false);
                progressDialog.SetMessage(messageText);
                progressDialog.Show();
            }
            catch (System.Exception ex)
            {
                Log.Debug(TAG, ex.Message);
            }
        }

        public void HideDialog()
        {
            try
            {
                // Calling HideDialog with no dialog, or with one already hidden, does nothing.
                if (progressDialog != null && progressDialog.IsShowing)
                {
                    progressDialog.Dismiss();
                }
            }
            catch (System.Exception ex)
            {
                Log.Debug(TAG, ex.Message);
            }
        }
    }
}
