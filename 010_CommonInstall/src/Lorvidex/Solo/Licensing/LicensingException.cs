/*
 * Sealed exception for licensing failures, offering the standard message and inner-exception
 * constructors.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Lorvidex.Solo.Licensing
{
	[Serializable]
	[ComVisible(false)]
	public sealed class LicensingException : Exception
	{
		public LicensingException()
		{
		}

		public LicensingException(String message)
			: base(message)
		{
		}

		/// <summary>
		/// Binary deserialization calls this constructor through reflection, so it works even
		/// though it is private.
		/// </summary>
		private LicensingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public LicensingException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
