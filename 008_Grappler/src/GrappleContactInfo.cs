/*
 * Serializable contact details without the id, user id or flag fields of GrappleContact. It has no
 * constructor, so Tags starts as null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract]
    public class GrappleContactInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Company { get; set; }

        [DataMember]
        public string FaxNumber { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        [DataMember]
        public List<GrappleTag> Tags { get; set; }
    }
}
