using System.Diagnostics;
using System.Text;

namespace Fax.Diagnostics
{
    [DebuggerNonUserCode]
    public class TraceSourceLog : Log
    {
        /// <summary>
        /// Attaches a listener to a new TraceSource with this source name, kept in TraceSource, so
        /// trace output from that source is forwarded into this log at Normal level.
        /// </summary>
        public TraceSourceLog(string sourceName, string description) : base(sourceName, description)
        {
            var traceSource = new TraceSource(sourceName);
            // All levels pass the switch, so this log alone decides what is kept.
            traceSource.Switch.Level = SourceLevels.All;
            traceSource.Listeners.Add(new MyTraceListener(this));
            TraceSource = traceSource;

            CallerLoggingOptions = CallerLoggingOptions.None;
        }

        /// <summary>
        /// The trace source whose output is forwarded into this log.
        /// </summary>
        public TraceSource TraceSource { get; private set; }

        private void Write(string message)
        {
            Info(LogLevel.Normal, message);
        }

        private class MyTraceListener : TraceListener
        {
            private readonly StringBuilder builder = new StringBuilder();
            private readonly TraceSourceLog log;

            public MyTraceListener(TraceSourceLog log)
            {
                this.log = log;
            }

            /// <summary>
            /// Partial writes are buffered, so a trace event split across Write calls becomes one
            /// log entry.
            /// </summary>
            public override void Write(string message)
            {
                builder.Append(message);
            }

            public override void WriteLine(string message)
            {
                // Sends the buffered text plus this message as one entry, then empties the buffer
                // for the next event.
                builder.Append(message);
                log.Write(builder.ToString());
                builder.Length = 0;
            }
        }
    }
}
