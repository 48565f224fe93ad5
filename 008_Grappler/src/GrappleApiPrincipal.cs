/*
 * Serializable pairing of an identity with its role names, both set by the constructor and
 * writable afterwards.
 */
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract]
    public class GrappleApiPrincipal
    {
        /// <summary>
        /// Stores the given array and identity references without checking them, so null is
        /// accepted for either.
        /// </summary>
        public GrappleApiPrincipal( GrappleApiIdentity identity, string[] roles )
        {
            Roles = roles;
            Identity = identity;
        }

		[DataMember]
		public string[] Roles
        {
            get; set;
        }

		[DataMember]
		public GrappleApiIdentity Identity
        {
            get; set;
        }
    }
}
