/*
 * Holds one fax document's fields as plain settable properties. Status and Condition are strings
 * marked with EnumNameType attributes that name the DocumentStatus and DocumentCondition enums.
 */
using System;
using System.Collections.Generic;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// A fax document as the back end returns it, with the fields documents are sorted by.
    /// </summary>
    public class ConnectorDocument : IId
    {
        public ConnectorDocument()
        {
            // Tags starts as an empty list so callers can add to it without a null check, though
            // its setter can still replace it with null.
            Tags = new List<Tag>();
        }

        public string Id { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string FolderId { get; set; }
        public string To { get; set; }
        public string Destination { get; set; }
        public string From { get; set; }
        public string Company { get; set; }
        [EnumNameType(typeof(DocumentStatus))]
        public string Status { get; set; }
        [EnumNameType(typeof(DocumentCondition))]
        public string Condition { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime? TransmitCompleteTime { get; set; }
        public int PageCount { get; set; }
        public string BillingCode1 { get; set; }
        public string BillingCode2 { get; set; }
        public bool IsForwarded { get; set; }
        public bool IsAnnotated { get; set; }
        public List<Tag> Tags { get; set; }
    }
}
