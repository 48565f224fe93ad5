using System.Collections.Generic;

using CommonInstall.Features;
using CommonInstall.Pages;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI.Wizard;
using TaskWizard;

namespace CommonInstall
{
	/// <summary>
	/// Allows the user to select features to install before the installation actually begins.
	/// </summary>
	public class FeatureSelectionSequence : WizardSequence
	{
		#region private members

		private readonly CommonInstallManager manager;

		private CommonInstall.Pages.FeaturePackPage featurePackPage;

		private CommonInstall.Pages.FeaturePage featurePage;

		private CommonInstall.Pages.RemovalPage removalPage;

		/// <summary>
		/// Whether the user asked to review the tasks before they run.
		/// </summary>
		private bool wantsTasksDebug;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FeatureSelectionSequence"/> class.
		/// </summary>
		/// <param name="manager">Manager.</param>
		public FeatureSelectionSequence(CommonInstallManager manager)
		{
			this.manager = manager;
		}

		#endregion // Constructors

		#region Implementation

		/// <summary>
		/// Gets a value indicating whether [are feature packs enabled].
		/// </summary>
		/// <value>
		/// <c>true</c> if [are feature packs enabled]; otherwise, <c>false</c>.
		/// </value>
		private bool AreFeaturePacksEnabled
		{
			get
			{
				return this.manager.Features.CanQuickSelect &&
					!this.manager.Settings.IsRemoval &&
					!this.manager.Settings.IsModify;
			}
		}

		#endregion

		#region Page Start-up

		/// <summary>
		/// Creates the pages the first time the sequence starts.
		/// </summary>
		/// <param name="firstTime">True when the sequence starts for the first time.</param>
		protected override void OnStart(bool firstTime)
		{
			if (firstTime)
			{
				this.featurePage = new FeaturePage(this.manager);
				if (this.manager.Settings.IsClientOnlyMsi)
				{
					this.featurePackPage = new FeaturePackClientPage(this.manager);
				}
				else
				{
					this.featurePackPage = new FeaturePackServerPage(this.manager);
				}
				this.removalPage = new RemovalPage(false);
			}
			base.OnStart(firstTime);
		}

		#endregion // Page Start-up


		#region Page Layout

		/// <summary>
		/// Defines the order that pages should appear.
		/// </summary>
		/// <param name="sequence">Sequence.</param>
		/// <returns>The pages to show, in order.</returns>
		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			// Steps: 0 = feature packs, 1 = features, 2 = removal, 3 = task review.
			// Coming back into the sequence starts at the last step; each Back moves one step further back.
			int step = (this.MostRecentResult == WizardResult.Back) ? 3 : 0;
			// Leaving the range ends the sequence: step -1 backs out of it, step 4 moves forward
			// past it.
			while (step >= 0 && step <= 3)
			{
				if (step == 0)
				{
					//******************************************************************
					// Lets the user pick the feature pack they would
					// like to install.
					//******************************************************************
					if (this.AreFeaturePacksEnabled)
					{
						//
						// Pre-set the debug flag
						//
						this.featurePackPage.SelectedDebug = this.wantsTasksDebug;
						yield return this.featurePackPage;

						//
						// Grab the debug flag we set earlier on the feature pack.
						//
						this.wantsTasksDebug = this.featurePackPage.SelectedDebug;
					}
				}
				else if (step == 1)
				{
					// The feature page is skipped for removals, and when a pack other than custom
					// was chosen.
					if (!this.manager.Settings.IsRemoval && !(this.AreFeaturePacksEnabled && !this.featurePackPage.SelectedCustom))
					{
						//
						// Pre-set the debug flag
						//
						this.featurePage.SelectedDebug = this.wantsTasksDebug;
						//******************************************************************
						// The standard customization page... for those who want more
						// control.
						//******************************************************************
						yield return this.featurePage;

						//
						// Grab the debug flag we set earlier on the feature page.
						//
						this.wantsTasksDebug = this.featurePage.SelectedDebug;
					}
				}
				else if (step == 2)
				{
					//******************************************************************
					// Special handling for removals: ask the user whether to remove data too.
					//******************************************************************
					if (!this.manager.Features.Checked && this.manager.IsServerUninstall)
					{
						yield return this.removalPage;

						// The removal choice is stored only on Next; going Back discards it.
						if (this.MostRecentResult == WizardResult.Next)
						{
							this.manager.Settings.RemoveDataToo = this.removalPage.RemoveDataToo;
						}
					}
				}
				else
				{
					//******************************************************************
					// Displays the customer installer review page
					//******************************************************************
					if (this.wantsTasksDebug)
					{
						yield return new CommonInstall.Pages.InstallTaskTestPage(this.manager);
					}
				}

				if (this.MostRecentResult == WizardResult.Back)
				{
					step--;
				}
				else
				{
					if (step == 1)
					{
						//
						// Make sure the "Checked" property accurately describes the current selections.
						//
						if (this.manager.Settings.IsRemoval)
						{
							// A removal never shows the feature page, so Checked is cleared here
							// to mark every feature for removal.
							this.manager.Features.Checked = false;
						}
					}
					else if (step == 2)
					{
						// Without a server uninstall, data is removed along with unchecked features.
						if (!this.manager.Features.Checked && !this.manager.IsServerUninstall)
						{
							this.manager.Settings.RemoveDataToo = true;
						}
					}
					step++;
				}
			}
		}
		#endregion // Page Layout
	}
}
