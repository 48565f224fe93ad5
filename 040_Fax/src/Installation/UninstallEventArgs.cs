/*
 * Event data for uninstall, passing context and clean to the base.
 */
namespace Fax.Installation
{
	public class UninstallEventArgs : InstallerEventArgs
	{
		public UninstallEventArgs(IInstallerContext context, bool clean)
			: base(context, clean)
		{
		}
	}
}
