/*
 * Send job sort keys: None, CreateTime or Condition.
 */
namespace Fax.WebApi.Connector
{
    public enum SendJobOrderBy
    {
        None,
        CreateTime,
        Condition
    }
}
