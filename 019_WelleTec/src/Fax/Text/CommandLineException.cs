/*
 * Exception for command-line errors; besides the standard and serialization constructors, it
 * carries a settable IsUsageRequest flag.
 */
using System;
using System.Runtime.Serialization;

namespace Fax.Text
{
	public class CommandLineException : Exception
	{
		public CommandLineException()
		{
		}

		public CommandLineException(string message) : base(message)
		{
		}

		public CommandLineException(string message, Exception inner) : base(message, inner)
		{
		}

		public CommandLineException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public bool IsUsageRequest { get; set; }
	}
}
