using System.IO;
using System.Text;

namespace Fax.Diagnostics
{
	/// <summary>
	/// Provides <see cref="TextWriter" /> facilities to a <see cref="Log" /> instance.
	/// </summary>
	public class LogWriter : TextWriter
	{
		/// <summary>
		/// Create a new <see cref="LogWriter" />.
		/// </summary>
		/// <param name="log">Log to write to.</param>
		public LogWriter(Log log)
		{
			Log = log;
			Type = LogType.Info;
			Level = LogLevel.Normal;
			// A space keeps a multi-line message on a single log line, for example "a\r\nb"
			// becomes "a b".
			EmbeddedNewLineReplacement = " ";
		}

		/// <summary>
		/// Gets the encoding.
		/// </summary>
		public override Encoding Encoding
		{
			// Fixed encoding; text is handed to the log as strings, so this never governs any
			// bytes written here.
			get { return Encoding.Unicode; }
		}

		/// <summary>
		///  Gets or sets a replacement string value to replace embedded new line markers with.
		/// </summary>
		/// <value>Default value is a space.</value>
		/// <remarks>
		///  Setting the value to empty string or null will leave the embedded values unmodified.
		///  Setting the value to <see cref="System.Environment.NewLine"/> will leave the embedded values unmodified.
		/// </remarks>
		public string EmbeddedNewLineReplacement { get; set; }

		/// <summary>
		///  Gets or sets the log to write to.
		/// </summary>
		public Log Log { get; set; }

		/// <summary>
		/// Gets or sets the log level for log entries from this writer.
		/// </summary>
		public LogLevel Level { get; set; }

		/// <summary>
		/// Gets or sets the log type for log entries from this writer.
		/// </summary>
		public LogType Type { get; set; }

		/// <summary>
		///  Writes a string value as a log entry.
		/// </summary>
		public override void WriteLine(string value)
		{
			// The base call still runs so the TextWriter contract holds; the log entry is written
			// separately below.
			base.WriteLine(value);
			// Null or empty leaves new lines untouched, and only Environment.NewLine is replaced,
			// so a bare "\n" on Windows is kept.
			if (!string.IsNullOrEmpty(EmbeddedNewLineReplacement))
			{
				value = value.Replace(System.Environment.NewLine, EmbeddedNewLineReplacement);
			}
			// Each WriteLine becomes exactly one log entry; Write calls without WriteLine are not
			// sent to the log by this class.
			Log.Write(Type, Level, value);
		}
	}
}
