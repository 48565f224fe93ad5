/*
 * Holds one line of trace output, stamping the local time and the current thread's name and ID
 * when it is created. Prepare resolves the category text against EzTraceCategory.Categories or,
 * when no category was given, pulls a leading category prefix off the message; unknown categories
 * fall back to a shared default. Format then renders the line with indentation and optional
 * timestamp, category and thread prefixes, splitting multi-line messages so that continuation
 * lines are indented as well.
 */
using System;
using System.Drawing;
using System.Text;
using System.Threading;

namespace WelleTec.Tools.Diagnostics
{
	/// <summary>
    /// Represents a line of output from a trace manager
	/// </summary>
    public class EzTraceLine
	{
        // Constructor

        public EzTraceLine(string message, string category, int indent)
        {
            this.message = message;
            this.category = category;
            // Starts on the default category so EzCategory is not null even before Prepare.
            this.ezCategory = catDefault;
            this.indent = indent;
            
            // Time and thread come from whichever thread constructs the line, at the moment of
            // construction.
            this.time = System.DateTime.Now;
            
            this.threadName = System.Threading.Thread.CurrentThread.Name;
            if (this.threadName == null)
                this.threadName = "";
            this.threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        }

        // Prepares for output of line by:
        // - Attempting to determine a known category, if any from the category name
        // - Extracting category from message if necessary and adjusting message text

        public void Prepare()
        {
            // Runs once per line; later calls do nothing.
            if (!bPrepared)
            {
                if (this.category != null)
                {
                    // An explicit category is matched exactly and the message is left as is.
                    this.ezCategory = FindCategory();
                }
                else if (this.message != null)
                {
                    this.ezCategory = ExtractCategoryFromMessage();
                }
                else
                {
                    // With neither text present, both become empty; EzCategory keeps the default
                    // set in the constructor.
                    this.category = "";
                    this.message = "";
                }
                // An unmatched category also loses its text, so an unknown name such as "Net"
                // prints as empty and maps to the default category.
                if (this.ezCategory == null)
                {
                    this.category = "";
                    this.ezCategory = EzTraceLine.catDefault;
                }
                bPrepared = true;
            }
        }

        // Determines whether this line is an error or warning
		
		public bool IsError
		{
			get
			{
                // Compared on the category text ignoring case; a null Category gives false.
                return (String.Compare(this.Category, "Error", StringComparison.OrdinalIgnoreCase) == 0);
			}
		}
        public bool IsWarning
        {
            get
            {
                return (String.Compare(this.Category, "Warning", StringComparison.OrdinalIgnoreCase) == 0);
            }
        }

        // Exposed properties

        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        public string Category
        {
            get { return category;  }
            set { category = value; }
        }
        public EzTraceCategory EzCategory
        {
            get { return ezCategory; }
            set { ezCategory = value; }
        }
        public int Indent
        {
            get { return indent; }
            set { this.indent = value; }
        }
        public DateTime Time
        {
            get { return time; }
            set { this.time = value; }
        }
        public string ThreadName
        {
            get { return threadName; }
            set { threadName = value; }
        }
        public int ThreadId
        {
            get  { return threadId;  }
            set { this.threadId = value; }
        }
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        
        public string TimeAsString
        {
            get 
            {
                // Local time on a 24-hour clock with milliseconds.
                return time.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }
        }
        public string ThreadIdAsString
        {
            get 
            {
                // Zero-padded to five digits, e.g. ID 42 gives 00042.
                return threadId.ToString("D5");
            }
        }
        public string Format(int iIndentNumSpaces, 
                            bool bAutoIndentForOptionalInfo,
                            EzTraceFormat format)
        {
            // Count # of spaces at start of message, which is just a convention we're
            // using as a way to pass extra indent to this function

            int i;
            // Leading spaces of the message add to the indent, e.g. indent 2 at 3 spaces per level
            // with two leading spaces gives 8 spaces.
            for (i = 0; i < message.Length; i++)
            {
                if (message[i] != ' ')
                    break;
            }
            int iTotalIndent = this.indent;
            string strIndent = new string(' ', iTotalIndent * iIndentNumSpaces + i);
            StringBuilder sb = new StringBuilder();
            sb.Append(strIndent);

            // Prepare message portion
            
            int iStartOfOptional = sb.Length;
            // Optional parts appear in a fixed order: timestamp, category, thread name, thread ID.
            // Each ends in ": ", except a thread name followed by an ID, which ends in a space.
            if ((format & EzTraceFormat.Timestamp) != 0)
            {
                sb.Append(TimeAsString);
                sb.Append(": ");
            }
            if ((format & EzTraceFormat.Category) != 0)
            {
                sb.Append(category);
                sb.Append(": ");
            }
            if ((format & EzTraceFormat.ThreadName) != 0)
            {
                sb.Append(threadName);
                sb.Append((format & EzTraceFormat.ThreadID) != 0 ? " " : ": ");
            }
            if ((format & EzTraceFormat.ThreadID) != 0)
            {
                sb.Append("(");
                sb.Append(ThreadIdAsString);
                sb.Append("): ");
            }
            // Continuation lines get extra spaces equal to the prefix length, so they line up
            // under the first line's message text.
            if (bAutoIndentForOptionalInfo)
            {
                int iLenOptional = sb.Length - iStartOfOptional; // Get length of optional message portion
                strIndent += new string(' ', iLenOptional);
            }

            // Append message body as-is to allow formatted messages

            bool bFirstTime = true;
            int nBegin = i;
            // Splits on '\n', dropping a '\r' just before it, and ends every piece with
            // Environment.NewLine; "a\r\nb" gives "a", then the indent plus "b". A message that is
            // empty or only spaces yields just the indent and prefix, with no newline.
            while (nBegin < message.Length) 
            {
                int nEnd = message.IndexOf('\n', nBegin);
                int eolLength = 1;
                bool bEol = (nEnd >= 0);
                if (bEol && nEnd >= 1 && message[nEnd - 1] == '\r') 
                {
                    nEnd --;
                    eolLength = 2;
                }
                if (!bEol) 
                    nEnd = message.Length;
                if (!bFirstTime)
                    sb.Append(strIndent);
                sb.Append(message, nBegin, nEnd - nBegin);
                sb.Append(Environment.NewLine);
                nBegin = nEnd + eolLength;
                // A message ending in a line break gets one extra blank line, e.g. "a\n" ends in
                // two newlines.
                if (nBegin >= message.Length && bEol) 
                    sb.Append(Environment.NewLine);
                bFirstTime = false;
            }

			return sb.ToString();
       }
		private EzTraceCategory FindCategory()
		{
			// Exact, case-sensitive match on the category name; the first match in Categories
			// wins, and no match returns null.
			foreach (EzTraceCategory category in EzTraceCategory.Categories)
			{
				if (String.Compare(this.category, category.Category, StringComparison.Ordinal) == 0)
				{
					return category;
				}
			}
			return null;
		}

        // Extracts category name from the message and adjusts the message to match

		private EzTraceCategory ExtractCategoryFromMessage()
		{
            // Look for the category in message

            int i; 
            for (i = 0; i < message.Length; i ++) // Skip over optional indent spaces
            {
                if (message[i] != ' ')
                    break;
            }
			// Cleared first so a message with no known prefix leaves an empty category.
			this.category = "";
			foreach (EzTraceCategory category in EzTraceCategory.Categories)
			{
				// Matches only when the category with its separator begins right at the first
				// non-space character.
				if (message.IndexOf(category.CategoryWithSeparator, i, StringComparison.Ordinal) == i)
				{
					this.category = category.Category;
					int cchCategory = category.CategoryWithSeparator.Length;

                    // Move the beginning of the message past the category

                    StringBuilder sb = new StringBuilder();
                    // The leading spaces are kept so Format still counts them as extra indent;
                    // only the category and its separator are cut.
                    sb.Append(' ', i);
                    sb.Append(message, i + cchCategory, message.Length - (i + cchCategory));
                    message = sb.ToString();

                    return category;
				}
			}
			return null;
		}

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Uses a fixed three spaces per level and ignores the format flags, unlike Format.
            sb.Append(' ', this.indent * 3);
            sb.Append(this.category);
            sb.Append(" : ");
            sb.Append(this.message);
            return sb.ToString();
        }

        private bool bPrepared = false;
        private string message;
        private string category;
        private EzTraceCategory ezCategory;
        private int indent;
        private DateTime time;
        private string threadName;
        private int threadId;
        private object tag;

        /// <summary>
        /// Shared by every line whose category is unknown or not yet prepared.
        /// </summary>
        private static EzTraceCategory catDefault = new EzTraceCategory("Default", "", Color.Black);
    }
}
