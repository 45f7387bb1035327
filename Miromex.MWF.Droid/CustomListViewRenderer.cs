/*
 * Replaces the Android renderer for every Xamarin.Forms ListView, not just a subclass, and hides
 * the native list's vertical scrollbar once the control exists.
 */
using Android.Content;
using Miromex.MWF.Controls;
using Miromex.MWF.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ListView), typeof(CustomListViewRenderer))]

namespace Miromex.MWF.Droid
{
	class CustomListViewRenderer : ListViewRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
				//Do any initial control customization here
				this.Control.VerticalScrollBarEnabled = false;
			}
		}
	}
}
