// Service reference of the ZenreRo QueuedDocumentRelease web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.QueuedDocumentRelease
{
    /// <summary>
    /// Sets the contract's XML namespace; the message and data types below repeat it, and a change
    /// has to reach all of them.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public interface QueuedDocumentReleasePortType
    {
        /// <summary>
        /// XmlSerializer format, so the Xml* attributes below define the wire format; SupportFaults
        /// applies it to fault details as well.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        QueuedDocumentReleaseResponse QueuedDocumentRelease(QueuedDocumentReleaseRequest1 request);
    }

    public class QueuedDocumentReleasePortTypeClient : ClientBase<QueuedDocumentReleasePortType>, QueuedDocumentReleasePortType
    {
        /// <summary>
        /// The binding and address are passed in code, not read from configuration. The channel is
        /// created on first use, and the caller closes or aborts the client.
        /// </summary>
        public QueuedDocumentReleasePortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public QueuedDocumentReleaseResponse QueuedDocumentRelease(QueuedDocumentReleaseRequest1 request)
        {
            return Channel.QueuedDocumentRelease(request);
        }

        /// <summary>
        /// This overload takes the two request parts separately, packs them into one
        /// QueuedDocumentReleaseRequest1 and sends it through the same channel as the other
        /// overload. It then splits the reply: the result leaves through the out parameter and the
        /// Response part is the return value.
        /// </summary>
        public Response QueuedDocumentRelease(Request Request, QueuedDocumentReleaseRequest QueuedDocumentReleaseRequest, out QueuedDocumentReleaseResult QueuedDocumentReleaseResult)
        {
            QueuedDocumentReleaseResponse response = Channel.QueuedDocumentRelease(new QueuedDocumentReleaseRequest1 { Request = Request, QueuedDocumentReleaseRequest = QueuedDocumentReleaseRequest });
            QueuedDocumentReleaseResult = response.QueuedDocumentReleaseResult;
            // Response declares no members, so the returned object carries no data; the release
            // status is read from the out parameter.
            return response.Response;
        }
    }

    /// <summary>
    /// Unwrapped: the two parts go directly into the SOAP body, Request first and the release
    /// request second, as their Order values set.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class QueuedDocumentReleaseRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01", Order = 0)]
        public Request Request;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01", Order = 1)]
        public QueuedDocumentReleaseRequest QueuedDocumentReleaseRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class QueuedDocumentReleaseResponse
    {
        /// <summary>
        /// The reply is read in the same way, as two body parts: Response at Order 0, then the
        /// result at Order 1.
        /// </summary>
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01", Order = 0)]
        public Response Response;

        [MessageBodyMember(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01", Order = 1)]
        public QueuedDocumentReleaseResult QueuedDocumentReleaseResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class RequestAuthentication
    {
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class StatusType
    {
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    /// <summary>
    /// Because no members are declared, XmlSerializer skips any child elements this element holds
    /// and yields an empty object.
    /// </summary>
    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class Response
    {
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class JobIdType
    {
        public string XDN { get; set; }
        /// <summary>
        /// xs:integer maps onto string, so MRN travels as digits in text and has to be parsed
        /// before any arithmetic.
        /// </summary>
        [XmlElement(DataType = "integer")]
        public string MRN { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class QueueIdType
    {
        public string XDN { get; set; }
        public string QueueName { get; set; }
        public string ItemID { get; set; }
    }

    /// <summary>
    /// XmlSerializer omits members left null, so a request carries only the identifying elements
    /// the caller sets.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class QueuedDocumentReleaseRequest
    {
        public string RemoteId { get; set; }
        public JobIdType JobId { get; set; }
        public QueueIdType QueueId { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/QueuedDocumentRelease/2011/01")]
    public class QueuedDocumentReleaseResult
    {
        /// <summary>
        /// Status is the only content the release returns; its StatusCode arrives as integer text.
        /// </summary>
        public StatusType Status { get; set; }
    }
}
