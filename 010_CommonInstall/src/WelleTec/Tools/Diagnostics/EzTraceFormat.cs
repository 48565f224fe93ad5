using System;


namespace WelleTec.Tools.Diagnostics
{
    /// <summary>
    /// Used to define what informaton should be included within the trace records.
    /// </summary>
    [Flags()]
    public enum EzTraceFormat
    {
        /// <summary>
        /// No formatting.
        /// </summary>
        None            = 0x00,
        /// <summary>
        /// Include timestamp.
        /// </summary>
        Timestamp,
        /// <summary>
        /// Include the current trace as specified by
        /// EzTrace.CurrentCategory.
        /// </summary>
        Category,
        /// <summary>
        /// Include the name of the thread. This information may
        /// be unavailable at times.
        /// </summary>
        ThreadName      = 0x04,
        /// <summary>
        /// Include the ID of the thread. This number corresponds
        /// to the number displayed in the native debugging.
        /// </summary>
        ThreadID        = 0x08,
    }
}
