namespace AlraVia.Orca.P2PDelivery.Transmitter.Configuration.Data
{
    /// <summary>
    /// Transmitter settings (see ConfigurationReader for the defaults).
    /// </summary>
    public class TransmitConfigurationData
    {
        public int ChunkedDataLengthInBytes { get; set; }
        public int MaximumConcurrentTransmitFaxes { get; set; }
        public int MaximumConcurrentThreadsInTransmitFax { get; set; }
        /// <summary>Minutes between reception status checks.</summary>
        public int ReceptionStatusCheckInterval { get; set; }
    }
}
