/*
 * Connects queue purging to the installation framework. Install and uninstall purge only when
 * args.Clean is set, while restore always purges. Each event uses a fresh WorkerHost whose default
 * constructor discovers the factories, and no service is ever created or started. Install and
 * uninstall share the same order value.
 */
namespace Fax.WorkerHost
{
    #region Using Directives

    using Fax.Installation;

    #endregion Using Directives

    [SetupTarget]
    public class WorkerHostInstaller : Installer
    {
        public override string Name
        {
            get { return "WorkerHostInstaller"; }
        }

        public override int InstallOrder
        {
            get { return 25001; }
        }

        public override int UninstallOrder
        {
            get { return 25001; }
        }

        protected override void OnInstalling(InstallerEventArgs args)
        {
            new WorkerHost().Install(args);
        }

        protected override void OnUninstalling(UninstallEventArgs args)
        {
            new WorkerHost().Uninstall(args);
        }

        protected override void OnRestoring(bool configOnly, InstallerEventArgs args)
        {
            new WorkerHost().Restore();
        }
    }
}
