/*
 * Describes one installation step: a name, install and uninstall ordering, a tick estimate, and
 * four operations (install, uninstall, restore, update), each paired with commit and rollback
 * methods.
 */
namespace Fax.Installation
{
	public interface IInstaller
	{
		string Name { get; }
		int InstallOrder { get; }
		int UninstallOrder { get; }
		int ExpectedTicks { get; }

		/// <summary>
		/// Each operation returns an object, and its paired Commit and Rollback methods take an
		/// object and the same context type.
		/// </summary>
		object Install(bool clean, IInstallerContext context);
		void InstallCommit(object installState, IInstallerContext context);
		void InstallRollback(object installState, IInstallerContext context);

		object Uninstall(bool clean, IInstallerContext context);
		void UninstallCommit(object installState, IInstallerContext context);
		void UninstallRollback(object installState, IInstallerContext context);

		object Restore(bool configOnly, IInstallerContext context);
		void RestoreCommit(object restoreState, IInstallerContext context);
		void RestoreRollback(object restoreState, IInstallerContext context);

		object Update(IInstallerContext context);
		void UpdateCommit(object updateState, IInstallerContext context);
		void UpdateRollback(object updateState, IInstallerContext context);
	}
}
