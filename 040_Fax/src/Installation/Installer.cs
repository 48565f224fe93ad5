/*
 * Gives installable components a common base that turns each step of a restore, update, install or
 * uninstall into raised events. Each first-step method (Restore, Update, Install, Uninstall)
 * builds new event args from the context. It raises its events through a protected virtual On
 * method and returns whatever the handlers left in State. The commit and rollback methods take
 * such an object and put it on new args as State, so data can pass from one step to the next.
 * Subclasses must supply Name, and can change behavior by overriding the On methods or the order
 * and tick properties.
 */
using System;

namespace Fax.Installation
{
    public abstract class Installer : IInstaller
    {
        /// <summary>
        /// Abstract with no default, so each concrete installer must supply its own Name.
        /// </summary>
        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// Defaults to 1; a subclass overrides it to report a different count.
        /// </summary>
        public virtual int ExpectedTicks
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Every installer that doesn't override InstallOrder or UninstallOrder reports the same
        /// 10000, so these values don't tell such installers apart.
        /// </summary>
        public virtual int InstallOrder
        {
            get
            {
                return 10000;
            }
        }

        public virtual int UninstallOrder
        {
            get
            {
                return 10000;
            }
        }

        /// <summary>
        /// Handlers of these events receive this installer as sender. A handler passes data to a
        /// later step by setting State on the args.
        /// </summary>
        public event EventHandler<InstallerEventArgs> Restoring;

        public event EventHandler<InstallerEventArgs> Installing;

        public event EventHandler<InstallerEventArgs> Installed;

        public event EventHandler<InstallerEventArgs> InstallCommitting;

        public event EventHandler<InstallerEventArgs> InstallCommitted;

        public event EventHandler<InstallerEventArgs> InstallRollingBack;

        public event EventHandler<InstallerEventArgs> InstallRolledBack;

        /// <summary>
        /// The uninstall first-step events carry UninstallEventArgs, while the uninstall commit and
        /// rollback events below carry plain InstallerEventArgs.
        /// </summary>
        public event EventHandler<UninstallEventArgs> Uninstalling;
        public event EventHandler<UninstallEventArgs> Uninstalled;

        public event EventHandler<InstallerEventArgs> UninstallCommitting;
        public event EventHandler<InstallerEventArgs> UninstallCommitted;

        public event EventHandler<InstallerEventArgs> UninstallRollingBack;
        public event EventHandler<InstallerEventArgs> UninstallRolledBack;

        public event EventHandler<InstallerEventArgs> Updating;

        public event EventHandler<InstallerEventArgs> UpdateCommitting;

        public event EventHandler<InstallerEventArgs> UpdateRollingBack;

        public event EventHandler<InstallerEventArgs> RestoreCommitting;

        public event EventHandler<InstallerEventArgs> RestoreRollingBack;

        public object Restore(bool configOnly, IInstallerContext context)
        {
            // The clean flag is false here. configOnly is not stored on the args; it only goes to
            // OnRestoring, so a handler can't see it unless an override passes it on.
            InstallerEventArgs eventArgs = new InstallerEventArgs(context, false);
            this.OnRestoring(configOnly, eventArgs);

            // Returns whatever State holds after the handlers have run; RestoreCommit and
            // RestoreRollback take this object back as restoreState.
            return eventArgs.State;
        }

        public void RestoreCommit(object restoreState, IInstallerContext context)
        {
            // Only RestoreCommitting is raised, so the restore commit has a single event.
            this.OnRestoreCommitting(new InstallerEventArgs(context, false) { State = restoreState });
        }

        public void RestoreRollback(object restoreState, IInstallerContext context)
        {
            InstallerEventArgs installerEventArg = new InstallerEventArgs(context, false) { State = restoreState };
            this.OnRestoreRollingBack(installerEventArg);
        }

        public object Update(IInstallerContext context)
        {
            // Works like Restore without a flag: one event on new args with clean false, and State
            // returned for UpdateCommit or UpdateRollback.
            InstallerEventArgs installerEventArg = new InstallerEventArgs(context, false);
            this.OnUpdating(installerEventArg);

            return installerEventArg.State;
        }

        public void UpdateCommit(object updateState, IInstallerContext context)
        {
            InstallerEventArgs installerEventArg = new InstallerEventArgs(context, false) { State = updateState };
            this.OnUpdateCommitting(installerEventArg);
        }

        public void UpdateRollback(object updateState, IInstallerContext context)
        {
            InstallerEventArgs installerEventArg = new InstallerEventArgs(context, false) { State = updateState };
            this.OnUpdateRollingBack(installerEventArg);
        }

        public object Install(bool clean, IInstallerContext context)
        {
            // clean reaches the args only in Install and Uninstall; every commit and rollback
            // builds its args with false.
            InstallerEventArgs installerEventArg = new InstallerEventArgs(context, clean);
            // Installing and Installed share one args instance, so State written by an Installing
            // handler is seen by Installed handlers and then returned. If an Installing handler
            // throws, Installed is not raised.
            this.OnInstalling(installerEventArg);
            this.OnInstalled(installerEventArg);

            return installerEventArg.State;
        }

        public void InstallCommit(object installState, IInstallerContext context)
        {
            InstallerEventArgs installerEventArg = new InstallerEventArgs(context, false) { State = installState };
            // Committing and then Committed run on the same args, in that order, so the second
            // event sees any State change made by the first.
            this.OnInstallCommitting(installerEventArg);
            this.OnInstallCommitted(installerEventArg);
        }

        public void InstallRollback(object installState, IInstallerContext context)
        {
            InstallerEventArgs installerEventArg = new InstallerEventArgs(context, false) { State = installState };
            // Same two-event order as the commit, with RollingBack raised before RolledBack.
            this.OnInstallRollingBack(installerEventArg);
            this.OnInstallRolledBack(installerEventArg);
        }

        public object Uninstall(bool clean, IInstallerContext context)
        {
            // Example: Uninstall(true, ctx) creates one UninstallEventArgs with clean true, raises
            // Uninstalling and then Uninstalled on it, and returns its State.
            UninstallEventArgs uninstallEventArg = new UninstallEventArgs(context, clean);
            this.OnUninstalling(uninstallEventArg);
            this.OnUninstalled(uninstallEventArg);
            return uninstallEventArg.State;
        }

        /// <summary>
        /// The installState argument is copied onto the args, so UninstallCommitting and
        /// UninstallCommitted handlers see it as State, as in the install and update commits.
        /// </summary>
        public void UninstallCommit(object installState, IInstallerContext context)
        {
            InstallerEventArgs installerEventArg = new InstallerEventArgs(context, false) { State = installState };
            this.OnUninstallCommitting(installerEventArg);
            this.OnUninstallCommitted(installerEventArg);
        }

        /// <summary>
        /// As with UninstallCommit, installState is passed on, so rollback handlers see it as
        /// State.
        /// </summary>
        public void UninstallRollback(object installState, IInstallerContext context)
        {
            InstallerEventArgs installerEventArg = new InstallerEventArgs(context, false) { State = installState };
            this.OnUninstallRollingBack(installerEventArg);
            this.OnUninstallRolledBack(installerEventArg);
        }

        protected virtual void OnRestoring(bool configOnly, InstallerEventArgs args)
        {
            // The delegate is copied to a local before the null check. A handler removed on
            // another thread between the check and the call then cannot make the invocation fail
            // on null. Every On method below follows this pattern.
            var handler = this.Restoring;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnRestoreCommitting(InstallerEventArgs args)
        {
            var handler = this.RestoreCommitting;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnRestoreRollingBack(InstallerEventArgs args)
        {
            var handler = this.RestoreRollingBack;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// An override that skips the base call stops the event from reaching any subscriber, so
        /// overrides that only add work should still call it.
        /// </summary>
        protected virtual void OnInstalling(InstallerEventArgs args)
        {
            var handler = this.Installing;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstalled(InstallerEventArgs args)
        {
            var handler = this.Installed;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstallCommitting(InstallerEventArgs args)
        {
            var handler = this.InstallCommitting;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstallCommitted(InstallerEventArgs args)
        {
            var handler = this.InstallCommitted;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstallRollingBack(InstallerEventArgs args)
        {
            var handler = this.InstallRollingBack;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnInstallRolledBack(InstallerEventArgs args)
        {
            var handler = this.InstallRolledBack;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// Takes UninstallEventArgs rather than InstallerEventArgs, matching the type of the
        /// Uninstalling event.
        /// </summary>
        protected virtual void OnUninstalling(UninstallEventArgs args)
        {
            var handler = this.Uninstalling;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstalled(UninstallEventArgs args)
        {
            var handler = this.Uninstalled;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstallCommitting(InstallerEventArgs args)
        {
            var handler = this.UninstallCommitting;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstallCommitted(InstallerEventArgs args)
        {
            var handler = this.UninstallCommitted;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstallRollingBack(InstallerEventArgs args)
        {
            var handler = this.UninstallRollingBack;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUninstallRolledBack(InstallerEventArgs args)
        {
            var handler = this.UninstallRolledBack;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUpdating(InstallerEventArgs args)
        {
            var handler = this.Updating;
            if (handler != null)
                handler(this, args);
        }

        protected virtual void OnUpdateCommitting(InstallerEventArgs args)
        {
            var handler = this.UpdateCommitting;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// Like the other raisers, this invokes handlers synchronously on the calling thread, so an
        /// exception from a handler propagates to the caller of UpdateRollback.
        /// </summary>
        protected virtual void OnUpdateRollingBack(InstallerEventArgs args)
        {
            var handler = this.UpdateRollingBack;
            if (handler != null)
                handler(this, args);
        }
    }
}
