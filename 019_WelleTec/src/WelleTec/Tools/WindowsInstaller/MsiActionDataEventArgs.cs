/*
 * Event arguments carrying an installer action-data message, which ParseMessage stores unchanged
 * as the read-only Template.
 */
namespace Fax.WindowsInstaller
{
	public class MsiActionDataEventArgs : MsiEventArgs
	{
		private readonly string template;

		public MsiActionDataEventArgs(string template)
		{
			this.template = template;
		}

		public string Template
		{
			get { return template; }
		}

		public static MsiActionDataEventArgs ParseMessage(string message)
		{
			// Null becomes an empty string, so ParseMessage never yields a null Template.
			if (message == null)
				message = "";

			MsiActionDataEventArgs args = new MsiActionDataEventArgs(message);

			return args;
		}
	}
}
