namespace WelleTec.Tools.Security
{
	/// <summary>
	/// Specifies the provider of a service to be executed when a user
	/// logs on by <see cref="Credential.LogonUser(string, string, string, WelleTec.Tools.Security.WindowsLogonType, WelleTec.Tools.Security.WindowsLogonProvider)"/>.
	/// </summary>
	public enum WindowsLogonProvider
	{
		/// <summary>
		/// Specifies default behavior. Use the standard logon provider for the system.
		/// </summary>
		Default = 0,
	}
}
