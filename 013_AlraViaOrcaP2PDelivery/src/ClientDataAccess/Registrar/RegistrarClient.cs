/*
 * Calls the registrar service over WCF: every method passes its request straight to the ClientBase
 * channel for IRegistrar and returns the reply as it is. Stamping requests with
 * ComponentAuthorization.Authorize and checking responses with ComponentAuthorization.Validate are
 * left to the caller.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar
{
    /// <summary>
    /// WCF client of the registrar service (IRegistrar).
    /// </summary>
    public class RegistrarClient : ClientBase<IRegistrar>, IRegistrar
    {
        /// <summary>
        /// Without arguments the endpoint comes from the application configuration; with them the
        /// given binding and address are used.
        /// </summary>
        public RegistrarClient() { }
        public RegistrarClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        /// <summary>
        /// Communication errors and service faults surface as exceptions from these calls, not as a
        /// response with Success set to false.
        /// </summary>
        public UpdatePeerRegistrationResponse UpdatePeerRegistration(UpdatePeerRegistrationRequest request) { return Channel.UpdatePeerRegistration(request); }
        public DeletePeerRegistrationResponse DeletePeerRegistration(DeletePeerRegistrationRequest request) { return Channel.DeletePeerRegistration(request); }
        public VerifyPstnNumberResponse VerifyPstnNumber(VerifyPstnNumberRequest request) { return Channel.VerifyPstnNumber(request); }
        public UpdatePstnNumberStatusResponse UpdatePstnNumberStatus(UpdatePstnNumberStatusRequest request) { return Channel.UpdatePstnNumberStatus(request); }
        public GetFaxSystemsByUserResponse GetFaxSystemsByUser(GetFaxSystemsByUserRequest request) { return Channel.GetFaxSystemsByUser(request); }
        /// <summary>
        /// This method name says FaxSystemId while its message types say FaxSystem; the name
        /// implements the IRegistrar member, so it must change together with the interface.
        /// </summary>
        public GetFaxNumbersByFaxSystemWithPagingResponse GetFaxNumbersByFaxSystemIdWithPaging(GetFaxNumbersByFaxSystemWithPagingRequest request) { return Channel.GetFaxNumbersByFaxSystemIdWithPaging(request); }
        public GetReceiverDetailsResponse GetReceiverDetails(GetReceiverDetailsRequest request) { return Channel.GetReceiverDetails(request); }
        public GetFaxNumbersForNewSyncResponse GetFaxNumbersForNewSync(GetFaxNumbersForNewSyncRequest request) { return Channel.GetFaxNumbersForNewSync(request); }
        public ValidateFaxSystemUrlResponse ValidateFaxSystemUrl(ValidateFaxSystemUrlRequest request) { return Channel.ValidateFaxSystemUrl(request); }
        public GetFaxSystemByFaxSystemIdResponse GetFaxSystemByFaxSystemId(GetFaxSystemByFaxSystemIdRequest request) { return Channel.GetFaxSystemByFaxSystemId(request); }
        public ExecuteResponse Execute(ExecuteRequest request) { return Channel.Execute(request); }
    }
}
