// Service reference of the ZenreRo QueuedDocumentRetrieve web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.QueuedDocumentRetrieve
{
    /// <summary>
    /// Sets the contract's XML namespace, which WCF uses for the action and message names; the
    /// types below share it.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public interface QueuedDocumentRetrievePortType
    {
        /// <summary>
        /// XmlSerializer format, with fault details deserialized the same way, so the Xml*
        /// attributes below shape every message.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        QueuedDocumentRetrieveResponse QueuedDocumentRetrieve(QueuedDocumentRetrieveRequest1 request);
    }

    public class QueuedDocumentRetrievePortTypeClient : ClientBase<QueuedDocumentRetrievePortType>, QueuedDocumentRetrievePortType
    {
        /// <summary>
        /// The binding and address come from the caller rather than from configuration; the channel
        /// opens on first use and the caller closes or aborts the client.
        /// </summary>
        public QueuedDocumentRetrievePortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public QueuedDocumentRetrieveResponse QueuedDocumentRetrieve(QueuedDocumentRetrieveRequest1 request)
        {
            return Channel.QueuedDocumentRetrieve(request);
        }

        /// <summary>
        /// Packs Request and the retrieve request into one message contract, sends it, and splits
        /// the reply: the result goes to the out parameter and the memberless Response is returned.
        /// </summary>
        public Response QueuedDocumentRetrieve(Request Request, QueuedDocumentRetrieveRequest QueuedDocumentRetrieveRequest, out QueuedDocumentRetrieveResult QueuedDocumentRetrieveResult)
        {
            QueuedDocumentRetrieveResponse response = Channel.QueuedDocumentRetrieve(new QueuedDocumentRetrieveRequest1 { Request = Request, QueuedDocumentRetrieveRequest = QueuedDocumentRetrieveRequest });
            QueuedDocumentRetrieveResult = response.QueuedDocumentRetrieveResult;
            return response.Response;
        }
    }

    /// <summary>
    /// Unwrapped: Request and then the retrieve request are written straight into the SOAP body in
    /// Order.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class QueuedDocumentRetrieveRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01", Order = 1)]
        public QueuedDocumentRetrieveRequest QueuedDocumentRetrieveRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class QueuedDocumentRetrieveResponse
    {
        /// <summary>
        /// The reply holds two unwrapped body parts, read in Order: the empty Response, then the
        /// result that carries the documents.
        /// </summary>
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01", Order = 0)]
        public Response Response;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01", Order = 1)]
        public QueuedDocumentRetrieveResult QueuedDocumentRetrieveResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class RequestAuthentication
    {
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class StatusType
    {
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    /// <summary>
    /// Declares no members, so any content of the Response element is skipped on reading.
    /// </summary>
    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class Response
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class JobIdType
    {
        public string XDN { get; set; }
        /// <summary>
        /// MRN is xs:integer text held as a string and must be parsed before numeric use.
        /// </summary>
        [XmlElement(DataType = "integer")]
        public string MRN { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class QueueIdType
    {
        public string XDN { get; set; }
        public string QueueName { get; set; }
        public string ItemID { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class QueuedDocumentRetrieveRequest
    {
        public string RemoteId { get; set; }
        /// <summary>
        /// uint maps to xs:unsignedInt, so negative values cannot be expressed.
        /// </summary>
        public uint GroupNo { get; set; }
        /// <summary>
        /// XmlSerializer writes GroupNo only while GroupNoSpecified is true. For example, GroupNo 3
        /// with GroupNoSpecified false sends no GroupNo element at all.
        /// </summary>
        [XmlIgnore]
        public bool GroupNoSpecified { get; set; }
        /// <summary>
        /// Each SegmentType is written as its own RetrieveRequestExtension element with no wrapper;
        /// a null array writes none.
        /// </summary>
        [XmlElement("RetrieveRequestExtension")]
        public SegmentType[] RetrieveRequestExtension { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class SegmentType
    {
        /// <summary>
        /// Each Property entry becomes a repeated Property child of its segment.
        /// </summary>
        [XmlElement("Property")]
        public SegmentTypeProperty[] Property { get; set; }
        /// <summary>
        /// name is an attribute of the segment element itself, so a segment named a with one
        /// property b whose value is c is a RetrieveRequestExtension with name a holding a Property
        /// with name b and text c.
        /// </summary>
        [XmlAttribute]
        public string name { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class SegmentTypeProperty
    {
        [XmlAttribute]
        public string name { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class QueuedDocumentRetrieveResult
    {
        public StatusType Status { get; set; }
        public JobIdType JobId { get; set; }
        public QueueIdType QueueId { get; set; }
        /// <summary>
        /// Each JobDocumentData element in the reply is read as one entry; one entry can hold
        /// several DocumentInfo items and one TransactionInfo.
        /// </summary>
        [XmlElement("JobDocumentData")]
        public QueuedDocumentRetrieveResultJobDocumentData[] JobDocumentData { get; set; }
        [XmlElement("RetrieveRequestExtension")]
        public SegmentType[] RetrieveRequestExtension { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class QueuedDocumentRetrieveResultJobDocumentData
    {
        [XmlElement("DocumentInfo")]
        public JobDocumentInfoType[] DocumentInfo { get; set; }
        public TransactionInfoType TransactionInfo { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class JobDocumentInfoType
    {
        public string DocType { get; set; }
        public EncodableStringType Filename { get; set; }
        /// <summary>
        /// FileData holds the document's content as text, together with its encoding format.
        /// </summary>
        public DocDataType FileData { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class EncodableStringType
    {
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class DocDataType
    {
        /// <summary>
        /// format is written as an attribute. Because the enum is not nullable, a missing attribute
        /// on reading leaves base64, the enum's zero value.
        /// </summary>
        [XmlAttribute]
        public DocEncodingFormat format { get; set; }
        /// <summary>
        /// The text is the encoded content as a string. With format base64,
        /// Convert.FromBase64String yields the file bytes, and text that is not valid base64 makes
        /// that call throw.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public enum DocEncodingFormat
    {
        /// <summary>
        /// This is the only member, so any other format value in a reply makes deserialization
        /// fail.
        /// </summary>
        base64
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRetrieve/2011/01")]
    public class TransactionInfoType
    {
        public string Mode { get; set; }
        public int PageCount { get; set; }
        /// <summary>
        /// When a reply is read, XmlSerializer sets PageCountSpecified only if a PageCount element
        /// was present; false means PageCount is just the default 0. ConnectTime and BaudRate work
        /// the same way.
        /// </summary>
        [XmlIgnore]
        public bool PageCountSpecified { get; set; }
        /// <summary>
        /// CallDate has no Specified flag, so it is always written. On reading, a missing element
        /// leaves DateTime.MinValue, and text that is not a valid xs:dateTime makes the reply fail
        /// to deserialize.
        /// </summary>
        public DateTime CallDate { get; set; }
        public int ConnectTime { get; set; }
        [XmlIgnore]
        public bool ConnectTimeSpecified { get; set; }
        public int BaudRate { get; set; }
        [XmlIgnore]
        public bool BaudRateSpecified { get; set; }
        public string TSID { get; set; }
        public string ANI { get; set; }
        public string DNIS { get; set; }
    }
}
