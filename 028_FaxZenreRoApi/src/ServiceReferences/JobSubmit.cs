// Service reference of the ZenreRo JobSubmit web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.JobSubmit
{
    /// <summary>
    /// This namespace's types are separate from the same-named types of the other services.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public interface JobSubmitPortType
    {
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        JobSubmitResponse JobSubmit(JobSubmitRequest1 request);
    }

    public class JobSubmitPortTypeClient : ClientBase<JobSubmitPortType>, JobSubmitPortType
    {
        public JobSubmitPortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public JobSubmitResponse JobSubmit(JobSubmitRequest1 request)
        {
            // Exceptions from the channel reach the caller unchanged. After a fault the client
            // cannot be reused.
            return Channel.JobSubmit(request);
        }
    }

    /// <summary>
    /// Request and JobSubmitRequest sit directly in the body in this order, with no wrapper
    /// element.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class JobSubmitRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01", Order = 1)]
        public JobSubmitRequest JobSubmitRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class JobSubmitResponse
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01", Order = 0)]
        public JobSubmitResult JobSubmitResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class Request
    {
        /// <summary>
        /// A null string property is left out of the XML rather than sent empty.
        /// </summary>
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class RequestAuthentication
    {
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class StatusType
    {
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
        /// <summary>
        /// XmlArrayItem wraps the entries in one ErrorList element, each entry an Error child.
        /// IsNullable = false skips null entries instead of writing them as nil.
        /// </summary>
        [XmlArrayItem("Error", IsNullable = false)]
        public StatusTypeError[] ErrorList { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class StatusTypeError
    {
        public string ErrorMessage { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class JobIdType
    {
        public string XDN { get; set; }
        [XmlElement(DataType = "integer")]
        public string MRN { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class JobSubmitRequest
    {
        /// <summary>
        /// DocumentSet is a wrapper element with one Document child per entry. This differs from
        /// Message, whose entries sit directly in the request.
        /// </summary>
        [XmlArrayItem("Document", IsNullable = false)]
        public DocumentType[] DocumentSet { get; set; }
        /// <summary>
        /// One Message element per entry, with no enclosing list element.
        /// </summary>
        [XmlElement("Message")]
        public MessageType[] Message { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class MessageType
    {
        [XmlAttribute]
        public string MessageId { get; set; }
        public JobOptionsType JobOptions { get; set; }
        /// <summary>
        /// Destinations is typed object[], but only FaxType entries are accepted. Each is written
        /// as a Fax child of one Destinations element, and any other type throws.
        /// </summary>
        [XmlArrayItem("Fax", typeof(FaxType), IsNullable = false)]
        public object[] Destinations { get; set; }
        public ContentsType Contents { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class JobOptionsType
    {
        public EncodableStringType BillingCode { get; set; }
        public EncodableStringType CustomerReference { get; set; }
        public FaxOptionsType FaxOptions { get; set; }
        public JobExtensionsType JobExtensions { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class FaxType
    {
        public string Phone { get; set; }
        /// <summary>
        /// InsertList is a wrapper element holding one Insert child per entry.
        /// </summary>
        [XmlArrayItem("Insert", IsNullable = false)]
        public InsertListTypeInsert[] InsertList { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class InsertListTypeInsert
    {
        /// <summary>
        /// number is a plain string attribute, so nothing here checks its range or format.
        /// </summary>
        [XmlAttribute]
        public string number { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class ContentsType
    {
        /// <summary>
        /// One Part element per entry directly inside Contents.
        /// </summary>
        [XmlElement("Part")]
        public ContentPartType[] Part { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class ContentPartType
    {
        /// <summary>
        /// Only a DocumentType may be set. It is written as a Document element, and any other type
        /// throws.
        /// </summary>
        [XmlElement("Document", typeof(DocumentType))]
        public object Item { get; set; }
        /// <summary>
        /// Treatment is written only when TreatmentSpecified is true. On read, false means the
        /// attribute was absent and Treatment holds body, its first member.
        /// </summary>
        [XmlAttribute]
        public TreatmentType Treatment { get; set; }
        [XmlIgnore]
        public bool TreatmentSpecified { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum TreatmentType
    {
        body,
        attachment
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class DocumentType
    {
        public string DocType { get; set; }
        public EncodableStringType Filename { get; set; }
        /// <summary>
        /// With a single choice member, ItemElementName defaults to DocData. The serializer still
        /// needs the identifier member for the choice to be valid.
        /// </summary>
        [XmlElement("DocData", typeof(DocDataType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum ItemChoiceType
    {
        DocData
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class DocDataType
    {
        /// <summary>
        /// format is a plain enum, so it is always written. It defaults to base64, the first
        /// member.
        /// </summary>
        [XmlAttribute]
        public DocEncodingFormat format { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum DocEncodingFormat
    {
        /// <summary>
        /// This enum also allows text, which the JobDocumentTransmit enum of the same name does
        /// not.
        /// </summary>
        base64,
        text
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class EncodableStringType
    {
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class SegmentType
    {
        /// <summary>
        /// One Property element per entry. The name attribute identifies each property.
        /// </summary>
        [XmlElement("Property")]
        public SegmentTypeProperty[] Property { get; set; }
        [XmlAttribute]
        public string name { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class SegmentTypeProperty
    {
        [XmlAttribute]
        public string name { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum YesNo
    {
        /// <summary>
        /// Member names are the wire values Y and N, so they must not be renamed.
        /// </summary>
        Y,
        N
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum FaxModeType
    {
        FAX_STANDARD,
        FAX_FINE
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class JobSubmitResult
    {
        /// <summary>
        /// Status here covers the whole request. Each MessageResult has its own Status, which has
        /// to be checked separately.
        /// </summary>
        public StatusType Status { get; set; }
        [XmlElement("MessageResult")]
        public MessageResultType[] MessageResult { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class MessageResultType
    {
        /// <summary>
        /// JobId is the handle the other services take, as a JobIdType of their own namespace with
        /// the same XDN and MRN fields.
        /// </summary>
        public JobIdType JobId { get; set; }
        public StatusType Status { get; set; }
    }

    // Schema types that only the option classes of this namespace name (report, voice, SMS, e-mail, scheduling
    // and de-duplication options); no call uses them.
    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class DeliveryItemGenericType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class FodType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class InternetType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class ListType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class MboxType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class SmQueryType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class SmsType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class TableType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class TelexType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class VoiceType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class FieldMappingTypeMap
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public class ScheduleType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum AllReportTypeEnum
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum FriendReportTypeEnum
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum DTMFKey
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum VoiceDeliveryMethodType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum BlackoutAddressType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum DeDupOptionType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum HTMLOpenTrackingType
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum WeekDayType
    {
    }

    // Enums of FaxOptionsType's optional parts: the serializer needs members, no call uses their values (members
    // written from the type names).
    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum PageOrientationType
    {
        portrait,
        landscape
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum PilotlineStyleType
    {
        standard
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobSubmit/2011/01")]
    public enum FaxBannerFxPlacementType
    {
        top,
        bottom
    }
}
