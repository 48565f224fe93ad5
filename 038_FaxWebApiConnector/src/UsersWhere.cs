/*
 * Filters users by a UserUsage kind and an accompanying id string.
 */
namespace Fax.WebApi.Connector
{
    public class UsersWhere
    {
        public UserUsage Usage
        {
            get;
            set;
        }

        public string UsageId
        {
            get;
            set;
        }
    }
}
