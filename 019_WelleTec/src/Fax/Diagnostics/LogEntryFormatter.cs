/*
 * Holds the settings LogEntry uses to render itself: the default field list, the separator between
 * fields, a composite format string per field, and how exception messages are shown. It also
 * serves IFormatProvider requests as its own ICustomFormatter.
 */
using System;

using Fax.Text;

namespace Fax.Diagnostics
{
  [CLSCompliant( true )]
  public class LogEntryFormatter : IFormatProvider, ICustomFormatter
  {
    public LogEntryFormatter()
    {
      // The defaults give lines like 14:03:07.125: 12: Info: Started; each field format is a
      // composite format string whose {0} receives the value.
      FieldSeparator = ": ";
      Indent = "\t";
      ExceptionMessageSeparator = ExceptionFormatter.DefaultUserMessageSeparator;
      ExceptionDetailsEndOfLine = Environment.NewLine;
      DefaultFormat = "time|tid|type|msg";
      // The HH pattern is a 24-hour clock.
      TimeStampFormat = "{0:HH:mm:ss.fff}";
      MessageFormat = "{0}";
      LevelFormat = "{0}";
      TypeFormat = "{0}";
      ProcessNameFormat = "{0}";
      ProcessIdFormat = "{0}";
      ThreadIdFormat = "{0}";
      LogNameFormat = "{0}";
      UrlFormat = "{0}";
      CallerNamespaceFormat = "{0}";
      CallerClassNameFormat = "{0}";
      CallerMethodNameFormat = "{0}";
      CallerFileNameFormat = "{0}";
      CallerLineNumberFormat = "{0}";
      // {0} is the caller file name and {1} its line number, giving for example Sender.cs(42).
      CallerSourceFormat = "{0}({1})";
    }

    /// <summary>
    /// Only a request for ICustomFormatter gets this instance; any other type gets null, so default
    /// formatting applies.
    /// </summary>
    public object GetFormat( Type formatType )
    {
      if( formatType != typeof( ICustomFormatter ) ) {
        return null;
      }
      return this;
    }

    /// <summary>
    /// IFormattable values are formatted with the given format and provider, anything else uses its
    /// own ToString, and a null argument throws.
    /// </summary>
    public string Format( string format, object arg, IFormatProvider formatProvider )
    {
      if( arg == null ) {
        throw new ArgumentNullException( "arg" );
      }

      // catch known cases first
      var formattable = arg as IFormattable;
      if( formattable != null ) {
        return formattable.ToString( format, formatProvider );
      }

      return arg.ToString();
    }

    /// <summary>
    /// Exceptions go through ExceptionFormatter: briefly with ExceptionMessageSeparator, or in full
    /// with Indent and ExceptionDetailsEndOfLine when ShowExceptionDetails is set. Other messages
    /// put MessageText into MessageFormat.
    /// </summary>
    public virtual string FormatMessage( LogEntry entry )
    {
      if( entry.Message is Exception ) {
        if( ! ShowExceptionDetails ) {
          return ExceptionFormatter.FormatUser( (Exception)entry.Message, ExceptionMessageSeparator );
        }
        else {
          return ExceptionFormatter.FormatDebug( (Exception)entry.Message, 0, Indent, ExceptionDetailsEndOfLine );
        }
      }

      return string.Format( MessageFormat, entry.MessageText );
    }

    public bool ShowExceptionDetails { get; set; }
    public string FieldSeparator { get; set; }
    public string ExceptionMessageSeparator { get; set; }
    public string ExceptionDetailsEndOfLine { get; set; }
    public string Indent { get; set; }

    public string DefaultFormat { get; set; }
    public string MessageFormat { get; set; }

    public string TimeStampFormat { get; set; }
    public string LevelFormat { get; set; }
    public string TypeFormat { get; set; }

    public string ProcessNameFormat { get; set; }
    public string ProcessIdFormat { get; set; }
    public string ThreadIdFormat { get; set; }
    public string LogNameFormat { get; set; }
    public string UrlFormat { get; set; }

    public string CallerNamespaceFormat { get; set; }
    public string CallerClassNameFormat { get; set; }
    public string CallerMethodNameFormat { get; set; }
    public string CallerFileNameFormat { get; set; }
    public string CallerLineNumberFormat { get; set; }
    public string CallerSourceFormat { get; set; }
  }
}
