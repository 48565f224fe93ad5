/*
 * Data-contract description of a device, identified through IId, with a display name and a type.
 */
using System.Runtime.Serialization;

namespace Fax.WebApi.Connector
{
    [DataContract]
    public class Device : IId
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string Type { get; set; }
    }
}
