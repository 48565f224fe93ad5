// Stands in for Microsoft.ServiceBus.NetTcpRelayBinding and its security settings (WindowsAzure.ServiceBus package),
// which 014 uses for receivers reached over an Azure Service Bus relay (sb:// addresses). Only the members 014 calls.
// The relay service can't be reached from here: opening a channel over this binding reports that.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Microsoft.ServiceBus
{
    public enum EndToEndSecurityMode { None, Transport, Message, TransportWithMessageCredential }

    public enum RelayClientAuthenticationType { RelayAccessToken, None }

    public sealed class NetTcpRelaySecurity
    {
        public EndToEndSecurityMode Mode { get; set; }
        public RelayClientAuthenticationType RelayClientAuthenticationType { get; set; }
        public MessageSecurityOverRelayConnection Message { get; } = new MessageSecurityOverRelayConnection();
    }

    public sealed class MessageSecurityOverRelayConnection
    {
        public MessageCredentialType ClientCredentialType { get; set; }
    }

    public class NetTcpRelayBinding : Binding
    {
        public NetTcpRelaySecurity Security { get; } = new NetTcpRelaySecurity();

        public override string Scheme => "sb";

        public override BindingElementCollection CreateBindingElements()
        {
            throw new PlatformNotSupportedException("The Azure Service Bus relay is not available on this machine.");
        }
    }
}
