/*
 * Defines the data contracts of the registrar and content receiver services. Every request extends
 * ServiceRequest and every response extends ServiceResponse, so the common stamp and outcome
 * travel with each message. A transmission runs through the messages in turn:
 * InitiateTransmissionResponse returns a DestinationTransactionID and Token that
 * TransmitContentRequest and EndTransmissionRequest carry again, EndTransmissionResponse returns a
 * message ID, and GetReceptionStatusRequest asks about that message and transaction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using AlraVia.Orca.P2PDelivery.Common.Contracts;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess
{
    /// <summary>
    /// Base of the requests sent to the registrar and receiver services. ComponentAuthorization.Authorize stamps
    /// the sending component and time.
    /// </summary>
    [DataContract]
    public abstract class ServiceRequest
    {
        /// <summary>
        /// Authorize fills this with the local host name from Dns.GetHostName.
        /// </summary>
        [DataMember] public string ComponentName { get; set; }
        /// <summary>
        /// Authorize sets this from DateTime.UtcNow, so it is UTC whatever the machine's time zone.
        /// </summary>
        [DataMember] public System.DateTime RequestTimeUtc { get; set; }
    }

    /// <summary>
    /// Base of the service responses: the outcome, and the authorization result that ComponentAuthorization.Validate checks.
    /// </summary>
    [DataContract]
    public abstract class ServiceResponse
    {
        /// <summary>
        /// Validate sets this to false and replaces ErrorMessage whenever AuthorizationResult is
        /// anything but Valid, so a caller that reads only Success after Validate still rejects an
        /// unauthorized reply.
        /// </summary>
        [DataMember] public bool Success { get; set; }
        [DataMember] public string ErrorCode { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
        [DataMember] public AuthorizationResultEnum AuthorizationResult { get; set; }
    }

    /// <summary>
    /// A DataMember without a Name is sent under its property name, so renaming a property here
    /// breaks the exchange with peers that still use the old name.
    /// </summary>
    [DataContract]
    public class InitiateTransmissionRequest : ServiceRequest
    {
        [DataMember] public string JobID { get; set; }
        [DataMember] public int SenderTransactionID { get; set; }
        [DataMember] public long TotalContentBytes { get; set; }
        [DataMember] public string ReceiverPSTNNumber { get; set; }
        [DataMember] public short NoOfPages { get; set; }
        [DataMember] public string SenderPSTNNumber { get; set; }
        [DataMember] public string SenderIPAddress { get; set; }
    }

    [DataContract]
    public class InitiateTransmissionResponse : ServiceResponse
    {
        /// <summary>
        /// The receiver's number for this transmission; the later TransmitContent, EndTransmission
        /// and GetReceptionStatus requests each name it again.
        /// </summary>
        [DataMember] public int DestinationTransactionID { get; set; }
        /// <summary>
        /// Sent back in both TransmitContentRequest and EndTransmissionRequest, which each carry a
        /// Token member.
        /// </summary>
        [DataMember] public string Token { get; set; }
    }

    [DataContract]
    public class TransmitContentRequest : ServiceRequest
    {
        /// <summary>
        /// The byte array travels inside the message, so the binding's message size limits must
        /// allow a whole packet plus the other members.
        /// </summary>
        [DataMember] public byte[] ContentPacket { get; set; }
        [DataMember] public int ContentPacketNumber { get; set; }
        [DataMember] public int DestinationTransactionID { get; set; }
        [DataMember] public string Token { get; set; }
    }

    [DataContract]
    public class TransmitContentResponse : ServiceResponse
    {
        /// <summary>
        /// HashManager.CompareHash counts a null hash as a mismatch, so a response that lacks this
        /// member fails such a comparison.
        /// </summary>
        [DataMember] public byte[] ReceiverHash { get; set; }
    }

    [DataContract]
    public class EndTransmissionRequest : ServiceRequest
    {
        /// <summary>
        /// The initializer gives a newly built request an empty dictionary, but
        /// DataContractSerializer does not run initializers when it creates an instance, so on the
        /// receiving side Parameters is null when the message lacks it; the setter also accepts
        /// null.
        /// </summary>
        private Dictionary<string, string> _parameters = new Dictionary<string, string>();
        [DataMember] public int DestinationTransactionID { get; set; }
        [DataMember] public string FileType { get; set; }
        [DataMember] public bool SentSuccess { get; set; }
        [DataMember] public string SentErrorMessage { get; set; }
        [DataMember] public string Token { get; set; }
        [DataMember] public Dictionary<string, string> Parameters { get { return _parameters; } set { _parameters = value; } }
    }

    [DataContract]
    public class EndTransmissionResponse : ServiceResponse
    {
        /// <summary>
        /// The ID that GetReceptionStatusRequest later sends back as MessageId.
        /// </summary>
        [DataMember] public string MessageID { get; set; }
    }

    [DataContract]
    public class GetReceptionStatusRequest : ServiceRequest
    {
        [DataMember] public string MessageId { get; set; }
        [DataMember] public int DestinationTransactionID { get; set; }
    }

    [DataContract]
    public class GetReceptionStatusResponse : ServiceResponse
    {
        [DataMember] public bool IsFaxConsumed { get; set; }
    }

    [DataContract]
    public class GetReceiverDetailsRequest : ServiceRequest
    {
        [DataMember] public string FaxNumber { get; set; }
        [DataMember] public long FaxSizeInBytes { get; set; }
        [DataMember] public string SenderActivationCode { get; set; }
    }

    // Operations of the contracts that no code here calls: their messages carry only the common members.
    [DataContract] public class SaveReceiverIdentityRequest : ServiceRequest { }
    /// <summary>
    /// Each of these still inherits every ServiceRequest or ServiceResponse member, so Authorize
    /// and Validate work on them like on the others.
    /// </summary>
    [DataContract] public class SaveReceiverIdentityResponse : ServiceResponse { }
    [DataContract] public class UpdatePeerRegistrationRequest : ServiceRequest { }
    [DataContract] public class UpdatePeerRegistrationResponse : ServiceResponse { }
    [DataContract] public class DeletePeerRegistrationRequest : ServiceRequest { }
    [DataContract] public class DeletePeerRegistrationResponse : ServiceResponse { }
    [DataContract] public class VerifyPstnNumberRequest : ServiceRequest { }
    [DataContract] public class VerifyPstnNumberResponse : ServiceResponse { }
    [DataContract] public class UpdatePstnNumberStatusRequest : ServiceRequest { }
    [DataContract] public class UpdatePstnNumberStatusResponse : ServiceResponse { }
    [DataContract] public class GetFaxSystemsByUserRequest : ServiceRequest { }
    [DataContract] public class GetFaxSystemsByUserResponse : ServiceResponse { }
    [DataContract] public class GetFaxNumbersByFaxSystemWithPagingRequest : ServiceRequest { }
    [DataContract] public class GetFaxNumbersByFaxSystemWithPagingResponse : ServiceResponse { }
    [DataContract] public class GetFaxNumbersForNewSyncRequest : ServiceRequest { }
    [DataContract] public class GetFaxNumbersForNewSyncResponse : ServiceResponse { }
    [DataContract] public class ValidateFaxSystemUrlRequest : ServiceRequest { }
    [DataContract] public class ValidateFaxSystemUrlResponse : ServiceResponse { }
    [DataContract] public class GetFaxSystemByFaxSystemIdRequest : ServiceRequest { }
    [DataContract] public class GetFaxSystemByFaxSystemIdResponse : ServiceResponse { }
    [DataContract] public class ExecuteRequest : ServiceRequest { }
    [DataContract] public class ExecuteResponse : ServiceResponse { }
}

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar
{
    /// <summary>
    /// The registrar's answer for a fax number: the receiving fax system, its address and public certificate,
    /// and the licence chosen to charge the delivery.
    /// </summary>
    [DataContract]
    public class GetReceiverDetailsResponse : ServiceResponse
    {
        [DataMember] public int FaxSystemId { get; set; }
        /// <summary>
        /// Kept as text; building an EndpointAddress from it throws when it is not a valid URI.
        /// </summary>
        [DataMember] public string ReceiverUrl { get; set; }
        [DataMember] public byte[] PublicKey { get; set; }
        [DataMember] public int SelectedLicense { get; set; }
    }
}

namespace AlraVia.Orca.P2PDelivery.Registrar.Contracts
{
    /// <summary>
    /// Fault the registrar service returns for a failed operation.
    /// </summary>
    [DataContract]
    public class RegistrarFault : BaseFault
    {
    }
}
