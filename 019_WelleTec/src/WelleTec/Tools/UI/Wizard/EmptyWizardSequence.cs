/*
 * Yields no pages from Pages, whatever sequence argument is given.
 */
using System.Collections.Generic;

namespace WelleTec.Tools.UI.Wizard
{
	public class EmptyWizardSequence : WizardSequence
	{
		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			yield break;
		}
	}
}
