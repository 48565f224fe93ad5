/*
 * Splits a service credential's resolved user name into domain and account, then passes them with
 * the resolved password to Impersonation.Impersonate and returns its disposable.
 */
using System;
using System.Security.Permissions;
using WelleTec.Tools.Credentials;
using Fax.Security;

namespace WelleTec.Tools.Security
{
	/// <summary>
	/// Impersonation lasts until the returned disposable is disposed. The method only fails if the
	/// credentials are rejected.
	/// </summary>
	public static class WelleTecImpersonation
	{
		[PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
		public static IDisposable Impersonate(ServiceCredentials user)
		{
			string username = user.UsernameResolved;
			string password = user.PasswordResolved;

			if (String.IsNullOrEmpty(username))
				throw new ArgumentException("user cannot be null or empty", "user");

			// Only the first two backslash-separated parts are used: "CORP\svc" gives domain CORP
			// and account svc, and "a\b\c" gives domain a and account b.
			String[] cred = username.Split('\\');
			if (cred.Length < 1)
				throw new ArgumentException(string.Format("Invalid user, \"{0}\"", username), "user");

			string domain, account;
			if (cred.Length > 1)
			{
				domain = cred[0];
				account = cred[1];
			}
			else
			{
				// A bare name such as "svc" takes the domain of the current process user.
				domain = Environment.UserDomainName;
				account = cred[0];
			}

			return Impersonation.Impersonate(domain, account, password, true);
		}

	}
}
