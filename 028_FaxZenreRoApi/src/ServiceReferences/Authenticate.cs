// Service reference of the ZenreRo Authenticate web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.Authenticate
{
    /// <summary>
    /// Each service file declares its own Request, UIDType and related types because XmlType ties
    /// each type to one XML namespace. A type from another service's file would serialize under
    /// that other namespace.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/Authenticate/2011/01")]
    public interface AuthenticatePortType
    {
        /// <summary>
        /// SupportFaults = true makes the XmlSerializer handle fault details as well as the request
        /// and response bodies.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        AuthenticateResponse Authenticate(AuthenticateRequest1 request);
    }

    public class AuthenticatePortTypeClient : ClientBase<AuthenticatePortType>, AuthenticatePortType
    {
        /// <summary>
        /// The caller supplies the binding and endpoint, so the proxy needs no client section in
        /// the application configuration.
        /// </summary>
        public AuthenticatePortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public AuthenticateResponse Authenticate(AuthenticateRequest1 request)
        {
            // ClientBase creates Channel on first use. A fault or transport error from the service
            // surfaces here as an exception.
            return Channel.Authenticate(request);
        }
    }

    /// <summary>
    /// IsWrapped = false writes Request and AuthenticateRequest straight into the message body as
    /// sibling elements, in the Order given, with no wrapper element around them.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class AuthenticateRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/Authenticate/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/Authenticate/2011/01", Order = 1)]
        public AuthenticateRequest AuthenticateRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class AuthenticateResponse
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/Authenticate/2011/01", Order = 0)]
        public AuthenticateResult AuthenticateResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/Authenticate/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/Authenticate/2011/01")]
    public class RequestAuthentication
    {
        /// <summary>
        /// The object is written as an XDDSAuth element when it holds an XDDSAuthType. The
        /// serializer rejects any other type assigned here.
        /// </summary>
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/Authenticate/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/Authenticate/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        /// <summary>
        /// Value becomes the element's text and aliasType becomes an attribute on that same
        /// element.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/Authenticate/2011/01")]
    public class StatusType
    {
        /// <summary>
        /// Typed xs:integer in the schema but held as a string, so no conversion to a .NET number
        /// takes place.
        /// </summary>
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    /// <summary>
    /// Has no members, so when set it serializes as an empty element.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/Authenticate/2011/01")]
    public class AuthenticateRequest
    {
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/Authenticate/2011/01")]
    public class AuthenticateResult
    {
        public StatusType Status { get; set; }
    }
}
