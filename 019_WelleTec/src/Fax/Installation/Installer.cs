namespace Fax.Installation
{
    using System;

    /// <summary>
    /// Base for a setup step. Each public operation builds one event args object, raises its events
    /// in a fixed order, and for Install, Uninstall, Update and Restore returns the State the
    /// handlers left on it.
    /// </summary>
    public abstract class Installer : IInstaller
    {
        //
        // Gets the friendly name of the installer. 
        //
        public abstract string Name { get; }

        /// <summary>
        /// Defaults to 1 for steps that do not override it.
        /// </summary>
        public virtual int ExpectedTicks
        {
            get { return 1; }
        }

        /// <summary>
        /// InstallOrder and UninstallOrder share the default of 10000. Steps that override neither
        /// hold the same position in both orderings.
        /// </summary>
        public virtual int InstallOrder
        {
            get { return 10000; }
        }

        public virtual int UninstallOrder
        {
            get { return 10000; }
        }

        //
        // Raises the restore event and returns the state set by its handlers. 
        //
        public object Restore(bool configOnly, IInstallerContext context)
        {
            // State is left for the Restoring handlers to fill. If nobody subscribes, the returned
            // value is State exactly as InstallerEventArgs created it.
            var e = new InstallerEventArgs(context, false);

            OnRestoring(configOnly, e);

            return e.State;
        }

        //
        // Commits a restore with the given state. 
        //
        public void RestoreCommit(object restoreState, IInstallerContext context)
        {
            // The object returned by Restore is handed back here, so commit handlers can act on
            // what the restore step recorded.
            var e = new InstallerEventArgs(context, false) { State = restoreState };

            OnRestoreCommitting(e);
        }

        //
        // Rolls back a restore with the given state. 
        //
        public void RestoreRollback(object restoreState, IInstallerContext context)
        {
            // Rollback receives the same state object as commit, so handlers can undo from the
            // recorded values.
            var e = new InstallerEventArgs(context, false) { State = restoreState };

            OnRestoreRollingBack(e);
        }

        //
        // Raises the update event and returns the state set by its handlers. 
        //
        public object Update(IInstallerContext context)
        {
            var e = new InstallerEventArgs(context, false);

            OnUpdating(e);

            return e.State;
        }

        //
        // Commits an update with the given state. 
        //
        public void UpdateCommit(object updateState, IInstallerContext context)
        {
            // The value returned by Update is meant to come back here unchanged.
            var e = new InstallerEventArgs(context, false) { State = updateState };

            OnUpdateCommitting(e);
        }

        //
        // Rolls back an update with the given state. 
        //
        public void UpdateRollback(object updateState, IInstallerContext context)
        {
            var e = new InstallerEventArgs(context, false) { State = updateState };

            OnUpdateRollingBack(e);
        }
        
        //
        // Runs the install and returns the state set by its handlers. 
        //
        public object Install(bool clean, IInstallerContext context)
        {
            // Only Install and Uninstall pass the caller's clean flag through. Every other
            // operation builds its args with false.
            var e = new InstallerEventArgs(context, clean);

            // Installing and Installed share the same args object. State set by an Installing
            // handler is visible to Installed handlers, and the value returned is whatever the
            // last handler wrote.
            OnInstalling(e);
            OnInstalled(e);

            return e.State;
        }

        //
        // Commits an install with the given state. 
        //
        public void InstallCommit(object installState, IInstallerContext context)
        {
            var e = new InstallerEventArgs(context, false) { State = installState };

            // Committing always runs before Committed, on the same args. A Committing handler can
            // leave state in place for the Committed handlers.
            OnInstallCommitting(e);
            OnInstallCommitted(e);
        }

        //
        // Rolls back an install with the given state. 
        //
        public void InstallRollback(object installState, IInstallerContext context)
        {
            var e = new InstallerEventArgs(context, false) { State = installState };

            // Same order as commit: RollingBack handlers run first, then RolledBack handlers see
            // the same args.
            OnInstallRollingBack(e);
            OnInstallRolledBack(e);
        }

        //
        // Runs the uninstall and returns the state set by its handlers. 
        //
        public object Uninstall(bool clean, IInstallerContext context)
        {
            // Uninstall uses UninstallEventArgs rather than InstallerEventArgs. Handlers for
            // Uninstalling and Uninstalled must use that type, while the uninstall commit and
            // rollback events still use InstallerEventArgs.
            var e = new UninstallEventArgs(context, clean);

            OnUninstalling(e);
            OnUninstalled(e);

            return e.State;
        }

        //
        // Triggers the commiting of the uninstallation process. 
        //
        public void UninstallCommit(object installState, IInstallerContext context)
        {
            // State is set on these args, so UninstallCommitting and UninstallCommitted
            // handlers can read installState from them.
            var e = new InstallerEventArgs(context, false) { State = installState };

            OnUninstallCommitting(e);
            OnUninstallCommitted(e);
        }

        //
        // Rolls back the uninstallation process. 
        //
        public void UninstallRollback(object installState, IInstallerContext context)
        {
            // As with commit, installState is copied into the args, so rollback handlers see
            // the state from the caller.
            var e = new InstallerEventArgs(context, false) { State = installState };

            OnUninstallRollingBack(e);
            OnUninstallRolledBack(e);
        }

        //
        // Raised when the installer has configured the install for restore
        //
        public event EventHandler<InstallerEventArgs> Restoring;

        //
        // Raises when the installer has configured the install
        //
        public event EventHandler<InstallerEventArgs> Installing;

        //
        // Raised when the installer has completed the install
        //
        public event EventHandler<InstallerEventArgs> Installed;

        //
        // Raised when the installer commits an install
        //
        public event EventHandler<InstallerEventArgs> InstallCommitting;

        //
        // Raised when the installer has committed an install
        //
        public event EventHandler<InstallerEventArgs> InstallCommitted;

        //
        // Raised when the installer rolls back an install
        //
        public event EventHandler<InstallerEventArgs> InstallRollingBack;

        //
        // Raised when the installer has rolled back an install
        //
        public event EventHandler<InstallerEventArgs> InstallRolledBack;

        //
        // Raised when the installer has configured the uninstall
        //
        public event EventHandler<UninstallEventArgs> Uninstalling;

        //
        // Raised when the installer has completed the uninstall
        //
        public event EventHandler<UninstallEventArgs> Uninstalled;

        //
        // Raised when the installer commits an uninstall
        //
        public event EventHandler<InstallerEventArgs> UninstallCommitting;

        //
        // Raised when the installer has committed an uninstall
        //
        public event EventHandler<InstallerEventArgs> UninstallCommitted;

        //
        // Raised when the installer rolls back an uninstall
        //
        public event EventHandler<InstallerEventArgs> UninstallRollingBack;

        //
        // Raised when the installer has rolled back an uninstall
        //
        public event EventHandler<InstallerEventArgs> UninstallRolledBack;

        //
        // Raised when the installer updates 
        //
        public event EventHandler<InstallerEventArgs> Updating;

        //
        // Raised when the installer commits any changes to update
        //
        public event EventHandler<InstallerEventArgs> UpdateCommitting;

        //
        // Raised when the installer rolls back any changes to update
        //
        public event EventHandler<InstallerEventArgs> UpdateRollingBack;

        //
        // Raised when the installer commits any changes to restore
        //
        public event EventHandler<InstallerEventArgs> RestoreCommitting;

        //
        // Raised when the installer rolls back any changes to restore
        //
        public event EventHandler<InstallerEventArgs> RestoreRollingBack;

        /// <summary>
        /// Every On* method is virtual. An override that does not call the base method stops the
        /// matching event from reaching listeners. Here configOnly is not forwarded to the
        /// Restoring handlers.
        /// </summary>
        protected virtual void OnRestoring(bool configOnly, InstallerEventArgs args)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null reference.
            var handler = Restoring;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnRestoreCommitting(InstallerEventArgs args)
        {
            var handler = RestoreCommitting;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnRestoreRollingBack(InstallerEventArgs args)
        {
            var handler = RestoreRollingBack;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstalling(InstallerEventArgs args)
        {
            var handler = Installing;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstalled(InstallerEventArgs args)
        {
            var handler = Installed;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstallCommitting(InstallerEventArgs args)
        {
            var handler = InstallCommitting;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstallCommitted(InstallerEventArgs args)
        {
            var handler = InstallCommitted;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstallRollingBack(InstallerEventArgs args)
        {
            var handler = InstallRollingBack;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstallRolledBack(InstallerEventArgs args)
        {
            var handler = InstallRolledBack;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstalling(UninstallEventArgs args)
        {
            var handler = Uninstalling;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstalled(UninstallEventArgs args)
        {
            var handler = Uninstalled;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstallCommitting(InstallerEventArgs args)
        {
            var handler = UninstallCommitting;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstallCommitted(InstallerEventArgs args)
        {
            var handler = UninstallCommitted;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstallRollingBack(InstallerEventArgs args)
        {
            var handler = UninstallRollingBack;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstallRolledBack(InstallerEventArgs args)
        {
            var handler = UninstallRolledBack;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUpdating(InstallerEventArgs args)
        {
            var handler = Updating;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUpdateCommitting(InstallerEventArgs args)
        {
            var handler = UpdateCommitting;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUpdateRollingBack(InstallerEventArgs args)
        {
            var handler = UpdateRollingBack;
            if (handler != null)
                handler(this, args);
        }
    }
}
