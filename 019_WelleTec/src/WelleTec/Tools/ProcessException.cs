/*
 * Exception for a failed external process that keeps the executable path and the argument string
 * next to the message. ToString puts both in front of the standard exception text. The
 * two-argument constructor sets Args to an empty string.
 */
using System;
using System.Runtime.Serialization;

namespace WelleTec.Tools
{
	[Serializable()]
	public class ProcessException : Exception
	{
		private string _exe;
		private string _args;

		public string Exe 
		{
			get { return _exe; }
			set { _exe = value; }
		}

		public string Args
		{
			get { return _args; }
			set { _args = value; }
		}

		public ProcessException(SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}

		public ProcessException(string message, string exe, string args) : base(message)
		{
			Exe = exe;
			Args = args;
		}

		public ProcessException(string message, string exe)
			: this(message, exe, "")
		{
		}

		public override string ToString()
		{
			return string.Format("Exe: {0}\n,Args: {1}\n{2}", Exe, Args, base.ToString());
		}
	}
}
