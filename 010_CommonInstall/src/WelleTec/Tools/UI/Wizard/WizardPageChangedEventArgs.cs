/*
 * Holds the event data for one wizard page change: the page being left, the result that caused the
 * move, any exception, and the page reached. All four values are set once in the constructor and
 * exposed through read-only properties.
 */
using System;

namespace WelleTec.Tools.UI.Wizard
{
    public class WizardPageChangedEventArgs : EventArgs
    {
        private readonly IWizardPage oldPage;
        private readonly WizardResult result;
        private readonly IWizardPage newPage;
        private readonly Exception error;

        /// <summary>
        /// In the argument list the error comes before the new page.
        /// </summary>
        public WizardPageChangedEventArgs(IWizardPage oldPage, WizardResult result, Exception error, IWizardPage newPage)
        {
            this.oldPage = oldPage;
            this.result = result;
            this.error = error;
            this.newPage = newPage;
        }

        public WizardResult Result
        {
            get { return this.result; }
        }

        public Exception Error
        {
            get { return this.error; }
        }

        public IWizardPage OldPage
        {
            get { return this.oldPage; }
        }

        public IWizardPage NewPage
        {
            get { return newPage; }
        }
    }
}
