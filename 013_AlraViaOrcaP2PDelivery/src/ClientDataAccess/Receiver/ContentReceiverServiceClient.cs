/*
 * Sends calls to a peer's content receiver service over WCF: each method passes its request
 * unchanged to the channel that ClientBase opens for IContentReceiverService and returns that
 * channel's reply.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver
{
    /// <summary>
    /// WCF client of a peer's content receiver service (IContentReceiverService).
    /// </summary>
    public class ContentReceiverServiceClient : ClientBase<IContentReceiverService>, IContentReceiverService
    {
        /// <summary>
        /// The parameterless form takes its binding and address from the application's
        /// configuration file; the other form takes them from the caller, so no configuration entry
        /// is needed.
        /// </summary>
        public ContentReceiverServiceClient() { }
        public ContentReceiverServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public InitiateTransmissionResponse InitiateTransmission(InitiateTransmissionRequest request) { return Channel.InitiateTransmission(request); }
        public TransmitContentResponse TransmitContent(TransmitContentRequest request) { return Channel.TransmitContent(request); }
        public EndTransmissionResponse EndTransmission(EndTransmissionRequest request) { return Channel.EndTransmission(request); }
        public SaveReceiverIdentityResponse SaveReceiverIdentity(SaveReceiverIdentityRequest request) { return Channel.SaveReceiverIdentity(request); }
        public GetReceptionStatusResponse GetReceptionStatus(GetReceptionStatusRequest request) { return Channel.GetReceptionStatus(request); }
    }
}
