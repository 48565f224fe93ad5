/*
 * Usage kinds for filtering users through UsersWhere; None is the zero default.
 */
namespace Fax.WebApi.Connector
{
    public enum UserUsage
    {
        None,
        RouteTo,
        ForwardTo,
        DefaultAdmin,
        DefaultRoutee
    }
}
