/*
 * Four recovery choices: do nothing, restart, reboot or run a command.
 */
namespace Fax.Processes
{
	public enum RecoverAction
	{
		None,
		Restart,
		Reboot,
		RunCommand,
	}
}
