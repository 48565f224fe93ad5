namespace WelleTec.Tools.Creds
{
	/// <summary>
	/// Sets which credentials are used for rights. NT is the default value, zero.
	/// </summary>
	public enum WelleTecCredentialsAuth
	{
		/// <summary>
		/// Use NT authentication and the NT user for granting rights; default setting
		/// </summary>
		NT = 0,

		/// <summary>
		/// Ignore NT credentials and always use the user specified username and password
		/// </summary>
		User = 1
	}
}
