using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Fax.Storage;

namespace Fax.Applications
{
	/// <summary>
	/// Contains shared data on the runtime info.
	/// </summary>
	public class AppRuntimeInfo : IFormattable
	{
		///<summary>
		/// Constructor
		///</summary>
		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "This call could take a while, don't want performance hit for simple call.")]
		public AppRuntimeInfo(string programFolder, string dataFolder, string settingsFolder, string tempFolder, string eventLogName, SerializableBitmap smallLogo, string apiHostMachineName, string executingAssemblyName, Version version, ClientDebugSettings debugOnlySettings, bool isDebugEnvironment)
		{
			ProgramFolder = programFolder;
			SettingsFolder = settingsFolder;
			DataFolder = dataFolder;
			TempFolder = tempFolder;
			EventLogName = eventLogName;
			SmallLogo = smallLogo;
			ApiHostMachineName = apiHostMachineName;
			ExecutingAssemblyName = executingAssemblyName;
			Version = version;
			// debugOnlySettings is accepted but not stored on the object.
			IsDebugEnvironment = isDebugEnvironment;
		}

		/// <summary>
		/// Relative Path to your program. (Probe is in \\ProbeApi\\Probe)
		/// </summary>
		public string ProgramFolder { get; private set; }

		/// <summary>
		/// Similar to <see cref="Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)"/>.
		/// </summary>
		public string DataFolder { get; private set; }

		/// <summary>
		/// Where settings should be loaded from and saved to. Similar to <see cref="Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)"/>.
		/// </summary>
		public string SettingsFolder { get; private set; }

		/// <summary>
		/// Similar to <see cref="System.IO.Path.GetTempPath()"/>, but for ProbeService.exe only.
		/// </summary>
		public string TempFolder { get; private set; }

		/// <summary>
		/// The name of the Windows Event Log this application uses.
		/// </summary>
		public string EventLogName { get; private set; }

		/// <summary>
		/// Small (16x16) icon for your application.
		/// </summary>
		public SerializableBitmap SmallLogo { get; private set; }

		/// <summary>
		/// Name of the machine that has the API server (ProbeService.exe) this application is connecting to.
		/// </summary>
		public string ApiHostMachineName { get; private set; }

		/// <summary>
		/// Name of the executing assembly this app is running out of. Will be ProbeService.exe if it is running standalone, but may be
		/// WelleTec.exe or some other executable if in-proc.
		/// </summary>
		public string ExecutingAssemblyName { get; private set; }

		/// <summary>
		/// Version of the application.
		/// </summary>
		public Version Version { get; private set; }

		/// <summary>
		/// Indicates if the settings are debug settings.
		/// </summary>
		public bool IsDebugEnvironment { get; private set; }

		/// <summary>
		/// See <see cref="ToString(string,IFormatProvider)"/> with <see cref="string">format</see> set to <c>G</c>.
		/// </summary>
		public override string ToString()
		{
			// Null format means G and null provider is the only one accepted, so this never
			// throws.
			return ToString(null, null);
		}

		/// <summary>
		/// Dumps out the core properties. Each of them is formatted
		/// "LabelForProperty = Value" (with a new line added at the end of each one).
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Environment.GetEnvironmentVariable", Justification = "Not a problem.")]
		public string ToString(string format, IFormatProvider formatProvider)
		{
			Contract.Ensures(Contract.Result<string>() != null);

			// Any non-null provider is rejected, including the current culture.
			if (formatProvider != null)
			{
				throw new ArgumentOutOfRangeException("formatProvider", string.Format(new Localization.LocalizedString(GetType(), "UnknownProvider", "Unknown provider '{0}'."), formatProvider));
			}
			if (format == null)
			{
				format = "G";
			}
			// Only G (plain text) and H (HTML) are accepted.
			if ((format != "G") && (format != "H"))
			{
				throw new ArgumentOutOfRangeException(string.Format(new Localization.LocalizedString(GetType(), "UnknownFormat", "Unknown format '{0}' was requested."), format));
			}

			var space = "  ";
			if (format == "H")
			{
				// Three non-breaking spaces in HTML stand in for the two-space indent of the
				// plain-text form.
				space = "&nbsp;&nbsp;&nbsp;";
			}
			var newline = Environment.NewLine;
			if (format == "H")
			{
				newline = "<br />";
			}
			// {0} is the indent and {1} the line break; the output also ends with a trailing
			// indent. AppTempFolder shows TempFolder.
			const string PropertyFormat = "{0}IsDebugEnvironment = {2}{1}{0}ApiHostMachineName = {3}{1}{0}DebugEnableAutoLogin = {4}{1}{0}ProgramFolder = {5}{1}{0}AppTempFolder = {6}{1}{0}EventLogName = {7}{1}{0}";
			// DebugEnableAutoLogin is always written as false, whatever the settings hold.
			return string.Format(PropertyFormat, space, newline, IsDebugEnvironment, ApiHostMachineName, false, ProgramFolder, TempFolder, EventLogName);
		}
	}
}
