/*
 * A single Get method that returns an RSACryptoServiceProvider from System.Security.Cryptography.
 */
using System.Security.Cryptography;
namespace Fax.Configuration
{
    public interface ISignatureValidationProvider
    {
        RSACryptoServiceProvider Get();
    }
}
