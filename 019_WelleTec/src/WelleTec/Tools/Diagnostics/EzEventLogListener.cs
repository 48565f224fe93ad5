using System;
using System.Diagnostics;

namespace WelleTec.Tools.Diagnostics
{
	/// <summary>
	/// Event log trace listener.
	/// </summary>
	public class EzEventLogListener : EzTraceListener
	{
		/// <summary>
		/// Shared by all writes; access to it is serialised by the lock in Output.
		/// </summary>
		readonly EventLog log;
		/// <summary>
		/// Passed straight to line.Format.
		/// </summary>
		readonly EzTraceFormat format;
        
		/// <remarks>
		/// Convenience constructor.
		/// </remarks>
		public EzEventLogListener(string source) : this(new EventLog("WelleTec", Environment.MachineName, source), EzTraceFormat.None)
		{
		}

        #region constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="log">The log to write to.</param>
		/// <param name="format">How to format each log entry. If this is zero then the category is decoded and the entry type is set accordingly.</param>
		public EzEventLogListener(EventLog log, EzTraceFormat format) {
			// The caller keeps ownership of the EventLog object.
			this.log = log;
			this.format = format;
		}

        #endregion

        #region overrides

        /// <summary>
        /// Orchestrates outputting trace to the Event Log (IFF we aren't closed).
        /// </summary>
        /// <param name="line">To write to the Event Log.</param>
        protected override void Output(EzTraceLine line) {
            // The closed check happens outside the lock, so a line that arrives while the listener
            // is closing can still be written.
            if(!this.closed) {
                lock (this) {
                    //prepare string    
                    line.Prepare();

                    //set event type according to category
                    EventLogEntryType eventType = EventLogEntryType.Information;
                    // Fail is mapped the same as Error; Handled, Info and Verbose all fall through
                    // to Information.
                    if (String.Compare(line.Category, EzTraceCategory.Error) == 0) {
                        eventType = EventLogEntryType.Error;
                    } else if (String.Compare(line.Category, EzTraceCategory.Fail) == 0) {
                        eventType = EventLogEntryType.Error;
                    } else if (String.Compare(line.Category, EzTraceCategory.Warning) == 0) {
                        eventType = EventLogEntryType.Warning;
                    }

                    //failures writing to the event log are ignored
                    try {
                        // Any write error, such as a missing source or too little permission, is
                        // dropped, so tracing never throws from here.
                        this.log.WriteEntry( line.Format( 0, false, this.format ), eventType );
                    } catch (Exception) {}
                }
            }
        }


        #endregion
    }
}
