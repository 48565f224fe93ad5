// Service reference of the ZenreRo ProfileRead web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.ProfileRead
{
    /// <summary>
    /// XmlSerializer matches elements by name and namespace. Any element whose namespace differs
    /// from the one here and on the XmlType attributes below is silently skipped, and its member
    /// stays null.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public interface ProfileReadPortType
    {
        /// <summary>
        /// XmlSerializerFormat makes the body follow the Xml* attributes in this file rather than
        /// data-contract rules. SupportFaults sends declared fault details through XmlSerializer
        /// too.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        ProfileReadResponse ProfileRead(ProfileReadRequest1 request);
    }

    public class ProfileReadPortTypeClient : ClientBase<ProfileReadPortType>, ProfileReadPortType
    {
        public ProfileReadPortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// A communication failure leaves the channel faulted, and this client cannot be used for
        /// further calls.
        /// </summary>
        public ProfileReadResponse ProfileRead(ProfileReadRequest1 request)
        {
            return Channel.ProfileRead(request);
        }
    }

    /// <summary>
    /// IsWrapped = false puts Request and ProfileReadRequest directly in the SOAP body, in Order,
    /// with no operation wrapper element.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class ProfileReadRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01", Order = 1)]
        public ProfileReadRequest ProfileReadRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class ProfileReadResponse
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01", Order = 0)]
        public ProfileReadResult ProfileReadResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public class RequestAuthentication
    {
        /// <summary>
        /// Only XDDSAuthType is mapped for this object member. Assigning any other type makes
        /// serialization throw.
        /// </summary>
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public class StatusType
    {
        /// <summary>
        /// The schema type is an unbounded integer, so it is kept as text and never overflows here.
        /// Callers must parse it.
        /// </summary>
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public enum ProfileLevelType
    {
        /// <summary>
        /// The member name is written as the XML value, so it must stay exactly "user".
        /// </summary>
        user
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public class ProfileEntityNameType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public class ProfileReadRequest
    {
        public ProfileLevelType ProfileLevel { get; set; }
        [XmlElement("ProfileEntityName", typeof(ProfileEntityNameType))]
        public object Item { get; set; }
        /// <summary>
        /// A non-nullable bool is always sent, as false when not set.
        /// </summary>
        public bool ReturnFieldInfo { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public class ProfileReadResult
    {
        public StatusType Status { get; set; }
        /// <summary>
        /// Items arrive as repeated ProfileItem elements with no wrapper. If none are sent, the
        /// array is null, not empty.
        /// </summary>
        [XmlElement("ProfileItem")]
        public ProfileItemType[] ProfileItem { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileRead/2011/01")]
    public class ProfileItemType
    {
        public string ProfileItemName { get; set; }
        public string ProfileItemValue { get; set; }
    }
}
