// Service reference of the ZenreRo JobList web service: the WCF proxy and data contracts (XmlSerializer format)
// that the generated reference code held; it was not in the checkout. Written from the callers in ZenreRoClient,
// with the members they use.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.JobList
{
    /// <summary>
    /// This namespace's types are separate from the same-named types of the other services.
    /// </summary>
    [ServiceContract(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public interface JobListPortType
    {
        [OperationContract]
        [XmlSerializerFormat(SupportFaults = true)]
        JobListResponse JobList(JobListRequest1 request);
    }

    public class JobListPortTypeClient : ClientBase<JobListPortType>, JobListPortType
    {
        public JobListPortTypeClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public JobListResponse JobList(JobListRequest1 request)
        {
            return Channel.JobList(request);
        }
    }

    [MessageContract(IsWrapped = false)]
    public class JobListRequest1
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobList/2011/01", Order = 0)]
        public Request Request;

        /// <summary>
        /// JobListRequest follows Request directly in the body, with no wrapper element.
        /// </summary>
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobList/2011/01", Order = 1)]
        public JobListRequest JobListRequest;
    }

    [MessageContract(IsWrapped = false)]
    public class JobListResponse
    {
        [MessageBodyMember(Namespace = "http://ws.zenrero.com/JobList/2011/01", Order = 0)]
        public JobListResult JobListResult;
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class Request
    {
        public string ReceiverKey { get; set; }
        public RequestAuthentication Authentication { get; set; }
        public string InputChannel { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class RequestAuthentication
    {
        [XmlElement("XDDSAuth", typeof(XDDSAuthType))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class XDDSAuthType
    {
        public UIDType RequesterID { get; set; }
        public string Password { get; set; }
        public UIDType TargetID { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class UIDType
    {
        [XmlAttribute]
        public string aliasType { get; set; }
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class StatusType
    {
        [XmlElement(DataType = "integer")]
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class JobIdType
    {
        public string XDN { get; set; }
        [XmlElement(DataType = "integer")]
        public string MRN { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class EncodableStringType
    {
        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class JobListRequest
    {
        /// <summary>
        /// Items is typed object[], but only JobListRequestFilterType entries may be set. Each
        /// becomes a Filter element, and any other type throws.
        /// </summary>
        [XmlElement("Filter", typeof(JobListRequestFilterType))]
        public object[] Items { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class JobListRequestFilterType
    {
        [XmlElement("StartJobId")]
        public JobIdType[] StartJobId { get; set; }
        /// <summary>
        /// One JobState element per entry. A null array sends no state filter.
        /// </summary>
        [XmlElement("JobState")]
        public string[] JobState { get; set; }
        public string ServiceType { get; set; }
        public EncodableStringType CustomerReference { get; set; }
        /// <summary>
        /// Both element names map to the same type, so the type cannot pick the name.
        /// XmlChoiceIdentifier takes it from ItemElementName instead.
        /// </summary>
        [XmlElement("JobActiveWindow", typeof(JobDateTimeWindowType))]
        [XmlElement("JobCompleteWindow", typeof(JobDateTimeWindowType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public JobDateTimeWindowType Item { get; set; }
        /// <summary>
        /// ItemElementName is not written itself. If unset it defaults to JobActiveWindow, the
        /// member with value 0, so a complete-window filter must set it. On read it reports which
        /// element appeared.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        /// <summary>
        /// NumToRetrieve is written only when NumToRetrieveSpecified is true. Otherwise its 0 is
        /// not sent.
        /// </summary>
        public uint NumToRetrieve { get; set; }
        [XmlIgnore]
        public bool NumToRetrieveSpecified { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public enum ItemChoiceType
    {
        JobActiveWindow,
        JobCompleteWindow
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class JobDateTimeWindowType
    {
        /// <summary>
        /// The runtime type picks the element: DateTimeSpanType writes DateTimeSpan, and a string
        /// writes Minutes. Minutes must be a string such as "30"; an int throws.
        /// </summary>
        [XmlElement("DateTimeSpan", typeof(DateTimeSpanType))]
        [XmlElement("Minutes", typeof(string), DataType = "integer")]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class DateTimeSpanType
    {
        /// <summary>
        /// StartDateTime is always written. EndDateTime is written only when EndDateTimeSpecified
        /// is true.
        /// </summary>
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        [XmlIgnore]
        public bool EndDateTimeSpecified { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class JobListResult
    {
        public StatusType Status { get; set; }
        [XmlElement("JobListItem")]
        public JobListItemType[] JobListItem { get; set; }
    }

    [XmlType(Namespace = "http://ws.zenrero.com/JobList/2011/01")]
    public class JobListItemType
    {
        public JobIdType JobId { get; set; }
        [XmlElement("JobState")]
        public string[] JobState { get; set; }
        /// <summary>
        /// An absent CompletionTime reads as DateTime.MinValue.
        /// </summary>
        public DateTime CompletionTime { get; set; }
        public string FaxInFaxID { get; set; }
        /// <summary>
        /// An absent FaxInPageCount reads as 0.
        /// </summary>
        public int FaxInPageCount { get; set; }
    }
}
