/*
 * Keeps log entries in a locked in-memory list until Transfer replays the whole batch to a
 * callback and returns how many it replayed.
 */
using System;
using System.Collections.Generic;

using Fax.Diagnostics;

namespace Fax.Diagnostics
{
  /// <summary>
  /// Log listener that buffers entries until they are requested.
  /// </summary>
  public class BufferedLogListener : LogListener
  {
    private readonly object bufferLock = new object();
    private List<LogEntry> buffer = new List<LogEntry>();

    protected override void OnWrite( LogEntry entry )
    {
      lock( bufferLock ) {
        buffer.Add( entry );
      }
    }

    public int Transfer( Action<LogEntry> action )
    {
      if( action == null ) {
        throw new ArgumentNullException( "action" );
      }

      List<LogEntry> entries;
      lock( bufferLock ) {
        // Swapping lists lets the action run outside the lock, so new writes go to the fresh list
        // and none are replayed twice.
        entries = buffer;
        buffer = new List<LogEntry>();
      }
      
      entries.ForEach( action );
      return entries.Count;
    }

    public int Count
    {
      get
      {
        lock( bufferLock ) {
          return buffer.Count;
        }
      }
    }
  }
}
