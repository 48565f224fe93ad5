/*
 * Serializable document sort spec: the public DocumentOrderBy field gives the key, and Ascending
 * gives the direction.
 */
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract()]
    public class GrappleDocumentOrder
    {
        [DataMember()]
        public GrappleDocumentOrderBy DocumentOrderBy;

        [DataMember()]
        public bool Ascending { get; set; }
    }
}
