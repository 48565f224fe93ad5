using System.Linq;
using System.Security.Principal;

namespace Fax.WebApi.Connector
{
    public class ApiPrincipal : GenericPrincipal
    {
        private readonly string[] roles;

        public ApiPrincipal(IIdentity identity, string[] roles) : base(identity, roles)
        {
            this.roles = roles;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the roles the principal checks against.
        /// </summary>
        public string[] Roles { get { return roles.ToArray(); } }
        /// <summary>
        /// Throws InvalidCastException if the principal was built with an identity that is not an
        /// ApiIdentity.
        /// </summary>
        public new ApiIdentity Identity { get { return (ApiIdentity)base.Identity; } }
    }
}
