/*
 * Holds the numeric result and error codes shared by the transmitter and receiver, along with a
 * license XML key, a role id and the receiver status texts, all as static readonly fields.
 */
namespace AlraVia.Orca.P2PDelivery.Utilities.Configuration
{
    public class ApplicationCodes
    {
        /// <summary>
        /// These are static readonly rather than const, so they cannot serve as case labels in a
        /// switch; compare them with if or equality instead.
        /// </summary>
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_NONE = 0;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_PASS1 = 101;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_PASS2 = 102;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_PASS3 = 103;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_PASS4_PERMANENTLY_DISABLED = 104;
        /// <summary>
        /// Success shares 0 with ORCA_TRANSMITTER_SEND_FAILURE_NONE, so a code of 0 cannot tell the
        /// two apart.
        /// </summary>
        public static readonly int ORCA_TRANSMITTER_SEND_SUCCESS = 0;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_DBERROR = 105;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_REGISTRARSERVICE_UNREACHABLE = 106;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_RECEIVER_NOT_AVAILABLE = 107;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_RECEIVER_NOT_REACHABLE = 108;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_RF_DELIVERY_FAILURE = 109;
        /// <summary>
        /// 110, 111, 113 and 114 are the codes WelleTecAdapter puts, as strings, into its
        /// ReceiverExceptions.
        /// </summary>
        public static readonly int ORCA_RECEIVER_INVALID_DOCUMENTPATH = 110;
        public static readonly int ORCA_RECEIVER_INVALID_DOCTRANSPORTFOLDERPATH = 111;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_TRANSCATION_LOG = 112;
        public static readonly int ORCA_RECEIVER_INVALID_NUMBEROFPAGES = 113;
        public static readonly int ORCA_RECEIVER_NULL_FAXNUMBER = 114;
        public static readonly int ORCA_RECEIVER_DBERROR = 115;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_LICENSE_EXPIRED_OR_NOT_AVAILABLE = 116;
        public static readonly int ORCA_TRANSMITTERCONFIGURATION_ERRORCODE = 117;
        public static readonly int ORCA_FAXNUBERNOTREGISTERED_ERRORCODE = 118;
        public static readonly int ORCA_RECEIVERNOTREACHABLE_ERRORCODE = 119;

        public static readonly int ORCA_SEND_FAILURE_RECEIVER_ERROR = 900;
        public static readonly int ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN = 999;
        /// <summary>
        /// This has the same 999 as ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN, so the two compare
        /// equal.
        /// </summary>
        public static readonly int ORCA_FAILURE_UNKNOWN = 999;

        //XML Keys
        public static readonly string RIC_LicenseXML_Key = "RICLicenseXML";
        
        //Role
        public static readonly int SuperAdministratorRoleId = 99;

        /// <summary>
        /// Names and texts differ in places, for example FaxReceiverCompleted holds "Received", so
        /// match on the text rather than on the name.
        /// </summary>
        public static class ReceiverStatuses
        {
            public static readonly string FaxReceiverInitiated = "Initiated";
            public static readonly string FaxReceiverReceiving = "Receiving";
            public static readonly string FaxReceiverCompleted = "Received";
            public static readonly string FaxReceiverFailed = "Reception Failed";
            public static readonly string FaxReceiverDelivered = "Delivered";
            public static readonly string FaxReceiverDeliveryFailure = "Delivery Failed";
        }
    }
}
