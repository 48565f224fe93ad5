/*
 * Contract for a control bar told when it joins or leaves a Dialog.
 */
namespace Fax.WinForms
{
    public interface IDialogControlBar
    {
        void OnAdd(Dialog dialog);
        void OnRemove(Dialog dialog);
    }
}
