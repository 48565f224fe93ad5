using System;

namespace WelleTec.Tools.UI.Wizard
{
	/// <summary>
	/// Carries an exception out of a page sequence; WizardSequence unwraps Original and hands that
	/// to its exception handler.
	/// </summary>
	public class WizardExceptionWrapper : Exception
	{
		private readonly Exception original;

		public WizardExceptionWrapper(Exception original)
			: base(original.Message, original)
		{
			this.original = original;
		}

		public Exception Original
		{
			get { return this.original; }
		}
	}
}
