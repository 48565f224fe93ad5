using System;
using System.Threading.Tasks;
using System.Windows.Threading;

// ReSharper disable once CheckNamespace

namespace Fax.XamlTools
{
    /// <summary>
    /// This is a specialized command that is designed for dialog usage, such as accept and cancel commands for modal dialogs.
    /// It assumes it will be using a dialog model that implements <see cref="IDialogModel"/> to orchestrate acceptance of a
    /// dialog.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="CommandManager.RequerySuggested"/> event handler is bound to the <see cref="ICommand.CanExecuteChanged"/> event for automatic 
    /// addition and removal of strong event handlers.</para>
    /// <para>This command requires ViewModels following the model dialog pattern.  A model dialog command requires and actual dialog display in order
    /// to work even though they are just command objects that can be safely instantiated without usage of view mechanisms.</para>
    /// </remarks>
    public abstract partial class ModelDialogCommand : DialogCommand
    {
        #region Async

        /// <summary>
        /// The model always runs its accept or cancel logic before the window is closed, so the
        /// model sees the dialog still open while it works.
        /// </summary>
        private static async Task Close(IDialogModel model, bool result)
        {
            // True means accept and false means cancel; this overload never receives the null
            // "closed by title bar" case.
            if (result)
            {
                // A model that declines acceptance keeps its dialog open.
                if (!await model.Accept())
                    return;
            }
            else
            {
                // Cancel is passed true here; DialogClientArea passes !reason, so true corresponds
                // to an explicit cancel rather than a title-bar close.
                await model.Cancel(true);
            }
            // TryGetWindow may yield null, in which case CloseDialog returns without closing
            // anything.
            Close(model.TryGetWindow(), result);
        }

        #endregion
    }

    /// <summary>
    /// This is a specialized command that is designed for dialog usage, that implements a "Accept" command
    /// usage.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="CommandManager.RequerySuggested"/> event handler is bound to the <see cref="ICommand.CanExecuteChanged"/> event for automatic 
    /// addition and removal of strong event handlers.</para>
    /// <para>This command requires ViewModels following the model dialog pattern.  A model dialog command requires and actual dialog display in order
    /// to work even though they are just command objects that can be safely instantiated without usage of view mechanisms.</para>
    /// </remarks>
    public class DialogAcceptCommand : ModelDialogCommand
    {
        #region Constructor

        /// <summary>Initializes a new instance of the <see cref="DialogAcceptCommand"/> class.</summary>
        /// <param name="model">The model that represents the main view model for the dialog.</param>
        /// <param name="canExecute">A <see cref="Func{TResult}"/> that defines logic that represents if the command can be executed.</param>
        public DialogAcceptCommand(IDialogModel model, Func<object, bool> canExecute)
            : base(model, true, canExecute)
        {
        }

        #endregion
    }

    /// <summary>
    /// This is a specialized command that is designed for dialog usage, that implements a "Cancel" command
    /// usage.
    /// </summary>
    /// <remarks>
    /// <para>The <see cref="CommandManager.RequerySuggested"/> event handler is bound to the <see cref="ICommand.CanExecuteChanged"/> event for automatic 
    /// addition and removal of strong event handlers.</para>
    /// <para>This command requires ViewModels following the model dialog pattern.  A model dialog command requires and actual dialog display in order
    /// to work even though they are just command objects that can be safely instantiated without usage of view mechanisms.</para>
    /// </remarks>
    public class DialogCancelCommand : ModelDialogCommand
    {
        #region Constructor

        /// <summary>Initializes a new instance of the <see cref="DialogCancelCommand"/> class.</summary>
        /// <param name="model">The model that represents the main view model for the dialog.</param>
        /// <param name="canExecute">A <see cref="Func{TResult}"/> that defines logic that represents if the command can be executed.</param>
        public DialogCancelCommand(IDialogModel model, Func<object, bool> canExecute)
            : base(model, false, canExecute)
        {
        }

        #endregion
    }
}
