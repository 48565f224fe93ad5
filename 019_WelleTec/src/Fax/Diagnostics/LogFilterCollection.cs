/*
 * Decides whether a log entry may pass: any filter returning true blocks it, and an empty
 * collection lets everything through.
 */
using System;
using System.Collections.ObjectModel;

namespace Fax.Diagnostics
{
  [CLSCompliant( true )]
  public class LogFilterCollection : Collection<LogFilter>
  {
    public bool IsAllowed( LogEntry entry )
    {
      bool allow = true;

      foreach( LogFilter library in this ) {
        if( library( entry ) ) {
          allow = false;
          break;
        }
      }

      return allow;
    }
  }
}
