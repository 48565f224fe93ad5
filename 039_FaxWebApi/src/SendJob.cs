/*
 * Describes an outbound fax job: its recipients, documents from three sources, scheduling,
 * resolution, coversheet, tags and state. The constructor creates every collection empty and Links
 * as a zero-length array, so a new job can be filled by adding to them.
 */
using System;
using System.Collections.Generic;

namespace Fax.WebApi
{
    public class SendJob:IId
    {
        public SendJob() {
            Recipients = new List<Recipient>();
            AttachmentUrls = new List<string>();
            Tags = new Dictionary<string, string>();
            IncludedDocumentIds = new List<string>();
            LibraryDocumentIds = new List<string>();
            Links = new Link[0];
        }
        public string Id { get; set; }
        public string UserId { get; set; }
        public List<Recipient> Recipients { get; set; }
        public List<string> IncludedDocumentIds { get; set;}
        public List<string> AttachmentUrls { get; set; }
        public List<string> LibraryDocumentIds { get; set; }
        /// <summary>
        /// Null means no start time was given.
        /// </summary>
        public DateTime? SendAfter { get; set; }
        public bool HoldForPreview { get; set; }
        /// <summary>
        /// Resolution, Condition and Status are strings rather than enum values; each is tagged
        /// with its enum type through EnumNameType.
        /// </summary>
        [EnumNameType(typeof(FaxResolution))]
        public string Resolution { get; set; }
        public string CoversheetTemplateId { get; set; }
        public Dictionary<string, string> Tags { get; set; }
        [EnumNameType(typeof(DocumentCondition))]
        public string Condition { get; set; }
        [EnumNameType(typeof(DocumentStatus))]
        public string Status { get; set; }
        /// <summary>
        /// DocumentCount is set separately and is not derived from the id lists here.
        /// </summary>
        public int DocumentCount { get; set; }
        public DateTime CreateTime { get; set; }
        public Link[] Links { get; set; }
    }
}
