using System.Diagnostics;
using System.Text;

namespace WelleTec.Tools.Diagnostics
{
	/// <summary>
	/// Gathers partial writes into a single EzTraceLine and passes finished lines to Output.
	/// </summary>
	public abstract class EzTraceListener : TraceListener
	{
		public EzTraceListener() : base()
        {
            this.builder = new StringBuilder(1024);
            lineWrite = null;
            this.closed = false;
        }

        public override void	Write(string message)               { this.Write(message, null); }
        public override void    Write(object o)                     { this.Write(o, null); }
        public override void    Write(object o, string category)    { this.Write(o != null ? o.ToString() : "(null object reference)", category); }
	    public override void	Write(string message, string category)
        {
            if (lineWrite == null)
            {
                // The category of the first partial write goes with the line; categories of later
                // partial writes are kept inline as text.
                lineWrite = new EzTraceLine(null, category, this.IndentLevel);
                category = null; // Don't append right now, will be appended when we call WriteLine()
            }
            if (category != null)
            {
                builder.Append(category);
                builder.Append(" : ");
            }
            builder.Append(message);

			// No need to manually indent, since EzTraceLine::Format() will automatically
        }

        public override void	WriteLine(object o)                 { this.WriteLine(o, null); }
        public override void    WriteLine(string message)           { this.WriteLine(message, null); }
        public override void    WriteLine(object o, string category){ this.WriteLine(o != null ? o.ToString() : "(null object reference)", category); }
        public override void	WriteLine(string message, string category)
	    {
            // Pending partial text is joined with this message, so Write then
            // WriteLine gives one joined line.
            if (lineWrite != null)
            {
                if (category != null)
                {
                    builder.Append(category);
                    builder.Append(" : ");
                }
                builder.Append(message);
                lineWrite.Message = builder.ToString();
                Output(lineWrite);
                builder.Length = 0;
                this.lineWrite = null;
                return;
            }
            Output(new EzTraceLine(message, category, this.IndentLevel));
		}
        public override void	Fail(string message, string detailMessage)    { Fail(message + " : " + detailMessage); }
        public override void    Fail(string message)                          { WriteLine(message, "Fail"); }
        public override void	Close()
		{
			base.Close(); 
			closed = true;
		}

        // Allow derived classes to take actions once a line is received.

		protected virtual void Output(EzTraceLine line)
		{
		}

        // Adds any lines that have been enqueued through an EzQueueListener to our
        // own buffers, allowing access to recent lines prior to our being created.

        public void AddToOutput(EzQueueListener listener)
        {
            // Drains the queue, handing each line to Output in the order it was read.
            while (listener.IsLineAvailable)
            {
                Output(listener.ReadLine());
            }
        }
		
		// Protected data

		protected bool closed;
        protected StringBuilder builder;
        protected EzTraceLine lineWrite;
    }
}
