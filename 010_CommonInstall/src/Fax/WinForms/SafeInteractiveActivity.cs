using Fax.Localization;
using Fax.Text;
using System;
using System.Windows.Forms;

namespace Fax.WinForms
{
  /// <summary>
  /// Runs a delegate on the owning control's UI thread and turns any exception into a warning
  /// message box. Instead of an exception, the caller gets a default result, and the exception is
  /// kept in Error. The titles are localized unless the caller supplies them.
  /// </summary>
  public class SafeInteractiveActivity
  {
    public SafeInteractiveActivity(String actionFailureTitle, String actionFailureMessage)
    {
      this.ActionFailureTitle = actionFailureTitle;
      this.ActionFailureMessage = actionFailureMessage;
    }
    public SafeInteractiveActivity()
      :this(new LocalizedString(typeof(SafeInteractiveActivity), "GeneralErrorTitle", "Error"),
            new LocalizedString(typeof(SafeInteractiveActivity), "GeneralErrorMessage", "An error occurred:"))
    {
    }

    public String ActionFailureTitle { get; set; }

    public String ActionFailureMessage { get; set; }

    public  IWin32Window Owner { get; set; }

    public Control OwningControl { get; set; }

    public void Execute(Action action)
    {
      // Wraps the action in a function that returns a dummy 0, so both overloads share one code
      // path.
      Execute<int>(() =>
      {
        action();
        return 0;
      });
    }

    public TResult Execute<TResult>(Func<TResult> function)
    {
      // When called from another thread, it re-enters itself through Control.Invoke on the UI
      // thread. The try block and the message box then run there, and the result is cast back to
      // TResult.
      if (OwningControl != null && OwningControl.InvokeRequired)
      {
        return (TResult)OwningControl.Invoke(new ExecuteDelegate<TResult>(Execute<TResult>), function);
      }

      try
      {
        return function.Invoke();
      }
      catch (Exception ex)
      {
        String messageText = String.Format("{0}\n\n{1}", ActionFailureMessage, ExceptionFormatter.FormatUser(ex));
        String titleText = ActionFailureTitle;

        MessageBox.Show(Owner, messageText, titleText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        // Error keeps the last caught exception; a call that succeeds does not reset it. A failing
        // function returns default(TResult), for example null or 0.
        Error = ex;

        return default(TResult);
      }
    }

    public Exception Error { get; private set; }

    private delegate TResult ExecuteDelegate<TResult>(Func<TResult> function);
  }
}
