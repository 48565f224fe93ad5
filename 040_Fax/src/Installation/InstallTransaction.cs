/*
 * Runs a set of installers as one transaction in one of five modes: each installer's apply step
 * runs in order, then every applied installer is committed; if any apply step fails, the
 * installers already applied are rolled back instead. Install, Uninstall, Restore, Update and Scan
 * only choose the mode and its messages, then hand both to PerformTransaction. PerformTransaction
 * drives Apply, Rollback and Commit over a shared history list. Each history entry pairs an
 * installer with the state its apply step returned, and that state goes back to the same
 * installer's commit or rollback method. Progress is reported through one InstallProgressInfo,
 * updated directly and through events raised by a fresh InstallerContext for each step.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using Fax.Diagnostics; 
using Fax.Installation; 
using Fax.Localization; 

namespace Fax.Installation
{
	/// <summary>
	/// Specifies installers to work with, and coordinates their activities.
	/// </summary>
	public class InstallTransaction
	{
		// 
		// Parameters and state
		// 

		public IEnumerable<IInstaller> Installers { get; set; }												// Installers to work with
		/// <summary>
		/// Defaults to a NullLog from the constructor; it is passed into every InstallerContext
		/// that GetContext builds.
		/// </summary>
		public Log Log { get; set; }																		// Optional log for install (and uninstall, restore) operations
		/// <summary>
		/// Apply reads the optional keys Clean and ConfigOnly from here, and each InstallerContext
		/// receives the dictionary; a value under either key that is not a bool makes the unboxing
		/// cast throw, which fails that installer's apply step.
		/// </summary>
		public IDictionary<string, object> Parameters { get; set; }											// Named parameters passed to the installers

		/// <summary>
		/// Raised when an InstallerContext reports a missing parameter; GetContext forwards each
		/// context's event here with this transaction as sender.
		/// </summary>
		public event EventHandler<ParameterNotFoundEventArgs> ParameterNotFound;
		protected virtual void OnParameterNotFound(ParameterNotFoundEventArgs args)
		{
			// Copying the delegate to a local first means a handler removed by another thread
			// between the null check and the call cannot cause a NullReferenceException.
			var evt = ParameterNotFound;
			if (evt != null)
				evt(this, args);
		}

		/// <summary>
		/// Returns the same instance for the life of the transaction, so a caller can keep the
		/// reference; PerformTransaction resets it with Initialize at the start of each run.
		/// </summary>
		public InstallProgressInfo Progress
		{
			get { return progress; }
		}
		private readonly InstallProgressInfo progress = new InstallProgressInfo();


		// 
		// Constructors
		// 

		public InstallTransaction()
		{
			// These defaults keep Installers, Log and Parameters non-null, so the run methods can
			// use them without checks unless a caller sets one to null.
			Installers = new List<IInstaller>();
			Log = new NullLog();
			Parameters = new Dictionary<string, object>();
		}


		// 
		// Public methods
		// 

		/// <summary>
		/// Install all components.
		/// </summary>
		public void Install()
		{
			// The Item messages are format strings whose {0} receives the installer name in Apply,
			// Commit and Rollback.
			var localizedStrings = new MyLocalizedStrings
			{
				Running = new LocalizedString(GetType(), "Summary.Installing", "Installing"),
				Committing = new LocalizedString(GetType(), "Summary.InstallCommitting", "Committing install"),
				RollingBack = new LocalizedString(GetType(), "Summary.InstallRollingBack", "Rolling back install"),
				ActionFailedSafely = new LocalizedString(GetType(), "InstallFailedSafely", "Install failed and was rolled back."),
				ActionFailedBadly = new LocalizedString(GetType(), "InstallFailedBadly", "Install failed but could not be rolled back, leaving it in an unknown state."),
				CommitFailed = new LocalizedString(GetType(), "InstallCommitFailed", "Install failed during the commit phase, leaving it in an unknown state."),
				ItemActionFailed = new LocalizedString(GetType(), "ItemInstallFailed", "'{0}' reported a problem during the install phase."),
				ItemCommitFailed = new LocalizedString(GetType(), "ItemInstallCommitFailed", "'{0}' reported a problem during the install commit phase."),
				ItemRollbackFailed = new LocalizedString(GetType(), "ItemInstallRollbackFailed", "'{0}' reported a problem during the install rollback phase.")
			};

			PerformTransaction(Mode.Install, localizedStrings);
		}

		/// <summary>
		/// Uninstall all components.
		/// </summary>
		public void Uninstall()
		{
			var localizedStrings = new MyLocalizedStrings
			{
				Running = new LocalizedString(GetType(), "Summary.Uninstalling", "Uninstalling"),
				Committing = new LocalizedString(GetType(), "Summary.UninstallCommitting", "Committing uninstall"),
				RollingBack = new LocalizedString(GetType(), "Summary.UninstallRollingBack", "Rolling back uninstall"),
				ActionFailedSafely = new LocalizedString(GetType(), "UninstallFailedSafely", "Uninstall failed and was rolled back."),
				ActionFailedBadly = new LocalizedString(GetType(), "UninstallFailedBadly", "Uninstall failed but could not be rolled back, leaving it in an unknown state."),
				CommitFailed = new LocalizedString(GetType(), "UninstallCommitFailed", "Uninstall failed during the commit phase, leaving it in an unknown state."),
				ItemActionFailed = new LocalizedString(GetType(), "ItemUninstallFailed", "'{0}' reported a problem during the uninstall phase."),
				ItemCommitFailed = new LocalizedString(GetType(), "ItemUninstallCommitFailed", "'{0}' reported a problem during the uninstall commit phase."),
				ItemRollbackFailed = new LocalizedString(GetType(), "ItemUninstallRollbackFailed", "'{0}' reported a problem during the uninstall rollback phase.")
			};

			PerformTransaction(Mode.Uninstall, localizedStrings);
		}

		/// <summary>
		/// Restore all components.
		/// </summary>
		public void Restore()
		{
			var localizedStrings = new MyLocalizedStrings
			{
				Running = new LocalizedString(GetType(), "Summary.Restoring", "Restoring"),
				Committing = new LocalizedString(GetType(), "Summary.RestoreCommitting", "Committing Restore"),
				RollingBack = new LocalizedString(GetType(), "Summary.RestoreRollingBack", "Rolling back Restore"),
				ActionFailedSafely = new LocalizedString(GetType(), "RestoreFailedSafely", "Restore failed and was rolled back."),
				ActionFailedBadly = new LocalizedString(GetType(), "RestoreFailedBadly", "Restore failed but could not be rolled back, leaving it in an unknown state."),
				CommitFailed = new LocalizedString(GetType(), "RestoreCommitFailed", "Restore failed during the commit phase, leaving it in an unknown state."),
				ItemActionFailed = new LocalizedString(GetType(), "ItemRestoreFailed", "'{0}' reported a problem during the Restore phase."),
				ItemCommitFailed = new LocalizedString(GetType(), "ItemRestoreCommitFailed", "'{0}' reported a problem during the Restore commit phase."),
				ItemRollbackFailed = new LocalizedString(GetType(), "ItemRestoreRollbackFailed", "'{0}' reported a problem during the Restore rollback phase.")
			};

			PerformTransaction(Mode.Restore, localizedStrings);
		}

		/// <summary>
		/// Update all components that have not been applied in existing installation.
		/// </summary>
		public void Update()
		{
			var localizedStrings = new MyLocalizedStrings
			{
				Running = new LocalizedString(GetType(), "Summary.Updating", "Updating"),
				Committing = new LocalizedString(GetType(), "Summary.UpdateCommitting", "Committing Update"),
				RollingBack = new LocalizedString(GetType(), "Summary.UpdateRollingBack", "Rolling back Update"),
				ActionFailedSafely = new LocalizedString(GetType(), "UpdateFailedSafely", "Update failed and was rolled back."),
				ActionFailedBadly = new LocalizedString(GetType(), "UpdateFailedBadly", "Update failed but could not be rolled back, leaving it in an unknown state."),
				CommitFailed = new LocalizedString(GetType(), "UpdateCommitFailed", "Update failed during the commit phase, leaving it in an unknown state."),
				ItemActionFailed = new LocalizedString(GetType(), "ItemUpdateFailed", "'{0}' reported a problem during the Update phase."),
				ItemCommitFailed = new LocalizedString(GetType(), "ItemUpdateCommitFailed", "'{0}' reported a problem during the Update commit phase."),
				ItemRollbackFailed = new LocalizedString(GetType(), "ItemUpdateRollbackFailed", "'{0}' reported a problem during the Update rollback phase.")
			};

			PerformTransaction(Mode.Update, localizedStrings);
		}

		/// <summary>
		/// Determine which components have been applied in existing installation.
		/// </summary>
		public void Scan()
		{
			// Scan gets a full message set although Apply, Commit and Rollback call no installer
			// methods in this mode; they only set the context's Action text.
			var localizedStrings = new MyLocalizedStrings
			{
				Running = new LocalizedString(GetType(), "Summary.Scanning", "Scanning"),
				Committing = new LocalizedString(GetType(), "Summary.ScanCommitting", "Committing Scan"),
				RollingBack = new LocalizedString(GetType(), "Summary.ScanRollingBack", "Rolling back Scan"),
				ActionFailedSafely = new LocalizedString(GetType(), "ScanFailedSafely", "Scan failed and was rolled back."),
				ActionFailedBadly = new LocalizedString(GetType(), "ScanFailedBadly", "Scan failed but could not be rolled back, leaving it in an unknown state."),
				CommitFailed = new LocalizedString(GetType(), "ScanCommitFailed", "Scan failed during the commit phase, leaving it in an unknown state."),
				ItemActionFailed = new LocalizedString(GetType(), "ItemScanFailed", "'{0}' reported a problem during the Scan phase."),
				ItemCommitFailed = new LocalizedString(GetType(), "ItemScanCommitFailed", "'{0}' reported a problem during the Scan commit phase."),
				ItemRollbackFailed = new LocalizedString(GetType(), "ItemScanRollbackFailed", "'{0}' reported a problem during the Scan rollback phase.")
			};

			PerformTransaction(Mode.Scan, localizedStrings);
		}

		// 
		// Private methods
		// 

		/// <summary>
		/// Invoke the correct method on each installer.
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="localizedStrings"></param>
		private void PerformTransaction(Mode mode, MyLocalizedStrings localizedStrings)
		{
			// Applied installers are inserted at the front of this list, so Rollback and Commit
			// both visit them from the most recently applied back to the first.
			var history = new List<Item>();

			// InstallAction
			try
			{
				string runningAction = localizedStrings.Running;
				// Counting ticks inside the try means an installer reporting fewer than one
				// expected tick fails the run through the rollback path; with the history still
				// empty nothing is rolled back, so the result is the ActionFailedSafely message.
				int totalExpectedTicks = GetTotalExpectedTicks();

				progress.Initialize(runningAction, totalExpectedTicks);

				// If the third of five installers throws, history holds the first two in reverse
				// order, and the third is not rolled back because it was never added.
				Apply(mode, localizedStrings, history);
			}
			catch (Exception ex)
			{
				// A rollback failure is kept rather than thrown, so the original apply error stays
				// the inner exception while the rollback error travels separately in
				// RollbackError.
				Exception rollbackException = null;
				try
				{
					progress.Summary = localizedStrings.RollingBack;
					Rollback(mode, localizedStrings, history);
				}
				catch (Exception rex)
				{
					rollbackException = rex;
				}

				// ActionFailedSafely means every applied item rolled back; ActionFailedBadly means
				// one of them threw, which also leaves the history items after it not rolled back.
				LocalizedString message = rollbackException == null ? localizedStrings.ActionFailedSafely : localizedStrings.ActionFailedBadly;
				throw new InstallException(message, ex) { RollbackError = rollbackException };
			}

			// CommitAction
			try
			{
				// Commit runs only after every installer applied successfully; a commit failure is
				// not followed by any rollback, so items committed before it stay committed.
				progress.Summary = (string)localizedStrings.Committing;
				Commit(mode, localizedStrings, history);
			}
			catch (Exception ex)
			{
				throw new InstallException(localizedStrings.CommitFailed, ex);
			}
		}

		/// <summary>
		/// Iterate the installers and carry out the apply operations
		/// </summary>
		private void Apply(Mode mode, MyLocalizedStrings localizedStrings, IList<Item> completedItems)
		{
			// Install, Update and Restore use InstallOrder; Uninstall and Scan sort by
			// UninstallOrder. OrderBy is stable, so installers with equal order keep their
			// enumeration order.
			var installers = Installers.OrderBy(installer => mode == Mode.Install || mode == Mode.Update || mode == Mode.Restore ? installer.InstallOrder : installer.UninstallOrder);
			// Run Apply operation on each installer
			foreach (IInstaller installer in installers)
			{
				// Any failure here, including a bad Clean or ConfigOnly value, is wrapped with the
				// installer's name and ends the loop, so later installers are never applied.
				try
				{
					progress.ItemName = installer.Name;
					progress.ItemExpectedTicks = installer.ExpectedTicks;

					// A fresh context per installer carries the shared Parameters and Log and
					// feeds its action, detail and tick changes into progress.
					InstallerContext context = GetContext();
					// Both flags default to false when the key is absent and are read again for
					// every installer.
					bool clean = (Parameters.ContainsKey("Clean")) ? (bool)Parameters["Clean"] : false;
					bool configOnly = (Parameters.ContainsKey("ConfigOnly")) ? (bool)Parameters["ConfigOnly"] : false;
					object state = null;
					// Each mode calls its matching installer method and keeps the returned object
					// as that installer's state; Scan calls nothing, so its state stays null.
					switch (mode)
					{
						case Mode.Install:
							state = installer.Install(clean, context);
							break;
						case Mode.Restore:
							state = installer.Restore(configOnly, context);
							break;
						case Mode.Update:
							state = installer.Update(context);
							break;
						case Mode.Uninstall:
							state = installer.Uninstall(clean, context);
							break;
						case Mode.Scan:
							context.Action = new LocalizedString(GetType(), "Scan.Apply", "Applying {0}", installer.Name);
							break;
					}

					// Progress is advanced before the history entry is added, so an exception from
					// ItemCompleted would leave this installer out of the rollback.
					progress.ItemCompleted();

					// Add installer to completed items list
					var history = new Item { Installer = installer, State = state };
					// Add newly created history item at beginning of completedItems list:
					// It will be used in reverse order when rolling back
					completedItems.Insert(0, history);
				}
				catch (Exception ex)
				{
					// string.Format relies on LocalizedString converting to a string, giving for
					// example "'Database' reported a problem during the install phase."
					throw new Exception(string.Format(localizedStrings.ItemActionFailed, installer.Name), ex);
				}
			}
		}

		/// <summary>
		/// Iterate the installers and carry out the commit operations
		/// </summary>
		private void Commit(Mode mode, MyLocalizedStrings localizedStrings, IEnumerable<Item> completedItems)
		{
			// Run Commit operation on each installer
			foreach (var item in completedItems)
			{
				// The first commit that throws ends the loop, so installers later in the history
				// are never committed.
				try
				{
					progress.ItemName = item.Installer.Name;
					progress.ItemExpectedTicks = item.Installer.ExpectedTicks;

					var context = GetContext();
					// The state passed back is the exact object the same installer's apply method
					// returned.
					switch (mode)
					{
						case Mode.Install:
							item.Installer.InstallCommit(item.State, context);
							break;
						case Mode.Restore:
							item.Installer.RestoreCommit(item.State, context);
							break;
						case Mode.Update:
							item.Installer.UpdateCommit(item.State, context);
							break;
						case Mode.Uninstall:
							item.Installer.UninstallCommit(item.State, context);
							break;
						case Mode.Scan:
							context.Action = new LocalizedString(GetType(), "Scan.Commit", "Committing {0}", item.Installer.Name);
							break;
					}

					progress.ItemCompleted();
				}
				catch (Exception ex)
				{
					// Wrapped here with the installer name, then wrapped again by
					// PerformTransaction in an InstallException carrying CommitFailed.
					throw new InvalidOperationException(string.Format(localizedStrings.ItemCommitFailed, item.Installer.Name), ex);
				}
			}
		}

		/// <summary>
		/// Iterate the installers and carry out the rollback operations
		/// </summary>
		private void Rollback(Mode mode, MyLocalizedStrings localizedStrings, IEnumerable<Item> completedItems)
		{
			// Run Rollback operation on each entry in completedItems
			foreach (var item in completedItems)
			{
				// A throw here ends the loop and leaves the remaining, earlier-applied installers
				// not rolled back; PerformTransaction records it as RollbackError.
				try
				{
					progress.ItemName = item.Installer.Name;
					progress.ItemExpectedTicks = item.Installer.ExpectedTicks;
				
					var context = GetContext();
					switch (mode)
					{
						case Mode.Install:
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
							context.Action = new LocalizedString(GetType(), "Scan.Rollback", "Rolling back {0}", item.Installer.Name);
							break;
					}

					progress.ItemCompleted();
				}
				catch (Exception ex)
				{
					throw new InvalidOperationException(string.Format(localizedStrings.ItemRollbackFailed, item.Installer.Name), ex);
				}
			}
		}

		/// <summary>
		/// Iterate the installers and find the total maximum expected ticks
		/// </summary>
		/// <returns></returns>
		private int GetTotalExpectedTicks()
		{
			int totalExpectedTicks = 0;

			foreach (IInstaller installer in Installers)
			{
				try
				{
					// For example, installers expecting 3 and 5 ticks give a total of 8; a value
					// of 0 or less throws.
					int maxTicks = installer.ExpectedTicks;
					if (maxTicks < 1)
						throw new InvalidOperationException(new LocalizedString(GetType(), "BadExpectedTicks", "Expected ticks must be greater than or equal to {0}.", 1));

					totalExpectedTicks = totalExpectedTicks + maxTicks;
				}
				catch (Exception ex)
				{
					// The inner exception keeps the original cause, including the below-one check,
					// while the outer message names the installer.
					throw new InvalidOperationException(new LocalizedString(GetType(), "ItemMaxExpectedTicksFailed", "'{0}' reported a problem determining the maximum expected ticks.", installer.Name), ex);
				}
			}

			return totalExpectedTicks;
		}

		/// <summary>
		/// A new context is built for every apply, commit and rollback step; its events write
		/// straight into the shared progress object, and its ParameterNotFound event is raised
		/// again from this transaction.
		/// </summary>
		private InstallerContext GetContext()
		{
			var context = new InstallerContext(Parameters, Log);
			context.ActionChanged += (sender, e) => progress.ItemAction = e.Value;
			context.DetailChanged += (sender, e) => progress.ItemDetail = e.Value;
			context.TicksChanged += (sender, e) => progress.ItemTicks = e.Value;
			context.ParameterNotFound += (sender, e) => OnParameterNotFound(e);

			return context;
		}

		#region Nested types

		/// <summary>
		/// Internal type to track installers and their private state
		/// </summary>
		private class Item
		{
			/// <summary>
			/// The installer whose apply step succeeded.
			/// </summary>
			public IInstaller Installer;
			/// <summary>
			/// Whatever the installer's apply method returned, possibly null; only that installer
			/// interprets it.
			/// </summary>
			public object State;
		}

		/// <summary>
		/// Selects which installer method each phase calls; Scan calls none of them.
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
		/// One set of messages per mode: Running, Committing and RollingBack become the progress
		/// summary, the three whole-run failure messages become InstallException messages, and the
		/// Item ones are formatted with the installer name.
		/// </summary>
		private struct MyLocalizedStrings
		{
			public LocalizedString Running;
			public LocalizedString Committing;
			public LocalizedString RollingBack;
			public LocalizedString ActionFailedSafely;
			public LocalizedString ActionFailedBadly;
			public LocalizedString CommitFailed;
			public LocalizedString ItemActionFailed;
			public LocalizedString ItemRollbackFailed;
			public LocalizedString ItemCommitFailed;
		}
		
		#endregion
	}
}
