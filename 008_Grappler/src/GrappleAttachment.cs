/*
 * Serializable attachment descriptor holding an id, display name, content type and path string; it
 * carries no file content itself.
 */
using System.IO;
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract]
    public class GrappleAttachment
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ContentType { get; set; }

        [DataMember]
        public string Path { get; set; }
    }
}
