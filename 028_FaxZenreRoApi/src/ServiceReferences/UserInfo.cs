// Service reference of the ZenreRo UserInfo web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.UserInfo
{
    /// <summary>
    /// Sets the contract's XML namespace, shared by every message and data type below.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public interface UserInfoPortType
    {
        /// <summary>
        /// XmlSerializer format, so the Xml* attributes define the messages, with fault details
        /// included through SupportFaults.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        UserInfoResponse UserInfo(UserInfoRequest1 request);
    }

    public class UserInfoPortTypeClient : ClientBase<UserInfoPortType>, UserInfoPortType
    {
        /// <summary>
        /// The binding and address are supplied in code. The channel is created on first use, and
        /// the caller owns the client and its closing.
        /// </summary>
        public UserInfoPortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public UserInfoResponse UserInfo(UserInfoRequest1 request)
        {
            return Channel.UserInfo(request);
        }
    }

    /// <summary>
    /// Unwrapped: Request and then UserInfoRequest are placed directly in the SOAP body in Order.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class UserInfoRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/UserInfo/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/UserInfo/2011/01", Order = 1)]
        public UserInfoRequest UserInfoRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class UserInfoResponse
    {
        /// <summary>
        /// The reply body holds this single part; UserInfoResult stays null if the element is
        /// absent.
        /// </summary>
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/UserInfo/2011/01", Order = 0)]
        public UserInfoResult UserInfoResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class RequestAuthentication
    {
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class StatusType
    {
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class UserInfoRequest
    {
        public UserAliasType UserAlias { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class UserAliasType
    {
        /// <summary>
        /// A single-branch choice: only an IDAliasType can be assigned, and it is written as an
        /// IDAlias element; another type makes serialization throw.
        /// </summary>
        [XmlElement("IDAlias", typeof(IDAliasType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class IDAliasType
    {
        /// <summary>
        /// The attribute name is spelled aliastype, with a lowercase t, unlike aliasType in
        /// UIDType. XML names are case-sensitive, so the two spellings are different attributes and
        /// neither can be changed alone.
        /// </summary>
        [XmlAttribute]
        public string aliastype { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class UserInfoResult
    {
        public StatusType Status { get; set; }
        /// <summary>
        /// The parent entity ID arrives as element text and is read into EntityIdType.Value.
        /// </summary>
        public EntityIdType ParentEntityId { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/UserInfo/2011/01")]
    public class EntityIdType
    {
        /// <summary>
        /// The text is read as xs:long, so text that is not a whole number within the range of long
        /// makes the reply fail to deserialize.
        /// </summary>
        [XmlText]
        public long Value { get; set; }
    }
}
