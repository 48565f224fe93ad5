/*
 * Sends each log entry, with full exception details, to an attached debugger's output, using its
 * log type as the category.
 */
using System;
using System.Diagnostics;

namespace Fax.Diagnostics
{
  [DebuggerNonUserCode]
  public class DebuggerLogListener : LogListener
  {
    public DebuggerLogListener()
    {
      Formatter.ShowExceptionDetails = true;
    }

    protected override void OnWrite( LogEntry entry )
    {
      // Source file and line exist only under Full caller logging.
      var format = (entry.CallerLoggingOptions == CallerLoggingOptions.Full) ? ("source|type|msg") : ("type|msg");
      string line = entry.ToString( format, Formatter );
      line += Environment.NewLine;

      Debugger.Log( (int)entry.Level, entry.Type.ToString(), line );
    }
  }
}
