using System;
using System.Diagnostics;

namespace Fax.Diagnostics
{
	/// <summary>
	/// Methods to setup Windows Event Log features.
	/// </summary>
	public class EventLogHelper
	{
		/// <summary>
		/// Create a new log
		/// </summary>
		public static void CreateLog(string logName, int maximumKilobytes, OverflowAction overflowAction, int retentionDays)
		{
			// The new EventLog instance is only used to apply these settings; it is never disposed
			// or kept, so the settings rest on the log as stored by Windows.
			var log = new EventLog(logName) { MaximumKilobytes = maximumKilobytes };
			// Retention days only matter for OverwriteOlder; the size cap is applied first so both
			// land on the same log.
			log.ModifyOverflowPolicy(overflowAction, retentionDays);
		}


		/// <summary>
		/// Create a new source in a log.
		/// </summary>
		/// <remarks>
		/// If the source already exists then it is checked to see if it is assigned to the correct log.
		/// If it is not, then the source is deleted and then re-created.
		/// </remarks>
		public static void CreateSource(string sourceName, string logName)
		{
			// A source can belong to only one log on a machine, so an existing source bound to
			// another log must go before it can be re-created here.
			if (EventLog.SourceExists(sourceName))
			{
				string logNameForSource = EventLog.LogNameFromSourceName(sourceName, ".");
				// Log names are compared ignoring case, so a source already under "Application"
				// matches "application" and is kept.
				if (string.Compare(logNameForSource, logName, StringComparison.InvariantCultureIgnoreCase) != 0)
				{
					EventLog.DeleteEventSource(sourceName);
				}
			}

			// Checked again because the source may have just been deleted above; if it already
			// sits in the right log nothing is changed.
			if (!EventLog.SourceExists(sourceName))
			{
				EventLog.CreateEventSource(sourceName, logName);
			}
		}

		/// <summary>
		/// Delete the specified source.
		/// </summary>
		public static void DeleteSource(string sourceName)
		{
			// Deleting a source that does not exist would throw, so the call is skipped when it is
			// absent.
			if (EventLog.SourceExists(sourceName))
			{
				EventLog.DeleteEventSource(sourceName);
			}
		}

		/// <summary>
		/// Convert a diagnostics event log entry type an event log defined log type.
		/// </summary>
		public static EventLogEntryType LogTypeToEventEntryLogType(LogType type)
		{
			// Every log type other than Error and Warning is written as Information.
			switch (type)
			{
				case LogType.Error:
					return EventLogEntryType.Error;

				case LogType.Warning:
					return EventLogEntryType.Warning;

				default:
					return EventLogEntryType.Information;
			}
		}

		/// <summary>
		/// Convert a diagnostics event log entry type an event log defined log type.
		/// </summary>
		public static LogType EventLogEntryTypeToLogType(EventLogEntryType type)
		{
			// Entry types other than Error and Warning, such as audit types, map to Info.
			switch (type)
			{
				case EventLogEntryType.Error:
					return LogType.Error;

				case EventLogEntryType.Warning:
					return LogType.Warning;

				default:
					return LogType.Info;
			}
		}


	}
}
