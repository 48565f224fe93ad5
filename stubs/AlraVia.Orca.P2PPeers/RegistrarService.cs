// Stands in for the remote ORCA P2P registrar (IRegistrar at .../registrar.svc and the transaction log at
// .../transactioncontentlogmanager.svc), which only the registrar's operator holds: it answers receiver lookups
// from a table given to it and keeps the transaction logs it is sent, decrypted.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.ServiceModel.Web;
using AlraVia.Orca.P2PDelivery.ClientDataAccess;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar;
using AlraVia.Orca.P2PDelivery.Utilities.EncryptDecript;
using AlraVia.Orca.P2PDelivery.WelleTecTransmitter.ObjectPool;

namespace AlraVia.Orca.P2PPeers
{
    [ServiceContract]
    public interface ITransactionContentLogManager
    {
        [OperationContract, WebGet(UriTemplate = "s/{log}")]
        void Log(string log);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RegistrarService : IRegistrar, ITransactionContentLogManager, IDisposable
    {
        private readonly List<ServiceHost> _hosts = new List<ServiceHost>();

        /// <summary>Receivers by fax number.</summary>
        public ConcurrentDictionary<string, GetReceiverDetailsResponse> Receivers { get; } = new ConcurrentDictionary<string, GetReceiverDetailsResponse>();

        /// <summary>Transaction logs received, decrypted: job;number;identity;licence;start;end;size.</summary>
        public BlockingCollection<string> TransactionLogs { get; } = new BlockingCollection<string>();

        /// <summary>
        /// Hosts the registrar at baseUrl/registrar.svc (the transmitter's mutual-certificate binding) and the
        /// transaction log at baseUrl/transactioncontentlogmanager.svc.
        /// </summary>
        public void Open(string baseUrl, X509Certificate2 certificate)
        {
            var registrar = new ServiceHost(this);
            registrar.AddServiceEndpoint(typeof(IRegistrar), ProxyObjectPoolSupport<RegistrarClient>.CreateCustomHttpBindingWithClockSkew(), baseUrl + "/registrar.svc");
            var credentials = registrar.Description.Behaviors.Find<ServiceCredentials>();
            if (credentials == null)
                registrar.Description.Behaviors.Add(credentials = new ServiceCredentials());
            credentials.ServiceCertificate.Certificate = certificate;
            credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
            var log = new WebServiceHost(this);
            log.AddServiceEndpoint(typeof(ITransactionContentLogManager), new WebHttpBinding(), baseUrl + "/transactioncontentlogmanager.svc");
            foreach (var host in new[] { registrar, log })
            {
                host.Open();
                _hosts.Add(host);
            }
        }

        public void Dispose()
        {
            foreach (var host in _hosts)
                host.Abort();
        }

        public void Log(string log)
        {
            TransactionLogs.Add(new EncryptDecryptQueryString().Decrypt(log, EncryptDecryptQueryString.EncryptionKey));
        }

        public GetReceiverDetailsResponse GetReceiverDetails(GetReceiverDetailsRequest request)
        {
            GetReceiverDetailsResponse receiver;
            return Receivers.TryGetValue(request.FaxNumber, out receiver) ? receiver
                : new GetReceiverDetailsResponse { ErrorCode = "ORCA_5009", ErrorMessage = "No receiver found with number: " + request.FaxNumber };
        }

        private static T NotHeld<T>() where T : ServiceResponse, new() { return new T { ErrorMessage = "Not held by this registrar." }; }
        public UpdatePeerRegistrationResponse UpdatePeerRegistration(UpdatePeerRegistrationRequest r) { return NotHeld<UpdatePeerRegistrationResponse>(); }
        public DeletePeerRegistrationResponse DeletePeerRegistration(DeletePeerRegistrationRequest r) { return NotHeld<DeletePeerRegistrationResponse>(); }
        public VerifyPstnNumberResponse VerifyPstnNumber(VerifyPstnNumberRequest r) { return NotHeld<VerifyPstnNumberResponse>(); }
        public UpdatePstnNumberStatusResponse UpdatePstnNumberStatus(UpdatePstnNumberStatusRequest r) { return NotHeld<UpdatePstnNumberStatusResponse>(); }
        public GetFaxSystemsByUserResponse GetFaxSystemsByUser(GetFaxSystemsByUserRequest r) { return NotHeld<GetFaxSystemsByUserResponse>(); }
        public GetFaxNumbersByFaxSystemWithPagingResponse GetFaxNumbersByFaxSystemIdWithPaging(GetFaxNumbersByFaxSystemWithPagingRequest r) { return NotHeld<GetFaxNumbersByFaxSystemWithPagingResponse>(); }
        public GetFaxNumbersForNewSyncResponse GetFaxNumbersForNewSync(GetFaxNumbersForNewSyncRequest r) { return NotHeld<GetFaxNumbersForNewSyncResponse>(); }
        public ValidateFaxSystemUrlResponse ValidateFaxSystemUrl(ValidateFaxSystemUrlRequest r) { return NotHeld<ValidateFaxSystemUrlResponse>(); }
        public GetFaxSystemByFaxSystemIdResponse GetFaxSystemByFaxSystemId(GetFaxSystemByFaxSystemIdRequest r) { return NotHeld<GetFaxSystemByFaxSystemIdResponse>(); }
        public ExecuteResponse Execute(ExecuteRequest r) { return NotHeld<ExecuteResponse>(); }
    }
}
