/*
 * Activity sort keys, with None as the zero default value.
 */
namespace Fax.WebApi.Connector
{
    public enum DocumentActivityOrderBy
    {
        None,
        Timestamp
    }
}
