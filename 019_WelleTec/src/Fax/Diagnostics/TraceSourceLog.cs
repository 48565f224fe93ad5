using System.Diagnostics;
using System.Text;

namespace Fax.Diagnostics
{
	/// <summary>
	/// Implements the <see cref="TraceSource" /> log <see cref="Log" /> type.
	/// </summary>
	[DebuggerNonUserCode]
	public class TraceSourceLog : Log
	{
		/// <summary>
		/// Create a new <see cref="TraceSourceLog" /> instance.
		/// </summary>
		/// <param name="sourceName">Name of event source.</param>
		/// <param name="description">Event source description.</param>
		public TraceSourceLog(string sourceName, string description) : base(sourceName, description)
		{
			// Trace output sent through TraceSource flows here, since its listener holds a
			// reference back to this log.
			var tracer = new TraceSource(sourceName);
			// All levels pass the switch, so filtering happens in the log rather than at the trace
			// source.
			tracer.Switch.Level = SourceLevels.All;
			tracer.Listeners.Add(new MyTraceListener(this));
			TraceSource = tracer;

			// Caller details are turned off, since the caller would always be this listener rather
			// than the traced code.
			CallerLoggingOptions = CallerLoggingOptions.None;
		}

		/// <summary>
		/// The trace source whose output is written to this log.
		/// </summary>
		public TraceSource TraceSource { get; private set; }

		void Write(string message)
		{
			Info(LogLevel.Normal, message);
		}

		
		/// <summary>
		/// Joins partial Write calls and sends one log entry per completed line; the buffer is not
		/// synchronized, so writes from different threads can interleave.
		/// </summary>
		private class MyTraceListener : TraceListener
		{
			readonly TraceSourceLog log;
			readonly StringBuilder builder = new StringBuilder();

			public MyTraceListener(TraceSourceLog log)
			{
				this.log = log;
			}

			public override void Write(string message)
			{
				builder.Append(message);
			}

			public override void WriteLine(string message)
			{
				builder.Append(message);
				log.Write(builder.ToString());
				// Clearing after each line stops text from one message leaking into the next.
				builder.Length = 0;
			}
		}
	}
}
