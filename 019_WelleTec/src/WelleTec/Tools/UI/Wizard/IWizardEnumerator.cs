/*
 * Yields the pages and sub-sequences that make up a wizard sequence.
 */
using System.Collections.Generic;

namespace WelleTec.Tools.UI.Wizard
{
	public interface IWizardEnumerator
	{
		IEnumerable<IWizardSequencable> Pages(WizardSequence sequence);
	}
}
