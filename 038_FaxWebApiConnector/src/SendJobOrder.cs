/*
 * Binds Order to SendJobOrderBy, passing the name and SendJobOrderBy.None to the base constructor.
 */
using System;

namespace Fax.WebApi.Connector
{
    public class SendJobOrder : Order<SendJobOrderBy>
    {
        public SendJobOrder(String name)
            : base(name, SendJobOrderBy.None)
        {
        }
    }
}
