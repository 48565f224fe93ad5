using System;
using System.Windows;

// ReSharper disable once CheckNamespace

namespace Fax.XamlTools
{
    /// <summary>
    /// This is a specialized command that is designed for dialog usage, such as accept and cancel commands for modal dialogs.
    /// </summary>
    /// <remarks>
    /// The <see cref="CommandManager.RequerySuggested"/> event handler is bound to the <see cref="ICommand.CanExecuteChanged"/> event for automatic 
    /// addition and removal of strong event handlers.
    /// </remarks>
    public abstract class DialogCommand : Command
    {
        #region Constructors

        /// <summary>Creates a new <see cref="DialogCommand"/> with the specified execution logic.</summary>
        /// <param name="executeAction">The <see cref="Action"/>-delegate that should be invoked when the command executes.</param>
        /// <param name="canExecute">The <see cref="Func{T, TResult}"/>-delegate that determines whether the command can execute in its current state.</param>
        protected DialogCommand(Action<object> executeAction, Func<object, bool> canExecute)
            : base(executeAction, canExecute)
        {
        }

        #endregion

        #region Arguments

        /// <summary>Closes the specified dialog with the specified dialog result.</summary>
        /// <param name="dialog">An instance of <see cref="Window"/> or <see cref="IDialog"/>.</param>
        /// <param name="result">A nullable <see cref="bool"/> indicating how the dialog has ended.</param>
        protected static void Close(object dialog, bool? result)
        {
            // Protected entry point so derived commands can close a dialog without naming the
            // public helper; behaviour is identical to CloseDialog.
            CloseDialog(dialog, result);
        }

        /// <summary>Closes the specified dialog with the specified dialog result.</summary>
        /// <param name="dialog">An instance of <see cref="Window"/> or <see cref="IDialog"/>.</param>
        /// <param name="result">A nullable <see cref="bool"/> indicating how the dialog has ended.</param>
        public static void CloseDialog(object dialog, bool? result)
        {
            // A null dialog is ignored, so a command invoked before its window exists does nothing
            // instead of throwing.
            if (dialog == null)
            {
                return;
            }
            // A WeakReference is unwrapped to its target; if the target has been collected the
            // unwrapped value is null and falls through to the exception below.
            var weakRef = dialog as WeakReference;
            if (weakRef != null)
            {
                dialog = weakRef.Target;
            }
            // Setting Window.DialogResult closes a window shown with ShowDialog; setting it on a
            // window not shown modally throws InvalidOperationException.
            if (dialog is Window)
            {
                ((Window)dialog).DialogResult = result;
            }
            else if (dialog is IDialog)
            {
                ((IDialog)dialog).Result = result;
            }
            else
            {
                // Anything that is neither a Window nor an IDialog, including a collected weak
                // reference target, is rejected rather than silently ignored.
                throw new ArgumentOutOfRangeException("dialog");
            }
        }

        #endregion
    }
}
