/*
 * Carries one account request. Action is tagged with the AccountAction enum and names the
 * operation, and the other string fields supply its inputs. A New-prefixed set of fields sits
 * alongside Username, Password and Provider.
 */
using System;

namespace Fax.WebApi
{
	public class AccountCommand : IId
	{

		public string Id { get; set; }

		[EnumNameType(typeof(AccountAction))]
		public string Action { get; set; }

		public string DisplayName { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string Provider { get; set; }

		public string NewUsername { get; set; }
		public string NewPassword { get; set; }
		public string NewProvider { get; set; }

		public string FaxNumber { get; set; }
		public string EmailAddress { get; set; }

		public string AuthToken { get; set; }
		public string[] Roles { get; set; }
	}
}
