/*
 * Lists users by usage filter, search, order and paging, finds one by username or id, and saves.
 */
namespace Fax.WebApi.Connector
{
    public interface IUserService
    {
        ResultSet<User> Get(string forUserId, UsersWhere where, Search search, UserOrder order, Paging paging);

		User FindByUsername(string username);

        User GetSingle(string id);

        void Save(User user);
    }
}
