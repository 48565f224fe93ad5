using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Fax.Wcf
{
    /// <summary>
    /// Provides access to a remote WelleTec service.
    /// </summary>
    /// <typeparam name="TContract">The contract interface.</typeparam>
    public class WcfClient<TContract> : WcfClientBase<TContract> 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WcfClient{TContract}"/> class.
        /// </summary>
        /// <param name="scheme">Service URI scheme (e.g. "net.tcp" or "http").</param>
        /// <param name="host">Service hostname.</param>
        /// <param name="port">Service port.</param>
        /// <param name="path">Optional service URI path.</param>
        public WcfClient(string scheme, string host, int port, string path = null)
            : base(scheme, host, port, path)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WcfClient{TContract}"/> class.
        /// </summary>
        /// <param name="hostUri">Base address of the WelleTec service.</param>
        public WcfClient(Uri hostUri)
            : base(hostUri)
        {
        }

        /// <summary>
        /// Creates a <see cref="ChannelFactory{TContract}"/> for the next connection.
        /// </summary>
        /// <param name="binding">Communcation channel bindings.</param>
        /// <param name="address">Endpoint address.</param>
        /// <returns>Channel factory.</returns>
        protected override ChannelFactory<TContract> CreateFactory(Binding binding, EndpointAddress address)
        {
            // Builds a plain factory with no callback instance. Contracts that declare a callback
            // contract need the duplex subclass instead. A new factory is created on every Open,
            // since the base class aborts and drops the previous one.
            return new ChannelFactory<TContract>(binding, address);
        }
    }
}
