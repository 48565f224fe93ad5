/*
 * Flattens a LogEntry into a plain object of get/set properties for display in the log viewer.
 * Each value is read once, in the constructor, and the view keeps no reference to the entry
 * itself.
 */
using System;
using Fax.Diagnostics;

namespace Fax.WinForms
{
	public class LogEntryView
	{
		/// <summary>
		/// Reads entry's properties directly, so entry must not be null. Message is filled from the
		/// entry's MessageText.
		/// </summary>
		public LogEntryView(LogEntry entry)
		{
			ProcessName = entry.ProcessName;
			ProcessId = entry.ProcessId;
			LogName = entry.LogName;
			CallerLoggingOptions = entry.CallerLoggingOptions;
			Timestamp = entry.Timestamp;
			ThreadId = entry.ThreadId;
			Url = entry.Url;
			CallerFileName = entry.CallerFileName;
			CallerClassName = entry.CallerClassName;
			CallerLineNumber = entry.CallerLineNumber;
			CallerLoggingOptions = entry.CallerLoggingOptions;
			CallerMethodName = entry.CallerMethodName;
			CallerNamespace = entry.CallerNamespace;
			Type = entry.Type;
			Level = entry.Level;
			Message = entry.MessageText;
		}

		/// <summary>
		/// Lets derived classes create an empty view and set the properties themselves.
		/// </summary>
		protected LogEntryView() { }

		public string ProcessName
		{
			get;
			set;
		}

		public int ProcessId
		{
			get;
			set;
		}

		public string LogName
		{
			get;
			set;
		}

		public CallerLoggingOptions CallerLoggingOptions
		{
			get;
			set;
		}

		public DateTime Timestamp
		{
			get;
			set;
		}

		public int ThreadId
		{
			get;
			set;
		}

		public string Url
		{
			get;
			set;
		}

		public string CallerFileName
		{
			get;
			set;
		}

		public int CallerLineNumber
		{
			get;
			set;
		}

		public string CallerNamespace
		{
			get;
			set;
		}

		public string CallerClassName
		{
			get;
			set;
		}

		public string CallerMethodName
		{
			get;
			set;
		}

		public LogType Type
		{
			get;
			set;
		}

		public LogLevel Level
		{
			get;
			set;
		}

		public string Message
		{
			get;
			set;
		}
	}
}
