using System;
using System.Diagnostics;

using Fax.Applications;
using Fax.Configuration;
using Fax.Diagnostics;
using Fax.Text;

namespace Fax.Diagnostics
{
  public class EventLogListener : LogListener
  {
    private readonly EventLog eventLog;
    private readonly string eventLogSource;
    /// <summary>
    /// Static, so the notice is written at most once per process across all instances.
    /// </summary>
    private static bool wroteOneTimeError;

    public int EventID { get; set; }

    /// <summary>
    /// Shared by both public constructors so exactly one of eventLog or eventLogSource is set.
    /// </summary>
    protected EventLogListener()
    {
      Formatter.ShowExceptionDetails = false;
      // With an empty separator, a Key-bearing entry shows as message, blank line, then the help
      // link; without a Key only the message remains.
      Formatter.DefaultFormat = "msg|\n\nurl";
      Formatter.FieldSeparator = string.Empty;
    }

    /// <summary>
    /// Do not attempt to create an EventLog instance.  This improves performance and prevents WriteEntry failures when running as a web client or low-privilege account.
    /// </summary>
    public EventLogListener( string eventLogSource )
      : this()
    {
      if( string.IsNullOrEmpty( eventLogSource ) ) {
        throw new ArgumentException( "Cannot be null or empty.", "eventLogSource" );
      }
      this.eventLogSource = eventLogSource;
    }

    public EventLogListener( EventLog eventLog )
      : this()
    {
      if( eventLog == null ) {
        throw new ArgumentNullException( "eventLog" );
      }
      this.eventLog = eventLog;
    }


    protected override void OnWrite( LogEntry entry )
    {
      var eventLogEntryType = EventLogHelper.LogTypeToEventEntryLogType( entry.Type );
      var message = entry.ToString( Formatter );

      try {
        if( eventLog != null ) {
          eventLog.WriteEntry( message, eventLogEntryType, EventID );
        }
        else {
          EventLog.WriteEntry( eventLogSource, message, eventLogEntryType, EventID );
        }
      }
      catch( Exception x ) {
        WriteOneTimeError( x );
      }
    }

    private void WriteOneTimeError( Exception e )
    {
      // This method writes a notification that this listener cannot write log entries to the event log as expected.  It's intended to be only written once in case the administrator looks in the event log for why a monitor isn't working.  Otherwise we do not want to generate many of these repeats and also suppress logging any underlying problem so we cannot later see those errors.

      if( ! wroteOneTimeError ) {
        // The flag is set only after a successful write, so a failed notice is retried on the next
        // failure.
        try {
          // logName takes the Source property and sourceName takes the Log property as the names
          // are used in the message.
          string logName = (eventLog != null) ? (eventLog.Source) : (eventLogSource);
          string sourceName = (eventLog != null) ? (eventLog.Log) : (ApplicationServices.Get<IOemInfoProvider>().GetSafeOemEventLogName());
          string exceptionMessage = ExceptionFormatter.FormatUser( e );
          string messageFormat = "{0} was unable to write to the {1} event log.  It will continue attempting to write events to that log but until the problem is resolved, the events will be lost.\n\nError message: \"{2}\"\n\n({0} generates this notification only once per run, not for every event that cannot be written.)";
          string message = string.Format( messageFormat, logName, sourceName, exceptionMessage );

          EventLog.WriteEntry( ApplicationServices.Get<IOemInfoProvider>().GetSafeOemEventSourceName(), message, EventLogEntryType.Error );

          wroteOneTimeError = true;
        }
        catch {
          // ignore it
        }
      }
    }
  }
}
