/*
 * Loads a signed settings object from an XML file in the product's install folder and checks its
 * digital signature before returning it as the TBase instance. CreateInstance builds the path,
 * deserializes the file as TDerived, then validates the signature with the RSA key obtained from
 * the signature validation service. A failure in either step is rethrown as
 * InvalidOperationException, with a localized message naming the path and the original exception
 * as inner exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Fax.Localization;

namespace Fax.Configuration
{
    public abstract class XmlSignedConfigurationInfoProvider<TBase, TDerived> :
        ConfigurationInfoProvider<TBase>
        where TBase : class
        where TDerived : SignedInfo, TBase
    {
        private readonly string fileName;

        protected XmlSignedConfigurationInfoProvider(string fileName)
        {
            this.fileName = fileName;
        }

        protected override TBase CreateInstance()
        {
            // fileName is taken relative to the install folder, but Path.Combine returns it
            // unchanged if it is already a rooted path.
            var path = Path.Combine(Applications.ApplicationServices.Get<IProductInfoProvider>().Info.InstallFolder, fileName);

            TDerived info;

            try
            {
                var sp = new Storage.XmlStorageProvider {Uri = path};
                info = sp.Load<TDerived>();
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(
                    (string)new LocalizedString(GetType(), "SignedInfoLoadFailed", "Unable to load {0}.", path), e);
            }

            try
            {
                // This runs only after a successful load, so info is always assigned here, and the
                // object is returned only if ValidateSignature does not throw.
                RSACryptoServiceProvider key = Applications.ApplicationServices.Get<ISignatureValidationProvider>().Get();
                info.ValidateSignature(key);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(
                    (string)new LocalizedString(GetType(), "SignedInfoValidationFailed",
                        "The digital signature indicates unauthorized modifications may have been made to {0}.", path), e);
            }

            return info;
        }
    }
}
