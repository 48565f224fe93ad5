/*
 * Gives logging providers a base that keeps one TraceLevel and reports, through four flags,
 * whether each severity should be written. Subclasses implement the four write methods, and a
 * provider collection type holds configured instances.
 */
using System.Diagnostics;
using System.Configuration.Provider;
using AlraVia.Orca.P2PDelivery.Utilities.Logger;

namespace AlraVia.Orca.P2PDelivery.Utilities.Providers
{
	/// <summary>
	/// Define the base class that provides only the TraceLevel State Machine
	/// </summary>
	public abstract class LoggingProviderBase : ProviderBase
	{
		public static readonly string LogModeKey = "LogMode";
		private TraceLevel _level;

		public TraceLevel Level
		{
			get { return _level; }
			set { _level = value; }
		}

		/// <summary>
		/// The flags rely on the TraceLevel ordering Off &lt; Error &lt; Warning &lt; Info &lt;
		/// Verbose. Level = Warning makes TraceError and TraceWarning true and the other two false,
		/// and Off makes all four false.
		/// </summary>
		public bool TraceError 
		{
			get { return (Level >= TraceLevel.Error); }
		}
		
		public bool TraceWarning
		{
			get { return (Level >= TraceLevel.Warning); }
		}

		public bool TraceInfo
		{
			get { return (Level >= TraceLevel.Info); }
		}

		public bool TraceVerbose
		{
			// Equality gives the same result as >= here, since Verbose is the highest level.
			get { return (Level == TraceLevel.Verbose); }
		}



		public abstract void Error(string message, LoggerEnums.OrcaModules module);
		public abstract void Warning(string message, LoggerEnums.OrcaModules module);
		public abstract void Info(string message, LoggerEnums.OrcaModules module);
		public abstract void Verbose(string message, LoggerEnums.OrcaModules module);
	}
	
	/// <summary>
	/// Define a collection of logging provider types
	/// </summary>
	public class LoggingProviderCollection : ProviderCollection
	{
		public LoggingProviderCollection()
		{
		}
	}
}
