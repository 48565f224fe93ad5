/*
 * Supplies an RSA provider loaded from a CSP key blob given by the derived class. Every call to
 * Get returns a new provider.
 */
using System.Security.Cryptography;

namespace Fax.Configuration
{
	public abstract class RsaSignatureValidationProvider : ISignatureValidationProvider
	{
		private readonly byte[] signature;

		protected RsaSignatureValidationProvider(byte[] signature)
		{
			this.signature = signature;
		}

		public RSACryptoServiceProvider Get()
		{
			var rsa = new RSACryptoServiceProvider();
			rsa.ImportCspBlob(this.signature);
			return rsa;
		}
	}
}
