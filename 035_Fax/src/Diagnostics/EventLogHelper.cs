using System;
using System.Diagnostics;

namespace Fax.Diagnostics
{
	/// <summary>
	/// Helpers for event log sources and for mapping entry types to LogType.
	/// </summary>
	public class EventLogHelper
	{
		#region Public Methods

		public static void CreateLog(string logName, int maximumKilobytes, OverflowAction overflowAction, int retentionDays)
		{
			// Only the size and overflow policy are set on the named log; this method does not
			// create sources.
			EventLog log = new EventLog(logName);
			log.MaximumKilobytes = maximumKilobytes;
			log.ModifyOverflowPolicy(overflowAction, retentionDays);
			
		}

		/// <summary>
		/// Opens or creates a lod with the specified name and source.
		/// </summary>
		/// <param name="sourceName">The source name of the log</param>
		/// <param name="logName">The log name</param>
		public static void CreateSource(string sourceName, string logName)
		{
			// A source can belong to only one log, so a source mapped to a different log (compared
			// ignoring case) is deleted first and then created again.
			if (EventLog.SourceExists(sourceName))
			{
				// Make sure that the source maps to the logName - otherwise we'll have to delete the source and create a new one
				string currentLogName = EventLog.LogNameFromSourceName(sourceName, ".");
				
				// If the source maps to another log name, delete the source so it can be recreated
				if (String.Compare(currentLogName, logName, StringComparison.InvariantCultureIgnoreCase) != 0)
				{
					EventLog.DeleteEventSource(sourceName);
				}
			}

			// Checked again because the delete above may have just removed the source.
			if (!EventLog.SourceExists(sourceName))
			{
				EventLog.CreateEventSource(sourceName, logName);
			}
		}

		public static void DeleteSource(string sourceName)
		{
			// delete event source.
			if (EventLog.SourceExists(sourceName))
			{
				EventLog.DeleteEventSource(sourceName);
			}
		}

		/// <summary>
		/// Maps a LogType to a System.Diagnostics.EventLogEntryType
		/// </summary>
		/// <param name="type">Specifying the type of entry to map from</param>
		/// <returns>The corresponding value in the System.Diagnostics.EventLogEntryType enum.</returns>
		public static EventLogEntryType LogTypeToEventEntryLogType(LogType type)
		{
			switch (type)
			{
				case LogType.Error:
					return EventLogEntryType.Error;

				case LogType.Warning:
					return EventLogEntryType.Warning;

				// Any other LogType maps to Information.
				default:
					return EventLogEntryType.Information;
			}
		}

		/// <summary>
		/// Maps a System.Diagnostics.EventLogEntryType to a LogType
		/// </summary>
		/// <param name="type">Specifying the type of entry to map from</param>
		/// <returns>The corresponding value in the LogType enum. If no mapping could be made LogType.Info is returned</returns>
		public static LogType EventLogEntryTypeToLogType(EventLogEntryType type)
		{
			switch (type)
			{
				case EventLogEntryType.Error:
					return LogType.Error;

				case EventLogEntryType.Warning:
					return LogType.Warning;

				// Any other entry type, such as the audit types, maps to Info.
				default:
					return LogType.Info;
			}
		}

		#endregion Public Methods
	}
}
