/*
 * Serializable identity record holding a name, authentication type, owner id and an authenticated
 * flag, all writable after construction.
 */
using System.Runtime.Serialization;

namespace Grappler
{
    [DataContract]
    public class GrappleApiIdentity
    {
        /// <summary>
        /// The provider argument is stored as AuthenticationType, and IsAuthenticated is not set
        /// here, so it stays false until assigned.
        /// </summary>
        public GrappleApiIdentity( string name, string provider, string ownerId )
        {
            Name = name;
            AuthenticationType = provider;
            OwnerId = ownerId;
        }

		[DataMember]
		public string Name
        {
            get; set;
        }

		[DataMember]
		public string AuthenticationType
        {
            get; set;
        }

		[DataMember]
		public string OwnerId
        {
            get; set;
        }

		[DataMember]
		public bool IsAuthenticated
        {
            get; set;
        }
    }
}
