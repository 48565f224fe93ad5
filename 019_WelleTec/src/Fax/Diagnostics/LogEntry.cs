/*
 * Captures one log event: process, thread, log name, type, level and message, plus the calling
 * method, class, namespace, file and line when caller logging asks for them, read from the stack
 * as the entry is built. Output is driven by a pipe-separated format such as time|tid|type|msg.
 * ToString splits it into sections, and ParseName separates each section's letter-only field name
 * from the text around it. GetValue then renders that name with the matching format string of a
 * LogEntryFormatter, or of a shared default one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;

using Fax;
using Fax.Applications;
using Fax.Configuration;

namespace Fax.Diagnostics
{
  [CLSCompliant( true )]
  public class LogEntry : IFormattable
  {
    private static readonly LogEntryFormatter DefaultFormatter = new LogEntryFormatter();

    /// <summary>
    /// NoInlining keeps this constructor as a real stack frame, so the frame count used to find the
    /// caller stays correct.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public LogEntry( int stackFrameDepth, DateTime timestamp, string processName, int processId, int threadId, string logName, CallerLoggingOptions callerLoggingOptions, LogType type, LogLevel level, object message, string key )
    {
      // Adds one to skip this constructor's own frame, so a caller passing 0 gets the method that
      // created the entry.
      stackFrameDepth++;

      ProcessName = processName;
      ProcessId = processId;
      LogName = logName;
      CallerLoggingOptions = callerLoggingOptions;
      Type = type;
      Level = level;
      Message = message;
      Key = key;

      // A null message is rendered as the text (null) rather than failing.
      MessageText = ( message != null ) ? ( message.ToString() ) : ( "(null)" );
      Timestamp = timestamp;
      ThreadId = threadId;

      CallerFileName = "";
      CallerLineNumber = 0;
      CallerMethodName = "";
      CallerClassName = "";
      CallerNamespace = "";

      // Caller fields stay empty or zero unless the option is above zero; file information is
      // requested from the frame only under Full, the one option that uses file and line.
      if( callerLoggingOptions > 0 ) {
        var frame = new StackFrame( stackFrameDepth, callerLoggingOptions == CallerLoggingOptions.Full );
        if( callerLoggingOptions == CallerLoggingOptions.Full ) {
          CallerFileName = frame.GetFileName();
          CallerLineNumber = frame.GetFileLineNumber();
        }

        if( callerLoggingOptions >= CallerLoggingOptions.Basic ) {
          var method = frame.GetMethod();
          CallerMethodName = method.Name;

          // A method can have no declaring type; fixed text values then fill the class and
          // namespace fields.
          if( method.DeclaringType != null ) {
            CallerClassName = method.DeclaringType.Name;
            CallerNamespace = method.DeclaringType.Namespace;
          }
          else {
            CallerClassName = "Typasaurus Native";
            CallerNamespace = "Namespacasaurus Native";
          }
        }
      }
    }

    protected LogEntry()
    {
    }

    public string ProcessName { get; private set; }

    public int ProcessId { get; private set; }

    public string LogName { get; private set; }

    public CallerLoggingOptions CallerLoggingOptions { get; private set; }

    public DateTime Timestamp { get; private set; }

    public int ThreadId { get; private set; }

    public string CallerFileName { get; private set; }

    public int CallerLineNumber { get; private set; }

    public string CallerNamespace { get; private set; }

    public string CallerClassName { get; private set; }

    public string CallerMethodName { get; private set; }

    public LogType Type { get; private set; }

    public LogLevel Level { get; private set; }

    public object Message { get; private set; }

    public string MessageText { get; private set; }

    public string Key { get; private set; }

    public string Url
    {
      get { return GetUrl(); }
    }

    public override string ToString()
    {
      return ToString( null, null );
    }

    public string ToString( string format )
    {
      return ToString( format, null );
    }

    /// <summary>
    /// Any provider other than null or a LogEntryFormatter is rejected, because rendering each
    /// field needs the formatter's format strings.
    /// </summary>
    public string ToString( IFormatProvider formatProvider )
    {
      if( formatProvider != null && ! ( formatProvider is LogEntryFormatter ) ) {
        throw new ArgumentOutOfRangeException( "formatProvider", "Format provider must be a LogEntryFormatter." );
      }
      return ToString( null, formatProvider as LogEntryFormatter );
    }

    public string ToString( string format, IFormatProvider formatProvider )
    {
      if( formatProvider != null && ! ( formatProvider is LogEntryFormatter ) ) {
        throw new ArgumentOutOfRangeException( "formatProvider", "Format provider must be a LogEntryFormatter." );
      }
      return ToString( format, formatProvider as LogEntryFormatter );
    }

    /// <summary>
    /// A null or G format falls back to the formatter's DefaultFormat. Sections whose value is
    /// empty or whitespace are dropped with their prefix and suffix, and FieldSeparator goes only
    /// between sections that produced text. Take EventLogListener's msg|\n\nurl with an empty
    /// separator: the two line breaks appear only when a URL exists.
    /// </summary>
    protected string ToString( string format, LogEntryFormatter formatter )
    {
      if( formatter == null ) {
        formatter = DefaultFormatter;
      }

      if( format == null || format == "G" ) {
        format = formatter.DefaultFormat;
      }

      var sb = new StringBuilder();
      // Empty sections from doubled or trailing pipes are discarded rather than reported as
      // missing names.
      var pieces = format.Split( new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries );
      bool need = false;
      foreach( var piece in pieces ) {
        string prefix, name, suffix;
        ParseName( piece, out prefix, out name, out suffix );
        var value = GetValue( piece, name, formatter );
        if( !string.IsNullOrWhiteSpace( value ) ) {
          if( need ) {
            sb.Append( formatter.FieldSeparator );
          }
          sb.Append( prefix );
          sb.Append( value );
          sb.Append( suffix );
          need = true;
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Returns the text for one field name; section is used only in error messages. An exception
    /// thrown by a format string is rethrown as a FormatException naming the section, and a name
    /// matching no case also ends in a FormatException.
    /// </summary>
    private string GetValue( string section, string name, LogEntryFormatter formatter )
    {
      var value = "";
      bool recognized = false;
      try {
        switch( name ) {
          case "type":
            value = string.Format( formatter.TypeFormat, Type );
            break;

          case "level":
            value = string.Format( formatter.LevelFormat, Level );
            break;

          case "msg":
            value = formatter.FormatMessage( this );
            break;

          case "time":
            value = string.Format( formatter.TimeStampFormat, Timestamp );
            break;

          case "proc":
            value = string.Format( formatter.ProcessNameFormat, ProcessName );
            break;

          case "pid":
            value = string.Format( formatter.ProcessIdFormat, ProcessId );
            break;

          case "tid":
            value = string.Format( formatter.ThreadIdFormat, ThreadId );
            break;

          case "log":
            value = string.Format( formatter.LogNameFormat, LogName );
            break;

          case "url":
            value = string.Format( formatter.UrlFormat, Url );
            break;

          case "ns":
            // Caller fields whose logging option is too low yield an empty value, which ToString
            // then omits.
            if( CallerLoggingOptions < CallerLoggingOptions.Basic ) {
              break;
            }
            value = string.Format( formatter.CallerNamespaceFormat, CallerNamespace );
            break;

          case "class":
            if( CallerLoggingOptions < CallerLoggingOptions.Basic ) {
              break;
            }
            value = string.Format( formatter.CallerClassNameFormat, CallerClassName );
            break;

          case "method":
            if( CallerLoggingOptions < CallerLoggingOptions.Basic ) {
              break;
            }
            value = string.Format( formatter.CallerMethodNameFormat, CallerMethodName );
            break;

          case "file":
            // File, line and source are filled only under Full caller logging, so any other option
            // leaves them out.
            if( CallerLoggingOptions != CallerLoggingOptions.Full ) {
              break;
            }
            value = string.Format( formatter.CallerFileNameFormat, CallerFileName );
            break;

          case "line":
            if( CallerLoggingOptions != CallerLoggingOptions.Full ) {
              break;
            }
            value = string.Format( formatter.CallerLineNumberFormat, CallerLineNumber );
            break;

          case "source":
            if( CallerLoggingOptions != CallerLoggingOptions.Full ) {
              break;
            }
            value = string.Format( formatter.CallerSourceFormat, CallerFileName, CallerLineNumber );
            break;

          case "entryassembly":
            // Name of the process's entry assembly file without its extension, not a stored field
            // of the entry.
            value = Path.GetFileNameWithoutExtension( Assembly.GetEntryAssembly().Location );
            break;

          default:
            recognized = true;
            break;
        }
      }
      catch( Exception x ) {
        throw new FormatException( string.Format( "Format error while processing section '{0}', likely due to an invalid format string supplied by the LogEntryFormatter.", section ), x );
      }

      if( recognized ) {
        throw new FormatException( string.Format( "Format section '{0}' contains recognized name '{1}'.", section, name ) );
      }
      return value;
    }

    /// <summary>
    /// Splits a section into leading non-letters, the run of letters after them, and everything
    /// from the next non-letter onward. For example \n\nurl gives prefix \n\n, name url and an
    /// empty suffix, and [tid] gives [, tid and ].
    /// </summary>
    private static void ParseName( string section, out string prefix, out string name, out string suffix )
    {
      // caveats:
      // -section must not contain punctuation like underscore other than just before the name
      // -assumed to not contain anything like digits

      int from = 0;
      for( ; from < section.Length; from++ ) {
        if( char.IsLetter( section[from] ) ) {
          break;
        }
      }
      prefix = ( from > 0 ) ? ( section.Substring( 0, from ) ) : ( "" );

      int to = from;
      for( ; to < section.Length; to++ ) {
        if( ! char.IsLetter( section[to] ) ) {
          break;
        }
      }
      if( to == from ) {
        throw new FormatException( string.Format( "Format section '{0}' does not contain a name.", section ) );
      }
      name = section.Substring( from, to - from );
      suffix = section.Substring( to, section.Length - to );
    }

    private string GetUrl()
    {
      if( Key == null ) {
        return null;
      }
      // An {info} marker in the OEM knowledge base URL is replaced by the URL-encoded key; a URL
      // without the marker comes back unchanged.
      return ApplicationServices.Get<IOemInfoProvider>().Info.KnowledgeBaseUrl.Replace( "{info}", GetUrlArguments() );
    }

    private string GetUrlArguments()
    {
      var sb = new StringBuilder();
      var key = Key;
      if( key != null ) {
        sb.AppendFormat( "{0}", key );
      }
      // UrlEncode turns a key such as Send Failed into Send+Failed so it fits in a query string.
      return HttpUtility.UrlEncode( sb.ToString() );
    }
  }
}
