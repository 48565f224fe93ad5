/*
 * Exception type raised by MailTest.ThrowError for connection, timeout and protocol failures.
 */
using System;

namespace WelleTec.Tools
{
	public class MailTestException : System.ApplicationException
	{
		public MailTestException (string message) : base (message)
		{
		}
		public MailTestException (string message, Exception inner) : base (message, inner)
		{
		}
	}
}
