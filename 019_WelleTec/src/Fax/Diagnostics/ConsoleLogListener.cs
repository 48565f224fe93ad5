using System;

namespace Fax.Diagnostics
{
  public class ConsoleLogListener : LogListener
  {
    public ConsoleLogListener()
    {
      EnableColorCoding = true;
    }

    /// <summary>
    /// Gets or sets whether to use colors on the console to format output.  True if errors should be displayed in red; warnings in yellow; info highlights in white; all other detail in gray.  Default is true.
    /// </summary>
    public bool EnableColorCoding
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets whether to write errors to the console's standard error output stream.  Default is false, which is to send all output to the standard output stream.
    /// </summary>
    public bool SendErrorsToStandardError
    {
      get;
      set;
    }

    protected override void OnWrite( LogEntry entry )
    {
      var line = entry.ToString( Formatter );
      // Gray is only the placeholder for when color coding is off; the finally block restores the
      // color only when it is on.
      var oldColor = ConsoleColor.Gray;
      if( EnableColorCoding ) {
        oldColor = Console.ForegroundColor;
      }

      try {
        // Types other than Error, Warning and Info fall through and write nothing.
        switch( entry.Type ) {
          case LogType.Error:
            if( EnableColorCoding ) {
              Console.ForegroundColor = ConsoleColor.Red;
            }

            // Only errors can go to standard error; warnings always go to standard output.
            if( SendErrorsToStandardError ) {
              Console.Error.WriteLine( line );
            }
            else {
              Console.WriteLine( line );
            }
            break;

          case LogType.Warning:
            if( EnableColorCoding ) {
              Console.ForegroundColor = ConsoleColor.Yellow;
            }

            Console.WriteLine( line );
            break;

          case LogType.Info:
            Console.WriteLine( line );
            break;
        }
      }
      finally {
        if( EnableColorCoding ) {
          Console.ForegroundColor = oldColor;
        }
      }
    }
  }
}
