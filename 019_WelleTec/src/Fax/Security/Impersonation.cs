using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;

namespace Fax.Security
{
	/// <summary>
	/// Provides a way to impersonate another user. Code within scope can then run under the security context of the specified user.
	/// </summary>
	public static class Impersonation
	{
		#region Enums
		/// <summary>
		/// Specifies various options to use when logging the user on.
		/// </summary>
		/// <remarks>
		/// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa378184%28v=vs.85%29.aspx
		/// </remarks>
		private enum LogonType
		{
			/// <summary>
			/// This logon type is intended for users who will be interactively using the computer, such as a user being logged on 
			/// by a terminal server, remote shell, or similar process. 
			/// This logon type has the additional expense of caching logon information for disconnected operations; 
			/// therefore, it is inappropriate for some client/server applications, such as a mail server.
			/// </summary>
			Logon32LogonInteractive = 2,

			/// <summary>
			/// This logon type is intended for high performance servers to authenticate plaintext passwords. 
			/// The LogonUser function does not cache credentials for this logon type.
			/// </summary>
			Logon32LogonNetwork = 3,

			/// <summary>
			/// This logon type is intended for batch servers, where processes may be executing on behalf of a user without their direct intervention. 
			/// This type is also for higher performance servers that process many plaintext authentication attempts at a time,
			/// such as mail or Web servers. 
			/// The LogonUser function does not cache credentials for this logon type.
			/// </summary>
			Logon32LogonBatch = 4,

			/// <summary>
			/// Indicates a service-type logon. The account provided must have the service privilege enabled. 
			/// </summary>
			Logon32LogonService = 5,

			/// <summary>
			/// This logon type is for GINA DLLs that log on users who will be interactively using the computer. 
			/// This logon type can generate a unique audit record that shows when the workstation was unlocked.
			/// </summary>
			Logon32LogonUnlock = 7,

			/// <summary>
			/// This logon type preserves the name and password in the authentication package, which allows the server to make 
			/// connections to other network servers while impersonating the client. A server can accept plaintext credentials 
			/// from a client, call LogonUser, verify that the user can access the system across the network, and still 
			/// communicate with other servers.
			/// </summary>
			Logon32LogonNetworkCleartext = 8,

			/// <summary>
			/// This logon type allows the caller to clone its current token and specify new credentials for outbound connections. 
			/// The new logon session has the same local identity, but uses different credentials for other network connections. 
			/// This logon type is supported only by the LOGON32_PROVIDER_WINNT50 logon provider.
			/// </summary>
			Logon32LogonNewCredentials = 9
		}
		#endregion

		/// <summary>
		/// Logs a user on and returns a handle to a token that represents the user.
		/// </summary>
		/// <param name="lpszUsername">Name of the user.</param>
		/// <param name="lpszDomain">Domain the user is located in.</param>
		/// <param name="lpszPassword">Password for user.</param>
		/// <param name="dwLogonType">The type of logon operation.</param>
		/// <param name="dwLogonProvider">The logon provider.</param>
		/// <param name="phToken">Receives the token handle.</param>
		/// <returns>True if the user was logged on, False otherwise.</returns>
		[DllImport("advapi32.dll", SetLastError = true, EntryPoint = "LogonUser")]
		private static extern bool LogonUser(
			string lpszUsername,
			string lpszDomain,
			string lpszPassword,
			LogonType dwLogonType,
			int dwLogonProvider,
			ref IntPtr phToken);

		/// <summary>
		/// Closes the handle.
		/// </summary>
		/// <param name="handle">The handle.</param>
		/// <returns>True if the handle was closed, False otherwise.</returns>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern bool CloseHandle(IntPtr handle);

		/// <summary>
		/// Logs in a user and impersonates the user for all the <see cref="IDisposable.Dispose"/> whom is currently executing code.
		/// Be sure to <c>Dispose</c> the return object.
		/// </summary>
		/// <param name="domainName">Domain the user is located in (null or blank if local machine).</param>
		/// <param name="userName">Name of the user.</param>
		/// <param name="password">Password for user.</param>
		/// <param name="logonForNetworkConnections">Whether this impersonation context will used to access network share files and objects. Enables support of a wider set of network-related Win32 calls.</param>
		/// <returns>The impersonation context, to be disposed afterwards.</returns>
		/// <remarks>The user must have Log On Locally rights.</remarks>
		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		public static IDisposable Impersonate(string domainName, string userName, string password, bool logonForNetworkConnections = true)
		{
			IntPtr token = IntPtr.Zero;

			// NewCredentials keeps the local identity and uses the given credentials only for
			// outbound network access; Network logs the user on fully but without cached
			// credentials.
			bool loggedOn = LogonUser(userName, domainName, password, logonForNetworkConnections ? LogonType.Logon32LogonNewCredentials : LogonType.Logon32LogonNetwork, 0, ref token);

			if (!loggedOn)
			{
				// GetLastWin32Error only holds the LogonUser error because the import sets
				// SetLastError and nothing else runs in between.
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}

			var identity = new WindowsIdentity(token);
			// The impersonation context is what callers dispose to revert; the token handle is
			// closed here right after the identity is built.
			var context = identity.Impersonate();

			if (token != IntPtr.Zero)
			{
				CloseHandle(token);
			}

			return context;
		}

		/// <summary>
		/// Logs in a user and impersonates the user for all the <see cref="IDisposable.Dispose"/> whom is currently executing code.
		/// Be sure to <c>Dispose</c> the return object.
		/// </summary>
		/// <param name="user">Domain+username to login with (in the form &lt;domain&gt;\&lt;user&gt;).</param>
		/// <param name="password">Password for user.</param>
		/// <remarks>The user must have Log On Locally rights.</remarks>
		public static IDisposable Impersonate(string user, string password)
		{
			// if you really want to be precise, use MatchCollection to check against: (?:([^\\]+)\\)?([^\\]+)
			var parts = user.Split('\\');

			// Only exactly one backslash is accepted; a bare user name or extra separators are
			// rejected rather than treated as local.
			if (parts.Length != 2)
			{
				throw new ArgumentException((string)new Localization.LocalizedString(typeof(Impersonation), "MissingDomain", "The user name must be in the format <domain>\\<user>."));
			}

			// Uses the default logonForNetworkConnections of true, so this overload always logs on
			// with NewCredentials.
			return Impersonate(parts[0], parts[1], password);
		}
	}
}
