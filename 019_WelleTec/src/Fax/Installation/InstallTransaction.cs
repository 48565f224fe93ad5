/*
 * Runs a set of installers as one transaction in three phases: apply, then either commit or
 * rollback. Each public entry point builds the messages for its mode and hands them to
 * PerformTransaction. PerformTransaction first totals the installers' expected ticks into the
 * shared progress object, then applies each installer in sorted order and records the successful
 * ones newest-first. If any step fails, the recorded items are rolled back and an InstallException
 * carries both the apply error and any rollback error. Otherwise every recorded item is committed.
 * Each installer call gets a fresh context whose events feed the shared progress and the
 * ParameterNotFound event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Installation
{
    /// <summary>
    /// Manages the installation of a set of <see cref="IInstaller"/> objects with support for anticipated
    /// rollback.
    /// </summary>
    public class InstallTransaction
    {
        #region Private types

        /// <summary>
        /// Selects which IInstaller methods Apply, Commit and Rollback call. Scan calls no
        /// installer method in any phase; it only sets the context's action text.
        /// </summary>
        private enum Mode
        {
            Install,
            Uninstall,
            Update,
            Restore,
            Scan
        }

        /// <summary>
        /// Pairs an installer with the object its apply method returned, so the same object can be
        /// handed back to that installer's commit or rollback method.
        /// </summary>
        private class Item
        {
            public IInstaller Installer;
            /// <summary>
            /// Whatever the installer's apply method returned, which may be null. In Scan mode it
            /// is always null, because nothing is called.
            /// </summary>
            public object State;
        }

        /// <summary>
        /// One set of messages per mode. The entry points fill every field before
        /// PerformTransaction runs, so the fields are never read unset.
        /// </summary>
        private struct MyLocalizedStrings
        {
            /// <summary>
            /// Progress summary while installers are being applied; set by PerformTransaction
            /// through progress.Initialize.
            /// </summary>
            public LocalizedString Running;
            /// <summary>
            /// Progress summary while completed items are committed.
            /// </summary>
            public LocalizedString Committing;
            /// <summary>
            /// Progress summary while completed items are rolled back after an apply failure.
            /// </summary>
            public LocalizedString RollingBack;
            /// <summary>
            /// Message for the InstallException when apply failed and every rollback call returned
            /// without throwing.
            /// </summary>
            public LocalizedString ActionFailedSafely;
            /// <summary>
            /// Message for the InstallException when apply failed and a rollback call also threw.
            /// </summary>
            public LocalizedString ActionFailedBadly;
            /// <summary>
            /// Message for the InstallException when commit threw. In that case no rollback is
            /// attempted.
            /// </summary>
            public LocalizedString CommitFailed;
            /// <summary>
            /// Format string whose {0} takes the installer name; used to wrap the exception from
            /// that installer's apply step.
            /// </summary>
            public LocalizedString ItemActionFailed;
            /// <summary>
            /// Format string whose {0} takes the installer name; wraps the exception from a failing
            /// rollback call.
            /// </summary>
            public LocalizedString ItemRollbackFailed;
            /// <summary>
            /// Format string whose {0} takes the installer name; wraps the exception from a failing
            /// commit call.
            /// </summary>
            public LocalizedString ItemCommitFailed;
        }

        /// <summary>
        /// A single instance serves every transaction run on this object. It is reinitialized at
        /// the start of each PerformTransaction, so a caller holding the Progress reference keeps
        /// seeing current values.
        /// </summary>
        private readonly InstallProgressInfo progress = new InstallProgressInfo();

        #endregion

        /// <summary>
        /// Initializes a new <see cref="InstallTransaction"/>
        /// </summary>
        public InstallTransaction()
        {
            // With the default empty list every phase loops zero times, so a run applies and
            // commits nothing.
            Installers = new List<IInstaller>();
            // Default log, so GetContext has a log to pass even if the caller never sets one.
            Log = new NullLog();
            // Apply reads the optional "Clean" and "ConfigOnly" entries from here. The same
            // dictionary is handed to every context.
            Parameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets or sets the collection of installers to operate on.
        /// </summary>
        public IEnumerable<IInstaller> Installers { get; set; }

        /// <summary>
        /// Gets or sets the log to use.
        /// </summary>
        public Log Log { get; set; }

        /// <summary>
        /// Gets or sets a collection of name-value pairs that can be used to pass arbitrary parameters
        /// to <see cref="IInstaller"/> objects.
        /// </summary>
        public IDictionary<string, object> Parameters { get; set; }

        /// <summary>
        /// Starts the <see cref="InstallTransaction"/>
        /// </summary>
        public void Install()
        {
            // Install mode calls IInstaller.Install with the Clean flag, then InstallCommit or
            // InstallRollback with the returned state. Installers run by InstallOrder.
            var localizedStrings = new MyLocalizedStrings
                 {
                     Running = new LocalizedString(GetType(), "Summary.Installing", "Installing"),
                     Committing = new LocalizedString(GetType(), "Summary.InstallCommitting", "Committing install"),
                     RollingBack = new LocalizedString(GetType(), "Summary.InstallRollingBack", 
                                                       "Rolling back install"),
                     ActionFailedSafely = new LocalizedString(GetType(), "InstallFailedSafely",
                                                              "Install failed and was rolled back."),
                     ActionFailedBadly = new LocalizedString(GetType(), "InstallFailedBadly",
                                                             "Install failed but could not be rolled back, leaving it in an unknown state."),
                     CommitFailed = new LocalizedString(GetType(), "InstallCommitFailed",
                                                             "Install failed during the commit phase, leaving it in an unknown state."),
                     ItemActionFailed = new LocalizedString(GetType(), "ItemInstallFailed", 
                                                           "'{0}' reported a problem during the install phase."),
                     ItemCommitFailed = new LocalizedString(GetType(), "ItemInstallCommitFailed",
                                                                "'{0}' reported a problem during the install commit phase."),
                     ItemRollbackFailed = new LocalizedString(GetType(), "ItemInstallRollbackFailed", 
                                                           "'{0}' reported a problem during the install rollback phase.")
                 };

            // Returns normally only if every installer applied and committed; otherwise it throws
            // InstallException.
            PerformTransaction(Mode.Install, localizedStrings);
        }

        /// <summary>
        /// Starts the <see cref="InstallTransaction"/>
        /// </summary>
        public void Uninstall()
        {
            // Uninstall mode passes the Clean flag to IInstaller.Uninstall and runs installers by
            // UninstallOrder.
            var localizedStrings = new MyLocalizedStrings
            {
                Running = new LocalizedString(GetType(), "Summary.Uninstalling", "Uninstalling"),
                Committing = new LocalizedString(GetType(), "Summary.UninstallCommitting", "Committing uninstall"),
                RollingBack = new LocalizedString(GetType(), "Summary.UninstallRollingBack",
                                                  "Rolling back uninstall"),
                ActionFailedSafely = new LocalizedString(GetType(), "UninstallFailedSafely",
                                                         "Uninstall failed and was rolled back."),
                ActionFailedBadly = new LocalizedString(GetType(), "UninstallFailedBadly",
                                                        "Uninstall failed but could not be rolled back, leaving it in an unknown state."),
                CommitFailed = new LocalizedString(GetType(), "UninstallCommitFailed",
                                                        "Uninstall failed during the commit phase, leaving it in an unknown state."),
                ItemActionFailed = new LocalizedString(GetType(), "ItemUninstallFailed",
                                                      "'{0}' reported a problem during the uninstall phase."),
                ItemCommitFailed = new LocalizedString(GetType(), "ItemUninstallCommitFailed",
                                                           "'{0}' reported a problem during the uninstall commit phase."),
                ItemRollbackFailed = new LocalizedString(GetType(), "ItemUninstallRollbackFailed",
                                                      "'{0}' reported a problem during the uninstall rollback phase.")
            };

            // Throws InstallException if any installer fails to uninstall, roll back or commit.
            PerformTransaction(Mode.Uninstall, localizedStrings);
        }

        /// <summary>
        /// Starts the <see cref="InstallTransaction"/>
        /// </summary>
        public void Restore()
        {
            // Restore mode passes the ConfigOnly flag, not Clean, to IInstaller.Restore.
            // Installers run by InstallOrder.
            var localizedStrings = new MyLocalizedStrings
            {
                Running = new LocalizedString(GetType(), "Summary.Restoring", "Restoring"),
                Committing = new LocalizedString(GetType(), "Summary.RestoreCommitting", "Committing Restore"),
                RollingBack = new LocalizedString(GetType(), "Summary.RestoreRollingBack",
                                                  "Rolling back Restore"),
                ActionFailedSafely = new LocalizedString(GetType(), "RestoreFailedSafely",
                                                         "Restore failed and was rolled back."),
                ActionFailedBadly = new LocalizedString(GetType(), "RestoreFailedBadly",
                                                        "Restore failed but could not be rolled back, leaving it in an unknown state."),
                CommitFailed = new LocalizedString(GetType(), "RestoreCommitFailed",
                                                        "Restore failed during the commit phase, leaving it in an unknown state."),
                ItemActionFailed = new LocalizedString(GetType(), "ItemRestoreFailed",
                                                      "'{0}' reported a problem during the Restore phase."),
                ItemCommitFailed = new LocalizedString(GetType(), "ItemRestoreCommitFailed",
                                                           "'{0}' reported a problem during the Restore commit phase."),
                ItemRollbackFailed = new LocalizedString(GetType(), "ItemRestoreRollbackFailed",
                                                      "'{0}' reported a problem during the Restore rollback phase.")
            };

            // Throws InstallException if any installer fails to restore, roll back or commit.
            PerformTransaction(Mode.Restore, localizedStrings);
        }

        /// <summary>
        /// Starts the <see cref="InstallTransaction"/>
        /// </summary>
        public void Update()
        {
            // Update mode passes only the context to IInstaller.Update and runs installers by
            // InstallOrder.
            var localizedStrings = new MyLocalizedStrings
            {
                Running = new LocalizedString(GetType(), "Summary.Updating", "Updating"),
                Committing = new LocalizedString(GetType(), "Summary.UpdateCommitting", "Committing Update"),
                RollingBack = new LocalizedString(GetType(), "Summary.UpdateRollingBack",
                                                  "Rolling back Update"),
                ActionFailedSafely = new LocalizedString(GetType(), "UpdateFailedSafely",
                                                         "Update failed and was rolled back."),
                ActionFailedBadly = new LocalizedString(GetType(), "UpdateFailedBadly",
                                                        "Update failed but could not be rolled back, leaving it in an unknown state."),
                CommitFailed = new LocalizedString(GetType(), "UpdateCommitFailed",
                                                        "Update failed during the commit phase, leaving it in an unknown state."),
                ItemActionFailed = new LocalizedString(GetType(), "ItemUpdateFailed",
                                                      "'{0}' reported a problem during the Update phase."),
                ItemCommitFailed = new LocalizedString(GetType(), "ItemUpdateCommitFailed",
                                                           "'{0}' reported a problem during the Update commit phase."),
                ItemRollbackFailed = new LocalizedString(GetType(), "ItemUpdateRollbackFailed",
                                                      "'{0}' reported a problem during the Update rollback phase.")
            };

            // Throws InstallException if any installer fails to update, roll back or commit.
            PerformTransaction(Mode.Update, localizedStrings);
        }

        /// <summary>
        /// Starts the <see cref="InstallTransaction"/>
        /// </summary>
        public void Scan()
        {
            // Scan mode never calls an installer method, yet it still validates ExpectedTicks,
            // sorts by UninstallOrder and advances progress for each item in each phase.
            var localizedStrings = new MyLocalizedStrings
            {
                Running = new LocalizedString(GetType(), "Summary.Scanning", "Scanning"),
                Committing = new LocalizedString(GetType(), "Summary.ScanCommitting", "Committing Scan"),
                RollingBack = new LocalizedString(GetType(), "Summary.ScanRollingBack",
                                                  "Rolling back Scan"),
                ActionFailedSafely = new LocalizedString(GetType(), "ScanFailedSafely",
                                                         "Scan failed and was rolled back."),
                ActionFailedBadly = new LocalizedString(GetType(), "ScanFailedBadly",
                                                        "Scan failed but could not be rolled back, leaving it in an unknown state."),
                CommitFailed = new LocalizedString(GetType(), "ScanCommitFailed",
                                                        "Scan failed during the commit phase, leaving it in an unknown state."),
                ItemActionFailed = new LocalizedString(GetType(), "ItemScanFailed",
                                                      "'{0}' reported a problem during the Scan phase."),
                ItemCommitFailed = new LocalizedString(GetType(), "ItemScanCommitFailed",
                                                           "'{0}' reported a problem during the Scan commit phase."),
                ItemRollbackFailed = new LocalizedString(GetType(), "ItemScanRollbackFailed",
                                                      "'{0}' reported a problem during the Scan rollback phase.")
            };

            // Can still throw InstallException, for example when an installer reports fewer than
            // one expected tick.
            PerformTransaction(Mode.Scan, localizedStrings);
        }

        /// <summary>
        /// Reports when a parameter is not found and allows the requested value to be set.
        /// </summary>
        public event EventHandler<ParameterNotFoundEventArgs> ParameterNotFound;

        #region Protected methods

        /// <summary>
        /// Calls the <see cref="ParameterNotFound"/> event.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnParameterNotFound(ParameterNotFoundEventArgs args)
        {
            // Copies the delegate to a local before the null check, so a handler removed between
            // the check and the call cannot cause a null invocation.
            var handler = ParameterNotFound;
            if (handler != null)
            {
                // Passes the context's own args object through unchanged, with this transaction as
                // the sender instead of the context.
                handler(this, args);
            }
        }

        /// <summary>
        /// Gets the progress of this transaction.
        /// </summary>
        public InstallProgressInfo Progress
        {
            // Returns the same instance across runs; PerformTransaction resets it through
            // Initialize.
            get { return progress; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Apply runs inside the first try. Commit runs only if Apply completed for every
        /// installer, and a commit failure never triggers rollback.
        /// </summary>
        private void PerformTransaction(Mode mode, MyLocalizedStrings localizedStrings)
        {
            // Holds only the installers whose apply step returned, newest first. An installer that
            // threw partway through is not in the list, so it receives no rollback call.
            var completedItems = new List<Item>();
            try
            {
                // initialize progress
                var summary = localizedStrings.Running;

                // Throws before any installer runs if one reports fewer than one tick. The catch
                // below then rolls back an empty list and reports ActionFailedSafely.
                var expectedTicks = GetTotalExpectedTicks();
// ReSharper disable RedundantAssignment
                progress.Initialize(summary, expectedTicks);
// ReSharper restore RedundantAssignment

                // apply the setup items
                Apply(mode, localizedStrings, completedItems);
            }
            catch (Exception actionException)
            {
                // Stays null when rollback succeeds; this choice decides between the two failure
                // messages below.
                Exception rollbackException = null;
                try
                {
                    // The summary changes, but the expected tick total from Initialize is left as
                    // it was.
                    progress.Summary = localizedStrings.RollingBack;
                    // Rollback stops at the first item that throws, so items applied earlier than
                    // that one are left unrolled.
                    Rollback(mode, localizedStrings, completedItems);
                }
                catch (Exception ex)
                {
                    rollbackException = ex;
                }

                // A clean rollback picks ActionFailedSafely; a throwing rollback picks
                // ActionFailedBadly.
                LocalizedString errStr = rollbackException == null
                                             ? localizedStrings.ActionFailedSafely
                                             : localizedStrings.ActionFailedBadly;

                // InnerException is the apply failure: either the per-item wrapper from Apply or
                // the tick-count error.
                InstallException iex = new InstallException(errStr, actionException);
                // RollbackError is null when rollback succeeded, or holds the wrapped exception
                // from the failing rollback item.
                iex.RollbackError = rollbackException;
                // Rethrowing here skips the commit block below, so a failed apply never reaches
                // commit.
                throw iex;
            }

            // Reached only when every installer was applied, so completedItems holds all of them
            // in reverse apply order.
            try
            {
                progress.Summary = localizedStrings.Committing;
                // Commits in reverse apply order and stops at the first failure; items after that
                // one in the list are neither committed nor rolled back.
                Commit(mode, localizedStrings, completedItems);
            }
            catch (Exception ex)
            {
                // The InnerException is the InvalidOperationException from Commit that names the
                // failing installer.
                throw new InstallException(localizedStrings.CommitFailed, ex);
            }

        }

        /// <summary>
        /// Installers run in InstallOrder for Install, Update and Restore and in UninstallOrder for
        /// Uninstall and Scan. OrderBy is stable, so installers with equal order
        /// keep their collection order.
        /// </summary>
        private void Apply(Mode mode, MyLocalizedStrings localizedStrings, IList<Item> completedItems)
        {
            // sort the items by install order (or uninstall order for Uninstall and Scan)
            var items = Installers.OrderBy(installer => mode == Mode.Install || mode == Mode.Update || mode == Mode.Restore
                                                            ? installer.InstallOrder
                                                            : installer.UninstallOrder);

            // apply the items
            foreach (var installer in items)
            {
                // Ordering example: installers A (order 2), B (order 1) and C (order 2) apply as
                // B, A, C, which leaves completedItems as C, A, B. Commit and rollback then visit
                // them in that order.
                try
                {
                    // set up the progress
                    progress.ItemName = installer.Name;
                    // Resets the item tick budget before the call, so the installer's TicksChanged
                    // reports are measured against its own ExpectedTicks.
                    progress.ItemExpectedTicks = installer.ExpectedTicks;

                    // build the parameters
                    var context = GetContext();
                    // A missing key means false. A value that is not a boxed bool makes the cast
                    // throw, which is caught below and reported as this installer's failure.
                    var clean = Parameters.ContainsKey("Clean") ? (bool) Parameters["Clean"] : false;
                    // Read the same way as Clean. It is used only in Restore mode, and a missing
                    // key means false.
                    var configOnly = Parameters.ContainsKey("ConfigOnly")
                                         ? (bool) Parameters["ConfigOnly"]
                                         : false;

                    // call the appropriate method on IInstaller and get the state we need to do a rollback
                    object state = null;
                    // Only the mode's own method is called. The returned state is kept for the
                    // matching commit or rollback call.
                    switch (mode)
                    {
                        case Mode.Install:
                            // Install receives the Clean flag read above.
                            state = installer.Install(clean, context);
                            break;

                        case Mode.Restore:
                            // Restore receives ConfigOnly, not Clean.
                            state = installer.Restore(configOnly, context);
                            break;

                        case Mode.Update:
                            // Update receives no flag.
                            state = installer.Update(context);
                            break;

                        case Mode.Uninstall:
                            // Uninstall receives the Clean flag read above.
                            state = installer.Uninstall(clean, context);
                            break;

                        case Mode.Scan:
                            // No installer method is called, so state stays null for this item.
                            context.Action = new LocalizedString(GetType(), "Scan.Apply", "Applying {0}", installer.Name);
                            break;

                    }

                    // the operation completed successfully, so record the item and its state
                    progress.ItemCompleted();

                    // Built only after the call returned and progress advanced, so a throwing
                    // installer never gets an Item.
                    var item = new Item
                                   {
                                       Installer = installer,
                                       State = state

                                   };

                    // Inserting at the front keeps the list in reverse apply order. Commit and
                    // Rollback iterate it as is, so the last applied item is handled first.
                    completedItems.Insert(0, item);
                }
                catch (Exception ex)
                {
                    // Wraps the failure with a message naming the installer. PerformTransaction
                    // catches it and starts rollback.
                    throw new Exception(string.Format(localizedStrings.ItemActionFailed, installer.Name), ex);
                }
            }
        }

        /// <summary>
        /// Visits items newest-first. Each installer gets back the state its apply call returned.
        /// </summary>
        private void Commit(Mode mode, MyLocalizedStrings localizedStrings, IEnumerable<Item> completedItems)
        {
            foreach (var item in completedItems)
            {
                try
                {
                    // set up the progress
                    progress.ItemName = item.Installer.Name;
                    // Resets the item tick budget for the commit call, just as Apply does.
                    progress.ItemExpectedTicks = item.Installer.ExpectedTicks;

                    // build the parameters
                    var context = GetContext();

                    // call the appropriate method on IInstaller and provide the state we got from the
                    // install method
                    switch (mode)
                    {
                        case Mode.Install:
                            // InstallCommit receives the state from Install, which may be null.
                            item.Installer.InstallCommit(item.State, context);
                            break;

                        case Mode.Restore:
                            // RestoreCommit receives the state from Restore.
                            item.Installer.RestoreCommit(item.State, context);
                            break;

                        case Mode.Update:
                            // UpdateCommit receives the state from Update.
                            item.Installer.UpdateCommit(item.State, context);
                            break;

                        case Mode.Uninstall:
                            // UninstallCommit receives the state from Uninstall.
                            item.Installer.UninstallCommit(item.State, context);
                            break;

                        case Mode.Scan:
                            // Scan has nothing to commit, so this only sets the context's action
                            // text.
                            context.Action = new LocalizedString(GetType(), "Scan.Commit", 
                                "Committing {0}", item.Installer.Name);
                            break;
                    }

                    // the operation completed successfully, so record the item and its state
                    progress.ItemCompleted();
                }
                catch (Exception ex)
                {
                    // Stops the loop at the first failure. PerformTransaction wraps this again in
                    // an InstallException with CommitFailed.
                    throw new InvalidOperationException(string.Format(localizedStrings.ItemCommitFailed, item.Installer.Name), ex);
                }
            }
        }

        /// <summary>
        /// Visits successfully applied items newest-first, so later changes are undone before the
        /// ones they may depend on.
        /// </summary>
        private void Rollback(Mode mode, MyLocalizedStrings localizedStrings, IEnumerable<Item> completedItems)
        {
            foreach (var item in completedItems)
            {
                try
                {
                    // set up the progress
                    progress.ItemName = item.Installer.Name;
                    progress.ItemExpectedTicks = item.Installer.ExpectedTicks;

                    // build the parameters
                    var context = GetContext();

                    // call the appropriate method on IInstaller and provide the state we got from the
                    // install method
                    switch (mode)
                    {
                        case Mode.Install:
                            // Each rollback method receives the state from its own apply call.
                            item.Installer.InstallRollback(item.State, context);
                            break;

                        case Mode.Restore:
                            item.Installer.RestoreRollback(item.State, context);
                            break;

                        case Mode.Update:
                            item.Installer.UpdateRollback(item.State, context);
                            break;

                        case Mode.Uninstall:
                            item.Installer.UninstallRollback(item.State, context);
                            break;

                        case Mode.Scan:
                            // Scan has nothing to roll back, so this only sets the context's
                            // action text.
                            context.Action = new LocalizedString(GetType(), "Scan.Rollback",
                                "Rolling back {0}", item.Installer.Name);
                            break;

                    }

                    // the operation completed successfully, so record the item and its state
                    progress.ItemCompleted();
                }
                catch (Exception ex)
                {
                    // Stops the loop at the first failure. PerformTransaction keeps this exception
                    // as RollbackError.
                    throw new InvalidOperationException(string.Format(localizedStrings.ItemRollbackFailed, item.Installer.Name), ex);
                }
            }
        }

        /// <summary>
        /// Method for determining the sum of the maximum expected total number of ticks across all
        /// IInstaller objects.
        /// </summary>
        /// <returns></returns>
        private int GetTotalExpectedTicks()
        {
            // deal with the case where an IInstaller does not report a MaxExpectedTicks
            const int minTotalTicks = 1;

            // Example: installers reporting 5, 3 and 2 ticks give a total of 10. A zero anywhere
            // throws instead.
            var total = 0;
            foreach (var installer in Installers)
            {
                try
                {
                    // Read once per installer here, and read again in each phase when that item
                    // starts.
                    var ticks = installer.ExpectedTicks;
                    // The limit applies to each installer, not to the sum, so every installer must
                    // report at least one tick.
                    if (ticks < minTotalTicks)
                        throw new InvalidOperationException(new LocalizedString(
                            GetType(), "BadExpectedTicks",
                            "Expected ticks must be greater than or equal to {0}.", minTotalTicks));
                    // Added only after the installer's value passed the check.
                    total += ticks;
                }
                catch (Exception ex)
                {
                    // Also catches the BadExpectedTicks exception thrown just above, so that error
                    // reaches the caller as the inner exception of this one, which names the
                    // installer.
                    throw new InvalidOperationException(new LocalizedString(
                        GetType(), "ItemMaxExpectedTicksFailed",
                        "'{0}' reported a problem determining the maximum expected ticks.", installer.Name), ex);
                }
            }
            // The sum of every installer's ExpectedTicks; with no installers it is 0.
            return total;
        }

        /// <summary>
        /// Builds a new context for each installer call in each phase, so handlers attached here
        /// never pile up on one context.
        /// </summary>
        private InstallerContext GetContext()
        {
            // Every context gets this transaction's Parameters and Log as they are at the time of
            // the call.
            var context = new InstallerContext(Parameters, Log);
            // Forwards the installer's action text to the shared progress.
            context.ActionChanged += (sender, e) => progress.ItemAction = e.Value;
            // Forwards detail text to progress.ItemDetail.
            context.DetailChanged += (sender, e) => progress.ItemDetail = e.Value;
            // Forwards tick reports to progress.ItemTicks for the current item.
            context.TicksChanged += (sender, e) => progress.ItemTicks = e.Value;
            // Re-raises through OnParameterNotFound, so subscribers see this transaction as the
            // sender.
            context.ParameterNotFound += (sender, e) => OnParameterNotFound(e);

            return context;
        }

        #endregion
    }
}
