/*
 * Delegate with the same signature as IWizardEnumerator.Pages, for supplying pages from a method.
 */
using System.Collections.Generic;

namespace WelleTec.Tools.UI.Wizard
{
	public delegate IEnumerable<IWizardSequencable> WizardPager(WizardSequence sequence);
}
