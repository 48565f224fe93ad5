namespace AlraVia.Orca.P2PDelivery.Utilities.WelleTec
{
    /// <summary>
    /// A fax the WelleTec fax server hands to the transmitter (from OrcaSendRequest).
    /// </summary>
    public class TransmissionRequest
    {
        public string JobId { get; set; }
        public short NoOfPages { get; set; }
        /// <summary>The sender's fax number (station id).</summary>
        public string Csid { get; set; }
        public string RecipientPstnNumber { get; set; }
        public string FilePath { get; set; }
        public string SqlConnectionString { get; set; }
    }

    /// <summary>
    /// The outcome of a transmission, handed back to the fax server as OrcaSendResult.
    /// </summary>
    public class TransmissionResponse
    {
        public bool Success { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>Failures in sequence for the recipient number.</summary>
        public int FailureCount { get; set; }
        public string TransmissionDestination { get; set; }
    }
}
