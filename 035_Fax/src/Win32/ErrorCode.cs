namespace Fax.Win32
{
	/// <summary>
	/// Win32 system error codes, as returned by Windows Installer and other setup programs.
	/// </summary>
	public static class ErrorCode
	{
		public const int Success = 0;
		public const int InstallUserExit = 1602;
		public const int SuccessRebootRequired = 3010;
	}
}
