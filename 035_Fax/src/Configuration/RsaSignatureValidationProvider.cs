/*
 * Builds an RSA provider from a CSP key blob that the subclass supplies at construction.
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
            // Each call creates and returns a new provider that the caller must dispose. A
            // malformed blob makes ImportCspBlob throw.
            var result = new RSACryptoServiceProvider();
            result.ImportCspBlob(signature);

            return result;
        }
    }
}
