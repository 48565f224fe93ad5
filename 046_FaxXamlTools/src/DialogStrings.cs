/*
 * Shared localized captions for standard dialog buttons, each built from DialogStrings as owner
 * type, a resource key and English text.
 */
using Fax.Localization;
using System.Windows;

namespace Fax.XamlTools
{
	public static class DialogStrings
	{
		/// <summary>
		/// Keys follow the button name plus Button.Text, one per caption.
		/// </summary>
		public static readonly LocalizedString Ok = new LocalizedString(typeof(DialogStrings), "OkButton.Text", "OK");

		public static readonly LocalizedString Close = new LocalizedString(typeof(DialogStrings), "CloseButton.Text", "Close");

		public static readonly LocalizedString Save = new LocalizedString(typeof(DialogStrings), "SaveButton.Text", "Save");

		public static readonly LocalizedString Cancel = new LocalizedString(typeof(DialogStrings), "CancelButton.Text", "Cancel");

		public static readonly LocalizedString Yes = new LocalizedString(typeof(DialogStrings), "YesButton.Text", "Yes");

		public static readonly LocalizedString No = new LocalizedString(typeof(DialogStrings), "NoButton.Text", "No");
	}
}
