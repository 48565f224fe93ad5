/*
 * Builds the setup wizard's page flow as an iterator over the settings and feature state held by
 * the shared manager. OnStart builds the welcome, modify, EULA and feature-selection pages once,
 * on the first start. Pages then yields them in order. It then runs up to three task sequences
 * from the workers array (preparation, install, configure), with a step-done page between steps,
 * and ends on a done page or an error page. Back navigation is handled by checking
 * MostRecentResult after each yield and jumping to an earlier loop. The Settings flags are both
 * read and written along the way, so a mode chosen on one page steers every later step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonInstall.Features;
using CommonInstall.Pages;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI;
using WelleTec.Tools.UI.Wizard;
using TaskWizard;
using TaskWizard.Pages;
using CommonInstall.Properties;

namespace CommonInstall
{
	/// <summary>
	/// OnStart(true) must run before Pages is enumerated, because Pages reads the page fields it
	/// creates.
	/// </summary>
	public class CommonInstallSequence : TaskWizardSequence
	{
		// ReSharper disable NotAccessedField.Local
		private static readonly Localizer loc = new Localizer();
		// ReSharper restore NotAccessedField.Local
		private readonly CommonInstallManager manager;
		/// <summary>
		/// Indexed by step: 0 is preparation, 1 is install, 2 is configure, so the array needs at
		/// least three entries whenever all steps can run.
		/// </summary>
		private readonly TaskWorker[] workers;
		/// <summary>
		/// These pages stay null until the first OnStart. Only one of the two welcome pages is ever
		/// created, depending on IsPrepareOnly.
		/// </summary>
		private EulaPage eulaPage;
		private FeatureSelectionSequence featureSelectionSequence;
		private ModifyPage modifyPage;
		private PrepareWelcomePage prepareWelcomePage;
		private InstallWelcomePage setupWelcomePage;

		public CommonInstallSequence(CommonInstallManager manager, TaskWorker[] workers)
			: base(manager, TaskWizardSequenceHandling.Exceptions)
		{
			this.manager = manager;
			this.workers = workers;
			PreventBackFromFirstPage = true;
		}

		private BasicWizardPageFrame StandardFrame
		{
			[DebuggerStepThrough]
			get { return (BasicWizardPageFrame) GetFrame(typeof (BasicWizardPageFrame)); }
		}

		private WizardSidebarPageFrame SidebarFrame
		{
			[DebuggerStepThrough]
			get { return (WizardSidebarPageFrame) GetFrame(typeof (WizardSidebarPageFrame)); }
		}

		protected override void OnStart(bool firstTime)
		{
			if (firstTime)
			{
				// Example: not an upgrade, IsRemoval set, and the highest feature state is
				// Installed, so the modify page is shown even when nothing is fully set up.
				bool showModifyPage = (manager.Settings.IsUpgrade == false) &&
				                      (
				                      	manager.Features.IsAnythingFullySetup ||
				                      	((manager.Features.GetHighestFeatureState() == FeatureState.Installed) && manager.Settings.IsRemoval));
				if (showModifyPage)
				{
					// Uses non-short-circuit OR. The selection buttons appear only when one of the
					// three modes was already requested.
					bool includeSelectionButtons = manager.Settings.IsRemoval | manager.Settings.IsModify | manager.Settings.IsRepair;

					// Precedence is Remove, then Repair, then Modify.
					ModifyMode modifyMode = ModifyMode.Modify;
					if (manager.Settings.IsRemoval)
					{
						modifyMode = ModifyMode.Remove;
					}
					else if (manager.Settings.IsRepair)
					{
						modifyMode = ModifyMode.Repair;
					}

					modifyPage = new ModifyPage(modifyMode, includeSelectionButtons);
				}

				if (manager.Settings.IsPrepareOnly)
				{
					prepareWelcomePage = new PrepareWelcomePage(manager);
				}
				else
				{
					setupWelcomePage = new InstallWelcomePage(manager);
				}

				// Cleared on every first start so an earlier EULA page is not reused once the EULA
				// has been accepted.
				eulaPage = null;
				if (manager.Settings.AcceptedEula == false)
				{
					eulaPage = new EulaPage(Resources.Eula);
				}

				featureSelectionSequence = new FeatureSelectionSequence(manager);
			}

			// The footer link shows the application version and opens the About dialog through
			// CurrentButtons_LinkClicked.
			CurrentButtons.LinkEnabled = true;
			CurrentButtons.LinkText = AboutAssembly.GetApplicationVersionText(manager.ApplicationShortName);
			CurrentButtons.LinkClicked += CurrentButtons_LinkClicked;

			base.OnStart(firstTime);

			// Tell the wizard what our sidebar is and it will handle the rest.
			SidebarFrame.SidebarWidth = Resources.setup_sidebar.Width;
			SidebarFrame.SidebarImage = Resources.setup_sidebar;
			SidebarFrame.BackColor = Color.White;
		}

		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			// The header shows step1 while no feature has reached Configured, otherwise stepNone;
			// the inner loop re-applies it on each pass.
			Image stepImage = manager.Features.GetHighestFeatureState() < FeatureState.Configured
			                  	? Resources.step1
			                  	: Resources.stepNone;
			StandardFrame.HeaderImage = stepImage;

			// The outer loop is re-entered only when Back from feature selection breaks out of the
			// inner loop.
			while (true)
			{
				#region Welcome/Modify

				// ALWAYS show the modify page or welcome page.
				if (modifyPage != null)
				{
					// Refresh the state of the manager since the user may have messed with the products before we started.
					if (MostRecentResult == WizardResult.Back)
					{
						manager.Log.Info("Reloading install state upon return to modify page.");
						manager.LoadInstallState();
					}

					// After the page returns, the chosen mode is written into Settings, which
					// decides the feature-selection and step flags further on.
					yield return modifyPage;
					// Setting one of these flags clears the other two, so choosing a different mode
					// after going Back leaves only the new mode's flag set.
					switch (modifyPage.SelectedMode)
					{
						case ModifyMode.Repair:
							manager.Settings.IsRepair = true;
							break;
						case ModifyMode.Remove:
							manager.Settings.IsRemoval = true;
							break;
						default:
							manager.Settings.IsModify = true;
							break;
					}
				}
				else
				{
					// Arriving here by Back skips the welcome page and lands on the EULA first.
					// Example: with no EULA page and a Back arrival, the first pass yields
					// nothing, the loop condition still sees Back, and the second pass shows the
					// welcome page.
					bool showWelcomePage = MostRecentResult != WizardResult.Back;
					do
					{
						if (showWelcomePage)
						{
							// The cast gives both operands of ?? a common type; setupWelcomePage
							// is null in prepare-only mode.
							yield return (IWizardSequencable) setupWelcomePage ?? prepareWelcomePage;
						}
						showWelcomePage = true;

						#region EULA

						if (eulaPage != null)
						{
							yield return eulaPage;

							// Store whether or not they accepted it.
							manager.Settings.AcceptedEula = eulaPage.AcceptedEula;
						}

						#endregion
					} while (MostRecentResult == WizardResult.Back);
				}

				#endregion

				// This is switched on only after the welcome, modify and EULA steps.
				ConfirmCancellation = true;

				// Inside this loop, continue returns to feature selection and break returns to the
				// welcome or modify page.
				while (true)
				{
					#region Feature Selection

					StandardFrame.HeaderImage = stepImage;
					bool upgradingOrRepairing = manager.Settings.IsUpgrade || manager.Settings.IsRepair;

					bool showSelectionPage =
						manager.Settings.IsClientOnlyMsi ||
						manager.Settings.IsModify ||
						manager.Settings.IsRemoval ||
						manager.Features.GetHighestFeatureState() < FeatureState.Installed ||
						manager.Features.IsAnythingFullySetup;
					// Upgrades and repairs always skip feature selection, whatever the other flags
					// say.
					bool showFeatureSelectionPage = (upgradingOrRepairing == false) && showSelectionPage;

					if (showFeatureSelectionPage)
					{
						yield return featureSelectionSequence;
					}

					// If feature selection was skipped, this still sees the result of the page
					// before it, so Back there also returns to the welcome or modify page.
					if (MostRecentResult == WizardResult.Back)
					{
						break;
					}

					manager.LogFeatureSelection();

					#endregion

					#region Task Pages (Preparation, Setup/Install, and Configuration)

					// Collects RanTasks across all three steps and is passed to the done page.
					bool anyTasksRan = false;
					string donePageText = loc.Get("NoChangesRequired", "No changes were required.");

					#region Preparation

					// Example: in removal mode only the install step (workers[1]) runs; in
					// config-only mode only the configure step runs.
					bool showPrepWorkerPage = manager.Settings.IsConfigOnly == false && manager.Settings.IsRemoval == false;
					bool showNextStepPage = manager.Settings.IsPrepareOnly == false && manager.Settings.IsConfigOnly == false;
					bool showNextConfigStepPage = (manager.Settings.IsPrepareOnly == false) && (manager.Settings.IsRemoval == false);
					bool showAnyTaskPage = false;

					if (showPrepWorkerPage)
					{
						StandardFrame.HeaderImage = Resources.step1;
						// The worker is reset before each new sequence wraps it, because Back can
						// route through the same worker again.
						workers[0].Reset();
						TaskWorkSequence step1Seq = new TaskWorkSequence(workers[0]);
						yield return step1Seq;

						if (MostRecentResult == WizardResult.Back)
						{
							// Back from preparation returns to feature selection.
							continue;
						}

						// Incomplete work ends the wizard without a done page.
						if (step1Seq.CompletedWork == false)
						{
							yield break;
						}

						if (step1Seq.RanTasks)
						{
							donePageText = loc.Get("PrepChangesMade", "Your system now meets the requirements of your chosen features.");
						}
						else
						{
							donePageText = loc.Get("PrepNoChangesMade", "Your system meets the requirements of your chosen features.");
						}
						anyTasksRan = step1Seq.RanTasks;
						// Decides whether a step-done page is shown before the next step.
						showAnyTaskPage = step1Seq.DisplayedTaskPages || step1Seq.RanTasks;
					}

					#endregion


					#region Prepare for Install/Upgrade

					// Needed because break inside the do-while below only leaves that loop, not
					// the feature-selection loop.
					bool returnToFeatureSelection = false;
					bool anyTaskPagesThisSection = false;
					if (showNextStepPage)
					{
						if (manager.Settings.IsRemoval == false)
						{
							StandardFrame.HeaderImage = Resources.step2;
						}

						TaskWorkSequence step2Seq = null;
						do
						{
							if (showAnyTaskPage)
							{
								yield return new StepDonePage(loc.Get("NextStepIsInstall", "Ready to install"),
								                              donePageText + " " +
								                              loc.Get("ContinueWithInstall", "To continue with setup, click Next."), true);
							}

							// On the first pass this sees the previous step's result, which is not
							// Back. Example: if no done page is shown and the user presses Back
							// inside step2Seq, the loop repeats, this check sees Back, and control
							// returns to feature selection.
							if (MostRecentResult == WizardResult.Back)
							{
								returnToFeatureSelection = true;
								break;
							}

							workers[1].Reset();
							step2Seq = new TaskWorkSequence(workers[1]);
							yield return step2Seq;
						} while (MostRecentResult == WizardResult.Back);

						if (returnToFeatureSelection)
						{
							continue;
						}

						// step2Seq is non-null here, because the only exit that skips assigning it
						// sets returnToFeatureSelection.
						if (step2Seq.CompletedWork == false)
						{
							yield break;
						}

						if (step2Seq.RanTasks)
						{
							donePageText = loc.Get("InstallChangesMade", "Your installation is complete.");
						}
						else if (showAnyTaskPage == false)
						{
							donePageText = loc.Get("InstallNoChangesMade", "No installation changes were required.");
						}

						// Save whether any tasks ran.
						anyTaskPagesThisSection = step2Seq.DisplayedTaskPages || step2Seq.RanTasks;
						anyTasksRan |= step2Seq.RanTasks;
					}

					#endregion

					#region Configure

					if (showNextConfigStepPage)
					{
						StandardFrame.HeaderImage = Resources.step3;

						TaskWorkSequence step3Seq = null;
						do
						{
							// A config done page appears if either earlier step showed pages or
							// ran tasks.
							if (showAnyTaskPage || anyTaskPagesThisSection)
							{
								if (manager.Settings.IsRemoval == false)
								{
									yield return new StepDonePage(loc.Get("NextStepIsConfig", "Ready to configure"),
									                              donePageText + " " +
									                              loc.Get("ContinueWithConfig", "To continue with setup and configure your installation, click Next."),
									                              manager.Settings.IsUpgrade == false);
								}
							}

							if (MostRecentResult == WizardResult.Back)
							{
								returnToFeatureSelection = true;
								break;
							}

							// When upgrading, confirm cancellation during the configuration tasks.
							if (manager.Settings.IsUpgrade)
							{
								// Once assigned, the handler is never cleared in this method, so
								// it stays in force for the rest of the sequence.
								CancellationConfirmationHandler = UpdateCancellationConfirmationHandler;
							}

							workers[2].Reset();
							step3Seq = new TaskWorkSequence(workers[2]);
							yield return step3Seq;
						} while (MostRecentResult == WizardResult.Back);

						if (returnToFeatureSelection)
						{
							continue;
						}

						if (step3Seq.CompletedWork == false)
						{
							yield break;
						}

						anyTasksRan |= step3Seq.RanTasks;
					}

					#endregion

					#endregion

					#region Simulate errors

					// Three simulated errors are added after all steps, so the error page below is
					// taken.
					if (manager.Settings.SimulateNonCriticalErrors)
					{
						manager.NonCriticalErrors.Add(
							new Exception(
								"Simulated non-critical error has occurred.",
								new Exception(
									"This is a simulation of a non-critical error to test the non-critical-error " +
									"system.  It is only a test.  If this had been an actual non-critical error, " +
									"the description would be some other text hopefully not as long as this text " +
									"as this text as been artifically extended for the sake making sure, without " +
									"a doubt, that there could be no way it could be misconstrued that we are not " +
									"unprepared to handle an absurdly large, and justly ridiculous, amount of text.")));

						manager.NonCriticalErrors.Add(
							new Exception(
								"Simulated non-critical error has occurred.", new Exception("All your base are belong to us!")));

						manager.NonCriticalErrors.Add(
							new Exception(
								"Simulated non-critical error has occurred.", new Exception("Zerg!")));
					}

					#endregion

					#region Done Pages

					// Any non-critical error routes to the error page instead of the done page.
					if (manager.NonCriticalErrors.Count == 0)
					{
						// Succeeded - if we're here we didn't have any critical issues and all tasks reported success...
						yield return new InstallDonePage(manager, anyTasksRan,
						                                 loc.Get("SetupDoneChangesMade", "Setup is complete."),
						                                 loc.Get("SetupDoneNoChangesMade", "No changes were made."));
					}
					else
					{
						// Failed.
						yield return new NonCriticalErrorsPage(manager, manager.NonCriticalErrors);
					}

					#endregion

					// The wizard ends after the final page; the loops never repeat from here.
					yield break;
				}
			}
		}

		/// <summary>
		/// No is the default button; answering No sets Cancel, which keeps the upgrade running.
		/// </summary>
		private void UpdateCancellationConfirmationHandler(WizardCancelableEventArgs e)
		{
			string message =
				loc.Get("ConfirmUpdateCancelText",
				        "The upgrade process has not been completed.\n\nIf you cancel the upgrade at this point " +
				        "you should not run the software until after you re-run this wizard to complete the upgrade.\n\n" +
				        "Are you sure want to cancel the upgrade?");
			string caption = loc.Get("ConfirmUpdateCancelTitle", "Cancel Upgrade");

			DialogResult result = manager.ShowMessageBox(message, caption,
			                                             MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2,
			                                             null, null, null);
			if (result == DialogResult.No)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// When the base returns a handler, the error is logged and that handler's pages are shown.
		/// Otherwise the error is logged as unexpected and null is returned.
		/// </summary>
		public override IEnumerator<IWizardSequencable> GetExceptionHandler(Exception e)
		{
			IEnumerator<IWizardSequencable> result = base.GetExceptionHandler(e);
			if (result != null)
			{
				manager.Log.Error("Problem in sequence or one of its pages", e);
				return result;
			}

			// this will re-throw the exception
			manager.Log.Error("Unexpected problem in sequence or one of its pages", e);

			return null;
		}

		private void CurrentButtons_LinkClicked(object sender, EventArgs e)
		{
			// The dialog is sized 10 pixels smaller than the top-level control in each dimension.
			// The handler is detached after the modal call returns.
			AboutAssemblyDialog dialog = new AboutAssemblyDialog(System.Reflection.Assembly.GetEntryAssembly());
			dialog.Control.EnabledInfo = AboutAssemblyInfo.Title | AboutAssemblyInfo.Copyright |
			                             AboutAssemblyInfo.FileVersion | AboutAssemblyInfo.CurrentCulture |
			                             AboutAssemblyInfo.CurrentUICulture;
			dialog.Control.Title = manager.TitleText;
			dialog.LoggingClicked += dialog_LoggingClicked;
			dialog.Width = TopLevelControl.Width - 10;
			dialog.Height = TopLevelControl.Height - 10;
			dialog.ShowDialog(TopLevelControl);
			dialog.LoggingClicked -= dialog_LoggingClicked;
		}

		private void dialog_LoggingClicked(object sender, EventArgs e)
		{
			// Trace selections are applied only when the form closes with OK.
			EzTraceForm form = new EzTraceForm(EzTrace.Instances);
			form.ViewerLinesControlsVisible = false;
			if (form.ShowDialog(TopLevelControl) == DialogResult.OK)
			{
				form.UpdateTracesWithUserSelections();
			}
		}
	}
}
