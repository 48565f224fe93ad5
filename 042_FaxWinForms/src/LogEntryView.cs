using System;
using Fax.Diagnostics;

namespace Fax.WinForms
{
    /// <summary>
    /// Storage for log messages with timestamps down to the millisecond.
    /// </summary>
    public class LogEntryView
    {
        #region Constructors

        /// <summary>
        /// Create new log list view item.
        /// </summary>
        /// <param name="entry"></param>
        public LogEntryView(LogEntry entry)
        {
            ProcessName = entry.ProcessName;
            ProcessId = entry.ProcessId;
            LogName = entry.LogName;
            CallerLoggingOptions = entry.CallerLoggingOptions;
            // Copied as is with no rounding, so the stored resolution is whatever the entry
            // carries.
            Timestamp = entry.Timestamp;
            ThreadId = entry.ThreadId;
            Url = entry.Url;
            CallerFileName = entry.CallerFileName;
            CallerClassName = entry.CallerClassName;
            CallerLineNumber = entry.CallerLineNumber;
            CallerLoggingOptions = entry.CallerLoggingOptions;
            CallerMethodName = entry.CallerMethodName;
            CallerNamespace = entry.CallerNamespace;
            Type = entry.Type;
            Level = entry.Level;
            // The entry's MessageText is stored as Message. Every other value keeps its source
            // name.
            Message = entry.MessageText;
        }

        #endregion

        /// <summary>
        /// Leaves strings null and ids, line number and timestamp at their defaults, so a derived
        /// class has to set them itself.
        /// </summary>
        protected LogEntryView()
        {
        }

        #region Public Properties

        /// <summary>
        /// log view entry's process name.
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// log view entry's process id.
        /// </summary>
        public int ProcessId { get; set; }

        /// <summary>
        /// log entry name
        /// </summary>
        public string LogName { get; set; }

        /// <summary>
        /// Timestamp to  millisecond resolution
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Thread where log entry occurred.
        /// </summary>
        public int ThreadId { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Caller's source file name for where message was logged.
        /// </summary>
        public string CallerFileName { get; set; }

        /// <summary>
        /// Caller's source code line number for where message was logged.
        /// </summary>
        public int CallerLineNumber { get; set; }

        /// <summary>
        /// Caller's namespace where error occurred.
        /// </summary>
        public string CallerNamespace { get; set; }

        /// <summary>
        /// Caller's class name where message was logged.
        /// </summary>
        public string CallerClassName { get; set; }

        /// <summary>
        /// Caller's method name where message was logged.
        /// </summary>
        public string CallerMethodName { get; set; }

        /// <summary>
        /// Type of log entry
        /// </summary>
        public LogType Type { get; set; }

        /// <summary>
        /// Severity level of log entry
        /// </summary>
        public LogLevel Level { get; set; }

        /// <summary>
        /// Log entry text.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Caller logging options
        /// </summary>
        public CallerLoggingOptions CallerLoggingOptions { get; set; }

        #endregion
    }
}
