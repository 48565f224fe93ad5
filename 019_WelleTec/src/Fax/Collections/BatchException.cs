using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using Fax.Localization;
using Fax.Text;

namespace Fax.Collections
{
	/// <summary>
	/// Thrown when multiple exceptions occur.
	/// </summary>
	[Serializable]
	[CLSCompliant(true)]
	public class BatchException : Exception
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="exceptions">The list of exceptions. This uses Lazy Evaluation.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Lazy evaluation occurs.")]
		public BatchException(IEnumerable<Exception> exceptions)
			: base(BuildMessage(exceptions))
		{
			// The sequence is kept as given and not copied, so a lazy sequence runs again when
			// Exceptions is read, after it already ran once to build the message.
			this.Exceptions = exceptions;
		}

		private static string BuildMessage(IEnumerable<Exception> exceptions)
		{
			// concat all of the messages together
			string separator = ExceptionFormatter.DefaultUserMessageSeparator;
			var buffer = new StringBuilder();
			foreach (Exception ex in exceptions)
			{
				// The separator goes only between messages; an empty sequence gives an empty
				// message.
				if (buffer.Length > 0)
				{
					buffer.Append(separator);
				}
				buffer.Append(ExceptionFormatter.FormatUser(ex, separator));
			}
			return buffer.ToString();
		}

		private BatchException()
			: base(new LocalizedString(typeof(BatchException), "DefaultMessage", "An unexpected error occurred."))
		{ }

		private BatchException(string message)
			: base(message)
		{ }

		private BatchException(string message, Exception inner)
			: base(message, inner)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		public BatchException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }

		/// <summary>
		/// Generator of exceptions.
		/// </summary>
		public IEnumerable<Exception> Exceptions { get; private set; }
	}
}
