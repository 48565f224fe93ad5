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
