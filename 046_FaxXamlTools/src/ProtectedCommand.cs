/*
 * A Command whose execution failures are reported to the user in a message box instead of
 * propagating.
 */
using Fax.Text;
using System;
using System.Windows;

namespace Fax.XamlTools
{
  public class ProtectedCommand : Command
  {
    private readonly string errorCaption;
    private readonly string errorMessage;

    public ProtectedCommand(Action<object> executeAction, Func<object,bool> canExecuteFunction, string errorCaption, string errorMessage) : base(executeAction, canExecuteFunction)
    {
      this.errorCaption = errorCaption;
      this.errorMessage = errorMessage;
    }

    public override void Execute(object parameter)
    {
      try
      {
        base.Execute(parameter);
      }
      catch(Exception exception)
      {
        // Message text is the configured message, a newline, then ExceptionFormatter.FormatUser's
        // text, with only an OK button.
        MessageBox.Show(string.Format("{0}\n{1}", errorMessage, ExceptionFormatter.FormatUser(exception)), errorCaption, MessageBoxButton.OK);
      }
    }
  }
}
