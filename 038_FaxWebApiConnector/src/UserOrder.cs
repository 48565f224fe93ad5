/*
 * Binds Order to UserOrderBy, passing the name and UserOrderBy.None to the base constructor.
 */
using System;

namespace Fax.WebApi.Connector
{
    public class UserOrder : Order<UserOrderBy>
    {
        public UserOrder(String name)
            : base(name, UserOrderBy.None)
        {
        }
    }
}
