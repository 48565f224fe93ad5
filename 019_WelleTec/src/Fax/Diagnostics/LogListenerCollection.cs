/*
 * Sends each log entry to every registered listener under one lock, so listener writes never
 * overlap. With buffering on, entries written while no listener is registered wait in an internal
 * BufferedLogListener. They are replayed to the next listener added to an empty collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Fax.Diagnostics
{
  [CLSCompliant( true )]
  public class LogListenerCollection : IEnumerable<LogListener>
  {
    private readonly bool bufferWritesBeforeAdd;
    private readonly List<LogListener> listeners = new List<LogListener>();
    private readonly BufferedLogListener buffer = new BufferedLogListener(); 

    public LogListenerCollection()
      : this( true )
    {
    }

    public LogListenerCollection( bool bufferWritesBeforeAdd )
    {
      this.bufferWritesBeforeAdd = bufferWritesBeforeAdd;
    }

    [DebuggerNonUserCode]
    public void Write( LogEntry entry )
    {
      lock( listeners ) {
        if( listeners.Count == 0 ) {
          if( bufferWritesBeforeAdd ) {
            buffer.Write( entry );
          }
          else {
            // Without buffering, a write with no listeners throws instead of dropping the entry.
            throw new Exception( "Cannot write log because there are no listeners." );
          }
        }
        else {
          foreach( var x in listeners ) {
            x.Write( entry );
          }
        }
      }
    }

    public bool BufferWritesBeforeAdd
    {
      get { return this.bufferWritesBeforeAdd; }
    }

    public void Add( LogListener listener )
    {
      lock( listeners ) {
        // Only a listener added to an empty collection receives the backlog, including after
        // Remove or Clear has emptied it again.
        if( listeners.Count == 0 && bufferWritesBeforeAdd ) {
          buffer.Transfer( listener.Write );
        }
        listeners.Add( listener );
      }
    }

    public bool Remove( LogListener listener )
    {
      lock( listeners ) {
        return listeners.Remove( listener );
      }
    }

    public void Clear()
    {
      lock( listeners ) {
        listeners.Clear();
      }
    }

    public IEnumerator<LogListener> GetEnumerator()
    {
      lock( listeners ) {
        // Returns an enumerator over a copy, so callers can iterate while others add or remove
        // listeners.
        return listeners.ToList().GetEnumerator();
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
