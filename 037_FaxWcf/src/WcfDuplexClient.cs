using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Fax.Wcf
{
    /// <summary>
    /// Provides the client side of a duplex WCF channel in WCF, which supports callbacks.
    /// </summary>
    /// <typeparam name="TContract">The contract interface.</typeparam>
    /// <typeparam name="TCallbackContract">Callback implementation.</typeparam>
    public class WcfDuplexClient<TContract, TCallbackContract> : WcfClient<TContract> 
        where TCallbackContract : class
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WcfDuplexClient{TContract,TCallbackContract}"/> class.
        /// </summary>
        /// <param name="scheme">Service URI schema (e.g. "net.tcp" or "http").</param>
        /// <param name="host">Service hostname.</param>
        /// <param name="port">Service URI port.</param>
        /// <param name="path">Optional service URI path.</param>
        public WcfDuplexClient(string scheme, string host, int port, string path = null) 
            : base(scheme, host, port, path)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WcfDuplexClient{TContract,TCallbackContract}"/> class.
        /// </summary>
        /// <param name="hostUri">Base address of the WelleTec service.</param>
        public WcfDuplexClient(Uri hostUri) 
            : base(hostUri)
        {
        }

        /// <summary>
        /// Gets or sets the callback interface implementation.
        /// </summary>
        /// <remarks>
        /// The callback must be set before the channel is opened.
        /// </remarks>
        public TCallbackContract CallbackImplementation { get; set; }

        /// <summary>
        /// Creates a <see cref="DuplexChannelFactory{TChannel}"/> with the defined callback instance.
        /// </summary>
        /// <param name="binding">The WCF binding to use.</param>
        /// <param name="address">The WCF endpoint address.</param>
        /// <returns>Channel factor.</returns>
        protected override ChannelFactory<TContract> CreateFactory(Binding binding, EndpointAddress address)
        {
            // Checked on every Open, so the callback can be swapped between connections. A value
            // set after Open only takes effect at the next Open.
            if (this.CallbackImplementation == null)
            {
                throw new InvalidOperationException("CallbackImplementation must be set before channel is opened.");
            }

            // The callback object is wrapped in a fresh InstanceContext per factory. All incoming
            // callbacks on this connection are dispatched to that one object.
            return new DuplexChannelFactory<TContract>(new InstanceContext(CallbackImplementation), binding, address);
        }
    }
}
