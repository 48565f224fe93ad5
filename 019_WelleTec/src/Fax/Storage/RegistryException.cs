/*
 * Exception that the Registry helpers throw, wrapping the underlying failure as its inner
 * exception.
 */
using System;

namespace Fax.Storage
{
	public class RegistryException : Exception
	{
		public RegistryException(String message)
			: base(message)
		{
		}

		public RegistryException(String message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
