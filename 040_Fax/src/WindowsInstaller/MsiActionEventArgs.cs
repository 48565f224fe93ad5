namespace Fax.WindowsInstaller
{
	/// <summary>Event data for a Windows Installer ActionStart message: an action begins.</summary>
	public class MsiActionStartEventArgs : MsiEventArgs
	{
		public MsiActionStartEventArgs(string time, string name, string description)
		{
			Time = time;
			Name = name;
			Description = description;
		}

		public string Time { get; private set; }

		public string Name { get; private set; }

		public string Description { get; private set; }

		/// <summary>
		/// Reads a message such as "12:00:00: InstallFiles. Copying new files"; null when it has no
		/// such parts.
		/// </summary>
		public static MsiActionStartEventArgs ParseMessage(string message)
		{
			int colon = string.IsNullOrEmpty(message) ? -1 : message.IndexOf(": ");
			if (colon <= 0) return null;
			int period = message.IndexOf(". ", colon + 2);
			if (period <= colon + 2 || message.Length <= period + 2) return null;
			return new MsiActionStartEventArgs(message.Substring(0, colon), message.Substring(colon + 2, period - colon - 2), message.Substring(period + 2));
		}
	}

	/// <summary>Event data for a Windows Installer ActionData message: a step of the current action.</summary>
	public class MsiActionDataEventArgs : MsiEventArgs
	{
		public MsiActionDataEventArgs(string template)
		{
			Template = template;
		}

		public string Template { get; private set; }
	}
}
