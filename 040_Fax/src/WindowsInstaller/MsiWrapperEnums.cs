/*
 * Exit codes and states used with MsiWrapper. MsiProductState reuses the numbers of
 * MsiWrapper.InstallState, so 5 reads as InstalledForCurrentUser, but MsiFeatureState numbers
 * differ from it: Absent is 0 here and 2 there.
 */
namespace Fax.WindowsInstaller
{
	public enum MsiCommonExitCode
	{
		Success = 0,
		InvalidParameter = 87,
		MoreData = 234,
		NoMoreItems = 259,
		UserCanceled = 1602,
		FatalError = 1603,
		UnknownProperty = 1608,
		RebootRequired = 3010,
	}

	public enum MsiFeatureState
	{
		Absent = 0,
		Advertised = 1,
		Source = 2,
		Local = 3,
		Default = 4,
	};

	public enum MsiProductState
	{
		InstalledForAnotherUser = 2,
		Advertised = 1,
		InstalledForCurrentUser = 5,
		NotInstalled = -1,
	};

	public enum MsiProgressDirection
	{
		Forward = 0,
		Backward = 1,
	}

	public enum MsiProgressExecutionState
	{
		InProgress = 0,
		BeginScript = 1,
	}
}
