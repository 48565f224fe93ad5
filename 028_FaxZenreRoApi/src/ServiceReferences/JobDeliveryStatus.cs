// Service reference of the ZenreRo JobDeliveryStatus web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.JobDeliveryStatus
{
    /// <summary>
    /// Uses the same proxy pattern as the other service references, here for asking the delivery
    /// status of jobs.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public interface JobDeliveryStatusPortType
    {
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        JobDeliveryStatusResponse JobDeliveryStatus(JobDeliveryStatusRequest1 request);
    }

    public class JobDeliveryStatusPortTypeClient : ClientBase<JobDeliveryStatusPortType>, JobDeliveryStatusPortType
    {
        public JobDeliveryStatusPortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public JobDeliveryStatusResponse JobDeliveryStatus(JobDeliveryStatusRequest1 request)
        {
            // Blocks until the service answers. Faults and transport errors surface from Channel
            // as exceptions.
            return Channel.JobDeliveryStatus(request);
        }
    }

    [MessageContract(IsWrapped = false)]
    public class JobDeliveryStatusRequest1
    {
        /// <summary>
        /// With the contract unwrapped, Request and JobDeliveryStatusRequest are written as sibling
        /// body elements in Order 0 then 1.
        /// </summary>
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01", Order = 1)]
        public JobDeliveryStatusRequest JobDeliveryStatusRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class JobDeliveryStatusResponse
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01", Order = 0)]
        public JobDeliveryStatusResult JobDeliveryStatusResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class RequestAuthentication
    {
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class JobDeliveryStatusRequest
    {
        /// <summary>
        /// Each array entry is written as its own JobId element directly inside
        /// JobDeliveryStatusRequest, with no container element, so one call can ask about several
        /// jobs.
        /// </summary>
        [XmlElement("JobId")]
        public JobIdType[] JobId { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class JobDeliveryStatusResult
    {
        public StatusType Status { get; set; }
        /// <summary>
        /// Read the same way: each JobDeliveryStatus element becomes one array entry, next to the
        /// overall Status.
        /// </summary>
        [XmlElement("JobDeliveryStatus")]
        public JobDeliveryStatusType[] JobDeliveryStatus { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class StatusTypeError
    {
        public string ErrorMessage { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class EncodableStringType
    {
        /// <summary>
        /// The element's whole text goes into Value. Attributes on the element are not mapped to
        /// any member.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class DeliveryDetailType
    {
        public string Destination { get; set; }
        public StateType State { get; set; }
        /// <summary>
        /// FirstAttemptTime and LastAttemptTime are non-nullable, so an absent element leaves
        /// DateTime.MinValue. Text that is not a valid xs:dateTime fails the whole response.
        /// </summary>
        public DateTime FirstAttemptTime { get; set; }
        public DateTime LastAttemptTime { get; set; }
        /// <summary>
        /// Attempts, BaudRate and DocumentPageCount read as 0 when their element is missing.
        /// </summary>
        public int Attempts { get; set; }
        /// <summary>
        /// DeliveryUnits and CumulativeUnits share one type: a count as element text, with its unit
        /// named in an attribute. For example, a unit attribute of seconds with text 42 reads as
        /// unit = seconds and Value = 42.
        /// </summary>
        public DeliveryDetailTypeDeliveryUnits DeliveryUnits { get; set; }
        public DeliveryDetailTypeDeliveryUnits CumulativeUnits { get; set; }
        public int BaudRate { get; set; }
        public int DocumentPageCount { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class StateType
    {
        /// <summary>
        /// code and gammacode are int attributes. A missing one reads as 0, and a non-numeric one
        /// fails deserialization.
        /// </summary>
        [XmlAttribute]
        public int code { get; set; }
        [XmlAttribute]
        public int gammacode { get; set; }
        /// <summary>
        /// The state's text, read alongside its two numeric codes.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class DeliveryDetailTypeDeliveryUnits
    {
        /// <summary>
        /// DeliveryUnitType has a single member, so a response naming any unit other than seconds
        /// makes the XmlSerializer throw while reading it.
        /// </summary>
        [XmlAttribute]
        public DeliveryUnitType unit { get; set; }
        /// <summary>
        /// Holds the count of units as an int. Non-numeric text fails deserialization.
        /// </summary>
        [XmlText]
        public int Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public enum DeliveryUnitType
    {
        seconds
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public enum FaxModeType
    {
        /// <summary>
        /// With no XmlEnum attributes, the member names are the XML values themselves. FAX_STANDARD
        /// and FAX_FINE must therefore match the service's spelling exactly.
        /// </summary>
        FAX_STANDARD,
        FAX_FINE
    }

    // The kind of a delivery group (DeliveryGroupType.type, always written): fax, the one kind of destination
    // the client submits.
    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public enum DGroupType
    {
        fax
    }

    // Schema types that only JobDataType names; no call uses them.
    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class ListIdType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public class ExtDataTypeExtSegment
    {
    }

    // Enums of optional JobDataType and AttachmentInfoType parts: the serializer needs members, no call uses their
    // values (members written from the type names).
    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public enum AttachmentFlagsType
    {
        none
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public enum SecurityType
    {
        none
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public enum JobGroupStatusTypeType
    {
        /// <summary>
        /// Only pending and complete can be read. Any other group status text in a response fails
        /// deserialization, because member names are the XML values.
        /// </summary>
        pending,
        complete
    }
}
