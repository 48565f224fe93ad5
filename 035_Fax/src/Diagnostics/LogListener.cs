using System.Diagnostics;
namespace Fax.Diagnostics
{
	using Fax.Error;

	/// <summary>
	/// Defines the base class for logging event listeners.
	/// </summary>
	[System.CLSCompliant(true)]
	public abstract class LogListener
	{
		#region Private Data Members
		/// <summary>
		/// Holds the collection of filters for the logging event listeners.
		/// </summary>
		private readonly LogFilterCollection filters;
		#endregion

		#region Protected Member Functions
		/// <summary>
		/// Writes a given logging entry to the output of the logging event listener.
		/// </summary>
		/// <param name="entry">
		/// The logging entry.
		/// </param>
		protected abstract void OnWrite(LogEntry entry);
		#endregion

		#region Internal Member Functions
		/// <summary>
		/// Writes a given logging entry to the output of the logging event listener if the entry passes
		/// muster through the collection of logging event filters. This function is intended to be called
		/// by the <see cref="Log"/> class which will be our configuration and management class in the final
		/// architecture for the logging system.
		/// </summary>
		/// <param name="entry">
		/// The entry to be logged.
		/// </param>
		[DebuggerNonUserCode]
		internal void Write(LogEntry entry)
		{
			// An entry is written only if both its level and its type are at or below the listener
			// maximums and every filter allows it.
			if (entry.Level > this.MaximumLevel || entry.Type > this.MaximumType || !this.filters.IsAllowed(entry))
				return;

			this.OnWrite(entry);
		}
		#endregion

		#region Public Member Properties
		/// <summary>
		/// A static filter everything above it is filtered out. 
		/// 
		/// Note: Currently, it is a property of the LogListener. Ideally, it would be a property of Log. The difficulty here is that it is pretty clear that "Log.MaximumLevel" is a property. However, we can't compare the whole entry to the static property because sometime we want to log a high scope to a low verbosity listener. 
		/// </summary>
		public LogLevel MaximumLevel { get; set; }

		/// <summary>
		/// A static filter where higher priority log entries get logged.
		/// </summary>
		public LogType MaximumType { get; set; }

		/// <summary>
		/// Gets a reference to the collection of logging event listener filters.
		/// </summary>
		public LogFilterCollection Filters
		{
			get { return this.filters; }
		}

		/// <summary>
		/// Get the formater that is being used to write log lines
		/// </summary>
		public LogEntryFormatter Formatter
		{
			get { return formatter; }
			set { this.formatter = value; }
		}
		#endregion

		#region Public Constructors
		/// <summary>
		/// Creates a new instance of the <see cref="LogListener"/> class.
		/// </summary>
		protected LogListener()
		{
			this.filters = new LogFilterCollection();
			// By default everything up to Diagnostic level is allowed, but only types up to Info.
			this.MaximumLevel = LogLevel.Diagnostic;
			this.MaximumType = LogType.Info;
		}
		#endregion

		/// <summary>
		/// Each listener has its own formatter, which is replaceable through Formatter.
		/// </summary>
		private LogEntryFormatter formatter = new LogEntryFormatter();
	}
}
