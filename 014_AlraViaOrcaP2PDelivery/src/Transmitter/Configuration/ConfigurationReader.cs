using AlraVia.Orca.P2PDelivery.Transmitter.Configuration.Data;

namespace AlraVia.Orca.P2PDelivery.Transmitter.Configuration
{
    /// <summary>
    /// Holds registry key and value names alongside built-in defaults, but the shown reader never
    /// opens the registry; it only returns the defaults.
    /// </summary>
    public class ConfigurationReader
    {
        /// <summary>
        /// Transmitter registry key
        /// </summary>
        public static readonly string OrcaTransmitterRegistryKey = @"SOFTWARE\AlraVia\ORCA\Transmitter";

        /// <summary>
        /// ChunkedDataLengthInBytes
        /// </summary>
        public static readonly string ChunkedDataLengthInBytes = "ChunkedDataLengthInBytes";

        /// <summary>
        /// MaximumConcurrentTransmitFaxes
        /// </summary>
        public static readonly string MaximumConcurrentTransmitFaxes = "MaximumConcurrentTransmitFaxes";

        /// <summary>
        /// MaximumConcurrentThreadsInTransmitFax
        /// </summary>
        public static readonly string MaximumConcurrentThreadsInTransmitFax = "MaximumConcurrentThreadsInTransmitFax";

        /// <summary>
        /// ReceptionStatusCheckIntervalKey
        /// </summary>
        public static readonly string ReceptionStatusCheckIntervalKey = "ReceptionStatusCheckInterval";

        /// <summary>
        /// TransactionLogUrl
        /// </summary>
        public static readonly string TransactionLogUrlRegistryKey = "TransactionLogUrl";

        /// <summary>
        /// Default length of binary information to be sent in 1 request
        /// </summary>
        public static int DefaultChunkedDataLengthInBytes = 64 * 1024 + 1024; // 64KB + 1KB

        /// <summary>
        /// Default updateReceptionStatus call back frequency
        /// </summary>
        public static int DefaultReceptionStatusCheckInterval = 1;

        /// <summary>
        /// Default maximum concurrent Transmit Faxes
        /// </summary>
        public static int DefaultMaximumConcurrentTransmitFaxes = 10;

        /// <summary>
        /// Default maximum concurrent threads in transmit fax
        /// </summary>
        public static int DefaultMaximumConcurrentThreadsInTransmitFax = 5;

        /// <summary>
        /// TransactionLogUrl
        /// </summary>
        public static string TransactionUrl = "http://203.0.113.89/p2p-transactionlogger/TransactionContentLogManager.svc";

        /// <summary>
        /// Always returns a fresh object filled from the static defaults, so changing a Default
        /// field at run time affects only later calls, not objects already handed out.
        /// </summary>
        public static TransmitConfigurationData ReadTransmitConfiguration()
        {          
            // 65 * 1024 = 66560 bytes per request by default, a 64 KB payload plus 1 KB of
            // headroom. ReceptionStatusCheckInterval is 1 and MaximumConcurrentTransmitFaxes is
            // 10. MaximumConcurrentThreadsInTransmitFax is 5, so up to 10 * 5 = 50 transmit
            // threads may run together if the limits multiply.
            var transmitConfigurationData = new TransmitConfigurationData
            {
                ChunkedDataLengthInBytes = DefaultChunkedDataLengthInBytes,
                MaximumConcurrentThreadsInTransmitFax = DefaultMaximumConcurrentThreadsInTransmitFax,
                MaximumConcurrentTransmitFaxes = DefaultMaximumConcurrentTransmitFaxes,
                ReceptionStatusCheckInterval = DefaultReceptionStatusCheckInterval
            };

            return transmitConfigurationData;
        }
    }
}
