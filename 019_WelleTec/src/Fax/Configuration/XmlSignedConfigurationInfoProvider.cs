/*
 * Loads a signed XML file from the product's install folder and deserializes it as TDerived. It
 * checks the signature with the RSA key from the registered ISignatureValidationProvider, then
 * returns the result as TBase. Load failures and signature failures are wrapped in separate
 * InvalidOperationExceptions. The ConfigurationInfoProvider base caches either the result or the
 * exception until ClearCache is called.
 */
using System;
using System.IO;
using Fax.Applications;
using Fax.Localization;
using Fax.Storage;

namespace Fax.Configuration
{
	public abstract class XmlSignedConfigurationInfoProvider<TBase, TDerived> : ConfigurationInfoProvider<TBase>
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
			string xmlFile = Path.Combine(ApplicationServices.Get<IProductInfoProvider>().Info.InstallFolder, this.fileName);

			TDerived instance;
			try
			{
				var provider = new XmlStorageProvider { Uri = xmlFile };
				instance = provider.Load<TDerived>();
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(new LocalizedString(GetType(), "SignedInfoLoadFailed", "Unable to load {0}.", xmlFile), ex);
			}

			// The signature is checked only after the file has loaded.
			try
			{
				var rsa = ApplicationServices.Get<ISignatureValidationProvider>().Get();
				instance.ValidateSignature(rsa);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(new LocalizedString(GetType(), "SignedInfoValidationFailed", "The digital signature indicates unauthorized modifications may have been made to {0}.", xmlFile), ex);
			}

			return instance;
		}
	}
}
