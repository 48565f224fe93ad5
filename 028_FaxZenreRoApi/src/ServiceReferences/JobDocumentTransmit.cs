// Service reference of the ZenreRo JobDocumentTransmit web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.JobDocumentTransmit
{
    /// <summary>
    /// This is its own namespace. Same-named types here and in the other service namespaces
    /// (Request, UIDType) are distinct and cannot be passed across.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public interface JobDocumentTransmitPortType
    {
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        JobDocumentTransmitResponse JobDocumentTransmit(JobDocumentTransmitRequest1 request);
    }

    public class JobDocumentTransmitPortTypeClient : ClientBase<JobDocumentTransmitPortType>, JobDocumentTransmitPortType
    {
        public JobDocumentTransmitPortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public JobDocumentTransmitResponse JobDocumentTransmit(JobDocumentTransmitRequest1 request)
        {
            // Exceptions from the channel reach the caller unchanged. After a fault the client
            // cannot be reused.
            return Channel.JobDocumentTransmit(request);
        }
    }

    /// <summary>
    /// The body holds Request then JobDocumentTransmitRequest as direct siblings, with no wrapper
    /// element.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class JobDocumentTransmitRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01", Order = 1)]
        public JobDocumentTransmitRequest JobDocumentTransmitRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class JobDocumentTransmitResponse
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01", Order = 0)]
        public JobDocumentTransmitResult JobDocumentTransmitResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class RequestAuthentication
    {
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class StatusType
    {
        /// <summary>
        /// xs:integer is unbounded, so the value stays a string rather than a fixed-size number.
        /// Whoever parses it must allow for values beyond long.
        /// </summary>
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class JobIdType
    {
        public string XDN { get; set; }
        /// <summary>
        /// MRN is kept as a string for the same reason as StatusCode.
        /// </summary>
        [XmlElement(DataType = "integer")]
        public string MRN { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class JobDocumentTransmitRequest
    {
        /// <summary>
        /// One JobDocument element per entry, with no enclosing list element.
        /// </summary>
        [XmlElement("JobDocument")]
        public JobDocumentTransmitRequestJobDocument[] JobDocument { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class JobDocumentTransmitRequestJobDocument
    {
        public JobIdType JobId { get; set; }
        public string JobDocumentType { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class JobDocumentTransmitResult
    {
        public StatusType Status { get; set; }
        [XmlElement("JobDocuments")]
        public JobDocumentTransmitResultJobDocuments[] JobDocuments { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class JobDocumentTransmitResultJobDocuments
    {
        /// <summary>
        /// Each JobDocuments entry carries its own RecStatus, apart from the top-level Status.
        /// </summary>
        public RecStatusType RecStatus { get; set; }
        [XmlElement("JobDocumentData")]
        public JobDocumentTransmitResultJobDocumentsJobDocumentData[] JobDocumentData { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class JobDocumentTransmitResultJobDocumentsJobDocumentData
    {
        /// <summary>
        /// DocumentInfo repeats once per entry directly inside JobDocumentData.
        /// </summary>
        [XmlElement("DocumentInfo")]
        public JobDocumentInfoType[] DocumentInfo { get; set; }
        public TransactionInfoType TransactionInfo { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class JobDocumentInfoType
    {
        public string DocType { get; set; }
        public string Filename { get; set; }
        public DocDataType FileData { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class DocDataType
    {
        /// <summary>
        /// Only base64 parses here. Any other format value in a response makes deserialization
        /// throw.
        /// </summary>
        [XmlAttribute]
        public DocEncodingFormat format { get; set; }
        /// <summary>
        /// Base64 text carries 3 bytes in every 4 characters, so a 300-byte file arrives as 400
        /// characters.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public enum DocEncodingFormat
    {
        base64
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class TransactionInfoType
    {
        public string Mode { get; set; }
        public int PageCount { get; set; }
        /// <summary>
        /// On read, a false PageCountSpecified means the element was absent and PageCount's 0
        /// carries no meaning. On write, PageCount is left out unless this flag is true.
        /// </summary>
        [XmlIgnore]
        public bool PageCountSpecified { get; set; }
        /// <summary>
        /// CallDate has no Specified flag, so an absent element reads as DateTime.MinValue.
        /// </summary>
        public DateTime CallDate { get; set; }
        public int ConnectTime { get; set; }
        /// <summary>
        /// ConnectTime follows the same rule as PageCountSpecified.
        /// </summary>
        [XmlIgnore]
        public bool ConnectTimeSpecified { get; set; }
        public int BaudRate { get; set; }
        /// <summary>
        /// BaudRate follows the same rule as PageCountSpecified.
        /// </summary>
        [XmlIgnore]
        public bool BaudRateSpecified { get; set; }
        public string ANI { get; set; }
        public string DNIS { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobDocumentTransmit/2011/01")]
    public class RecStatusType
    {
        /// <summary>
        /// code is a plain int, so an absent attribute reads as 0.
        /// </summary>
        [XmlAttribute]
        public int code { get; set; }
        [XmlText]
        public string Value { get; set; }
    }
}
