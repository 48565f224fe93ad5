using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Fax.Localization;
using Fax.Text;

namespace Fax.WinForms
{
    /// <summary>
    /// Helps performs an activity with an error dialog.  This class is handy for running a simple activity
    /// safely while allowing for a success path.  To use, create an instance of this class, set any options
    /// that you want to tailor the operation then call the Execute method, passing in a delegate 
    /// representing the activity you want to perform.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented",
         Justification = "Portions of documentation conflict with what this class is used for.")]
    public class SafeInteractiveActivity
    {
        #region Client Methods

        [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1623:PropertySummaryDocumentationMustMatchAccessors",
            Justification = "Documentation was established by the documentation writer.")]
        public string ActionFailureTitle { get; set; }

        [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1623:PropertySummaryDocumentationMustMatchAccessors",
            Justification = "Documentation was established by the documentation writer.")]
        public string ActionFailureMessage { get; set; }

        /// <summary>
        /// Owner only parents the message box. OwningControl only decides which thread the call
        /// runs on.
        /// </summary>
        [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1623:PropertySummaryDocumentationMustMatchAccessors",
            Justification = "Documentation was established by the documentation writer.")]
        public IWin32Window Owner { get; set; }

        [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1623:PropertySummaryDocumentationMustMatchAccessors",
            Justification = "Documentation was established by the documentation writer.")]
        public Control OwningControl { get; set; }

        /// <summary>
        /// Set only when the function throws and never cleared. After a later success on the same
        /// instance it still holds the earlier exception.
        /// </summary>
        [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1623:PropertySummaryDocumentationMustMatchAccessors",
            Justification = "Documentation was established by the documentation writer.")]
        public Exception Error { get; private set; }

        public SafeInteractiveActivity(string actionFailureTitle, string actionFailureMessage)
        {
            this.ActionFailureTitle = actionFailureTitle;
            this.ActionFailureMessage = actionFailureMessage;
        }

        public SafeInteractiveActivity(): this(
            new LocalizedString(typeof(SafeInteractiveActivity), "GeneralErrorTitle", "Error"),
            new LocalizedString(typeof(SafeInteractiveActivity), "GeneralErrorMessage", "An error occurred:"))
        {
        }

        /// <summary>
        /// Execute the given exception-throwing action inside a try-catch, handling any exceptions with an error dialog.
        /// </summary>
        /// <param name="action">Action to execute.</param>
        public void Execute(Action action)
        {
            // Routes through the generic overload so both share one path; the dummy 0 result is
            // discarded.
            this.Execute(delegate { action(); return 0; });
        }

        /// <summary>
        /// Execute the given exception-throwing delegate returning a value inside a try-catch, handling any exceptions with an error dialog.
        /// </summary>
        /// <typeparam name="TResult">Type of value on success.</typeparam>
        /// <param name="function">Function to execute.</param>
        /// <returns>Result of executing the function.  The default value of the type is returned in the case of a failure.</returns>
        public TResult Execute<TResult>(Func<TResult> function)
        {
            // From a worker thread, the whole call, message box included, runs on the control's UI
            // thread. The worker is blocked until it returns.
            if ((this.OwningControl != null) && this.OwningControl.InvokeRequired)
            {
                // On the UI thread InvokeRequired is false, so the re-entered call goes straight
                // to the try block.
                return (TResult)this.OwningControl.Invoke(new ExecuteDelegate<TResult>(func => this.Execute<TResult>(func)), function);
            }

            try
            {
                return function();
            }
            catch (Exception exc)
            {
                // With the default texts: "An error occurred:\n\n" followed by the user-formatted
                // exception.
                var message = string.Format("{0}\n\n{1}", this.ActionFailureMessage, ExceptionFormatter.FormatUser(exc));
                var title = this.ActionFailureTitle;

                // Blocks until dismissed, so Error is assigned only after the user closes the box.
                MessageBox.Show(this.Owner, message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                this.Error = exc;
                // A failure returns default(TResult), for example 0 or null, which can equal a
                // genuine result.
                return default(TResult);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", Justification = "Private delegate type.")]
        private delegate TResult ExecuteDelegate<TResult>(Func<TResult> function);
        #endregion
    }
}
