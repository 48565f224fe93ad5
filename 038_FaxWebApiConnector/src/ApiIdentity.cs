using System.Security.Principal;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Any instance reports itself as authenticated, so it should be built only after sign-in
    /// succeeds.
    /// </summary>
    public class ApiIdentity : IIdentity
    {
        private readonly string name;
        private readonly string provider;
        private readonly string userId;

        public ApiIdentity(string name, string provider, string userId)
        {
            this.name = name;
            this.provider = provider;
            this.userId = userId;
        }

        public string Name { get { return name; } }
        /// <summary>
        /// The provider name given at construction is exposed as the authentication type.
        /// </summary>
        public string AuthenticationType { get { return provider; } }
        public bool IsAuthenticated { get { return true; } }
        public string UserId { get { return userId; } }
    }
}
