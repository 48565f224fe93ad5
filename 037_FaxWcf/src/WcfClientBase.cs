using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Fax.Wcf
{
    /// <summary>
    /// Base implementation for WCF clients.
    /// </summary>
    /// <typeparam name="TContract">The contract type.</typeparam>
    public abstract class WcfClientBase<TContract> : IClient<TContract>
    {
        private Uri serviceUri;

        private ChannelFactory<TContract> factory;

        /// <summary>
        /// Guards the factory and the URI across Open, Close, State and ServiceUri. Open calls
        /// Close while holding it, which works because Monitor locks are re-entrant.
        /// </summary>
        private readonly object factoryLock = new object();

        /// <summary>
        /// Creates a <see cref="ChannelFactory{TContract}"/>.
        /// </summary>
        /// <param name="binding">WCF binding.</param>
        /// <param name="address">Endpoint address.</param>
        /// <returns>Channel factory.</returns>
        protected abstract ChannelFactory<TContract> CreateFactory(Binding binding, EndpointAddress address);

        /// <summary>
        /// Initializes a new instance of the <see cref="WcfClientBase{TContract}"/> class.
        /// </summary>
        /// <param name="scheme">Service URI scheme (e.g. "net.tcp" or "http").</param>
        /// <param name="host">Service host.</param>
        /// <param name="port">Service port.</param>
        /// <param name="path">Optional service path.</param>
        protected WcfClientBase(string scheme, string host, int port, string path = null)
            : this(WcfEndpointHelper.CreateUri<TContract>(scheme, host, port, path))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WcfClientBase{TContract}"/> class.
        /// </summary>
        /// <param name="serviceUri">URI of our service.</param>
        protected WcfClientBase(Uri serviceUri)
        {
            this.ServiceUri = serviceUri;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WcfClientBase{TContract}"/> class for subclasses that create the URI after construction.
        /// </summary>
        protected WcfClientBase()
        {
        }

        /// <summary>
        /// Gets or sets the endpoint URI.
        /// </summary>
        public Uri ServiceUri
        {
            get { return serviceUri; }
            set
            {
                lock (this.factoryLock)
                {
                    // A faulted factory reports Closed, so the URI can be replaced after a failure
                    // without calling Close first.
                    if (State == WcfClientState.Open || State == WcfClientState.Opening || State == WcfClientState.Closing) 
                    {
                        throw new InvalidOperationException("Service URI cannot be changed while service is open.");
                    }
                    serviceUri = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the hostname.
        /// </summary>
        public string ServiceUriHost
        {
            get { return serviceUri != null ? serviceUri.Host : null; }
            set
            {
                // ServiceUri must be set first, because UriBuilder throws on a null URI. Only the
                // host changes; scheme, port and path are kept.
                UriBuilder builder = new UriBuilder(this.serviceUri);
                builder.Host = value;
                serviceUri = builder.Uri;
            }
        }

        /// <summary>
        /// Gets the connection state.
        /// </summary>
        public WcfClientState State
        {
            get
            {
                lock (this.factoryLock)
                {
                    if (this.factory == null)
                    {
                        return WcfClientState.Closed;
                    }
                    switch (this.factory.State)
                    {
                        // Created, Closed and Faulted all count as not connected to callers.
                        case CommunicationState.Created:
                        case CommunicationState.Closed:
                        case CommunicationState.Faulted:
                            return WcfClientState.Closed;
                        case CommunicationState.Closing:
                            return WcfClientState.Closing;
                        case CommunicationState.Opening:
                            return WcfClientState.Opening;
                        case CommunicationState.Opened:
                            return WcfClientState.Open;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the remote contract interface.
        /// </summary>
        public TContract Remote { get; private set; }

        /// <summary>
        /// Opens the connection to the remote host and constructs the remote interface.
        /// </summary>
        public void Open()
        {
            // Address and binding are built before the lock is taken. A null ServiceUri throws
            // here and leaves any current factory untouched.
            var address = this.CreateAddress();

            var binding = this.CreateBinding();

            lock(this.factoryLock)
            {
                // An existing factory is aborted, not reused, so every Open picks up the current
                // URI and binding.
                if (this.factory != null)
                {
                    this.Close();
                }

                this.factory = this.CreateFactory(binding, address);

                // Remote keeps the channel from the last Open; Close does not clear it.
                this.Remote = this.factory.CreateChannel();
            }
        }


        /// <summary>
        /// Creates an endpoint address.
        /// </summary>
        /// <returns>Endpoint address.</returns>
        protected virtual EndpointAddress CreateAddress()
        {
            // Only net.tcp addresses carry an SPN identity; other schemes use the bare URI.
            if (this.serviceUri.Scheme == Uri.UriSchemeNetTcp)
            {
                return new EndpointAddress(this.ServiceUri, new SpnEndpointIdentity(""));
            }
            else
            {
                return new EndpointAddress(this.ServiceUri);
            }
        }

        /// <summary>
        /// Creates a WCF binding.
        /// </summary>
        /// <returns>The WCF binding.</returns>
        protected virtual Binding CreateBinding()
        {
            return WcfEndpointHelper.CreateBinding(this.ServiceUri.Scheme);
        }

        /// <summary>
        /// Closes the remote connection.
        /// </summary>
        public void Close()
        {
            lock(factoryLock)
            {
                if (this.factory == null)
                {
                    return;
                }
                try
                {
                    // Abort does not wait for pending calls and does not throw on a faulted
                    // factory, unlike Close.
                    factory.Abort();
                }
                finally
                {
                    // Runs in finally so State reads Closed even if Abort throws.
                    this.factory = null;
                }
            }
        }

        void IDisposable.Dispose()
        {
            this.Close();
        }
    }
}
