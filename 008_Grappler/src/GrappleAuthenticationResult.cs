/*
 * Serializable result of an authentication: user name, provider, user id and role names. The fully
 * spelled DataContractAttribute is the same attribute as [DataContract].
 */
using System.Runtime.Serialization;

namespace Grappler
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class GrappleAuthenticationResult
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string AuthenticationProvider { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string[] UserRoles { get; set; }
    }
}
