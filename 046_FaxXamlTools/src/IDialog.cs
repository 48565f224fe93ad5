using System;
using System.Threading.Tasks;
using System.Windows;

namespace Fax.XamlTools
{
    /// <summary>
    /// A dialog that is not itself a <see cref="Window"/>; setting <see cref="Result"/> closes it.
    /// </summary>
    public interface IDialog
    {
        /// <summary>true: accepted, false: cancelled, null: closed otherwise.</summary>
        bool? Result { get; set; }
    }

    /// <summary>
    /// The part of a dialog that holds its content and buttons (see <see cref="DialogClientArea"/>).
    /// </summary>
    public interface IDialogClientArea
    {
        /// <summary>Called by the window when it is being closed other than through AcceptAction or CancelAction.</summary>
        /// <param name="reason">true: accept, false: cancel, null: closed through the title bar.</param>
        Task Closing(bool? reason);

        /// <summary>Invoked once the dialog has been accepted.</summary>
        Action AcceptAction { get; set; }

        /// <summary>Invoked once the dialog has been cancelled.</summary>
        Action CancelAction { get; set; }
    }

    /// <summary>
    /// A view model that decides whether its dialog may be accepted (see <see cref="ModelBase"/>).
    /// </summary>
    public interface IDialogModel
    {
        /// <summary>Called when the dialog's content has loaded.</summary>
        void Initialize(FrameworkElement clientArea);

        /// <summary>Returns whether the dialog may close as accepted.</summary>
        Task<bool> Accept();

        /// <summary>Called when the dialog is cancelled.</summary>
        /// <param name="explicitCancel">true for a Cancel button or command, false for a close through the title bar.</param>
        Task Cancel(bool explicitCancel);

        /// <summary>The window showing this model, or null.</summary>
        Window TryGetWindow();
    }

    /// <summary>
    /// Which buttons a <see cref="Dialog"/> shows for its model.
    /// </summary>
    [Flags]
    public enum DialogButtons
    {
        None = 0,
        Accept = 1,
        Cancel = 2,
        AcceptCancel = Accept | Cancel
    }
}
