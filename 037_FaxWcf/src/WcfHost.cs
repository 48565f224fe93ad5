using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;

namespace Fax.Wcf
{
    /// <summary>
    /// Base implmenentation for a WCF host.
    /// </summary>
    /// <typeparam name="TContract">The contract type.</typeparam>
    public class WcfHost<TContract> : IWcfHost 
    {
        private readonly ServiceHost serviceHost;
        private readonly string scheme;
        private readonly int port;
        private readonly string path;
        private readonly ConcurrencyMode concurrencyMode;
        private readonly bool enableDiscovery;

        /// <summary>
        /// Initializes a new instance of the <see cref="WcfHost{TContract}"/> class with a singleton.
        /// </summary>
        /// <param name="singleton">Singleton implementation of the host.</param>
        /// <param name="concurrencyMode">Concurrency mode.</param>
        /// <param name="scheme">Remote URI scheme.</param>
        /// <param name="port">Remote URI port.</param>
        /// <param name="path">Optional remote URI path.</param>
        /// <param name="enableDiscovery">Enable UDP discovery endpoint.</param>
        public WcfHost(TContract singleton, ConcurrencyMode concurrencyMode, string scheme, int port, string path = null, bool enableDiscovery = false)
            : this(new ServiceHost(singleton), scheme, port, path, enableDiscovery)
        {
            // Only this constructor sets the mode. The implementingType constructor leaves the
            // enum's default value.
            this.concurrencyMode = concurrencyMode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WcfHost{TContract}"/> class.
        /// </summary>
        /// <param name="implementingType">Type of the implementing type.</param>
        /// <param name="scheme">Remote URI scheme.</param>
        /// <param name="port">Remote URI port.</param>
        /// <param name="path">Optional remote URI path.</param>
        /// <param name="enableDiscovery">Enable UDP discovery endpoint.</param>
        public WcfHost(Type implementingType, string scheme, int port, string path = null, bool enableDiscovery = false)
            : this(new ServiceHost(implementingType), scheme, port, path, enableDiscovery)
        {
        }

        private WcfHost(ServiceHost serviceHost, string scheme, int port, string path = null, bool enableDiscovery = false)
        {
            this.serviceHost = serviceHost;
            this.scheme = scheme;
            this.port = port;
            this.path = path;
            this.enableDiscovery = enableDiscovery;
        }

        /// <summary>
        /// Gets or sets the host name in the endpoint address (this machine's name unless set before <see cref="Open"/>).
        /// </summary>
        public string Host { get; set; } = Environment.MachineName;

        /// <summary>
        /// Opens the WCF service.
        /// </summary>
        public void Open()
        {
            // Initialize adds behaviors and endpoints to the description, so it must run only
            // once. Running it twice would add duplicates. Host changes after the first Open
            // therefore have no effect.
            if (!this.initialized)
            {
                this.Initialize();
                this.initialized = true;
            }
            // A closed ServiceHost cannot be reopened, so Open after Close throws.
            this.serviceHost.Open();
        }

        /// <summary>
        /// Stops the WCF service.
        /// </summary>
        public void Close()
        {
            // Hosts in any other state, including Faulted or Opening, are left as they are.
            if (this.serviceHost.State == CommunicationState.Opened)
            {
                // Waits up to 15 seconds for in-flight calls before the close gives up.
                this.serviceHost.Close(TimeSpan.FromSeconds(15));
            }
        }

        private bool initialized;

        private void Initialize()
        {
            // Reuses an attribute already on the service class, so its other settings are kept and
            // only these three are overwritten.
            var serviceBehavior = serviceHost.Description.Behaviors.Find<ServiceBehaviorAttribute>();
            if (serviceBehavior == null)
            {
                serviceBehavior = new ServiceBehaviorAttribute();
                serviceHost.Description.Behaviors.Add(serviceBehavior);
            }
            serviceBehavior.IncludeExceptionDetailInFaults = true;
            // A ServiceHost built from an instance needs Single mode. With an implementing type,
            // every call gets a new service object.
            serviceBehavior.InstanceContextMode = serviceHost.SingletonInstance != null ? InstanceContextMode.Single : InstanceContextMode.PerCall;
            serviceBehavior.ConcurrencyMode = this.concurrencyMode;

            var debugBehavior = this.serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debugBehavior == null)
            {
                debugBehavior = new ServiceDebugBehavior();
                this.serviceHost.Description.Behaviors.Add(debugBehavior);
            }
            // Both behaviors send full exception details to clients in faults.
            debugBehavior.IncludeExceptionDetailInFaults = true;

            if (this.enableDiscovery)
            {
                // The UDP discovery endpoint is added alongside the contract endpoint, not instead
                // of it.
                this.serviceHost.Description.Behaviors.Add(new ServiceDiscoveryBehavior());
                this.serviceHost.AddServiceEndpoint(new UdpDiscoveryEndpoint());
            }

            ContractDescription contract = ContractDescription.GetContract(typeof(TContract));
            // The endpoint is sessionless, whatever SessionMode the contract attribute declares.
            contract.SessionMode = SessionMode.NotAllowed;
            serviceHost.Description.Endpoints.Add(this.CreateRemotingEndpoint(contract));
        }

        private ServiceEndpoint CreateRemotingEndpoint(ContractDescription contract)
        {
            Binding binding = WcfEndpointHelper.CreateBinding(this.scheme);
            // Listen on the endpoint's host only (with the default wildcard, Mono listens on every address).
            if (binding is BasicHttpBinding httpBinding)
                httpBinding.HostNameComparisonMode = HostNameComparisonMode.Exact;
            string name = WcfEndpointHelper.GetContractName(typeof(TContract));
            // The host part defaults to the machine name, while clients build the same path from
            // GetContractName.
            Uri uri = WcfEndpointHelper.CreateUri(this.scheme, this.Host, this.port, name, this.path);

            return new ServiceEndpoint(contract, binding, new EndpointAddress(uri));
        }

        void IDisposable.Dispose()
        {
            this.Close();
        }
    }
}
