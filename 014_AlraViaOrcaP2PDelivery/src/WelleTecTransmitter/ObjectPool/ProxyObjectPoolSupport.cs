/*
 * Builds, opens and tears down pooled WCF client proxies for two service contracts, a registrar
 * client and a content receiver client, on top of a generic pool-support base class. OnInitialize
 * checks the type argument, reads the service URL from the string parameters (and, for the
 * receiver, the service certificate bytes from the object parameters), builds the proxy through
 * GetRegistrarClient or GetReceiverServiceClient, stores it in baseInstance and opens it. The
 * registrar path caches its client certificate, server certificate and binding in the shared
 * PoolSuportObjects dictionary, so later proxies built on the same dictionary reuse them. The
 * receiver path instead chooses and builds a binding from the URL scheme on every call.
 * ExecuteObjectParameters rebuilds a proxy that has left the Opened state, Dispose closes it
 * before base cleanup, and the static helpers build the bindings and raise serializer limits.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Text;
#region Microsoft ServiceBus using refernces
using Microsoft.ServiceBus;
#endregion

using AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver;
using AlraVia.Orca.P2PDelivery.ClientDataAccess;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar;
using AlraVia.Orca.P2PDelivery.Utilities.ObjectPool;

namespace AlraVia.Orca.P2PDelivery.WelleTecTransmitter.ObjectPool
{
    /// <summary>
    /// T must be an ICommunicationObject with a parameterless constructor, and OnInitialize further
    /// restricts it to RegistrarClient or ContentReceiverServiceClient, throwing
    /// NotSupportedException for any other type.
    /// </summary>
    public class ProxyObjectPoolSupport<T>: ObjectPoolSupport<T>  where T: ICommunicationObject, new()
    {        
        
        /// <summary>
        /// Key under which the registrar client certificate is cached in PoolSuportObjects; the new
        /// modifier hides any same-named member of the base class, so code here reads and writes
        /// entries under these values.
        /// </summary>
        public new static readonly string PublicCertificateKey = "PublicCertificate";
        /// <summary>
        /// Key for the cached registrar server certificate, which GetRegistrarClient turns into the
        /// endpoint identity.
        /// </summary>
        public new static readonly string ServerPublicCertificateKey = "ServerPublicCertificate";
        /// <summary>
        /// Key for the cached registrar binding, so one CustomBinding instance is shared by every
        /// registrar proxy built on the same dictionary.
        /// </summary>
        public new static readonly string WebServiceBindingKey = "WebServiceBinding";
        public new static readonly string EndpointAddressKey = "EndpointAddress";
     
        public override void OnInitialize()
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = IgnoreCertificateErrorHandler;
                string url = null;
                byte[] publicCertificateKey = null;
                ICommunicationObject proxy = null;
                
                //Validate the Object. It has to be Registrar or Receiver
                if (typeof(T) != typeof(RegistrarClient) && typeof(T) != typeof(ContentReceiverServiceClient))
                    throw new NotSupportedException();
                //Registrar URL has to be given
                if (!Parameters.ContainsKey(ParameterOne))
                    throw new Exception("Registrar Url is not given as parameter");
                // ParameterOne holds the service URL for both client types; a missing key raises a
                // plain Exception before any proxy is built.
                url = Parameters[ParameterOne];

                // The type checks above guarantee exactly one of these two branches runs, so
                // baseInstance is always assigned on success.
                if (typeof(T) == typeof(RegistrarClient))
                {
                    baseInstance = (T)(object)GetRegistrarClient(url);
                }
                else if (typeof(T) == typeof(ContentReceiverServiceClient))
                {
                    // For the receiver, the same ParameterOne key is looked up in ObjectParameters
                    // and is expected to hold the service certificate as bytes; the as cast yields
                    // null rather than throwing here when the entry has another type.
                    if (!ObjectParameters.ContainsKey(ParameterOne))
                        throw new Exception("Receiver public certificate is null");
                    publicCertificateKey = ObjectParameters[ParameterOne] as byte[];

                    // The cast through object succeeds because this branch has already established
                    // that T is ContentReceiverServiceClient.
                    baseInstance = (T)(object)ProxyObjectPoolSupport<T>.GetReceiverServiceClient(url, publicCertificateKey);
                }

                proxy = baseInstance;
                // Only a proxy still in the Created state is opened; Open blocks until the channel
                // is up or the binding's OpenTimeout elapses, and any failure propagates out of
                // OnInitialize.
                if (proxy != null && proxy.State == CommunicationState.Created)
                {
                    proxy.Open();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        bool IgnoreCertificateErrorHandler(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }
      
        /// <summary>
        /// Reports NotOperational and disposes the proxy when baseInstance is null or in any state
        /// other than Opened (Created, Opening, Faulted, Closing, Closed); otherwise the incoming
        /// state is passed through unchanged.
        /// </summary>
        protected virtual ObjectPoolSupportState EvaluateObjectSupportState(ObjectPoolSupportState poolSupportState)
        {
            ICommunicationObject comObject = baseInstance;
            if (comObject == null || comObject.State != CommunicationState.Opened)
            {
                // Dispose closes the channel and runs base cleanup, so after NotOperational this
                // instance's proxy must not be used again.
                Dispose();
                return ObjectPoolSupportState.NotOperational;
            }
            return poolSupportState;
        }

        public override void ExecuteObjectParameters()
        {
            ICommunicationObject comObject = baseInstance;
            // A proxy that exists but has left the Opened state, for example after a fault, is
            // handed to base.Initialize before the base logic runs; a null baseInstance is not
            // rebuilt here.
            if (comObject != null && comObject.State != CommunicationState.Opened)
            {
                base.Initialize();
            }

            base.ExecuteObjectParameters();
        }

        /// <summary>
        /// Termination does nothing here; closing the channel is left to Dispose.
        /// </summary>
        public override void OnTerminate()
        { }

        public override void Dispose()
        {
            try
            {
                // Close on a Faulted channel throws; the empty catch absorbs that and any other
                // error so that base.Dispose in the finally block always runs.
                ICommunicationObject comObject = baseInstance;
                if (comObject != null)
                {
                    comObject.Close();
                }
            }
            catch
            {
            }
            finally
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// Each of the three shared pieces is read from PoolSuportObjects when present and
        /// otherwise created once and stored. The proxy is then pointed at the URL with the server
        /// certificate as its identity, given the client certificate, and has its serializer limits
        /// raised before it is returned unopened.
        /// </summary>
        public ICommunicationObject GetRegistrarClient(string registrarUrl)
        {
            X509Certificate2 clientCertificate = null;
            X509Certificate2 serverCertificate = null;
            Binding binding = null;
            EndpointAddress endpointAddress = null;

            if (PoolSuportObjects.ContainsKey(PublicCertificateKey))
            {
                clientCertificate = (X509Certificate2)PoolSuportObjects[PublicCertificateKey];
            }
            else
            {
                clientCertificate = ProxyResourceHelper.GetRegistrarClientCertificatePfxKey();
                PoolSuportObjects.Add(PublicCertificateKey, clientCertificate);
            }

            if (PoolSuportObjects.ContainsKey(WebServiceBindingKey))
            {
                binding = (Binding)PoolSuportObjects[WebServiceBindingKey];
            }
            else
            {
                // The binding is a CustomBinding with mutual-certificate message security over
                // HTTP; see CreateCustomHttpBindingWithClockSkew.
                binding = CreateCustomHttpBindingWithClockSkew();
                PoolSuportObjects.Add(WebServiceBindingKey, binding);
            }
            if (PoolSuportObjects.ContainsKey(ServerPublicCertificateKey))
            {
                serverCertificate = (X509Certificate2)PoolSuportObjects[ServerPublicCertificateKey];
            }
            else
            {
                serverCertificate = ProxyResourceHelper.GetRegistrarServerClientCertificateKey();
                PoolSuportObjects.Add(ServerPublicCertificateKey, serverCertificate);
            }

            // WCF compares the certificate the service presents against this X509 endpoint
            // identity; the empty AddressHeaderCollection adds no headers to outgoing messages.
            endpointAddress = new EndpointAddress(new Uri(registrarUrl),
                                                     new X509CertificateEndpointIdentity(serverCertificate),
                                                     new AddressHeaderCollection());
            RegistrarClient registrarSvc = new RegistrarClient(binding, endpointAddress);

            // Under the binding's mutual-certificate security element, this certificate is the
            // client's credential for outgoing messages.
            registrarSvc.ClientCredentials.ClientCertificate.Certificate = clientCertificate;
            
            // Either the endpoint's existing ClientCredentials behaviour is adjusted or a new one
            // from CreateRegistrarEndPointBehaviour is added, so both branches end with the same
            // service certificate setting.
            ClientCredentials credentials = registrarSvc.Endpoint.Behaviors.OfType<ClientCredentials>().FirstOrDefault();
            if (credentials != null)
            {
                credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
            }
            else
            {
                registrarSvc.Endpoint.Behaviors.Add(CreateRegistrarEndPointBehaviour());
            }
            
            ProxyObjectPoolSupport<T>.SetDataContractSerializerBehavior(registrarSvc.Endpoint.Contract);
            return registrarSvc;
        }

        /// <summary>
        /// Walks every operation of the contract, adds a DataContractSerializerOperationBehavior
        /// where one is missing, and raises MaxItemsInObjectGraph to Int32.MaxValue so large object
        /// graphs are not rejected at the serializer's default limit of 65536 items.
        /// </summary>
        public static void SetDataContractSerializerBehavior(ContractDescription contractDescription)
        {
            foreach (OperationDescription op in contractDescription.Operations)
            {
                DataContractSerializerOperationBehavior dataContractBehavior =
                    op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (dataContractBehavior == null)
                {
                    dataContractBehavior = new DataContractSerializerOperationBehavior(op);
                    op.Behaviors.Add(dataContractBehavior);
                }
                dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
            }
        }

        /// <summary>
        /// Chooses the transport from the URL: a leading "sb" gets a relay binding and returns at
        /// once; the http and https schemes fall through to the shared code after the chain;
        /// net.tcp builds and returns its own client; any other scheme throws ProtocolException. In
        /// each branch the publicCertificateKey bytes become the service's endpoint identity.
        /// </summary>
        public static ICommunicationObject GetReceiverServiceClient(string faxSystemUrl, byte[] publicCertificateKey)
        {
            ContentReceiverServiceClient receiverSvcContact = null;
            Binding binding = null;
            EndpointAddress endpointAddress = null;
            // Both constructors run before any branch, so a malformed URL throws
            // UriFormatException and bytes that are not a certificate throw from X509Certificate2,
            // whatever the scheme.
            Uri address = new Uri(faxSystemUrl);
            X509Certificate2 serverPublicKeyCert = new X509Certificate2(publicCertificateKey);

            if (faxSystemUrl.StartsWith("sb", true, null))
            {
                try
                {
                    X509Certificate2 clientCertificate = new X509Certificate2(publicCertificateKey);

                    // Transport security over the relay; the client authenticates to the relay
                    // with an access token and sends no message-level credential.
                    NetTcpRelayBinding relayBinding = new NetTcpRelayBinding();
                    relayBinding.Security.Mode = EndToEndSecurityMode.Transport;
                    relayBinding.Security.RelayClientAuthenticationType = RelayClientAuthenticationType.RelayAccessToken;
                    relayBinding.Security.Message.ClientCredentialType = MessageCredentialType.None;

                    receiverSvcContact = new ContentReceiverServiceClient(relayBinding,
                                            new EndpointAddress(new Uri(faxSystemUrl),
                                                        new X509CertificateEndpointIdentity(clientCertificate),
                                                        new AddressHeaderCollection()));

                    // The client certificate comes from ProxyResourceHelper, the same source the
                    // registrar path uses, not from the receiver bytes passed in.
                    receiverSvcContact.ClientCredentials.ClientCertificate.Certificate =
                        ProxyResourceHelper.GetRegistrarClientCertificatePfxKey();

                    ProxyObjectPoolSupport<T>.SetDataContractSerializerBehavior(receiverSvcContact.Endpoint.Contract);

                    receiverSvcContact.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode =
                        X509CertificateValidationMode.None;
                }
                catch (Exception)
                {
                    throw;
                }
                return receiverSvcContact;
            }
            else if (string.Compare("http", address.Scheme) == 0)
            {
                endpointAddress = new EndpointAddress(address,
                   new X509CertificateEndpointIdentity(serverPublicKeyCert), new AddressHeaderCollection());

                // Only the scheme string is passed, so the callee's comparison with "https" sees
                // exactly "http" or "https".
                binding = ProxyObjectPoolSupport<T>.CreateReceiverCustomBindingWithClockSkew(address.Scheme);
            }
            else if (string.Compare("https", address.Scheme) == 0)
            {
                endpointAddress = new EndpointAddress(address,
                   new X509CertificateEndpointIdentity(serverPublicKeyCert), new AddressHeaderCollection());

                binding = ProxyObjectPoolSupport<T>.CreateReceiverCustomBindingWithClockSkew(address.Scheme);
            }
            else if (string.Compare("net.tcp", address.Scheme) == 0)
            {
                endpointAddress = new EndpointAddress(address,
                   new X509CertificateEndpointIdentity(serverPublicKeyCert), new AddressHeaderCollection());

                // net.tcp uses message security with no client credential type and, outside Mono,
                // no reliable session; see CreateReceiverNetTcpBinding.
                binding = ProxyObjectPoolSupport<T>.CreateReceiverNetTcpBinding();

                receiverSvcContact = new ContentReceiverServiceClient(binding, endpointAddress);

                // ClientCredentials is checked for null before use, and the serializer limits are
                // raised afterwards whether or not it was present.
                if (receiverSvcContact.ClientCredentials != null)
                {
                    receiverSvcContact.ClientCredentials.ClientCertificate.Certificate =
                        ProxyResourceHelper.GetRegistrarClientCertificatePfxKey();

                    receiverSvcContact.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode =
                        X509CertificateValidationMode.None;
                }
                ProxyObjectPoolSupport<T>.SetDataContractSerializerBehavior(receiverSvcContact.Endpoint.Contract);
                
                return receiverSvcContact;
            }
            else
                throw new ProtocolException("Unsupported Receiver Protocol.");

            // Only the http and https branches reach this point, with binding and endpointAddress
            // both set; sb and net.tcp have already returned and any other scheme has thrown.
            receiverSvcContact = new ContentReceiverServiceClient(binding, endpointAddress);

            if (receiverSvcContact.ClientCredentials != null)
                receiverSvcContact.ClientCredentials.ClientCertificate.Certificate =
                    ProxyResourceHelper.GetRegistrarClientCertificatePfxKey();

            // As in GetRegistrarClient, an existing ClientCredentials behaviour is adjusted,
            // otherwise a new one is added, so the endpoint ends up configured the same way. This
            // path does not call SetDataContractSerializerBehavior.
            ClientCredentials credentials = receiverSvcContact.Endpoint.Behaviors.OfType<ClientCredentials>().FirstOrDefault();
            if (credentials != null)
            {
                credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
            }
            else
            {
                receiverSvcContact.Endpoint.Behaviors.Add(CreateRegistrarEndPointBehaviour());
            }
            
            return receiverSvcContact;
        }

        /// <summary>
        /// Returns a fresh ClientCredentials behaviour for endpoints that have none; both proxy
        /// builders use it.
        /// </summary>
        public static IEndpointBehavior CreateRegistrarEndPointBehaviour()
        {
            ClientCredentials behavior = new ClientCredentials();

            behavior.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;

            return behavior;
        }

        /// <summary>
        /// Builds the registrar binding from a text encoding element, a mutual-certificate security
        /// element and an HTTP transport, with the transport added last as CustomBinding requires.
        /// </summary>
        public static CustomBinding CreateCustomHttpBindingWithClockSkew()
        {
            TextMessageEncodingBindingElement txtMsg = new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Default, Encoding.UTF8);
            txtMsg.MaxReadPoolSize = Int32.MaxValue;
            txtMsg.MaxWritePoolSize = Int32.MaxValue;
            // Nesting depth is capped at 4096 while the other reader quotas are lifted to
            // Int32.MaxValue.
            txtMsg.ReaderQuotas.MaxDepth = 4096;
            txtMsg.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            txtMsg.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            txtMsg.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            txtMsg.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;

            ReliableSessionBindingElement reliableSession = new ReliableSessionBindingElement(true);
            reliableSession.InactivityTimeout = TimeSpan.FromMinutes(10);
            SecurityBindingElement secElm = SecurityBindingElement.CreateMutualCertificateBindingElement();
            // Both sides accept message timestamps up to 30 minutes away from the local clock,
            // instead of WCF's default 5 minutes.
            secElm.LocalServiceSettings.MaxClockSkew = TimeSpan.FromMinutes(30);
            secElm.LocalClientSettings.MaxClockSkew = TimeSpan.FromMinutes(30);

         
            HttpTransportBindingElement httpBinding= new HttpTransportBindingElement();
            httpBinding.AllowCookies = false;
            httpBinding.BypassProxyOnLocal = true;
            // 2147483647 equals Int32.MaxValue; in Buffered mode MaxBufferSize must equal
            // MaxReceivedMessageSize, which holds here.
            httpBinding.MaxBufferPoolSize = 2147483647;
            httpBinding.MaxBufferSize = Int32.MaxValue;
            httpBinding.MaxReceivedMessageSize = 2147483647;
            httpBinding.TransferMode = System.ServiceModel.TransferMode.Buffered;
            httpBinding.HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard;
            httpBinding.UseDefaultWebProxy = true;

            // Open and close get one minute each, send and receive five minutes each.
            CustomBinding customBinding = new CustomBinding() {
                CloseTimeout = TimeSpan.FromMinutes(1),
                OpenTimeout = TimeSpan.FromMinutes(1),
                ReceiveTimeout = TimeSpan.FromMinutes(5),
                SendTimeout = TimeSpan.FromMinutes(5),
            };
        
            customBinding.Elements.Add(txtMsg);
            customBinding.Elements.Add(secElm);
            customBinding.Elements.Add(httpBinding);         
            return customBinding;
        }

        /// <summary>
        /// The argument is the URI scheme: "https" selects SSL-negotiated symmetric security over
        /// HTTPS, any other value mutual-certificate security wrapped in a secure conversation over
        /// plain HTTP. Both stacks add, in order, the reliable session, the security element, the
        /// text encoding and the transport, and both allow 30 minutes of clock skew.
        /// </summary>
        public static CustomBinding CreateReceiverCustomBindingWithClockSkew(string strReceiverURL)
        {
            TextMessageEncodingBindingElement txtMsg = new System.ServiceModel.Channels.TextMessageEncodingBindingElement(System.ServiceModel.Channels.MessageVersion.Default, Encoding.UTF8);
            txtMsg.MaxReadPoolSize = Int32.MaxValue;
            txtMsg.MaxWritePoolSize = Int32.MaxValue;
            txtMsg.ReaderQuotas.MaxDepth = 4096;
            txtMsg.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            txtMsg.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            txtMsg.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            txtMsg.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;

            // Receiver send and receive timeouts are ten minutes, twice the registrar binding's
            // five.
            CustomBinding customBinding = new CustomBinding
            {
                CloseTimeout = TimeSpan.FromMinutes(1),
                OpenTimeout = TimeSpan.FromMinutes(1),
                ReceiveTimeout = TimeSpan.FromMinutes(10),
                SendTimeout  = TimeSpan.FromMinutes(10),
            };
     
            // The true argument requests ordered delivery; the session is dropped after 20 minutes
            // without traffic.
            ReliableSessionBindingElement reliableSession = new ReliableSessionBindingElement(true);
            reliableSession.InactivityTimeout = TimeSpan.FromMinutes(20);
            
            if (string.Compare("https", strReceiverURL) == 0)
            {
                HttpsTransportBindingElement httpsTransport = new HttpsTransportBindingElement();
                httpsTransport.AllowCookies = false;
                httpsTransport.BypassProxyOnLocal = true;
                httpsTransport.MaxBufferPoolSize = 2147483647;
                httpsTransport.MaxBufferSize = Int32.MaxValue;
                httpsTransport.MaxReceivedMessageSize = 2147483647;
                httpsTransport.TransferMode = System.ServiceModel.TransferMode.Buffered;
                httpsTransport.HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard;
                httpsTransport.UseDefaultWebProxy = true;

                // The two false arguments mean no client certificate is required during SSL
                // negotiation and the negotiated token needs no cancellation.
                SymmetricSecurityBindingElement sslNegotiation = SecurityBindingElement.CreateSslNegotiationBindingElement(false, false);
                sslNegotiation.LocalServiceSettings.MaxClockSkew = TimeSpan.FromMinutes(30);
                sslNegotiation.LocalClientSettings.MaxClockSkew= TimeSpan.FromMinutes(30);
                sslNegotiation.RequireSignatureConfirmation = false;

                customBinding.Elements.Add(reliableSession);
                customBinding.Elements.Add(sslNegotiation);
                customBinding.Elements.Add(txtMsg);
                customBinding.Elements.Add(httpsTransport);
            }
            else
            {
                HttpTransportBindingElement httpBinding = new HttpTransportBindingElement();
                httpBinding.AllowCookies = false;
                httpBinding.BypassProxyOnLocal = true;
                httpBinding.MaxBufferPoolSize = 2147483647;
                httpBinding.MaxBufferSize = Int32.MaxValue;
                httpBinding.MaxReceivedMessageSize = 2147483647;
                httpBinding.TransferMode = System.ServiceModel.TransferMode.Buffered;
                httpBinding.HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard;
                httpBinding.UseDefaultWebProxy = true;
                
                // The mutual-certificate element is pinned to WS-Security 1.1 with the February
                // 2005 WS-Trust and WS-SecureConversation versions and Basic Security Profile 1.0.
                SecurityBindingElement secElm = SecurityBindingElement.CreateMutualCertificateBindingElement(System.ServiceModel.MessageSecurityVersion.WSSecurity11WSTrustFebruary2005WSSecureConversationFebruary2005WSSecurityPolicy11BasicSecurityProfile10);

                secElm.LocalServiceSettings.MaxClockSkew = TimeSpan.FromMinutes(30);
                secElm.LocalClientSettings.MaxClockSkew = TimeSpan.FromMinutes(30);

                // Replay detection is on for both sides, rejecting a message whose signature has
                // already been seen within the replay window.
                secElm.LocalServiceSettings.DetectReplays = true;
                secElm.LocalClientSettings.DetectReplays = true;
                // With requireCancellation true, secElm bootstraps a session security token that
                // later messages in the session use, and the token can be cancelled when the
                // session ends.
                SecurityBindingElement secElmConv = SecurityBindingElement.CreateSecureConversationBindingElement(secElm, true);

                customBinding.Elements.Add(reliableSession);
                customBinding.Elements.Add(secElmConv);
                customBinding.Elements.Add(txtMsg);
                customBinding.Elements.Add(httpBinding);
            }

            return customBinding;
        }

        public static WSHttpBinding CreateReceiverWsBinding(string faxSystemUrl)
        {
            WSHttpBinding binding;
            if (faxSystemUrl.StartsWith("https://", true, null))
            {
                binding = new WSHttpBinding(SecurityMode.TransportWithMessageCredential);
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
                binding.Security.Message.NegotiateServiceCredential = true;
            }
            else
            {
                binding = new WSHttpBinding(SecurityMode.Message);
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
                binding.Security.Message.NegotiateServiceCredential = false;
            }
            binding.BypassProxyOnLocal = false;
            binding.TransactionFlow = false;
            binding.HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard;
            // MaxBufferPoolSize is a long here, so Int64.MaxValue is allowed, while
            // MaxReceivedMessageSize stays at Int32.MaxValue.
            binding.MaxBufferPoolSize = Int64.MaxValue;
            binding.MaxReceivedMessageSize = 2147483647;
            binding.MessageEncoding = WSMessageEncoding.Text;
            binding.TextEncoding = System.Text.Encoding.UTF8;
            binding.UseDefaultWebProxy = true;
            binding.AllowCookies = false;
            binding.OpenTimeout = TimeSpan.FromMinutes(5);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(5);
            binding.CloseTimeout = TimeSpan.FromMinutes(5);
            binding.SendTimeout = TimeSpan.FromMinutes(5);
            binding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            binding.Security.Transport.Realm = String.Empty;
            // Reliable sessions are enabled and ordered, and a session idle for five minutes is
            // dropped.
            binding.ReliableSession.Ordered = true;
            binding.ReliableSession.InactivityTimeout = TimeSpan.FromMinutes(5);
            binding.ReliableSession.Enabled = true;
            // These reader quotas match WCF's stock defaults (depth 32, strings 8192, arrays
            // 16384, 4096 bytes per read, name table 16384), unlike the lifted quotas of the other
            // bindings, so larger strings or arrays are rejected by this binding.
            binding.ReaderQuotas.MaxDepth = 32;
            binding.ReaderQuotas.MaxStringContentLength = 8192;
            binding.ReaderQuotas.MaxArrayLength = 16384;
            binding.ReaderQuotas.MaxBytesPerRead = 4096;
            binding.ReaderQuotas.MaxNameTableCharCount = 16384;
            return binding;
        }

        public static NetTcpBinding CreateReceiverNetTcpBinding()
        {
            // Buffered transfer with five-minute open, close, send and receive timeouts and a
            // maximum message size of Int32.MaxValue.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Message)
            {
                TransactionFlow = false,
                HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard,
                MaxBufferPoolSize = Int64.MaxValue,
                MaxReceivedMessageSize = 2147483647,
                TransferMode = System.ServiceModel.TransferMode.Buffered,
                OpenTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(5),
                CloseTimeout = TimeSpan.FromMinutes(5),
                SendTimeout = TimeSpan.FromMinutes(5)
            };

            // With no client credential type at either level, only the service side is identified,
            // through its certificate in the endpoint identity.
            binding.Security.Message.ClientCredentialType = MessageCredentialType.None;
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
            // Mono's WCF does not implement the secure conversation that message security over
            // net.tcp rests on, so under Mono the binding carries no message security; its
            // NetTcpBinding has no reliable session settings either.
            if (Type.GetType("Mono.Runtime") != null)
                binding.Security.Mode = SecurityMode.None;
            else
            {
                binding.ReliableSession.Ordered = true;

                binding.ReliableSession.InactivityTimeout = TimeSpan.FromMinutes(10);
                // Enabled = false leaves reliable sessions off; Ordered and the 10-minute
                // inactivity timeout take effect only if it is switched on.
                binding.ReliableSession.Enabled = false;
            }
            // Depth stays at 32 while the other quotas are lifted to Int32.MaxValue, matching the
            // unlimited message size above.
            binding.ReaderQuotas.MaxDepth = 32;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            return binding;
        }

    }
}
