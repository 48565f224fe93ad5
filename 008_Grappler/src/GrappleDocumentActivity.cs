/*
 * Serializable entry in a document's activity history, holding an id, message, timestamp, actor
 * name, condition, status and a diagnostic flag.
 */
using System;
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract()]
    public class GrappleDocumentActivity : IGrappleId
    {
        [DataMember()]
        public string Id { get; set; }

        [DataMember()]
        public string Message { get; set; }

        [DataMember()]
        public DateTime Timestamp
        { 
            get; set;
        }

        [DataMember()]
        public string ActorName
        {
            get; set;
        }

        /// <summary>
        /// Condition and Status are plain strings here, whereas GrappleDocument holds them as
        /// GrappleDocumentCondition and GrappleDocumentStatus values.
        /// </summary>
        [DataMember()]
        public string Condition 
        {
            get; set;
        }

        [DataMember()]
        public string Status 
        {
            get; set;
        }

        [DataMember()]
        public bool IsDiagnostic 
        {
            get; set;
        }
    }
}
