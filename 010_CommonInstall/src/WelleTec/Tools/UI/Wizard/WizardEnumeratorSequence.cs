/*
 * Wraps an IWizardEnumerator or a WizardPager delegate as a WizardSequence, handing every Pages
 * request to that delegate.
 */
using System.Collections.Generic;

namespace WelleTec.Tools.UI.Wizard
{
    public class WizardEnumeratorSequence
        : WizardSequence
    {
        private readonly WizardPager pager;

        public WizardEnumeratorSequence(IWizardEnumerator enumerator)
        {
            // The enumerator's Pages method is bound as the pager delegate.
            pager = new WizardPager(enumerator.Pages);
        }

        public WizardEnumeratorSequence(WizardPager pager)
        {
            this.pager = pager;
        }

        public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
        {
	        return pager(sequence);
        }
    }
}
