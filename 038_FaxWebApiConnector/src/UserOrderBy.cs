/*
 * User sort keys, with None as the zero default value.
 */
namespace Fax.WebApi.Connector
{
    public enum UserOrderBy
    {
        None,
        DisplayName
    }
}
