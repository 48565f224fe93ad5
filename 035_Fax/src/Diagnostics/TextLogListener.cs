using System.Diagnostics;
namespace Fax.Diagnostics
{
	using System.IO;

	/// <summary>
	/// Indicates a logging event listener that wraps a <see cref="TextWriter"/>.
	/// </summary>
	[DebuggerNonUserCode]
	public class TextLogListener : LogListener
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TextLogListener"/> class.
		/// </summary>
		/// <param name="writer">Text writer to process text logs.</param>
		public TextLogListener(TextWriter writer) : this()
		{
			this.Writer = writer;
		}

		protected TextLogListener()
		{
			// The platform newline is the default, so Windows gives "\r\n". It can be overridden
			// for other consumers.
			this.EndOfLine = System.Environment.NewLine;
		}

		#region Protected Member Functions
		/// <summary>
		/// Writes the given logging entry to the text writer.
		/// </summary>
		/// <param name="entry">
		/// The logging entry.
		/// </param>
		protected override void OnWrite(LogEntry entry)
		{
			string formattedMessage = entry.ToString(this.Formatter);
			formattedMessage += EndOfLine;

			// Writer must be set before the first write. The protected constructor leaves it null
			// for subclasses to assign.
			this.Writer.Write(formattedMessage);
		}
		#endregion

		#region Public Member Properties & associated functions
		/// <summary>
		/// Tells what define as the EndOf a line.
		/// i.e. \n, \r\n, \r
		/// </summary>
		public string EndOfLine
		{
			get;
			set;
		}

		/// <summary>
		/// Gets a reference to the text writer.
		/// </summary>
		public TextWriter Writer
		{
			get;
			protected set;
		}
		#endregion
	}
}
