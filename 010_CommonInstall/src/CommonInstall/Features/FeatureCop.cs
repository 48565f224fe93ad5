/*
 * Checks a FeatureCollection's current selection for combinations that setup should refuse or
 * flag, and returns the reasons as localized message texts. Errors come from ProcessErrors, which
 * runs its checks into one list; CheckValid counts the selection valid only when that list is
 * empty. EnforceErrors runs the same checks but may also re-check the feature that just changed,
 * undoing an illegal toggle. Warnings are collected separately and never change any feature.
 */
using System.Collections.Generic;
using WelleTec.Tools.Localization;

namespace CommonInstall.Features
{
	public class FeatureCop
	{
		private static readonly Localizer loc = new Localizer();

		/// <summary>
		/// Every check searches this collection with Find and reads its Checked and state values.
		/// </summary>
		private readonly FeatureCollection features;

		public FeatureCop(FeatureCollection features)
		{
			this.features = features;
		}

		/// <summary>
		/// Passing null as the changed feature turns enforcement off, so a validity check never
		/// alters any feature.
		/// </summary>
		public bool CheckValid()
		{
			return this.GetErrors(null).Count == 0;
		}

		/// <summary>
		/// Only one warning check runs, so an empty list means this change raised no warning.
		/// </summary>
		public List<string> GetWarnings(Feature featureThatChanged)
		{
			List<string> list = new List<string>();
			this.ServerWithoutWorkserverWarning(featureThatChanged, list);
			return list;
		}

		public List<string> GetErrors(Feature featureThatChanged)
		{
			return this.ProcessErrors(featureThatChanged, false);
		}

		public List<string> EnforceErrors(Feature featureThatChanged)
		{
			return this.ProcessErrors(featureThatChanged, true);
		}

		/// <summary>
		/// The removal-of-everything check runs before the server check, so when both fail their
		/// messages appear in that order.
		/// </summary>
		private List<string> ProcessErrors(Feature featureThatChanged, bool makeChanges)
		{
			// Enforcing writes to featureThatChanged, so with no changed feature it is switched
			// off and no write is attempted.
			if (featureThatChanged == null)
			{
				makeChanges = false;
			}
			List<string> list = new List<string>();
			this.CantRemoveAllFeatures(list);
			this.CantRemoveServerFeature(featureThatChanged, list, makeChanges);
			return list;
		}

		private void CantRemoveServerFeature(Feature featureThatChanged, ICollection<string> messages, bool makeChanges)
		{
			ServerFeature serverFeature = this.features.Find<ServerFeature>();
			// This is triggered by the server feature's own requested change, whichever feature
			// the user just toggled.
			if (serverFeature != null && serverFeature.RequestedChange == FeatureChange.Remove)
			{
				string text = FeatureCop.loc.Get("CantRemoveServer", "You cannot remove the Server component without doing a complete uninstall.  If you want to completely uninstall this product, go back to page with the 'Uninstall' option.");
				messages.Add(text);
				if (makeChanges)
				{
					// The revert re-checks the feature that triggered this pass rather than the
					// server feature found above.
					featureThatChanged.Checked = true;
				}
			}
		}

		private void CantRemoveAllFeatures(ICollection<string> messages)
		{
			// This fires when the collection as a whole is unchecked while something is already at
			// Installed or beyond. It relies on FeatureState values being ordered, so a fresh
			// install with nothing selected passes this check.
			if (!this.features.Checked && this.features.GetHighestFeatureState() >= FeatureState.Installed)
			{
				string text = FeatureCop.loc.Get("CantRemoveAllFeatures", "No features are selected. To continue with Setup, you must choose at least one feature. To uninstall WelleTec, click the back button and choose Uninstall.");
				messages.Add(text);
			}
		}

		private void OnlyOneExchangeConnector(ICollection<string> messages, bool makeChanges)
		{
			ExchangeConnectorFeature exchangeConnectorFeature = this.features.Find<ExchangeConnectorFeature>();
			if (exchangeConnectorFeature != null && exchangeConnectorFeature.Checked)
			{
				string text = FeatureCop.loc.Get("MultipleExchangeConnectorsError", "Only one Exchange Connector can be installed.  Choose the one compatible with your version of Exchange Server.");
				messages.Add(text);
				if (makeChanges)
				{
					exchangeConnectorFeature.Checked = false;
				}
			}
		}

		private void OnlyOneSharePointConnector(ICollection<string> messages, Feature featureThatChanged, bool makeChanges)
		{
			SharePointConnectorFeature sharePointConnectorFeature = this.features.Find<SharePointConnectorFeature>();
			SharePointConnectorFeature sharePointConnectorFeature2 = this.features.Find<SharePointConnectorFeature>();
			SharePointWebServiceFeature sharePointWebServiceFeature = this.features.Find<SharePointWebServiceFeature>();
			if (sharePointWebServiceFeature != null && sharePointWebServiceFeature.Checked && sharePointConnectorFeature2 != null && sharePointConnectorFeature2.Checked && sharePointConnectorFeature != null && sharePointConnectorFeature.Checked)
			{
				string text = FeatureCop.loc.Get("MultipleSharePointConnectorsError", "Only one SharePoint Connector can be installed.  Choose the one compatible with your version of Sharepoint.");
				messages.Add(text);
				if (makeChanges)
				{
					sharePointWebServiceFeature.Checked = (featureThatChanged != sharePointWebServiceFeature);
					sharePointConnectorFeature2.Checked = (featureThatChanged != sharePointConnectorFeature2);
					sharePointConnectorFeature.Checked = (featureThatChanged != sharePointConnectorFeature);
				}
			}
		}

		private void ServerWithoutWorkserverWarning(Feature featureThatChanged, ICollection<string> messages)
		{
			// Only a removal request on the WorkServer itself is considered. The warning also
			// requires the server to stay checked, so removing both gives no warning.
			if (featureThatChanged is WorkServerFeature && featureThatChanged.RequestedChange == FeatureChange.Remove)
			{
				ServerFeature serverFeature = this.features.Find<ServerFeature>();
				WorkServerFeature workServerFeature = this.features.Find<WorkServerFeature>();
				if (serverFeature != null && serverFeature.Checked && workServerFeature != null && !workServerFeature.Checked)
				{
					string text = FeatureCop.loc.Get("ServerWithoutWorkserverWarning", "The WelleTec Server module will not perform any work without a local or remotely installed WorkServer module.  You should only proceed if you are planning to install a remote WorkServer.");
					messages.Add(text);
				}
			}
		}
	}
}
