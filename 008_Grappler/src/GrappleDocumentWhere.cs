/*
 * Serializable filter for document queries: a GrappleDocumentFilter, a job id, and a transmit-time
 * range whose two bounds are nullable so either can be omitted.
 */
using System;
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract()]
    public class GrappleDocumentWhere
    {
        [DataMember()]
        public GrappleDocumentFilter Filter { get; set; }

        [DataMember()]
        public string JobId { get; set; }

        [DataMember()]
        public DateTime? MinTransmitTime { get; set; }

        [DataMember()]
        public DateTime? MaxTransmitTime { get; set; }
    }
}
