/*
 * Carries facts about the running application that are known only at run time, such as its
 * folders, event log name, logo, API host, assembly name, version and debug flag. The constructor
 * only assigns values, and the private setters keep them fixed afterwards. ToString turns a subset
 * of these values into either plain-text or HTML lines for display.
 */
using System;
using Fax.Localization;
using Fax.Storage;

namespace Fax.Applications
{
    public class AppRuntimeInfo : IFormattable
    {
        /// <summary>
        ///     Initializes a new instance of the AppRuntimeInfo class.
        /// </summary>
        /// <param name="programFolder">The program folder.</param>
        /// <param name="dataFolder">The data folder.</param>
        /// <param name="settingsFolder">The settings folder.</param>
        /// <param name="tempFolder">The temporary folder.</param>
        /// <param name="eventLogName">Name of the event log.</param>
        /// <param name="smallLogo">The small logo.</param>
        /// <param name="apiHostMachineName">Name of the API host machine.</param>
        /// <param name="executingAssemblyName">Name of the executing assembly.</param>
        /// <param name="version">The version.</param>
        /// <param name="isDebugEnvironment">if set to <c>true</c> [is debug environment].</param>
        public AppRuntimeInfo(string programFolder, string dataFolder, string settingsFolder, string tempFolder, string eventLogName, SerializableBitmap smallLogo,
                              string apiHostMachineName, string executingAssemblyName, Version version, ClientDebugSettings debugOnlySettings, bool isDebugEnvironment)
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
            // The debugOnlySettings argument is not stored here, so nothing from it can be read
            // back from this object.
            IsDebugEnvironment = isDebugEnvironment;
        }

        public string ProgramFolder { get; private set; }
        public string DataFolder { get; private set; }
        public string SettingsFolder { get; private set; }
        public string TempFolder { get; private set; }
        public string EventLogName { get; private set; }
        public SerializableBitmap SmallLogo { get; private set; }
        public string ApiHostMachineName { get; private set; }
        public string ExecutingAssemblyName { get; private set; }
        public Version Version { get; private set; }

        public bool IsDebugEnvironment { get; private set; }

        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Accepts only the formats "G" (plain text) and "H" (HTML); null means "G". Any non-null
        /// provider is rejected, so formatting this object through a culture-aware overload throws
        /// instead of printing.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Checked before the format, so a bad provider is reported even when the format string
            // is also invalid.
            if (formatProvider != null) throw new ArgumentOutOfRangeException("formatProvider", String.Format((string)new LocalizedString(GetType(), "UnknownProvider", "Unknown provider '{0}'."), formatProvider));
            if (format == null) format = "G";
            if (format != "G" && format != "H") throw new ArgumentOutOfRangeException(String.Format((string)new LocalizedString(GetType(), "UnknownFormat", "Unknown format '{0}' was requested."), format));

            // "G" indents with two spaces and ends lines with Environment.NewLine. "H" uses three
            // non-breaking-space entities and "<br />" so the text lays out the same way in a
            // browser.
            var indent = (format == "G" ? "  " : "&nbsp;&nbsp;&nbsp;");
            var newLine = (format == "G" ? Environment.NewLine : "<br />");

            // Only some properties are printed: DataFolder, SettingsFolder, SmallLogo,
            // ExecutingAssemblyName and Version are left out. The trailing {0} means the text ends
            // with one extra indent after the last line break. For example, "G" with a debug build
            // starts "  IsDebugEnvironment = True" followed by a newline.
            var result = String.Format(
                "{0}IsDebugEnvironment = {2}{1}" + 
                "{0}ApiHostMachineName = {3}{1}" +
                "{0}DebugEnableAutoLogin = {4}{1}" +
                "{0}ProgramFolder = {5}{1}" +
                "{0}AppTempFolder = {6}{1}" +
                "{0}EventLogName = {7}{1}{0}",
                indent,
                newLine,
                IsDebugEnvironment,
                ApiHostMachineName,
                false,
                ProgramFolder,
                TempFolder,
                EventLogName);

            return result;
        }
    }
}
