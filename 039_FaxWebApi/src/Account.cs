/*
 * Account data for one user: username, provider, roles and user id. The constructor sets Links to
 * an empty array so it does not start null.
 */
namespace Fax.WebApi
{
	public class Account
	{
        public Account()
        {
            Links = new Link[0];
        }

		public string Username { get; set; }
		public string Provider { get; set; }
		public string[] Roles { get; set; }
		public string UserId { get; set; }
		public Link[] Links { get; set; }
	}
}
