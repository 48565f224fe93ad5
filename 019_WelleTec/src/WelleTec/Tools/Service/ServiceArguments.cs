namespace WelleTec.Tools.Service
{
	/// <summary>
	/// These names are matched as command-line text by the installing process. Changing any value
	/// breaks callers that pass the old text.
	/// </summary>
	public static class ServiceArguments
	{
		// These arguments don't vary by service. They are special arguments passed to the 
		// process that controls installation, usually ServiceInstall.exe instead of the service
		// process.

		public const string WelleTecServerArgument = "FaxServer";
		/// <summary>
		/// Install, upgrade and uninstall select the operation. The account arguments below choose
		/// the identity the service runs under.
		/// </summary>
		public const string InstallArgument = "install";
		public const string UpgradeArgument = "upgrade";
		public const string UninstallArgument = "uninstall";
		public const string UserNameArgument = "username";
		public const string PasswordArgument = "password";
		public const string NoPasswordArgument = "nopassword";
		public const string LocalSystemArgument = "localsystem";
		public const string LocalServiceArgument = "localservice";
		public const string NetworkServiceArgument = "networkservice";
		public const string ServiceArgumentsArgument = "serviceArgs";
		public const string InstallControlPanelArgument = "addcpl";
		public const string QuietArgument = "quiet";
		public const string ResultFileArgument = "result";
		public const string ErrorFileArgument = "error";
		public const string ShowLogArgument = "ShowLog";
	}
}
