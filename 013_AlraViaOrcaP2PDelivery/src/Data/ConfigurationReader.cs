using Microsoft.Win32;

namespace AlraVia.Orca.P2PDelivery.Data
{
    /// <summary>
    /// Receiver settings: the fax server's DocTransport folder that received faxes are handed to.
    /// </summary>
    public class ReceiverConfigurationData
    {
        public string DocTransportPath { get; set; }
    }

    /// <summary>
    /// Reads the receiver settings from HKLM\SOFTWARE\AlraVia\ORCA\Receiver.
    /// </summary>
    public static class ConfigurationReader
    {
        public static readonly string OrcaReceiverRegistryKey = @"SOFTWARE\AlraVia\ORCA\Receiver";
        public static readonly string DocTransportPathKey = "DocTransportPath";

        public static ReceiverConfigurationData GetReceiverConfigurationData()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(OrcaReceiverRegistryKey))
            {
                return new ReceiverConfigurationData { DocTransportPath = key?.GetValue(DocTransportPathKey) as string };
            }
        }
    }
}
