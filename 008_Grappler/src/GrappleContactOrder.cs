/*
 * Serializable contact sort spec: the public GrappleContactOrderBy field gives the key, and
 * Ascending gives the direction.
 */
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract()]
    public class GrappleContactOrder
    {
        [DataMember()]
        public GrappleContactOrderBy GrappleContactOrderBy;

        [DataMember()]
        public bool Ascending { get; set; }
    }
}
