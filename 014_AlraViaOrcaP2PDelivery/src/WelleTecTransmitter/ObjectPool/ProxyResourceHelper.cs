using System.Security.Cryptography.X509Certificates;
using AlraVia.Orca.P2PDelivery.Common.ServiceModel;
using AlraVia.Orca.P2PDelivery.Transmitter.Configuration;
using Microsoft.Win32;

namespace AlraVia.Orca.P2PDelivery.WelleTecTransmitter.ObjectPool
{
    /// <summary>
    /// The certificates of the transmitter's registrar and receiver proxies: this fax system's client certificate
    /// (with private key) and the registrar's public certificate. Their files are named in the transmitter
    /// registry key (values RegistrarClientCertificate and RegistrarServerCertificate, "file|password", a path
    /// relative to the program folder), as CertificateHelper.LoadFromFile reads them.
    /// </summary>
    public static class ProxyResourceHelper
    {
        public static readonly string RegistrarClientCertificateValue = "RegistrarClientCertificate";
        public static readonly string RegistrarServerCertificateValue = "RegistrarServerCertificate";

        public static X509Certificate2 GetRegistrarClientCertificatePfxKey()
        {
            return CertificateHelper.LoadFromFile(ReadSetting(RegistrarClientCertificateValue));
        }

        public static X509Certificate2 GetRegistrarServerClientCertificateKey()
        {
            return CertificateHelper.LoadFromFile(ReadSetting(RegistrarServerCertificateValue));
        }

        private static string ReadSetting(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ConfigurationReader.OrcaTransmitterRegistryKey))
                return key?.GetValue(name) as string;
        }
    }
}
