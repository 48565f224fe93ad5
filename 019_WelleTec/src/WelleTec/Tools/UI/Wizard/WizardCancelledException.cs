/*
 * Exception whose message is fetched once, through a static Localizer, under "DefaultMessage".
 */
using System;
using System.Resources;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.UI.Wizard
{
	public class WizardCancelledException : Exception
	{
		private static readonly Localizer loc = new Localizer();

		/// <summary>
		/// Must stay below loc, because static initializers run in textual order and loc would
		/// otherwise still be null.
		/// </summary>
		private static readonly string defaultMessage = loc.Get("DefaultMessage", "The wizard has been cancelled by the user.");

		public WizardCancelledException() : base(defaultMessage)
		{
		}
	}
}
