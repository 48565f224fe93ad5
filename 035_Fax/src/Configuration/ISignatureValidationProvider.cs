/*
 * Declares a parameterless source of an RSACryptoServiceProvider.
 */
using System.Security.Cryptography;

namespace Fax.Configuration
{
    public interface ISignatureValidationProvider
    {
        RSACryptoServiceProvider Get();
    }
}
