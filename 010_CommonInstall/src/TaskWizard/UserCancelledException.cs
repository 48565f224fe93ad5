/*
 * Exception that signals a user cancel, with a localized default message when none is given.
 */
using System;
using System.Runtime.InteropServices;
using WelleTec.Tools.Localization;

namespace TaskWizard
{
	[ComVisible(false)]
	public class UserCancelledException : Exception
	{
		private static readonly Localizer loc = new Localizer();
		/// <summary>
		/// Looked up once when the type is first used.
		/// </summary>
		private static readonly string DefaultMessage = loc.Get("DefaultMessage", "The operation was cancelled by the user.");

		public UserCancelledException()
			: base(DefaultMessage)
		{
		}

		public UserCancelledException(string message)
			: base(message)
		{
		}
	}
}
