/*
 * Subclasses ListView without adding any members of its own.
 */
using Xamarin.Forms;

namespace Miromex.MWF.Controls
{
    public class CustomListView : ListView
    {
    }
}
