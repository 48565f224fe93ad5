using System;

namespace WelleTec.Tools
{
	/// <summary>
	/// Diese Klasse enthält die Exceptions, die bei einem Fehler beim Senden einer Testmail ausgegeben werden
	/// </summary>
	public class MailTestException : ApplicationException
	{
		public MailTestException(string message) :base(message)
		{
		}

		/// <summary>
		/// Keeps the original send failure available as InnerException for diagnosis.
		/// </summary>
		public MailTestException(string message, Exception inner):base(message, inner)
		{
		}
	}
}
