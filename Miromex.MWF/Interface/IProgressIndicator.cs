/*
 * Contract for showing a progress dialog with a message, then hiding it.
 */
namespace Miromex.MWF.Interface
{
    public interface IProgressIndicator
    {
        void ShowDialog(string messageText);
        void HideDialog();
    }

}
