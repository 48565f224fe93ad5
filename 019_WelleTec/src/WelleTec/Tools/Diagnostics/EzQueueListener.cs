using System;
using System.Collections;
using System.Windows.Forms;

namespace WelleTec.Tools.Diagnostics
{
	/// <summary>
	/// Queue-based trace listener.
	/// </summary>
	public class EzQueueListener : EzTraceListener
	{
		/// <summary>
		/// An untyped Queue that holds EzTraceLine objects. The 1000 passed to it is only the
		/// starting capacity, not a limit.
		/// </summary>
		Queue queue;
        
        #region constructors
		
        /// <summary>
		/// Construct a Queue Listener (impl simple trace listener that just enqueues trace output).
		/// </summary>
		public EzQueueListener()
		{
			// The queue grows without bound if nothing reads from it.
			this.queue = new Queue( 1000 );
		}

		#endregion

        #region overrides

		/// <summary>
		/// Outputs trace in the Queue Listener queue (how the Queue Listener impl. works).
		/// </summary>
		/// <param name="line">Trace line to output</param>
		protected override void Output( EzTraceLine line )
		{
            //output line if we aren't closed
			if( !closed ) {
				// Lines are stored unprepared; Prepare is called only when a reader takes them
				// out.
				lock( this ) {
					queue.Enqueue( line );
				}
			}
		}

		#endregion

        #region public accessors

        /// <summary>
        /// Gets a value indicating whether a line is available.
        /// </summary>
        public bool IsLineAvailable {
			get	{
				lock( this ) {
					// Only a snapshot; another reader can empty the queue before this caller
					// reads.
					return queue.Count > 0;
				}
			}
		}
        #endregion

        #region public methods

        /// <summary>
        /// Reads the lines.
        /// </summary>
        /// <param name="queueOut">The queue out.</param>
        /// <param name="iMaxLines">The i max lines.</param>
        public void ReadLines(Queue queueOut, int iMaxLines) {
            lock (this) {
                // Passing -1 for iMaxLines drains the whole queue. A value of 0 reads nothing.
                for (int i = 0; queue.Count > 0 && (iMaxLines == -1 || i < iMaxLines); i++) {
                    EzTraceLine line = (EzTraceLine)queue.Dequeue();
                    // Each line is prepared before it is handed to queueOut, matching ReadLine.
                    line.Prepare();
                    queueOut.Enqueue(line);
                }
            }
        }

        /// <summary>
        /// Reads a trace line out of this trace listener (from the Queue - owned by this listener impl.)
        /// </summary>
        /// <returns>EzTraceLine, the trace line that is output from this trace listener</returns>
        public EzTraceLine ReadLine() {
            // Returns null when the queue is empty, instead of blocking.
            EzTraceLine line = null;
            lock (this) {
                if (queue.Count > 0) {
                    line = (EzTraceLine)queue.Dequeue();
                    line.Prepare();
                }
            }
            return line;
        }

        /// <summary>
        /// Reads a line from the Queue Listener queue and prepares it for further processing.
        /// </summary>
        /// <param name="iIndentSpaces">Offset into the Queue to start reading for trace lines.</param>
        /// <param name="format">EzTraceFormat Enum value (system trace event environment flags).</param>
        /// <returns>string, the trace line as a formatted line of text</returns>
        public string ReadLine(int iIndentSpaces, EzTraceFormat format) {
            string line = null;
            lock (this) {
                // The lock is re-entered inside ReadLine, which is allowed because Monitor locks
                // are re-entrant on the same thread.
                EzTraceLine trace = this.ReadLine();
                if (trace != null) {
                    // The indentation argument is passed to Format as its first argument.
                    line = trace.Format(iIndentSpaces, true, format);
                }
            }
            return line;
        }

        #endregion
    }
}
