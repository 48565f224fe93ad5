/*
 * Serializable lightweight pointer to a contact, carrying only its id and display name.
 */
using System.Runtime.Serialization;

namespace Grappler
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class GrappleContactReference
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
