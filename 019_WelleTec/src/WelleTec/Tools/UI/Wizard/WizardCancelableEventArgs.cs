/*
 * Event data with a Cancel flag that handlers can set to true; it starts false.
 */
using System;

namespace WelleTec.Tools.UI.Wizard
{
	public class WizardCancelableEventArgs : EventArgs
	{
		private bool cancel;

		#region Constructors
		public WizardCancelableEventArgs()
		{
		}
		#endregion

		#region Properties
		public bool Cancel
		{
			get
			{
				return cancel;
			}
			set
			{
				cancel = value;
			}
		}
		#endregion
	}
}
