// Stands in for a peer fax system's ORCA content receiver service (IContentReceiverService at .../receiver.svc;
// its service code is not in the checkout): it takes a transmission in chunks, checks the chunk and file hashes
// the transmitter sends, writes the fax into a folder and reports it consumed.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using AlraVia.Orca.P2PDelivery.ClientDataAccess;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver;
using AlraVia.Orca.P2PDelivery.Utilities.Processes;
using AlraVia.Orca.P2PDelivery.WelleTecTransmitter.ObjectPool;

namespace AlraVia.Orca.P2PPeers
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ContentReceiverService : IContentReceiverService, IDisposable
    {
        private readonly ConcurrentDictionary<int, MemoryStream> _transmissions = new ConcurrentDictionary<int, MemoryStream>();
        private readonly HashManager _hashManager = new HashManager();
        private int _lastTransactionId;
        private ServiceHost _host;

        public ContentReceiverService(string receivedFolder)
        {
            ReceivedFolder = receivedFolder;
        }

        public string ReceivedFolder { get; private set; }

        /// <summary>Hosts the receiver at url (the transmitter's net.tcp receiver binding).</summary>
        public void Open(string url, X509Certificate2 certificate)
        {
            _host = new ServiceHost(this);
            _host.AddServiceEndpoint(typeof(IContentReceiverService), ProxyObjectPoolSupport<ContentReceiverServiceClient>.CreateReceiverNetTcpBinding(), url);
            _host.Credentials.ServiceCertificate.Certificate = certificate;
            _host.Open();
        }

        public void Dispose()
        {
            _host?.Close();
        }

        public InitiateTransmissionResponse InitiateTransmission(InitiateTransmissionRequest request)
        {
            int id = System.Threading.Interlocked.Increment(ref _lastTransactionId);
            _transmissions[id] = new MemoryStream();
            return new InitiateTransmissionResponse { Success = true, DestinationTransactionID = id, Token = "T" + id };
        }

        public TransmitContentResponse TransmitContent(TransmitContentRequest request)
        {
            MemoryStream content;
            if (!_transmissions.TryGetValue(request.DestinationTransactionID, out content) || request.Token != "T" + request.DestinationTransactionID)
                return new TransmitContentResponse { ErrorCode = "900", ErrorMessage = "Unknown transmission." };
            content.Write(request.ContentPacket, 0, request.ContentPacket.Length);
            return new TransmitContentResponse { Success = true, ReceiverHash = _hashManager.GenerateHash(request.ContentPacket, 10) };
        }

        public EndTransmissionResponse EndTransmission(EndTransmissionRequest request)
        {
            MemoryStream content;
            if (!_transmissions.TryRemove(request.DestinationTransactionID, out content))
                return new EndTransmissionResponse { ErrorCode = "900", ErrorMessage = "Unknown transmission." };
            if (!request.SentSuccess)
                return new EndTransmissionResponse { Success = true };
            byte[] data = content.ToArray();
            if (request.Parameters["TotalBytes"] != data.Length.ToString()
                || request.Parameters["FileHash"] != Convert.ToBase64String(_hashManager.GenerateHash(data, 20)))
                return new EndTransmissionResponse { ErrorCode = "900", ErrorMessage = "The received file does not match." };
            File.WriteAllBytes(Path.Combine(ReceivedFolder, "P2P" + request.DestinationTransactionID.ToString("00000") + "." + request.FileType), data);
            return new EndTransmissionResponse { Success = true, MessageID = "MSG" + request.DestinationTransactionID };
        }

        public GetReceptionStatusResponse GetReceptionStatus(GetReceptionStatusRequest request)
        {
            return new GetReceptionStatusResponse { Success = true, IsFaxConsumed = true };
        }

        public SaveReceiverIdentityResponse SaveReceiverIdentity(SaveReceiverIdentityRequest request)
        {
            return new SaveReceiverIdentityResponse { ErrorMessage = "Not held by this receiver." };
        }
    }
}
