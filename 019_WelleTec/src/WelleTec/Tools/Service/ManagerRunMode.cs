/*
 * Mode the service manager runs in; values count up from Service = 0.
 */
namespace WelleTec.Tools.Service
{
	public enum ManagerRunMode
	{
		Service,
		Install,
		Uninstall,
		InstallControlPanel,
		Start,
		Stop,
		Diagnostics,
		Status,
		ControlPanel,
		Upgrade,
		Localize,
		Usage
	}
}
