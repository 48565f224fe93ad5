// Service reference of the ZenreRo JobCancel web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.JobCancel
{
    /// <summary>
    /// Follows the same proxy and message layout as the Authenticate reference, but under this
    /// service's namespace. Only the request and result bodies differ.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public interface JobCancelPortType
    {
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        JobCancelResponse JobCancel(JobCancelRequest1 request);
    }

    public class JobCancelPortTypeClient : ClientBase<JobCancelPortType>, JobCancelPortType
    {
        public JobCancelPortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Blocks until the service answers. Faults and transport errors come back from Channel as
        /// exceptions.
        /// </summary>
        public JobCancelResponse JobCancel(JobCancelRequest1 request)
        {
            return Channel.JobCancel(request);
        }
    }

    /// <summary>
    /// Request carries the receiver key, authentication and input channel. JobCancelRequest follows
    /// it as a second body element, with no wrapper around the two.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class JobCancelRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobCancel/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobCancel/2011/01", Order = 1)]
        public JobCancelRequest JobCancelRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class JobCancelResponse
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobCancel/2011/01", Order = 0)]
        public JobCancelResult JobCancelResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class RequestAuthentication
    {
        /// <summary>
        /// As in Authenticate, only an XDDSAuthType can be serialized through this object-typed
        /// property, as an XDDSAuth element.
        /// </summary>
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class StatusType
    {
        /// <summary>
        /// The status code is an xs:integer kept as a string, so its digits reach the caller
        /// unconverted.
        /// </summary>
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class JobIdType
    {
        /// <summary>
        /// JobIdType carries both XDN and MRN. MRN is an xs:integer held as a string, so no .NET
        /// numeric range limits it here.
        /// </summary>
        public string XDN { get; set; }
        [XmlElement(DataType = "integer")]
        public string MRN { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class JobCancelRequest
    {
        /// <summary>
        /// XmlElement on an array writes one CancelItem element per entry directly inside
        /// JobCancelRequest, with no container element. This lets a single call name several jobs.
        /// </summary>
        [XmlElement("CancelItem")]
        public JobCancelItemType[] CancelItem { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class JobCancelItemType
    {
        public JobIdType JobId { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class JobCancelResult
    {
        /// <summary>
        /// Status is the outcome of the call as a whole, kept apart from the per-job
        /// JobCancelStatus entries.
        /// </summary>
        public StatusType Status { get; set; }
        /// <summary>
        /// Read the same way: each JobCancelStatus element in the result becomes one array entry.
        /// </summary>
        [XmlElement("JobCancelStatus")]
        public JobCancelStatusType[] JobCancelStatus { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class JobCancelStatusType
    {
        /// <summary>
        /// Each status entry carries its own JobId, so an outcome can be matched to a job by id
        /// rather than by position.
        /// </summary>
        public JobIdType JobId { get; set; }
        public RecStatusType RecStatus { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobCancel/2011/01")]
    public class RecStatusType
    {
        /// <summary>
        /// code is an int attribute. If the attribute is missing it reads as 0, and a non-numeric
        /// value fails deserialization of the whole response.
        /// </summary>
        [XmlAttribute]
        public int code { get; set; }
        /// <summary>
        /// Holds the element's text, next to the numeric code.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }
}
