/*
 * Recovery action to take: none, restart, reboot or run a command.
 */
namespace WelleTec.Tools.Service
{
	public enum RecoverAction
	{
		None,
		Restart,
		Reboot,
		RunCommand
	}
}
