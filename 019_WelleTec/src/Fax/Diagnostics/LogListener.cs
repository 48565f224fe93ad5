/*
 * Write drops any entry above MaximumLevel or MaximumType or refused by Filters, and passes the
 * rest to OnWrite. TextLogListener formats each entry with Formatter and writes it, followed by
 * EndOfLine, to Writer. The isolated-storage variant owns a Unicode StreamWriter, flushes it after
 * every entry and closes it on Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;

namespace Fax.Diagnostics
{
	[CLSCompliant(true)]
	public abstract class LogListener
	{
		readonly LogFilterCollection filters;

		protected LogListener()
		{
			filters = new LogFilterCollection();

			// By default Diagnostic level and Info type pass. An entry whose enum value is greater
			// than either maximum is dropped.
			MaximumLevel = LogLevel.Diagnostic;
			MaximumType = LogType.Info;
		}

		[DebuggerNonUserCode]
		internal void Write(LogEntry entry)
		{
			if (entry.Level > MaximumLevel || entry.Type > MaximumType || !filters.IsAllowed(entry))
				return;
			OnWrite(entry);
		}

		protected abstract void OnWrite(LogEntry entry);

		public LogLevel MaximumLevel { get; set; }

		public LogType MaximumType { get; set; }

		public LogFilterCollection Filters
		{
			get { return filters; }
		}

		public LogEntryFormatter Formatter
		{
			get { return formatter; }
			set { formatter = value; }
		}

		private LogEntryFormatter formatter = new LogEntryFormatter();
	}

	[DebuggerNonUserCode]
	public class TextLogListener : LogListener
	{
		public TextLogListener(TextWriter writer)
			: this()
		{
			Writer = writer;
		}

		/// <summary>
		/// Leaves Writer null, so a subclass must set it before the first entry is written.
		/// </summary>
		protected TextLogListener()
		{
			EndOfLine = Environment.NewLine;
		}

		protected override void OnWrite(LogEntry entry)
		{
			string data = entry.ToString(Formatter);
			data += EndOfLine;
			Writer.Write(data);
		}

		public string EndOfLine { get; set; }

		public TextWriter Writer { get; protected set; }
	}

	public class IsolatedStorageLogListener : TextLogListener, IDisposable
	{
		private static readonly System.Text.Encoding DefaultEncoding = System.Text.Encoding.Unicode;

		private Stream stream;

		public IsolatedStorageLogListener(IsolatedStorageFile store, string filePath)
		{
			// FileMode.Create truncates an existing log, and FileShare.Read lets others open it
			// for reading while logging continues.
			this.stream = store.OpenFile(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
			this.Writer = new StreamWriter(this.stream, DefaultEncoding);
		}

		public IsolatedStorageLogListener(Stream stream)
		{
			this.stream = stream;
			this.Writer = new StreamWriter(this.stream, DefaultEncoding);
		}

		protected override void OnWrite(LogEntry entry)
		{
			base.OnWrite(entry);
			this.Writer.Flush();
		}

		public void Close()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			// Closing the StreamWriter also closes its stream, and the else branch covers a writer
			// that is already cleared. A second call finds both null and does nothing.
			if (this.Writer != null)
			{
				this.Writer.Flush();
				this.Writer.Close();
				this.Writer = null;
			}
			else if (this.stream != null)
			{
				this.stream.Flush();
				this.stream.Close();
			}

			this.stream = null;
		}
	}
}
