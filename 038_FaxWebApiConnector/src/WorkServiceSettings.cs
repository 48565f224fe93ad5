/*
 * Serializable settings holding two expiration spans, one before completion and one after, and a
 * MaxCount.
 */
using System;
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract]
    public class WorkServiceSettings
    {
        [DataMember]
        public TimeSpan ExpirationBeforeCompletion { get; set; }

        [DataMember]
        public TimeSpan ExpirationAfterCompletion { get; set; }

        [DataMember]
        public int MaxCount { get; set; }
    }
}
