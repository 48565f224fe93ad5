/*
 * Authenticate builds a TPrincipal, limited to ApiPrincipal types, from credentials; Validate and
 * Invalidating each take an existing principal.
 */
namespace Fax.WebApi.Connector
{
    public interface IPrincipalCacheAdaptor<TPrincipal>
        where TPrincipal : ApiPrincipal
    {
        TPrincipal Authenticate(string username, string password, string connect);

        void Validate(TPrincipal principal);

        void Invalidating(TPrincipal principal);
    }
}
