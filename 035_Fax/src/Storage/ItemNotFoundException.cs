using System;
using System.Runtime.Serialization;

namespace Fax.Storage
{
	/// <summary>
	/// The exception thrown when a stored item that must exist is not found.
	/// </summary>
	[Serializable]
	public class ItemNotFoundException : Exception
	{
		public ItemNotFoundException()
			: base("The item was not found.")
		{
		}

		public ItemNotFoundException(string message)
			: base(message)
		{
		}

		public ItemNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected ItemNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
