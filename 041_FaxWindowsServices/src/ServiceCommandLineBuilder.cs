/*
 * Parses and builds a service executable's command line, adding service options to those of
 * StandardCommandLineBuilder. The switch and argument definitions are static and shared by all
 * instances, and each property reads or writes its value in this instance's arguments through
 * them. The -start, -stop and -query switches form a mode group, -language and -instance take
 * values, and -launch is a bare flag. Usage text is assembled from overridable per-option pieces
 * in a fixed order.
 */
using System.Collections.Generic;
using System.Text;
using Fax.Text;
using Fax.Localization;

namespace Fax.Windows.Services
{
	public class ServiceCommandLineBuilder : StandardCommandLineBuilder
	{
		private static readonly CommandLineSwitch<ServiceMode> StartSwitch;

		private static readonly CommandLineSwitch<ServiceMode> StopSwitch;

		private static readonly CommandLineSwitch<ServiceMode> QuerySwitch;

		private static readonly CommandLineSwitchGroup<ServiceMode> ModeGroup;

		private static readonly CommandLineArgument<string> LanguageArgument;

		private static readonly CommandLineArgument<string> InstanceArgument;

		private static readonly CommandLineSwitch<bool> LaunchArgument;

		static ServiceCommandLineBuilder()
		{
			StartSwitch = new CommandLineSwitch<ServiceMode>("-start", ServiceMode.Start,
				new LocalizedString(typeof (StandardCommandLineBuilder), "StartSwitchUsage", "Starts the Windows service."));
			StopSwitch = new CommandLineSwitch<ServiceMode>("-stop", ServiceMode.Stop,
				new LocalizedString(typeof (StandardCommandLineBuilder), "StopSwitchUsage", "Stops the Windows service."));
			QuerySwitch = new CommandLineSwitch<ServiceMode>("-query", ServiceMode.Query,
				new LocalizedString(typeof (StandardCommandLineBuilder), "QuerySwitchUsage", "Queries the Windows service status."));
			// With none of -start, -stop or -query present, Mode reads as Run.
			ModeGroup = new CommandLineSwitchGroup<ServiceMode>("mode", ServiceMode.Run, new[] { StartSwitch, StopSwitch, QuerySwitch });
			LanguageArgument = new CommandLineArgument<string>("-language", null, new LocalizedString(typeof (StandardCommandLineBuilder), "LanguageArgumentUsage", "Language to use"));
			InstanceArgument = new CommandLineArgument<string>("-instance", null, new LocalizedString(typeof (StandardCommandLineBuilder), "InstanceArgumentUsage", "Instance of service."));
			LaunchArgument = new CommandLineSwitch<bool>("-launch", false, new LocalizedString(typeof(StandardCommandLineBuilder), "LaunchArgumentUsage", "Start immediately (diagnostics mode)."));
		}

		public ServiceCommandLineBuilder()
		{ }

		/// <summary>
		/// Used both to read the running process's own arguments and to rebuild a service's stored
		/// command line during installation.
		/// </summary>
		public ServiceCommandLineBuilder(IEnumerable<string> arguments)
		{
			Append(arguments);
		}

		public ServiceMode Mode
		{
			get
			{
				return ModeGroup.GetValue(this);
			}
			set
			{
				ModeGroup.SetValue(this, value);
			}
		}

		public string Language
		{
			get
			{
				return LanguageArgument.GetValue(this);
			}
			set
			{
				LanguageArgument.SetValue(this, value);
			}
		}

		public string Instance
		{
			get { return InstanceArgument.GetValue(this); }
			set { InstanceArgument.SetValue(this, value); }
		}

		public bool Launch
		{
			get
			{
				// Only the presence of -launch is tested; the switch's false default is not
				// consulted.
				return Contains(LaunchArgument.Name);
			}
			set
			{
				// True appends the bare switch name and false removes it, so the flag never
				// carries a value.
				if(value) Append(LaunchArgument.Name);
				else Remove(LaunchArgument.Name);
			}
		}

		protected override void OnValidate()
		{
			// MayExist lets the mode switches and -instance be absent.
			ModeGroup.Validate(this, CommandLineElementValidation.MayExist);
			InstanceArgument.Validate(this, CommandLineElementValidation.MayExist);
		}

		protected override bool EnableUnaccessedArgumentCheck
		{
			// In the default Run mode, arguments that nothing read are tolerated. With -start,
			// -stop or -query set, the base check for unaccessed arguments is switched on.
			get { return Mode != ServiceMode.Run; }
		}

		/// <summary>
		/// format goes to string.Format with the option name as {0} and its description as {1}. The
		/// Run line ignores format and is plain text.
		/// </summary>
		protected override string OnGetUsage(string format)
		{
			var builder = new StringBuilder();
			builder.AppendLine(GetStartUsage(format));
			builder.AppendLine(GetStopUsage(format));
			builder.AppendLine(GetQueryUsage(format));
			builder.AppendLine(GetInstanceUsage(format));
			builder.AppendLine(GetLaunchUsage(format));
			builder.AppendLine(GetRunUsage(format));
			return builder.ToString();
		}

		protected virtual string GetStartUsage(string format)
		{
			var description = new LocalizedString(typeof (StandardCommandLineBuilder), "StartDescription", "Starts running as a Windows service.");
			return string.Format(format, StartSwitch.Name, description);
		}

		protected virtual string GetStopUsage(string format)
		{
			var description = new LocalizedString(typeof(StandardCommandLineBuilder), "StopDescription", "Stops running as a Windows service.");
			return string.Format(format, StopSwitch.Name, description);
		}

		protected virtual string GetQueryUsage(string format)
		{
			var description = new LocalizedString(typeof(StandardCommandLineBuilder), "QueryDescription", "Queries running as a Windows service.");
			return string.Format(format, QuerySwitch.Name, description);
		}

		protected virtual string GetRunUsage(string format)
		{
			return new LocalizedString(typeof (StandardCommandLineBuilder), "RunDescription", "With no options the service runs in a debug window.");
		}

		protected virtual string GetInstanceUsage(string format)
		{
			var description = new LocalizedString(typeof(StandardCommandLineBuilder), "InstanceDescription", "Sets the instance that the service will run as.");
			return string.Format(format, InstanceArgument.Name, description);
		}

		protected virtual string GetLaunchUsage(string format)
		{
			var description = new LocalizedString(typeof(StandardCommandLineBuilder), "LaunchDescription", "Launches the service when in diagnostics mode.");
			return string.Format(format, LaunchArgument.Name, description);
		}
	}
}
