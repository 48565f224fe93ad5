// Service reference of the ZenreRo ProfileUpdate web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.ProfileUpdate
{
    /// <summary>
    /// Sets the XML namespace of the contract, which WCF uses to build the operation's action and
    /// the names of its message elements. Every message and data type below carries the same
    /// namespace, so a change has to be made in all of them together.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public interface ProfileUpdatePortType
    {
        /// <summary>
        /// With XmlSerializerFormat, WCF writes and reads these messages with XmlSerializer, so the
        /// Xml* attributes on the types below decide the wire format. SupportFaults makes SOAP
        /// fault details go through the same serializer.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        ProfileUpdateResponse ProfileUpdate(ProfileUpdateRequest1 request);
    }

    public class ProfileUpdatePortTypeClient : ClientBase<ProfileUpdatePortType>, ProfileUpdatePortType
    {
        /// <summary>
        /// The binding and address come from the caller, so no configuration section is read.
        /// ClientBase creates the channel on first use, and the caller owns the client, closing or
        /// aborting it when done.
        /// </summary>
        public ProfileUpdatePortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public ProfileUpdateResponse ProfileUpdate(ProfileUpdateRequest1 request)
        {
            // Hands the message contract to the channel unchanged; faults and transport errors
            // reach the caller as exceptions thrown from this call.
            return Channel.ProfileUpdate(request);
        }
    }

    /// <summary>
    /// Unwrapped, so Request and then ProfileUpdateRequest are written straight into the SOAP body
    /// in the Order given, with no element around them.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class ProfileUpdateRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01", Order = 1)]
        public ProfileUpdateRequest ProfileUpdateRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class ProfileUpdateResponse
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01", Order = 0)]
        public ProfileUpdateResult ProfileUpdateResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class RequestAuthentication
    {
        /// <summary>
        /// The object property is a schema choice with a single branch. Assigning an XDDSAuthType
        /// writes an XDDSAuth element, while any other type makes XmlSerializer throw when it
        /// writes the request.
        /// </summary>
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class UIDType
    {
        /// <summary>
        /// aliasType becomes an attribute and Value the element text, so aliasType A with Value 7
        /// gives a RequesterID element whose attribute is A and whose text is 7.
        /// </summary>
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class StatusType
    {
        /// <summary>
        /// XmlSerializer maps xs:integer, which has no size limit, onto string, so StatusCode has
        /// to be parsed before it is compared as a number.
        /// </summary>
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public enum ProfileLevelType
    {
        /// <summary>
        /// This is the only member and the enum's zero value, so a new ProfileUpdateSpecType sends
        /// the text user even if ProfileLevel is never set.
        /// </summary>
        user
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class ProfileEntityNameType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class ProfileUpdateRequest
    {
        /// <summary>
        /// XmlElement on the array writes each item as a ProfileUpdateItem sibling element with no
        /// wrapping element; a null array writes no items.
        /// </summary>
        [XmlElement("ProfileUpdateItem")]
        public ProfileUpdateSpecType[] ProfileUpdateItem { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class ProfileUpdateSpecType
    {
        public ProfileLevelType ProfileLevel { get; set; }
        /// <summary>
        /// A single-branch choice again: only a ProfileEntityNameType can be assigned, and it is
        /// written as a ProfileEntityName element.
        /// </summary>
        [XmlElement("ProfileEntityName", typeof(ProfileEntityNameType))]
        public object Item { get; set; }
        public string ProfileItemName { get; set; }
        public string NewItemValue { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class ProfileUpdateResult
    {
        public StatusType Status { get; set; }
        /// <summary>
        /// Each ProfileItemUpdateResult element in the reply is read as one entry of this array.
        /// </summary>
        [XmlElement("ProfileItemUpdateResult")]
        public ProfileItemUpdateResultType[] ProfileItemUpdateResult { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class ProfileItemUpdateResultType
    {
        public RecStatusType RecStatus { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/ProfileUpdate/2011/01")]
    public class RecStatusType
    {
        /// <summary>
        /// code is read from an attribute as an int. Attribute text that is not an integer makes
        /// the whole reply fail to deserialize, and a missing attribute leaves 0.
        /// </summary>
        [XmlAttribute]
        public int code { get; set; }
        [XmlText]
        public string Value { get; set; }
    }
}
