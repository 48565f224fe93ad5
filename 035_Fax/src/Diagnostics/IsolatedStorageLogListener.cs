namespace Fax.Diagnostics
{
	using System.IO;
	using System.IO.IsolatedStorage;
	using System.Text;

	/// <summary>
	/// Writes log output to a file in an isolated storage area.
	/// </summary>
	public class IsolatedStorageLogListener : TextLogListener, System.IDisposable
	{
		/// <summary>
		/// Unicode here means UTF-16 little-endian, so the log file is written with that byte-order
		/// mark.
		/// </summary>
		private static readonly Encoding DefaultEncoding = Encoding.Unicode;
		private Stream stream;

		/// <summary>
		/// Initializes a new instance of the <see cref="IsolatedStorageLogListener"/> class.
		/// </summary>
		/// <param name="filePath">Name of the logging file.</param>
		public IsolatedStorageLogListener(IsolatedStorageFile store, string filePath)
		{
			// FileMode.Create truncates any previous log with the same name. FileShare.Read lets
			// readers view it while it is being written.
			this.stream = store.OpenFile(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
			this.Writer = new StreamWriter(this.stream, DefaultEncoding);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IsolatedStorageLogListener"/> class.
		/// </summary>
		/// <param name="stream">The stream that will be used as the log output.</param>
		public IsolatedStorageLogListener(Stream stream)
		{
			this.stream = stream;
			this.Writer = new StreamWriter(stream, DefaultEncoding);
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
			base.OnWrite(entry);
			// Flushing after each entry keeps the file current if the process dies, at the cost of
			// one write per entry.
			this.Writer.Flush();
		}
		#endregion

		public void Close()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			if (this.Writer != null)
			{
				this.Writer.Flush();
				// Closing the writer also closes the stream, so the else branch runs only when the
				// writer was already cleared. A second Dispose does nothing.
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
