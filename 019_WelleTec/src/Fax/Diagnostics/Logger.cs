/*
 * Ties together the log sources, the listener collection they write to, and two built-in logs
 * named General and Localization. Setting MaximumLevel or MaximumType pushes the new limit to each
 * log in Sources.
 */
using System;

namespace Fax.Diagnostics
{
  [CLSCompliant( true )]
  public class Logger
  {
    private readonly LogCollection sources;
    private readonly LogListenerCollection listeners;
    private readonly Log general;
    private readonly Log localization;

    private LogLevel maximumLevel;
    private LogType maximumType;

    public Logger()
    {
      // Created first because the MaximumLevel and MaximumType setters below iterate Sources.
      sources = new LogCollection( this );
      // True buffers entries written before the first listener is added.
      listeners = new LogListenerCollection( true );
      MaximumLevel = LogLevel.Diagnostic;
      MaximumType = LogType.Info;

      general = new Log( "General", "General logging.", this );
      localization = new Log( "Localization", "Localization loggin.", this );
    }

    public LogCollection Sources
    {
      get { return this.sources; }
    }

    public LogListenerCollection Listeners
    {
      get { return this.listeners; }
    }

    public Log General
    {
      get { return this.general; }
    }

    public Log Localization
    {
      get { return this.localization; }
    }

    public LogLevel MaximumLevel
    {
      get { return this.maximumLevel; }
      set {
        // Setting the same value again returns early, leaving limits changed directly on
        // individual logs untouched.
        if( value == this.maximumLevel ) {
          return;
        }

        this.maximumLevel = value;
        foreach( var log in Sources ) {
          log.MaximumLevel = this.maximumLevel;
        }
      }
    }

    public LogType MaximumType
    {
      get { return this.maximumType; }
      set {
        if( value == this.maximumType ) {
          return;
        }

        this.maximumType = value;
        foreach( var log in Sources ) {
          log.MaximumType = this.maximumType;
        }
      }
    }
  }
}
