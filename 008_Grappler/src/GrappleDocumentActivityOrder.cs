/*
 * Serializable sort spec for document activity: the public DocumentActivityOrderBy field gives the
 * key, and Ascending gives the direction.
 */
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract()]
    public class GrappleDocumentActivityOrder
    {
        [DataMember()]
        public GrappleDocumentActivityOrderBy DocumentActivityOrderBy;

        [DataMember()]
        public bool Ascending { get; set; }
    }
}
