using System;

namespace Fax.XamlTools
{
    public abstract partial class ModelDialogCommand
    {
        /// <summary>Creates a command that accepts (result true) or cancels (false) the model's dialog.</summary>
        /// <param name="model">The model that represents the main view model for the dialog.</param>
        /// <param name="result">true to accept, false to cancel.</param>
        /// <param name="canExecute">Tells whether the command can execute.</param>
        protected ModelDialogCommand(IDialogModel model, bool result, Func<object, bool> canExecute)
            : base(async parameter => await Close(model, result), canExecute)
        {
        }
    }
}
