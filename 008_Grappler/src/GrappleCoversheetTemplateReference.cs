/*
 * Serializable reference to a coversheet template by id, name and description;
 * GrapplePreferencesDefaultsCoversheetsSettings holds an array of these.
 */
using System.Runtime.Serialization;

namespace Grappler
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class GrappleCoversheetTemplateReference
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
