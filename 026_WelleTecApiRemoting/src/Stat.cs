using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.Remoting;
using System.Data;
using System.Data.SqlClient;

using WelleTec.Tools.Text;
using WelleTec.Tools.Types;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Performance;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;
using WelleTec.Api.Common;

namespace WelleTec.Api.Remoting 
{
	/// <summary>
	///  The remoting implementation of the Statistics API.  It records and queries 
	///   statistics held in the WelleTec Server database.
	/// </summary>
	public class Stat : MarshalByRefObject
	{
		#region Public Enumerations
		/// <summary>
		/// Each name is passed through ToString as its profile key in ProfileResults, so renaming a
		/// member changes the reported name.
		/// </summary>
		public enum ProfileNames
		{
			Setup,
			SetRangeValues,
			SetContiguousRange,
			SetValues,
			SetValue,
			Pulse,
			GetDescs,
			GetValue, 
			GetLifeTime,
            PurgeStats
		} //end enum ProfileNames
		#endregion

		#region Constants
		/// <summary>
		/// Only ASCII letters, digits and space are accepted.
		/// </summary>
		private const string c_strValidStatisticNameChars	= "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 ";
		private const string c_strValidModuleNameChars		= "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789 ";
		#endregion

		#region Database
		/// <summary>
		/// Enum member names are used verbatim as table and column names in SQL and as field names
		/// for reflection mapping. Renaming a member changes both the SQL and the mapping.
		/// </summary>
		public class Database
		{
			#region Enumerations
			public enum Table
			{
				StatDescs,
				StatValues,
				StatRangeValues,
				StatLives
            } //end enum Table

			public enum StatDescs
			{
				ID,
				ModuleName,
				StatisticName,
				IndexingFormat,
				Expiration,
				RequiresAdmin,
				MinValue,
				MaxValue
            } //end enum StatDescs

			public enum StatValues
            {
				StatDescsID,
				StatLivesInstance,
				Recorded,
				Indexer,
				Data
            } //end enum StatValues

			public enum StatLives
			{
				ID,
				Instance,
				ModuleName,
				ConfigurationInstance,
				FirstPulse,
				LastPulse,
				NextPulse
            } //end enum StatLives

			public enum StatRangeValues
			{
				StatDescsID,
				Indexer,
				Data
            } //end enum StatRangeValues
			#endregion
		} //end class Database
        #endregion

        #region Config
		/// <summary>
		///  Allows configuration to be shared amongst all managed hosts.  The registry is 
		///   used for the actual storage.
		/// </summary>
		public class Configuration
		{
			#region Public Properties
			/// <summary>
			/// Every getter calls Read, so a value assigned through a setter can be replaced by the
			/// registry value once the cache delay has passed. Write stores it so it survives.
			/// </summary>
			public bool PurgeEnabled
			{
				get	{ Read(); return m_bPurgeEnabled;	}
				set	{ m_bPurgeEnabled = value;			} 
			} //end prop
			public int MaxStatsAge
			{
				get	{ Read(); return m_iMaxStatsAge;	}
				set	{ m_iMaxStatsAge = value;			} 
			} //end prop
			public DateTime DailyPurgeTime
			{
				get	{ Read(); return m_dtDailyPurgeTime;	}
				set	{ m_dtDailyPurgeTime = value;			} 
			} //end prop
			public TimeSpan CacheDelay
			{
				get	{ Read(); return m_tsCacheDelay;	}
				set	{ m_tsCacheDelay = value;			} 
			} //end prop
			#endregion
			#region Private Members
			private bool		m_bPurgeEnabled		= true;//this is operationally acceptable -vs- a missing registry setting
			private int			m_iMaxStatsAge		= 7;
			/// <summary>
			/// Parsing a time alone yields the current date at 03:00, so only the time of day
			/// carries meaning.
			/// </summary>
			private DateTime	m_dtDailyPurgeTime	= DateTime.Parse("03:00:00");
			private TimeSpan	m_tsCacheDelay		= TimeSpan.FromSeconds(60);
			#endregion
			#region Protected Members
			protected DateTime	LastConfigUpdate	= DateTime.MinValue;
			#endregion
			#region Methods
			public void Read()
			{
				 Read(false);
			} //end method
			public void Read(bool bByPassCache)
			{
				// The registry is reread only when CacheDelay has passed since the last read.
				// LastConfigUpdate starts at MinValue, so the first read always goes to the
				// registry. Passing true forces a read.
				if (!bByPassCache)
				{
					if (DateTime.Now.Subtract(LastConfigUpdate).TotalSeconds < m_tsCacheDelay.TotalSeconds)
					{
						return;
					} //end if
				} //end if
				RegistryEntry rrGlobals = new RegistryEntry(ProductInfo.GetBaseRegKey("localhost"));
				// The local key names the RemoteRFServer (localhost by default), and the settings
				// come from that server's key. All hosts pointing at one server share the same
				// settings.
				rrGlobals = new RegistryEntry(ProductInfo.GetBaseRegKey(rrGlobals.GetValue("RemoteRFServer", "localhost") as string));
				m_bPurgeEnabled		= Convert.ToBoolean(rrGlobals.GetValue("PurgeEnabled", m_bPurgeEnabled));
				// These casts require the registry to return a boxed int and a boxed DateTime. Any
				// other stored type throws InvalidCastException.
				m_iMaxStatsAge		= (int)rrGlobals.GetValue("MaxStatsAge", m_iMaxStatsAge);
				m_dtDailyPurgeTime	= (DateTime)rrGlobals.GetValue("DailyPurgeTime", m_dtDailyPurgeTime);
				// CacheDelay is stored as TimeSpan text, "00:01:00" for the 60-second default, and
				// parsed back.
				m_tsCacheDelay		= TimeSpan.Parse(rrGlobals.GetValue("CacheDelay", m_tsCacheDelay.ToString()) as string);
				LastConfigUpdate	= DateTime.Now;
			} //end method
			public void Write()
			{
				// Write targets the same server key that Read resolves, but it does not reset
				// LastConfigUpdate.
				RegistryEntry rrAppSettings	= new RegistryEntry(ProductInfo.GetBaseRegKey(
														new RegistryEntry(ProductInfo.GetBaseRegKey("localhost"))
														.GetValue("RemoteRFServer", "localhost") as string));
				rrAppSettings.SetValue("PurgeEnabled",			m_bPurgeEnabled);
				rrAppSettings.SetValue("MaxStatsAge",			m_iMaxStatsAge);
				rrAppSettings.SetValue("DailyPurgeTime",		m_dtDailyPurgeTime);
				rrAppSettings.SetValue("CacheDelay",			m_tsCacheDelay.ToString());
			} //end method
			#endregion
		} //end class Configuration
		#endregion

		#region Common Definitions
		/// <summary>
		/// These add the database key columns to the shared types. The reflection helpers work on
		/// fields, so the field names must match the column enum names.
		/// </summary>
		public class StatDescInfo	: StatDesc	      {public int ID;}
		public class StatValueInfo	: StatValue		  {public int StatDescsID; public Guid StatLivesInstance = Guid.Empty;}
		#endregion
		#region Internal Members
		internal static EzTrace		Trace				= new EzTrace(
																	typeof(Stat).FullName, 
																	"WelleTec Statistics API Server");
		internal static bool		Registered			= false;
		#endregion
		#region Public Members
		public static Profile.ResultsCollection	ProfileResults		= new Profile.ResultsCollection();
		public static Configuration		Config				= new Configuration();
		#endregion

		#region Constructors
		public Stat()
		{
		} //end constructor
		#endregion

		#region Public Properties
		public static long TotalStatisticsRecorded = 0;
		/// <summary>
		/// Reading this has a side effect: it returns the count since the previous read and moves
		/// the reset point. With the total at 150 and the reset point at 100 it returns 50, and an
		/// immediate second read returns 0.
		/// </summary>
		public static long ResettableTotalStatisticsRecorded
		{
			get 
			{
				long lTotal = TotalStatisticsRecorded;
				long lRetval = lTotal - m_lTotalStatisticsRecordedResetPoint;
				m_lTotalStatisticsRecordedResetPoint = lTotal;
				return lRetval;
			} //end prop
		} //end prop
		private static long m_lTotalStatisticsRecordedResetPoint = 0;
		public static long TotalHeartbeatsRecorded = 0;
		public static long TotalCalls = 0;
		public static long TotalExceptions = 0;
		#endregion

		#region Public Methods
		/// <summary>
		/// SingleCall makes remoting create a new Stat for each call, so no per-instance state
		/// survives between calls and shared state lives in static members. Repeated calls register
		/// only once.
		/// </summary>
		public static bool Register() 
		{
			if (!Registered)
			{
				if (RemotingConfiguration.ApplicationName == null) 
				{
					RemotingConfiguration.ApplicationName = "WelleTec.Api.Remoting";
				} //end if
				RemotingConfiguration.RegisterWellKnownServiceType(
					typeof(Stat), "Stat.rem", WellKnownObjectMode.SingleCall);
				Registered = true;
			} //end if
			return Registered;
		} //end method

		/// <summary>
		///  Registers a new statistic on the server.
		///  
		///  <pseudo>
		///  1-Validate name
		///  2-Register in StatDescs
		///  </pseudo>
		///  
		/// </summary>
		/// <param name="ci">Logged in user information</param>
		/// <param name="desc">The description of the statistic to hold</param>
		/// <exception cref="ArgumentException">Thrown when the StatisticName contains invalid characters</exception>
		public void Setup(CallerInfo ci, StatDesc desc)
		{
			Profile profile = new Profile(
				ProfileNames.Setup.ToString(), 
				ProfileResults);
			try
			{
				OnCall(ci, "Setup");
			
				//Did they submit a bad name?
				int iInvalidChar = Strings.IndexOfNotAnyOf(desc.StatisticName, 
											c_strValidStatisticNameChars.ToCharArray());
				if (iInvalidChar >= 0)
				{
					throw new ArgumentException(
						string.Format(
							"The statistic name \"{0}\" contains the invalid character '{1}'",
							desc.StatisticName,
							desc.StatisticName[iInvalidChar]),
						"StatisticName");
				} //end if
				int iInvalidModuleChar = Strings.IndexOfNotAnyOf(desc.StatisticName, 
											c_strValidModuleNameChars.ToCharArray());
				if (iInvalidModuleChar >= 0)
				{
					throw new ArgumentException(
						string.Format(
							"The module name \"{0}\" contains the invalid character '{1}'",
							desc.ModuleName,
							desc.ModuleName[iInvalidModuleChar]),
						"StatisticName");
				} //end if
			
				// The key is ModuleName plus StatisticName, so setting up an existing statistic
				// overwrites its description row rather than adding a second one.
				UpdateItem(Database.Table.StatDescs, GetStatDescKey(desc), desc);
			}
			catch (Exception ex)
			{
				OnException(ci, "Setup", ex); throw ex;
			} //end of exception handling
			finally
			{
				if (profile != null) { profile.Dispose(); }
			} //end if
		} //end method

		/// <summary>
		///  Options For Gauges
		///  
		///  <pseudo>
		///  1- If we are dealing with a list of arbitrary values, the range values will be 
		///     populated in a different table, otherwise we'll update the description table 
		///     with min max. 
		///  2-Update range 
		///  </pseudo>
		/// </summary>
		/// <param name="ci">The user information</param>
		/// <param name="id">The identifier of</param>
		/// <param name="arr">A list of pre-defined values that this gauge can report.  This 
		///  list will be the only source available for the Indexer field of the gauge type.  
		///  If the array is empty, (null or .Length=0), no indexing will be allowed.
		/// </param>
		public void SetRangeValues(CallerInfo ci, StatID id, Array arr)
		{
			Profile profile = new Profile(
				ProfileNames.SetRangeValues.ToString(), 
				ProfileResults);
			try
			{
				OnCall(ci, "SetRangeValues");

				//1
				StatDescInfo info = GetStatDescInfo(id);
				if (!EmpyIndexer(id.Indexer))
				{
					// A range set belongs to exactly one indexer; '|' separates several indexers.
					if (id.Indexer.IndexOf("|") >= 0)
					{
						throw new ArgumentException(
							string.Format(
								"The indexer expression {0} contains multiple indexers.  " +
								"Range values can only be set per indexer.", 
								id.Indexer),
							"Indexer");
					} //end if
					// With bValues false, only names and positions are checked, not value ranges,
					// since these values define the range themselves.
					QualifyIndexers(info.IndexingFormat, id.Indexer, false);
				} //end if
				StatValueInfo vinfo			= new StatValueInfo();
				vinfo.StatDescsID			= info.ID;
				vinfo.Indexer				= id.Indexer;
				// A null indexer becomes empty so the key compares with '' instead of "is null",
				// matching the empty-indexer rows VerifyRange counts.
				if (vinfo.Indexer == null)
				{
					vinfo.Indexer			= string.Empty;
				} //end if
			
				string strSql				= GetStatRangeKey(id);
			
				//2
				UpdateSet(vinfo, arr);
			}
			catch (Exception ex)
			{
				OnException(ci, "SetRangeValues", ex); throw ex;
			} //end of exception handling
			finally
			{
				if (profile != null) { profile.Dispose(); }
			} //end if
		} //end method


		/// <summary>
		///   Sets the contiguous range of values a gauge may report on (inclusively).  The 
		///    range can be cleared with MinValue = MaxValue = int.MinValue or int.MaxValue
		/// </summary>
		/// <param name="ci"></param>
		/// <param name="id"></param>
		/// <param name="iMin"></param>
		/// <param name="iMax"></param>
		public void SetContiguousRange(CallerInfo ci, StatID id, int iMin, int iMax)
		{
			Profile profile = new Profile(
				ProfileNames.SetContiguousRange.ToString(), 
				ProfileResults);
			try
			{
				OnCall(ci, "SetContiguousRange");

				StatDescInfo info = GetStatDescInfo(id);			
				info.MinValue = iMin;
				info.MaxValue = iMax;
				UpdateItem(Database.Table.StatDescs, GetStatDescKey(id), info);
				// int.MinValue and int.MaxValue are the "no bound" sentinels. Once either bound is
				// set, the discrete set for the empty indexer is removed and only the contiguous
				// range applies to it. Sets for specific indexers are kept.
				if (iMin != int.MinValue || iMax != int.MaxValue)
				{
					StatValueInfo vinfo	= new StatValueInfo();
					vinfo.StatDescsID	= info.ID;
					vinfo.Indexer		= string.Empty;
					SqlDelete(Database.Table.StatRangeValues, GetStatRangeKey(vinfo));
				} //end if
			}
			catch (Exception ex)
			{
				OnException(ci, "SetContiguousRange", ex); throw ex;
			} //end of exception handling
			finally
			{
				if (profile != null) { profile.Dispose(); }
			} //end if
		} //end method

		/// <summary>
		/// Sets the specified values.
		/// </summary>
		/// <param name="ci">Logged in user information</param>
		/// <param name="vals">An enumerable list of StatIDValue structs to specify what to set</param>
		/// <exception cref="ArgumentOutOfRangeException">A value set when a desc has a valid range that the values are outside</exception>
		public void SetValues(CallerInfo ci, IEnumerable vals)
		{
			// SetValues timings are recorded under the SetValue profile name, together with
			// SetValue calls.
			Profile profile = new Profile(
				ProfileNames.SetValue.ToString(), 
				ProfileResults);
			try
			{
				OnCall(ci, "SetValues");

				// Each value is checked and inserted on its own, so an exception part way through
				// leaves the earlier values stored.
				foreach (StatIDValue val in vals)
				{
					StatDescInfo info = GetStatDescInfo(val);
					VerifyRange(info, val.Value);

					StatValueInfo vinfo			= new StatValueInfo();
					vinfo.StatLivesInstance		= ci.m_guidInstance;
					// Recorded is UTC, and GetValue and PurgeStats compare against UTC.
					vinfo.Recorded				= DateTime.Now.ToUniversalTime();
					vinfo.StatDescsID			= info.ID;
					vinfo.Indexer				= QualifyIndexers(info.IndexingFormat, 
															val.Indexer, true);
					// Data holds the value's text; VerifyRange compares discrete set entries
					// against the same text.
					vinfo.Data					= val.Value.ToString();
				
					InsertItem(Database.Table.StatValues, vinfo);
					TotalStatisticsRecorded++; //q&d for instrumentation purposes only
				} //end foreach
			}
			catch (Exception ex)
			{
				OnException(ci, "SetValues", ex); throw ex;
			} //end of exception handling
			finally
			{
				if (profile != null) { profile.Dispose(); }
			} //end if
		} //end method


        /// <summary>
        /// Sets the specified value.
        /// </summary>
        /// <param name="ci">Logged in user information</param>
        /// <param name="id">Identifies the statistic and its indexer if applicable</param>
        /// <param name="oVal">The value to set.  The type passed in becomes the 
        /// definitive type for the statistic.</param>
        /// <exception cref="ArgumentOutOfRangeException">A value set when a desc has a 
        /// valid range that the value is outside</exception>
        public void SetValue(CallerInfo ci, StatID id, object oVal)
		{
			Profile profile = new Profile(
				ProfileNames.SetValue.ToString(), 
				ProfileResults);
			try
			{
				OnCall(ci, "SetValue");

				StatDescInfo info = GetStatDescInfo(id);
				VerifyRange(info, oVal);

				StatValueInfo vinfo			= new StatValueInfo();
				vinfo.StatLivesInstance		= ci.m_guidInstance;
				vinfo.Recorded				= DateTime.Now.ToUniversalTime();
				vinfo.StatDescsID			= info.ID;
				vinfo.Indexer				= QualifyIndexers(info.IndexingFormat, 
														id.Indexer, true);
				vinfo.Data					= oVal.ToString();
				
				InsertItem(Database.Table.StatValues, vinfo);
			    TotalStatisticsRecorded++; //q&d for instrumentation purposes only
			}
			catch (Exception ex)
			{
				OnException(ci, "SetValue", ex); throw ex;
			} //end of exception handling
			finally
			{
				if (profile != null) { profile.Dispose(); }
			} //end if
		} //end method


		/// <summary>
		///  Writes a pulse for this process,  Used to verify that the process is 
		///   still running.
		/// </summary>
		/// <param name="ci">Caller Information</param>
		/// <param name="tsNextPulse">Defines an expected delay, to give to a 
		///    Watchdog so that false alarms are not issued</param>
		/// <param name="oConfigurationInstance">An object or primitive value that 
		///   represents the configuration (for a managed service, this is normally 
		///   the RemoteRFServer registry key value).  The statistics are presented 
		///   by RFAdmin grouped by module name.  When running as separate Remoting Apps 
		///   or ASP.NET apps, the process instance (caller info guid) is unique and 
		///   would cause a subdivided picture of the community of statistic pulsers.  
		///   Since this isn't the information we want, the best information to provide 
		///   to RFAdmin is enough information to differentiate one configuration from 
		///   another: an object instance, a primitive int, uri or string makes a great 
		///   candidate.
		/// </param>
		/// <exception cref="Exception">Member exceptions are posted to the event log and Error Trace,when duly noted</exception>
        public void Pulse(CallerInfo ci, TimeSpan tsNextPulse, object oConfigurationInstance)
		{
			Profile profile = new Profile(
				ProfileNames.Pulse.ToString(), 
				ProfileResults);
			try
			{
				OnCall(ci, "Pulse");

				DateTime dtNow	= DateTime.Now.ToUniversalTime();
				StatLife info	= new StatLife();
				info.Instance	= ci.m_guidInstance;
				StatLife life	= GetStatLife(info);
				// Only the first pulse of an instance sets FirstPulse, ModuleName and
				// ConfigurationInstance. Later pulses move only LastPulse and NextPulse, so a
				// different oConfigurationInstance is ignored after the first pulse.
				if (life == null)
				{
					life			 = info;
					life.FirstPulse  = dtNow;
					life.ModuleName  = ci.m_strModule;
					life.ConfigurationInstance = "";
					if (oConfigurationInstance != null)
					{
						life.ConfigurationInstance = oConfigurationInstance.ToString();
					} //end if
				} //end if

				life.LastPulse	 = dtNow;
				life.NextPulse	 = DateTime.Now.ToUniversalTime().Add(tsNextPulse);
				// The key is Instance alone, so each process has one row, updated in place.
				UpdateItem(Database.Table.StatLives, GetStatLifeKey(life), life);
				TotalHeartbeatsRecorded++; //q&d for instrumentation purposes only
			}
			catch (Exception ex)
			{
				OnException(ci, "Pulse", ex); throw ex;
			} //end of exception handling
			finally
			{
				if (profile != null) { profile.Dispose(); }
			} //end if
		} //end method


		/// <summary>
		/// Retrieves the descriptions for the gauges associated with the specified module.
		/// </summary>
		/// <param name="ci">Logged in user information</param>
		/// <param name="strModuleName">The name of the module to load all gauges for</param>
		/// <returns>An array of StatDesc elements</returns>
		public StatDesc[] GetDescs(CallerInfo ci, string strModuleName)
		{
			Profile profile = new Profile(
				ProfileNames.GetDescs.ToString(), 
				ProfileResults);
			try
			{
				OnCall(ci, "GetDescs");

				//Use a self join to pick the instances to deal with
				string strSql = string.Format(
					"SELECT DISTINCT {0}.* " +
					"FROM  {0}  " +
					"WHERE ({1} = '{2}')",
					Database.Table.StatDescs, 
					Database.StatDescs.ModuleName, SqlEscape(strModuleName));
				DataTable tbl = SqlFill(strSql, Database.Table.StatDescs);
				
				//Get the vals
				StatDesc[] descs = new StatDesc[tbl.Rows.Count];
				int i = 0;
				foreach (DataRow row in tbl.Rows)
				{
					StatDesc desc = new StatDesc();
					Reflections.FillObjFromRow(desc, row, MemberTypes.Field);
					descs[i++] = desc;
				} //end foreach
				return descs;
			}
			catch (Exception ex)
			{
				OnException(ci, "GetDescs", ex); throw ex;
			} //end of exception handling
			finally
			{
				if (profile != null) { profile.Dispose(); }
			} //end if
		} //end method

		/// <summary>
		///   Retieves the latest statistic values for the requested instance id
		/// </summary>
		/// <param name="ci">Requestor identity</param>
		/// <param name="id">The identifier of the the stat.  If the id contains an indexer and it is not 
		///   in the list of avaiable indexers, no values will be returned.  Passing a null indexer value 
		///   will return the newest value for all indexers up to the maximum range of indexers.</param>
		/// <param name="dtFrom">The date and time of the earliest sampling (if minvalue or something 
		///   less than minvalue is specified the time will be the greatest lower bound date).  The 
		///   repository will return samples taken after the specified date from the host minus the 
		///   time delta provided as a configuration value (as a negative time delta arrived at by 
		///   substracting the configuration delta from the dtFrom value as a generous searching window 
		///   to accomodate sampling of long intervals.
		/// </param>
		/// <param name="dtTo">The date and time of the latest timestamp to request if no time that applies to
		///  an indexer is found in the search window, the last known value for that indexer will be returned
		///  provided that it is within the range specified by dtFrom.
		///  </param>
		/// <param name="guidInstance">When specified, the guid instance of a process filters 
		///   the stat values to only the instance of interest.</param>
		/// <returns>Data representing the last specified statistics</returns>
		public StatValue[] GetValue(CallerInfo ci, StatID id, DateTime dtFrom, DateTime dtTo, Guid guidInstance)
		{
			Profile profile = new Profile(
				ProfileNames.GetValue.ToString(), 
				ProfileResults);
			try
			{
				OnCall(ci, "GetValue");

				//Get Expiration so we can do net proper MaxValue queries (picking
				//a record beyond the expiration period would yield a null set -vs- 
				//an outdated value).
				StatDescInfo info = GetStatDescInfo(id);
				string where		= string.Format("{0} = '{1}'", 
															Database.StatValues.StatDescsID, 
															info.ID);
				if (guidInstance != Guid.Empty)
				{
					where	+= string.Format(" AND {0} = '{1}'", 
											Database.StatValues.StatLivesInstance, 
											guidInstance.ToString());
				} //end if
				//Limit our scope to the owner's indexers.  If nothing is passed
				//we'll get all.
				string strIndexerFormat		= QualifyIndexers(info.IndexingFormat, 
															id.Indexer, true);
				// Empty positions in the qualified indexer become '%' wildcards, so a partial
				// indexer matches any stored text in the other positions. For example, "x|"
				// becomes LIKE '%x%%'.
				if (!EmpyIndexer(strIndexerFormat))
				{
					where += string.Format("AND {0} LIKE '%{1}%'", 
										Database.StatValues.Indexer,
										SqlEscape(strIndexerFormat.Replace("|", "%")));
				} //end if

				// The swap makes argument order irrelevant, so dtFrom is the earlier date from
				// here on. dtFrom can equal DateTime.MaxValue only when both dates are MaxValue.
				if (DateTime.Compare(dtTo, dtFrom) < 0)
				{
					DateTime dtTemp	= dtFrom;
					dtFrom			= dtTo;
					dtTo			= dtTemp;
				} //end if

				//D) Augment where clause with dates
				string strTimeWindow = "";
				// With both dates at MaxValue, the window is the last Expiration seconds before
				// now, in UTC to match Recorded. Otherwise the start is pulled back by Expiration
				// seconds: with Expiration 300 and dtFrom 10:00, values recorded from 09:55 to
				// dtTo qualify.
				if (dtFrom == DateTime.MaxValue)
				{
					strTimeWindow = string.Format("{0}.{1} > '{2}'", 
										Database.Table.StatValues, 
										Database.StatValues.Recorded,
										DateTime.Now.ToUniversalTime().AddSeconds(-info.Expiration));                   
                }
                else
				{
					// Because we got rid of start and end indexes in the stat 
					//  values table, we don't need to correct the from date 
					//  for the configured expiration delta.  It was causing problems 
					//  when the delta was switched on the fly after the stats were 
					//  set and the end date would be less than the current start 
					//  time.  This way we predictably look back over the same period 
					//  X each sample time.
					strTimeWindow = string.Format("{0}.{1} BETWEEN '{2}' AND '{3}'", 
											Database.Table.StatValues, 
											Database.StatValues.Recorded,
											dtFrom.AddSeconds(-info.Expiration), 
											dtTo);
				} //end if
				where += " AND " + strTimeWindow;

				//J) Use a self join to pick the instances to deal with
				string strSubQuery	= string.Format(
					"(SELECT MAX({0}) AS {0}, " +
					"{1} " +
					"FROM   {2} " +
					"WHERE  {3} GROUP BY {1}) MaxValue " +
					"ON {2}.{0} = MaxValue.{0} AND ({2}.{1} = MaxValue.{1})",
					Database.StatValues.Recorded,
					Database.StatValues.Indexer, Database.Table.StatValues,
					where);                
                // The subquery finds the newest Recorded per Indexer under the same filter, and
                // the join keeps only rows at that time, so each indexer yields its latest value.
                // Rows sharing that exact timestamp all come back.
                string strSql		= string.Format(
					"SELECT DISTINCT {0}.* " +
					"FROM  {0} INNER JOIN {1} " +
					"WHERE ({2})",
					Database.Table.StatValues, strSubQuery, where);
				DataTable tbl		= SqlFill(strSql, Database.Table.StatValues);
				
				//K) Get the vals
				StatValue[] vals	= new StatValue[tbl.Rows.Count];
				int i = 0;
				foreach (DataRow row in tbl.Rows)
				{
					StatValue v		= new StatValue();
					Reflections.FillObjFromRow(v, row, MemberTypes.Field);
					vals[i++]		= v;
				} //end foreach
				return vals;
			}
			catch (Exception ex)
			{
				OnException(ci, "GetValue", ex); throw ex;
			} //end of exception handling
			finally
			{
				if (profile != null) { profile.Dispose(); }
			} //end if
		} //end method

		/// <summary>
		/// Retrieves the life information for all extant lifetimes for gauges in the specified module.
		/// </summary>
		/// <param name="ci">Logged in user information</param>
		/// <param name="strModuleName">The name of the module to fetch gauge descriptions for</param>
		/// <param name="oConfigInstance">The configuration instance of interest</param>
		/// <param name="dtFrom">The date and time of the earliest lifetime you'd like to retrieve</param>
		/// <param name="dtTo">The date and time of the latest lifetime you'd like to retrieve</param>
		/// <returns>An array of lifetime elements</returns>
		public StatLife[] GetLifeTime(CallerInfo ci, string strModuleName, DateTime dtFrom, 
										DateTime dtTo, object oConfigInstance)
		{
			Profile profile = new Profile(
				ProfileNames.GetLifeTime.ToString(), 
				ProfileResults);
			try
			{
				OnCall(ci, "GetLifeTime");

				string where				= string.Format("{0} = '{1}'", 
															Database.StatLives.ModuleName, 
															SqlEscape(strModuleName));
				if (oConfigInstance != null)
				{
					where				+= string.Format("AND {0} = '{1}'", 
														Database.StatLives.ConfigurationInstance, 
														SqlEscape(oConfigInstance));
				} //end if
				if (DateTime.Compare(dtTo, dtFrom) < 0)
				{
					DateTime dtTemp		= dtFrom;
					dtFrom				= dtTo;
					dtTo				= dtTemp;
				} //end if

				//D) Augment where clause with dates
				string strTimeWindow		= "";
				// With both dates at MaxValue, only lives whose NextPulse is still ahead of now
				// are selected, that is, processes still expected to pulse.
				if (dtFrom == DateTime.MaxValue)
				{
					strTimeWindow			= string.Format("{0}.{1} > '{2}'", 
												Database.Table.StatLives, 
												Database.StatLives.NextPulse,
												DateTime.Now.ToUniversalTime());
				}
				else
				{
					// A life matches when dtFrom or dtTo falls between its FirstPulse and
					// NextPulse. A life that starts and ends strictly between the two dates
					// matches neither test.
					strTimeWindow			= string.Format("('{3}' BETWEEN {0}.{1} AND {0}.{2} " +
																"OR "+
																"'{4}' BETWEEN {0}.{1} AND {0}.{2})",
													Database.Table.StatLives, 
													Database.StatLives.FirstPulse, 
													Database.StatLives.NextPulse,
													dtFrom, dtTo);
				} //end if
				where		+= " AND " + strTimeWindow;

				//J) Use a self join to pick the instances to deal with
				string strSubQuery	= string.Format(
					"(SELECT MAX({0}) AS {0}, " +
					"{1} " +
					"FROM   {2} " +
					"WHERE  {3} GROUP BY {1}) MaxValue " +
					"ON {2}.{0} = MaxValue.{0} AND ({2}.{1} = MaxValue.{1})",
					Database.StatLives.LastPulse,
					Database.StatLives.ConfigurationInstance, 
					Database.Table.StatLives,
					where);                
				// Grouping by ConfigurationInstance keeps the row with the newest LastPulse per
				// configuration, so processes sharing one configuration appear as one.
				string strSql		= string.Format(
					"SELECT DISTINCT {0}.* " +
					"FROM  {0} INNER JOIN {1} " +
					"WHERE ({2})",
					Database.Table.StatLives, strSubQuery, where);
				DataTable tbl		= SqlFill(strSql, Database.Table.StatLives);
				
				//K) Get the vals
				StatLife[] vals	= new StatLife[tbl.Rows.Count];
				int i = 0;
				foreach (DataRow row in tbl.Rows)
				{
					StatLife v		= new StatLife();
					Reflections.FillObjFromRow(v, row, MemberTypes.Field);
					vals[i++]		= v;
				} //end foreach
				return vals;
			}
			catch (Exception ex)
			{
				OnException(ci, "GetLifeTime", ex); throw ex;
			} //end of exception handling
			finally
			{
				if (profile != null) { profile.Dispose(); }
			} //end if
		} //end method

        /// <summary>
        /// Deletes StatValues recorded more than MaxStatsAge days ago, then StatLives that are both
        /// overdue and old. Nothing is deleted when purging is disabled, and 0 is returned. nRow is
        /// overwritten, so the count returned is the StatLives deletion count.
        /// </summary>
        public int PurgeStats(CallerInfo ci)
        {
            Profile profile = new Profile(
                ProfileNames.PurgeStats.ToString(),
                ProfileResults);
            try
            {
                OnCall(ci, "PurgeStats");
                
                int nRow = 0;
                // Reading PurgeEnabled rereads the registry when the cache delay has passed.
                if (Config.PurgeEnabled)
                {
                    DateTime dtNow = DateTime.Now.ToUniversalTime();
                    DateTime dtPurgeDate = dtNow.AddDays(-Config.MaxStatsAge);

                    string strMessage = string.Format(
                        "Purging of stats (invoked by {0}) will include all execution instances that ended earlier than {1} ({2} days ago)", 
                        ci.m_strModule, dtPurgeDate, Config.MaxStatsAge);
                    Trace.Info(strMessage);
                    
                    // The date parts are written out and read back with CONVERT style 101
                    // (month/day/year), so the literal does not depend on the culture
                    // DateTime.ToString would use.
                    string filter = string.Format(
                        "{0} < CONVERT(DATETIME, '{1}/{2}/{3} {4}:{5}:{6}', 101)", 
                        Database.StatValues.Recorded, dtPurgeDate.Month,
                        dtPurgeDate.Day, dtPurgeDate.Year, dtPurgeDate.Hour,
                        dtPurgeDate.Minute, dtPurgeDate.Second);
                    Trace.Info(string.Format("Purge Table = {0} Filter = {1}",
                        Database.Table.StatValues.ToString(), filter));

                    nRow = SqlDelete(Database.Table.StatValues, filter);
                    strMessage = string.Format(
                        "Purging of StatValues (invoked by {0}) resulted in {1} execution instance{2} being deleted",
                        ci.m_strModule, nRow, nRow == 1 ? "" : "s");
                    Trace.Info(strMessage);


                    // A life is removed only when its NextPulse has passed and its LastPulse is
                    // older than the purge date, so a process still expected to pulse keeps its
                    // row.
                    filter = string.Format(
                        "{0} < CONVERT(DATETIME, '{1}/{2}/{3} {4}:{5}:{6}', 101)", 
                        Database.StatLives.NextPulse, dtNow.Month, dtNow.Day, 
                        dtNow.Year, dtNow.Hour, dtNow.Minute, dtNow.Second);
                    filter +=   string.Format("AND {0} < CONVERT(DATETIME, '{1}/{2}/{3} {4}:{5}:{6}', 101)",
                        Database.StatLives.LastPulse, dtPurgeDate.Month, dtPurgeDate.Day,
                        dtPurgeDate.Year, dtPurgeDate.Hour, dtPurgeDate.Minute, dtPurgeDate.Second);
                    Trace.Info(string.Format("Purge Table = {0} Filter = {1}",
                        Database.Table.StatLives.ToString(), filter));
                    nRow = SqlDelete(Database.Table.StatLives, filter);
                    strMessage = string.Format(
                        "Purging of StatLives (invoked by {0}) resulted in {1} execution instance{2} being deleted",
                        ci.m_strModule, nRow, nRow == 1 ? "" : "s");
                    Trace.Info(strMessage);
                }
                else
                {
                    string strMessage = string.Format(
                        "PurgeStats called by {0} but no purging will be performed because it is not configured",
                        ci.m_strModule);
                    Trace.Warning(strMessage);
                } //end if
                return nRow;
            }
            catch (Exception ex)
            {
                OnException(ci, "PurgeStats", ex); throw ex;
            } //end of exception handling
            finally
            {
                if (profile != null) { profile.Dispose(); }
            } //end if
        }
        #endregion

        #region Helper Methods
		private void OnCall(CallerInfo ci, string strMethod)
		{
			// Calls are counted before LoginID is checked, so rejected calls are included.
			TotalCalls++;
			 Trace.Verbose(String.Format("{0}[{1} via {2}]: Called.", strMethod, ci.UserDesc, 
				ci.m_strModule));
			if (ci.m_strLoginID.Length == 0)
			{
				throw new ArgumentException(string.Format(
					"Invalid LoginID (\"{0}\")", ci.m_strLoginID), "LoginID");
			} //end if
		} //end method

		private void OnException(CallerInfo ci, string strMethod, Exception ex)
		{
			TotalExceptions++;
			Trace.Error(String.Format("{0}[{1}]: Exception: {2}.", strMethod, ci.UserDesc, ex));
		} //end method

		/// <summary>
		///   Escapes a value for use inside a quoted SQL string literal.
		/// </summary>
		/// <param name="oValue">The value to escape</param>
		/// <returns>The value's text with single quotes doubled</returns>
		private static string SqlEscape(object oValue)
		{
			return (oValue == null) ? string.Empty : oValue.ToString().Replace("'", "''");
		} //end method

		/// <summary>
		///   Builds a unique key based on field in the object passed in and their values.
		/// <pseudo>
		///   ides = Convert.ToInt32(((StatIDValue)oSrc).ID)
		///   where = oSrc.GetLabel()
		///
		///   arrFields = {ID, StatisticName} -vs- arrFields = {ID, "A Named Statistic"}
		///   returns: "ID = 1020" or "StatisticName = 'A Named Statistic'"
		///    
		///   -OR-
		///   
		///   arrFields = {StatID, Indexer}
		///   returns: "StatID = 1020 AND Indexer = 'A Named Indexer'"
		/// </pseudo> 
		/// </summary>
		/// <param name="arrFields">Field names for match values</param>
		/// <param name="oSrc">An object to pull the values from</param>
		/// <returns>A compound where expression (fields separated by an 
		///     'AND' expression, and field name/values by an equals 
		///     sign</returns>
		private string GetDBKey(Array arrFields, object oSrc)
		{
			// Every value is quoted as text, even numbers, and a null field becomes "is null". For
			// example, ModuleName "Web" with a null StatisticName gives "(ModuleName = 'Web') AND
			// (StatisticName is null)". Fields are looked up on oSrc by the enum member's name.
			StringBuilder where = new StringBuilder();
			foreach (object o in arrFields)
			{
				if (where.Length > 0)
				{
					where.Append(" AND "); 
				} //end if
				//'oSrc' will be the incoming structure or StatValueInfo
				object a = Reflections.GetFieldValue(o.ToString(), oSrc);
				if (a != null)
				{

					where.AppendFormat("({0} = '{1}')", o, SqlEscape(a));
				}
				else
				{
					where.AppendFormat("({0} is null)", o);
				} //end if
			} //end foreach
			return where.ToString();
		} //end method

		private string GetStatDescKey(object oStat)
		{
			Enum[] flds			= {
								  Database.StatDescs.ModuleName, 
								   Database.StatDescs.StatisticName
							   };
			return GetDBKey(flds, oStat);
		} //end method

		private string GetStatRangeKey(object oStatRange)
		{
			Enum[] flds			= {
								   Database.StatRangeValues.StatDescsID, 
								   Database.StatRangeValues.Indexer
							   };
			return GetDBKey(flds, oStatRange);
		} //end method

		private string GetStatLifeKey(object oLife)
		{
			Enum[] flds			= {
								   Database.StatLives.Instance
							   };
			return GetDBKey(flds, oLife);
		} //end method

		private void UpdateItem(Database.Table tableDst, string strKey, object oItem)
		{
			string strSql	= string.Format(
				"SELECT * " +
				"FROM {0} " +
				"WHERE {1}", 
				tableDst, strKey);
			DataTable tbl	= SqlFill(strSql, tableDst);
			DataRow row;
			// Only the first row matching the key is updated; when none matches, a new row is
			// built.
			if (tbl.Rows.Count > 0)
			{
				//Get the existing row
				row = tbl.Rows[0];
			}
			else
			{
				//Make a new row
				row = tbl.NewRow();
			} //end if
			//Copy the contents to a new serialization object
			Reflections.FillRowFromObj(row, oItem, MemberTypes.Field);
			// A row from NewRow stays Detached until it is added, which is how an insert is told
			// from an update.
			if (row.RowState == DataRowState.Detached)
			{
				tbl.Rows.Add(row);
			} //end if
			//Update by table (does implicit DataSet coersion with all related tables also
			//if they were populated in the SqlFill method)
			SqlUpdate(ref tbl);
		} //end method

		private void UpdateSet(StatValueInfo info, Array aoValues)
		{
			//Half-assed sync OK, but necessary to rationalize the difference 
			//  between a two-field primary key table and a db that requires 
			//  a surrogate key ... might wanna reconsider later.
			string strSql	= string.Format(
				"SELECT * " +
				"FROM {0} " +
				"WHERE {1}", 
				Database.Table.StatRangeValues, 
				GetStatRangeKey(info));
			// Only rows for this StatDescsID and indexer are loaded, so the sets of other indexers
			// are untouched.
			DataTable tbl	= SqlFill(strSql, Database.Table.StatRangeValues);
			//Insert new values, ignore existing values (new values take precedence)
			foreach (object o in aoValues)
			{
				// Existing values are matched on their Data text and left alone; only missing ones
				// are added. Each addition reuses info, whose Data is overwritten per value.
				if (tbl.Select(		string.Format(
										"{0} = '{1}'", 
										Database.StatRangeValues.Data, o)).Length == 0)
				{
					DataRow item	= tbl.NewRow();
					info.Data		= o.ToString();
					Reflections.FillRowFromObj(item, info, MemberTypes.Field);
					tbl.Rows.Add(item);
				} //end if
			} //end if                                                     
			//Delete values not in the list
			DataRow[] deletees;
			// The values are joined into a list such as "Data NOT IN ('1', '2', '3')". An empty
			// array marks every stored value for deletion.
			if (aoValues.Length > 0)
			{
				deletees = tbl.Select(string.Format(
								"{0} NOT IN ('{1}')", 
								Database.StatRangeValues.Data, 
								Strings.Combine(aoValues, "', '")));
			}
			else
			{
				deletees = tbl.Select();
			} //end if
			foreach (DataRow row in deletees)
			{
				row.Delete();
			} //end foreach
			SqlUpdate(ref tbl);
		} //end method

		private void InsertItem(Database.Table tableDst, object oItem)
		{
			// A schema-only table holds no rows, so the update sends just this one insert.
			DataTable tbl		= SqlGetSchema(tableDst);
			DataRow row			= tbl.NewRow();
			Reflections.FillRowFromObj(row, oItem, MemberTypes.Field);
			tbl.Rows.Add(row);
			SqlUpdate(ref tbl);
		} //end method


		internal string ExpandMacros(string strSrc)
		{
			return Strings.ExpandMacros(strSrc,
				@"\$\(([a-zA-Z0-9_]*)\)", 
				1, this);
		} //end method


		/// <summary>
		///  Finds the associated ID field for the stat desc
		/// </summary>
		/// <param name="oStat">An Identifier or Desc</param>
		/// <returns>The StatDes.ID value for an object supporting ModuleName 
		///     and StatName</returns>
		private int FindDescID(object oStat)
		{
			string key			= GetStatDescKey(oStat);
			string strSql		= string.Format(
				"SELECT {0} FROM {1} WHERE {2}",
				Database.StatDescs.ID, Database.Table.StatDescs, key);
			object descID		= SqlExecuteScalar(strSql);
			if (descID != null && descID is int)
			{
				return (int)descID;
			} //end if
			throw new Exception(string.Format(
				"Unknown statistic, {0}.{1}",
				key));
		} //end method

		private StatDescInfo GetStatDescInfo(object oStat)
		{
			string key			= GetStatDescKey(oStat);
			string strSql		= string.Format(
				"SELECT * " +
				"FROM {0} " +
				"WHERE {1}",
				Database.Table.StatDescs, key);
			DataTable tblDescs	= SqlFill(strSql, Database.Table.StatDescs);
			// An unknown statistic throws; when several rows match, only the first is used.
			if (tblDescs.Rows.Count == 0)
			{
				throw new Exception(string.Format(
					"Unable to locate statistic, {0}",
					key));
			} //end if
			StatDescInfo info	= new StatDescInfo();
			Reflections.FillObjFromRow(info, tblDescs.Rows[0], MemberTypes.Field);
			return info;
		} //end method

		private StatLife GetStatLife(object oLife)
		{
			string key			= GetStatLifeKey(oLife);
			string strSql		= string.Format(
				"SELECT * " +
				"FROM {0} " +
				"WHERE {1}",
				Database.Table.StatLives, key);
			DataTable tblLives	= SqlFill(strSql, Database.Table.StatLives);
			// Stays null when the instance has no row yet; Pulse relies on this to detect a first
			// pulse.
			StatLife info		= null;
			if (tblLives.Rows.Count > 0)
			{
				info			= new StatLife();
				Reflections.FillObjFromRow(info, tblLives.Rows[0], MemberTypes.Field);
			} //end if
			return info;
		} //end method

		/// <summary>
		///  Takes the indexer format and value supplied to a statistic and 
		///   wraps an XML tag around the value and pads other indexers if 
		///   neccessary so that Stat.Query searches can produce desireable 
		///   results.
		/// </summary>
		/// <param name="strIndexerFormat">The definition of an indexer that
		///   defines its formation</param>
		/// <param name="strIndexer">The actual indexer for a statistic described
		///   by the passed in definition</param>
		/// <param name="bValues">If true, the values will be validated</param>
		/// <returns>An expression of an indexer that can be used in the repository</returns>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if the indexer defines
		///   a specific range of values that does not include the value issued to 
		///   the stat when using the value qualifying form of the indexer</exception>
		private string QualifyIndexers(string strIndexerFormat, string strIndexer, 
										bool bValues)
		{
			string strRetval = "";
			if (!EmpyIndexer(strIndexerFormat) && !EmpyIndexer(strIndexer))
			{
				string[] formatIndexers	= strIndexerFormat.Split('|');
				//Sorting list would be better, if it would allow duplicate index keys
				SortedList sorted	= new SortedList();
				foreach (string formatIndexer in formatIndexers)
				{
					KeyValuePair pair = new KeyValuePair(formatIndexer);
					sorted.Add(pair.Key, pair);
				} //end foreach

				string[] inputIndexers	= strIndexer.Split('|');
				// There is one slot per format entry, and slots left unset join as empty text.
				// With two format entries and only the second supplied, the result is "|" followed
				// by that value.
				string[] indexers	= new string[formatIndexers.Length];
				int iInputIndex		= 0;
				foreach (string inputIndexer in inputIndexers)
				{
					KeyValuePair pair = new KeyValuePair(inputIndexer);
					int index = -1;
					//A null means a position will be used to set the value
					//which is the preferred form over the value qualifying form.                    
					if (pair.Key == null)
					{
						// iInputIndex counts every input, named or not, so a positional entry
						// takes the slot matching its place in the input. More positional inputs
						// than format entries index past the array and throw
						// IndexOutOfRangeException.
						index = iInputIndex;
					}
					else
					{
						index = sorted.IndexOfKey(pair.Key);
					} //end if
					if (index == -1)
					{
						throw new Exception(string.Format(
							"{0} index not found in format {1}", pair.Key, formatIndexers));
					} //end if
					// Filling a slot twice is rejected, whether by a name and a position or by the
					// same name twice.
					if (indexers[index] != null)
					{
						throw new Exception(string.Format(
							"{0} index specified twice in {1}", formatIndexers[index], strIndexer));
					} //end if
					if (bValues)
					{
						//Check the ranged options for the sorted values
						KeyValuePair fmt = (KeyValuePair)sorted.GetByIndex(index);
						string strOptions = fmt.Str2;
						// The range is the text between the first '[' and the next ']' in the
						// format entry's Str2. Without both brackets no range check is made.
						int osrt = strOptions.IndexOf('[');
						int oend = strOptions.IndexOf(']', osrt + 1);
						if (osrt >= 0 && oend > osrt)
						{
							//+1 gets past the format delim
							osrt++;
							int j;
							// When a range is present, the value must parse as an int and equal
							// one of the ints ParseRange returns. A non-numeric value never
							// matches and always throws.
							bool bNumeric = int.TryParse(pair.Value as string, out j);
							string range = strOptions.Substring(osrt, oend - osrt);

							//Check if the value is within the range
							int[] vals = Strings.ParseRange(range);
							bool bMatches = false;

							//Inefficient, but balanced against the need for 
							//simpler front end sampling code
							foreach (int val in vals)
							{
								if (bNumeric && j == val)
								{
									bMatches = true;
									break;
								} //end if
							} //end foreach
							if (!bMatches)
							{
								throw new ArgumentOutOfRangeException(
									"Value", pair.Value, string.Format(
									"The value for {0} was expected to be in the range {1}",
									fmt.Key, range));
							} //end if
						} //end if
					} //end if


					indexers[index] = pair.Value as string;
					iInputIndex++;
				} //end foreach
				strRetval = string.Join("|", indexers);
			} //end if
			return strRetval;
		} //end method

		/// <summary>
		///   Gets the range of the statistic and validates the specified value
		///   against that range (inclusively)
		/// </summary>
		/// <param name="info">The gauge description</param>
		/// <param name="oVal">The value the statistic is being set to</param>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when a value is not within 
		///   the statistic range</exception>
		private void VerifyRange(StatDescInfo info, object oVal)
		{
			// Bounds are checked only when at least one differs from its sentinel. The value must
			// then convert to Int32, or Convert throws.
			if (info.MaxValue < int.MaxValue || info.MinValue > int.MinValue)
			{
				int iVal = Convert.ToInt32(oVal);
				if (iVal < info.MinValue || iVal > info.MaxValue)
				{
					throw new ArgumentOutOfRangeException("Value", iVal,
						string.Format(
							"The value for {0} was expected to be in the range {1} - {2}",
							info.StatisticName, info.MinValue, info.MaxValue));
				} //end if
			} //end if

			string strSql		 = string.Format(
				"SELECT COUNT(*) FROM {0} " +
				"WHERE {1} = {2} AND ({3} is null OR {3} = '')",
				Database.Table.StatRangeValues, Database.StatRangeValues.StatDescsID, 
				info.ID, Database.StatRangeValues.Indexer);
		
			// A discrete set applies only when entries with an empty or null indexer exist; the
			// value's text must then equal one of them.
			if (SqlExecuteScalarInt(strSql) > 0)
			{
				//There is a range of values, we'll verify that the value being applied is 
				//within that range
				strSql		+= string.Format(" AND {0} = '{1}'", 
											Database.StatRangeValues.Data, 
											SqlEscape(oVal));
				if (SqlExecuteScalarInt(strSql) <= 0)
				{
					throw new ArgumentOutOfRangeException("Value", oVal,
						string.Format(
						"The value {0} for statistic {1} did not fall within the range established by its host",
						oVal, info.StatisticName));
				} //end if
			} //end if
		} //end method

		private bool EmpyIndexer(string strIndexer)
		{
			return (strIndexer == null || strIndexer.Length == 0);
		} //end method

		/// <summary>
		///  This method will wrap requests for a <see cref="DataTable "/> 
		/// that contain the schema of an object in the system including:
		/// <list type="bullet">
		/// <item>Database Objects such as Tables and Stored Procedures</item>
		/// </list>
		/// </summary>
		/// <param name="strObject">Name of view/table/sproc</param>
		/// <returns><see cref="DataTable "/>containing schema</returns>
		private DataTable SqlGetSchema(string strObject)
		{
			SqlConnection conn	= Server.NewSqlConnection;
			try
			{
                SqlDataAdapter dataAdapter = new SqlDataAdapter(
					"SELECT * FROM " + strObject, conn);

                DataTable scratchTable = new DataTable(strObject);
				// SchemaType.Source takes the column definitions and keys from the database
				// without loading any rows.
				dataAdapter.FillSchema(scratchTable, SchemaType.Source);
				return scratchTable;
			}
			catch(Exception e)
			{
				Trace.Error(e.ToString());
				throw e;
			} //end of exception handling
			finally
			{
				conn.Close();
			} //end of cleanup resources
		} //end method

		private DataTable SqlGetSchema(Database.Table table)
		{
			return SqlGetSchema(table.ToString());
		} //end method

		/// <summary>
		/// The command builder derives INSERT, UPDATE and DELETE statements from "SELECT * FROM"
		/// the DataTable's TableName. Every table passed here must therefore be named after its
		/// database table, which is why SqlFill and SqlGetSchema name their tables from the
		/// Database.Table value. Each row's RowState decides which statement runs for that row.
		/// </summary>
		private int SqlUpdate(ref DataTable tblToUpdate)
		{
            int nTotalRecordsUpdated = 0;
            SqlConnection conn	= Server.NewSqlConnection;

            SqlDataAdapter dataAdapter = new SqlDataAdapter(
				"SELECT * FROM " + tblToUpdate.TableName, conn);
            SqlCommandBuilder cmdBuilder = new SqlCommandBuilder(dataAdapter);
			try
			{
                nTotalRecordsUpdated = dataAdapter.Update(tblToUpdate);
			}
			catch(Exception e)
			{
				Trace.Error(e.ToString());
				throw e;
			} //end of exception handling
			finally
			{
				conn.Close();
			} //end of cleanup resources
            return nTotalRecordsUpdated;
		} //end method

        private DataTable SqlFill(Database.Table table)
        {
            string sStatement = string.Format("SELECT * FROM {0}", table);
            return SqlFill(sStatement, table);
        } //end method

		private DataTable SqlFill(string SqlStatement, Database.Table table)
		{
			SqlConnection conn	= Server.NewSqlConnection;
			try
			{
				//macros aren't necessary right now, but if it's here it is set...
				SqlStatement			= ExpandMacros(SqlStatement);

				//make data adapter object
				SqlDataAdapter dataAdapter = new SqlDataAdapter(SqlStatement, 
					conn);
				//load data into table
				DataTable table2		= new DataTable(table.ToString());
				// Fill opens a closed connection itself and closes it again afterwards.
				dataAdapter.Fill(table2);
				return table2;
			}
			catch(Exception e)
			{
				Trace.Error(e.ToString());
				throw e;
			} //end of exception handling
			finally
			{
				conn.Close();
			} //end of cleanup resources
		} //end method

        /// <summary>
        /// Deletes in statements of at most 100,000 rows and repeats until one affects none, which
        /// bounds the work of each statement. For 250,000 matching rows it runs four times
        /// (100,000, 100,000, 50,000, 0) and returns 250,000. An empty Where deletes every row.
        /// </summary>
        private int SqlDelete(Database.Table table, string Where)
        {
            SqlConnection conn = Server.NewSqlConnection;
            Where = ExpandMacros(Where);
            string strDeleteBlockStatement = string.Empty;
            // Delete stat values in blocks of 100,000 records
            if (Where != string.Empty)
            {
                strDeleteBlockStatement = string.Format("DELETE TOP(100000) {0} WHERE {1}",
                    table.ToString(), Where);
            }
            else
            {
                strDeleteBlockStatement = string.Format("DELETE TOP(100000) {0}",
                    table.ToString());
            } //end if
			SqlCommand Cmd = new SqlCommand(strDeleteBlockStatement, conn);
            int nRecords = 0;
            int nTotalRecords = 0;
            Trace.Info(string.Format("Deleting first block {0}",
                strDeleteBlockStatement));
            int nBlockNumber = 0;
            nRecords = Cmd.ExecuteNonQuery();
            while (nRecords > 0)
            {
                nTotalRecords += nRecords;
                Trace.Info(string.Format("Deleting block {0} of {1} rows",
                    ++nBlockNumber, nRecords));
                nRecords = Cmd.ExecuteNonQuery();
            }//end while
            // The loop exits only on a zero count, so this always reports 0.
            Trace.Info(string.Format("Deleted last block of {0} rows",
                nRecords));
			conn.Close();
            return nTotalRecords;
		} //end method

		
		private object SqlExecuteScalar(string SqlStatement)
		{
			SqlStatement			= ExpandMacros(SqlStatement);
			SqlConnection conn		= Server.NewSqlConnection;
			object oRetval			= new SqlCommand(SqlStatement, conn).ExecuteScalar();
			conn.Close();
			return oRetval;
		} //end method

		private int SqlExecuteScalarInt(string strSqlStatement)
		{
			// The cast requires the scalar to be a boxed int, as COUNT(*) returns; a null result
			// throws.
			return (int)SqlExecuteScalar(strSqlStatement);
		} //end method


		#endregion

	}//end class Stat
}//end namespace WelleTec.Api.Remoting
