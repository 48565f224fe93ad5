/*
 * Exposes a fax server's SQL database and its native RFApi32 calls to .NET Remoting clients as
 * methods of one MarshalByRefObject, registered in SingleCall mode at the Api.rem endpoint by
 * Register. The nested ServerConfiguration reads host, ports, folders, GUIDs and the SQL
 * connection string from the registry and caches them for CacheDelay seconds; most of its getters
 * call ReadRegistry first, so settings refresh lazily on use. The SQL helpers open a new
 * connection per call through NewSqlConnection, run the statement through ExpandMacros and check
 * the Locks table via CheckDBLock. Results have DateTime columns shifted to local time, and
 * SqlUpdate shifts them back to UTC before writing. Document, history, user and file methods open
 * a short-lived TempRfApi32Handle for the configured host and pass native result codes to
 * ErrorToEx.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Text;

using Microsoft.Win32;

using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;
using WelleTec.Tools.IO;
using File = System.IO.File;
using Directory = System.IO.Directory;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Text;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Database;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Localization;

namespace WelleTec.Api.Remoting
{
	/// <summary>
	/// Remoting clients reach this class through a proxy. In SingleCall mode the remoting runtime
	/// creates a new instance for each call, so instance fields hold nothing between calls;
	/// anything that must last, such as configuration, cached server and version info and the
	/// localizer, is kept in static fields.
	/// </summary>
	public class Server : MarshalByRefObject
	{
		static readonly EzTrace trace = new EzTrace("RemotingAPI", "WelleTec Remoting API");
		/// <summary>
		/// Shared by GetText across all calls. It is rebuilt whenever a caller asks for a UI
		/// culture whose name differs from the one it was last built for.
		/// </summary>
		static Localizer loc;

		/// <summary>
		/// One configuration object for the whole AppDomain. Its own time stamps decide when
		/// registry values and lock status are read again.
		/// </summary>
		static readonly ServerConfiguration _config = new ServerConfiguration();
		public static ServerConfiguration Config { get { return _config; }}
		
		/// <summary>
		/// Set once by the static constructor from ImageDir. GetHashedLocation uses it to find the
		/// folder that holds a given file name.
		/// </summary>
		static PhysicalFolder PhysicalLocation { get; set; }

		/// <summary>
		/// Each read of this property opens a new connection, and the caller owns it and must close
		/// or dispose it. SET ARITHABORT ON runs as soon as the connection opens, so that session
		/// option is in force for every statement the caller later runs on it.
		/// </summary>
		internal static System.Data.SqlClient.SqlConnection NewSqlConnection
		{
			get
			{
				SqlConnection sqlCon = new SqlConnection(_config.SqlConnectionString);

				sqlCon.Open();

                using (var setArithAbort = new SqlCommand("SET ARITHABORT ON", sqlCon))
                {
                    setArithAbort.ExecuteNonQuery();
                }

				return sqlCon;

			}
		}

		/// <summary>
		/// Most native calls in this class get their handle here, bound to the current FaxDBHost.
		/// Reading FaxDBHost may trigger a registry refresh first. Callers wrap the handle in using
		/// so it is disposed after the call.
		/// </summary>
		TempRfApi32Handle NewAPIHandle()
		{
			return( new TempRfApi32Handle(Config.FaxDBHost));
		}
    
		/// <summary>
		/// Reports the configuration file path of the AppDomain this object runs in.
		/// </summary>
		public string ConfigFile
		{
			get{ return( System.Threading.Thread.GetDomain().SetupInformation.ConfigurationFile ); }
		}
		/// <summary>
		/// These read-only pass-throughs let remote clients see ServerConfiguration values. Each
		/// read goes through Config and may cause a registry refresh there.
		/// </summary>
		public bool ShowTrashInAllView { get{ return Config.ShowTrashInAllView; }}
		public bool ShowQueryView { get{ return Config.ShowQueryView; }}
		public bool ShowStatusValue { get{ return Config.ShowStatusValue; }}
		public string ValidFaxCharacters { get{ return Config.ValidFaxCharacters; }}
		public int DBLockedCacheDelay { get{ return Config.DBLockedCacheDelay; }}

		/// <summary>
		/// These go through ReadDBLockStatus, so a read can query the Locks table when the lock
		/// cache has expired.
		/// </summary>
		public DBLockStatus CurrentDBLockStatus { get{ return Config.CurrentDBLockStatus; }}
		public string DBLockingUserID { get{ return Config.DBLockingUserID; }}
		public string DBLockingModule { get{ return Config.DBLockingModule; }}

		/// <summary>
		/// Guards Register so the service type is registered only once per AppDomain; later calls
		/// just return true.
		/// </summary>
		static bool ms_bRegistered = false;

		/// <summary>
		/// CreateUser records its audit entry using the member name from ToString, not the number.
		/// </summary>
		public enum AuditActions { Deleted = 0, Modified = 1, Added = 2 }

		public enum AuditTypes { User = 0, Group = 1 }

		/// <summary>
		/// NoReads (1) and NoWrites (2) have the same values as DBRequestType.DataRead and
		/// DataWrite. CheckDBLockSilent relies on this when it ANDs the two integers together.
		/// </summary>
		[Flags]
		public enum DBLockStatus { NoLock=0, NoReads = 1, NoWrites = 2 }

		/// <summary>
		/// Holds settings read from the registry, time-stamped so they are reread at most once per
		/// cache delay. It also keeps the lock status read from the database, on its own separate
		/// delay.
		/// </summary>
		public class ServerConfiguration
		{
			private static readonly EzTrace trace = new EzTrace("ServerConfiguration", "WelleTec Remoting API Configuration");

			/// <summary>
			/// Starting one hour in the past makes the first ReadRegistry call load at once,
			/// because 3600 seconds already exceeds the default 60-second delay.
			/// </summary>
			private DateTime m_LastRegUpdate = DateTime.Now.AddHours(-1);
			private DateTime m_LastCfgUpdate = DateTime.Now.AddHours(-1);
			/// <summary>
			/// Seconds for which ReadRegistry keeps its cached values. The registry's CacheDelay
			/// value replaces it. GetServerInfo and GetVersionInfo use the same value for their own
			/// caches.
			/// </summary>
			private int m_iCacheDelay = 60;
			private int m_iCommandTimeout = 60;
			/// <summary>
			/// Set while ReadRegistry runs. A nested call made during that time returns at once
			/// with the current field values instead of starting a second read.
			/// </summary>
			private bool m_bInReadRegistry = false;

			/// <summary>
			/// Indexed by the integer value of LogicalDirectory and filled by ReadRegistry.
			/// GetLogDir reads from it, so an enum value of 13 or more would throw
			/// IndexOutOfRangeException.
			/// </summary>
			internal string[] m_astrDirs = new string[13];

            private string m_strSharedGuid = string.Empty;
            private string m_strNodeGuid = string.Empty;

			/// <summary>
			/// Stays null until the first successful registry refresh fills it from %TEMP%.
			/// </summary>
			private string m_TempDir = null;

			private string	m_sqlConnectionString = string.Empty;
			/// <summary>
			/// The host whose registry keys and fax API are used. It is replaced by RemoteRFServer
			/// on each refresh, and its registry default is the current value.
			/// </summary>
			private string	m_strFaxDBHost = "localhost";

			/// <summary>
			/// Kept as the protocol's number. The CommProtocol getter maps this number back to an
			/// enum member.
			/// </summary>
			private ushort m_iCommData = Convert.ToUInt16(COMMPROTOCOL.CP_TCPIP);
			/// <summary>
			/// Written back by WriteRegistry and exposed as SQLCommandTimeout. It is separate from
			/// m_iCommandTimeout, which the SQL helpers apply through CommandTimeout.
			/// </summary>
			private int		m_iSqlCommandTimeout = 10;
			private int		m_iTcpPort = 34987;
			private int		m_iHttpPort = 34988;

			/// <summary>
			/// Display options read from the Remoting key. Each keeps its previous value when the
			/// registry value is missing, except ShowTrashInAllView.
			/// </summary>
			private	bool		m_bShowQueryView;
			private	bool		m_bShowTrashInAllView;
			private	bool		m_bShowStatusValue;
			private	string	m_strValidFaxChars;

			/// <summary>
			/// Starts at 0 until the registry supplies a value. With 0 seconds of delay,
			/// ReadDBLockStatus queries the Locks table on every call.
			/// </summary>
			private	int			m_iDBLockedCacheDelay;

            /// <summary>
            /// Returns the named string value from the key. If the value is missing, not a string
            /// or empty, it returns InstallDir combined with the default sub-folder instead; for
            /// example, an absent value with sub-folder "Logs" gives InstallDir\Logs. Reading
            /// InstallDir can itself cause ReadRegistry to run.
            /// </summary>
            public string ReadLogDir(RegistryKey key, string strDirValueName, string strDefaultSubDir)
			{
				string strTemp = key.GetValue( strDirValueName ) as string;

				if( string.IsNullOrEmpty(strTemp) )
				{
					strTemp = Path.Combine( InstallDir, strDefaultSubDir );
				}

				return( strTemp );
			}

			/// <summary>
			/// Reloads every cached setting at most once per m_iCacheDelay seconds. The host name
			/// is read first from the machine's base key, and every later key comes from that
			/// host's base key, so changing RemoteRFServer moves all other settings with it.
			/// m_LastRegUpdate is set only after the whole read succeeds. On failure the exception
			/// is traced and rethrown, and the next call tries again.
			/// </summary>
			public void ReadRegistry()
			{
				// Returns before try, so a nested call does not reach finally and cannot clear the
				// flag for the outer read.
				if( m_bInReadRegistry ) return;

				try
				{
					m_bInReadRegistry = true;

					// This check sits inside try so that finally still clears the flag. For
					// example, with a delay of 60, a call made 30 seconds after the last refresh
					// returns here and keeps the old values.
					if( DateTime.Now.Subtract( m_LastRegUpdate ).TotalSeconds < m_iCacheDelay ) return;

                    RegistryUtil.Try32BitRead = true;
                    // The current host is passed as the default, so a missing RemoteRFServer value
                    // keeps the previous host, which is localhost at start-up.
                    m_strFaxDBHost = RegistryUtil.GetValue<string>(ProductInfo.GetBaseRegKey(null), "RemoteRFServer", m_strFaxDBHost);
                    var regKey = ProductInfo.GetBaseRegKey(m_strFaxDBHost);
                    var regKeyRfAPi = Path.Combine(regKey, "Remoting");

                    m_bShowStatusValue = Convert.ToBoolean(RegistryUtil.GetValue(regKeyRfAPi, "DisplayStatusValue", m_bShowStatusValue));
                    m_bShowQueryView = Convert.ToBoolean(RegistryUtil.GetValue(regKeyRfAPi, "ShowQueryView", m_bShowQueryView));
                    // Unlike the values around it, a missing entry here resets the flag to false
                    // instead of keeping its previous value.
                    m_bShowTrashInAllView = Convert.ToBoolean(RegistryUtil.GetValue(regKeyRfAPi, "ShowTrashInAllView", 0));


                    // A new CacheDelay only applies from the next call, because this call's cache
                    // check has already run.
                    m_iCacheDelay = Convert.ToInt32(RegistryUtil.GetValue(regKeyRfAPi, "CacheDelay", m_iCacheDelay));
                    m_iDBLockedCacheDelay = Convert.ToInt32(RegistryUtil.GetValue(regKeyRfAPi, "DBLockedCacheDelay", m_iDBLockedCacheDelay));

                    m_iTcpPort = Convert.ToInt32(RegistryUtil.GetValue(regKeyRfAPi, "TcpPort", m_iTcpPort));
                    m_iHttpPort = Convert.ToInt32(RegistryUtil.GetValue(regKeyRfAPi, "HttpPort", m_iHttpPort));

                    m_iCommData = Convert.ToUInt16(RegistryUtil.GetValue(regKeyRfAPi, "CommProtocol", m_iCommData));
                    m_iSqlCommandTimeout = Convert.ToInt32(RegistryUtil.GetValue(regKeyRfAPi, "SqlCommandTimeout", m_iSqlCommandTimeout));

                    // The connection string comes from the host's base key rather than its
                    // Remoting sub-key. A missing value gives an empty string.
                    m_sqlConnectionString = RegistryUtil.GetValue(regKey, "ADO SQLConnection", "");
                    m_iCommandTimeout = RegistryUtil.GetValue(regKeyRfAPi, "CommandTimeout", m_iCommandTimeout);

				    // The stored string carries an encrypted password. It is parsed, the password
				    // is decrypted for the Remoting service and the host's installed version, and
				    // the rebuilt string replaces the field. SqlConnectionString and
				    // NewSqlConnection then use that result.
				    var sqlConnectionStringBuilder =  CommonConnectionStringBuilder.FromSqlConnectionString(m_sqlConnectionString);
				    sqlConnectionStringBuilder.DecryptPassword(ProductInfo.Service.Remoting, ProductInfo.GetInstalledVersion(m_strFaxDBHost));
				    m_sqlConnectionString = sqlConnectionStringBuilder.ToString();
					
					// If TEMP is not set, ExpandEnvironmentVariables leaves the text %TEMP%
					// unchanged.
					m_TempDir = Environment.ExpandEnvironmentVariables( "%TEMP%" );

				    // One slot per logical folder, each resolved for the current host. GetLogDir
				    // and the directory properties read them back by enum index.
				    m_astrDirs[(int)LogicalDirectory.Root] = ProductInfo.GetBaseFolder(m_strFaxDBHost);
					m_astrDirs[(int)LogicalDirectory.Image] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.Image);
					m_astrDirs[(int)LogicalDirectory.Bin] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.Bin);
				    m_astrDirs[(int)LogicalDirectory.Sig] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.Sig);
					m_astrDirs[(int)LogicalDirectory.FCS] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.FCS);
				    m_astrDirs[(int)LogicalDirectory.Papers] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.Papers);
				    m_astrDirs[(int)LogicalDirectory.Database] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.Database);
                    m_astrDirs[(int)LogicalDirectory.Outgoing] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.Outgoing);
                    m_astrDirs[(int)LogicalDirectory.BFT] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.BFT);
					m_astrDirs[(int)LogicalDirectory.CmdData] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.CmdData);
					m_astrDirs[(int)LogicalDirectory.ProdInl] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.ProdInl);
					m_astrDirs[(int)LogicalDirectory.Shared] = ProductInfo.GetLogicalFolder(m_strFaxDBHost, ProductInfo.LogicalFolder.Shared);

                    // This compare ignores case. A local host reads its node GUID from a Cluster
                    // sub-key named after this machine; a remote host uses a sub-key named after
                    // that host. For example, host localhost on machine FAX01 reads
                    // Cluster\FAX01\ServerGUID.
                    var connectionHandeledLocaly = string.Compare(m_strFaxDBHost, "localhost", true) == 0;
                    var clusterKeyPath = Path.Combine(regKey, "Cluster");
				    var serverGuidContainer = Path.Combine(clusterKeyPath, connectionHandeledLocaly ? Environment.MachineName : m_strFaxDBHost);
				    m_strSharedGuid = RegistryUtil.GetValue<string>(clusterKeyPath, "ClusterGUID", string.Empty);
                    m_strNodeGuid = RegistryUtil.GetValue<string>(serverGuidContainer, "ServerGUID", string.Empty);

					var configKey = new RegistryEntry(Path.Combine(regKey, "FaxServer"));
				    // When either cluster GUID is empty, the single ServerGUID under FaxServer
				    // fills whichever is missing. If both are missing, SharedGuid and NodeGuid end
				    // up with the same value.
				    if(m_strSharedGuid == string.Empty || m_strNodeGuid == string.Empty)
				    {
				        var oldGuid = configKey.GetValue( "ServerGUID", "")as string;
				        if (m_strSharedGuid == string.Empty)
				            m_strSharedGuid = oldGuid;
				        if (m_strNodeGuid == string.Empty)
				            m_strNodeGuid = oldGuid;
				    }
					
                    // A missing AllowedDialingDigits value falls back to the built-in character
                    // set given here.
                    m_strValidFaxChars = configKey.GetValue("AllowedDialingDigits", "0123456789(-)/\\,ABCDEFGHIJKLMNWTP;!#* {}@.&+") as string;

					// Set only on success, so a read that throws is tried again on the next call.
					m_LastRegUpdate = DateTime.Now;
				}
				catch( System.Exception eError )
				{
					trace.Warning( eError.ToString() );
					throw;
				}
				finally
				{
					m_bInReadRegistry = false;
				}
			}

			/// <summary>
			/// Reads the host name again, then writes only the protocol and SQL command timeout to
			/// that host's Remoting key. Values set through the CommProtocol and SQLCommandTimeout
			/// setters exist only in memory until this runs.
			/// </summary>
			public void WriteRegistry()
			{
				// Public method with Exception Handling

				m_strFaxDBHost = RegistryUtil.GetValue<string>(ProductInfo.GetBaseRegKey(null), "RemoteRFServer", m_strFaxDBHost);
				var regKey = ProductInfo.GetBaseRegKey(m_strFaxDBHost);
				var regKeyRfApi = Path.Combine(regKey, "Remoting");
				
				RegistryUtil.SetValue(regKeyRfApi, "CommProtocol", m_iCommData);
                RegistryUtil.SetValue(regKeyRfApi, "SqlCommandTimeout", m_iSqlCommandTimeout);
			}

			/// <summary>
			/// Until the first query, the status reports both reads and writes as blocked. The
			/// hour-old time stamp makes the first ReadDBLockStatus call query immediately.
			/// </summary>
			private DateTime m_dtLastDBLockStatusUpdate = DateTime.Now.AddHours(-1);
			private DBLockStatus m_dblockstatus = DBLockStatus.NoReads|DBLockStatus.NoWrites;
			private string m_strDBLockingUserID = "";
			private string m_strDBLockingModule = "";

			/// <summary>
			/// Refreshes the lock fields at most once per DBLockedCacheDelay seconds. Fill opens
			/// the unopened connection itself and closes it again afterwards. When no row matches,
			/// the status becomes NoLock with an empty user and module. The time stamp moves
			/// forward only after a successful query, so a failing query is retried on the next
			/// read.
			/// </summary>
			public void ReadDBLockStatus()
			{
				// Public method with Exception Handling

				if( System.DateTime.Now.Subtract( m_dtLastDBLockStatusUpdate ).TotalSeconds < DBLockedCacheDelay ) return;
				SqlDataAdapter	sqlda	= new SqlDataAdapter( 
					"SELECT * FROM Locks WHERE ServerGUID = @ServerGUID",
					new SqlConnection( SqlConnectionString  ) );
				// Reading SharedGuid may trigger ReadRegistry. A null GUID is sent as an empty
				// string so the parameter still has a value.
				sqlda.SelectCommand.Parameters.AddWithValue( "@ServerGUID", SharedGuid ?? string.Empty );

				DataTable	mytable = new DataTable(SqlTable.Locks.ToString());
				sqlda.Fill( mytable );
				if( mytable.Rows.Count > 0 )
				{
					m_strDBLockingModule = mytable.Rows[0][Column.Locks.Module.ToString()] as string;
					m_strDBLockingUserID = mytable.Rows[0][Column.Locks.UserID.ToString()] as string;
					object	objTime0 = mytable.Rows[0][Column.Locks.BlockReads.ToString()];
					object	objTime1 = mytable.Rows[0][Column.Locks.BlockWrites.ToString()];
					// Only the first row counts. A non-null BlockReads adds NoReads and a non-null
					// BlockWrites adds NoWrites; for example, a row with BlockReads NULL and
					// BlockWrites set gives NoWrites (2).
					m_dblockstatus = 
						(objTime0==DBNull.Value?DBLockStatus.NoLock:DBLockStatus.NoReads) | 
						(objTime1!=DBNull.Value?DBLockStatus.NoWrites:DBLockStatus.NoLock);
				}
				else
				{
					m_strDBLockingModule = "";
					m_strDBLockingUserID = "";
					m_dblockstatus = DBLockStatus.NoLock;
				}
				m_dtLastDBLockStatusUpdate = System.DateTime.Now;
			}

            /// <summary>
            /// Refreshes the registry cache if needed, then returns the stored path for that
            /// logical folder. The slot is null if it has not been filled.
            /// </summary>
            public string GetLogDir(LogicalDirectory dir)
            {
                ReadRegistry();
                return m_astrDirs[(int)dir];
            }

			public string InstallDir { get{ ReadRegistry(); return GetLogDir(LogicalDirectory.Root); }}
			public string TempDir { get{ ReadRegistry(); return m_TempDir; }}

			public string ImageDir { get{ ReadRegistry(); return GetLogDir(LogicalDirectory.Image); }}
			public string BinDir { get{ ReadRegistry(); return GetLogDir(LogicalDirectory.Bin); }}
			public string SigDir { get{ ReadRegistry(); return GetLogDir(LogicalDirectory.Sig); }}
			public string FCSDir { get{ ReadRegistry(); return GetLogDir(LogicalDirectory.FCS); }}
			public string FormDir { get{ ReadRegistry(); return GetLogDir(LogicalDirectory.Papers); }}
			public string DatabaseDir { get{ ReadRegistry(); return GetLogDir(LogicalDirectory.Database); }}
			public string OutgoingDir { get{ ReadRegistry(); return GetLogDir(LogicalDirectory.Outgoing); }}
			public string BFTDir { get{ ReadRegistry(); return GetLogDir(LogicalDirectory.BFT); }}
			public string CmdDataDir { get { ReadRegistry(); return GetLogDir(LogicalDirectory.CmdData); } }
			public string ProdInlDir { get { ReadRegistry(); return GetLogDir(LogicalDirectory.ProdInl); } }
			public string SharedDir { get { ReadRegistry(); return GetLogDir(LogicalDirectory.Shared); } }
            public string SharedGuid { get { ReadRegistry(); return m_strSharedGuid; } }
            public string NodeGuid { get { ReadRegistry(); return m_strNodeGuid; } }

			/// <summary>
			/// The setter replaces the value only until the next registry refresh, which overwrites
			/// it with the decrypted registry value.
			/// </summary>
			public string SqlConnectionString  { get{ ReadRegistry(); return m_sqlConnectionString; } set { m_sqlConnectionString = value;} }

			public int TcpPort { get{ ReadRegistry(); return m_iTcpPort; }}
			public int HttpPort { get{ ReadRegistry(); return m_iHttpPort; } }
			public bool ShowQueryView { get{ ReadRegistry(); return m_bShowQueryView; } }
			public bool ShowStatusValue { get{ ReadRegistry(); return m_bShowStatusValue; } }
			public bool ShowTrashInAllView { get{ ReadRegistry(); return m_bShowTrashInAllView; } }
			public string FaxDBHost { get{ ReadRegistry(); return m_strFaxDBHost; } }

			/// <summary>
			/// Numbers outside 1 to 7 fall back to CP_TCPIP. For example, a stored 4 gives CP_SPX
			/// and a stored 0 gives CP_TCPIP.
			/// </summary>
			public COMMPROTOCOL CommProtocol { 
				get{ ReadRegistry(); 
					switch( m_iCommData )
					{
						case 1: return COMMPROTOCOL.CP_APPC;		
						case 2: return COMMPROTOCOL.CP_IPX;				
						case 3: return COMMPROTOCOL.CP_NET_BIOS;		
						case 4: return COMMPROTOCOL.CP_SPX;				
						case 5: return COMMPROTOCOL.CP_TAPI212;			
						case 6: return COMMPROTOCOL.CP_TCPIP;			
						case 7: return COMMPROTOCOL.CP_VIA;
						default: return COMMPROTOCOL.CP_TCPIP;
					}
				} 
				// Only CP_SPX is kept; any other protocol is stored as CP_TCPIP. The stored number
				// is the enum's own numeric value, converted with Convert.ToUInt16.
				set { 
					if( value == COMMPROTOCOL.CP_SPX )
						m_iCommData = Convert.ToUInt16(COMMPROTOCOL.CP_SPX);
					else
						m_iCommData = Convert.ToUInt16(COMMPROTOCOL.CP_TCPIP);
				} 
			}

			/// <summary>
			/// The setter changes only the in-memory value. WriteRegistry stores it, and the next
			/// registry refresh overwrites it with whatever the registry holds.
			/// </summary>
			public int SQLCommandTimeout { get{ ReadRegistry(); return m_iSqlCommandTimeout; } set{ m_iSqlCommandTimeout = value; } }
			public string ValidFaxCharacters { get{ ReadRegistry(); return m_strValidFaxChars; } }
			public int DBLockedCacheDelay { get{ ReadRegistry(); return m_iDBLockedCacheDelay; } }

			/// <summary>
			/// Each read may query the Locks table, depending on the lock cache delay.
			/// </summary>
			public DBLockStatus CurrentDBLockStatus { get{ ReadDBLockStatus(); return m_dblockstatus; } }
			public string DBLockingUserID { get{ ReadDBLockStatus(); return m_strDBLockingUserID; } }
			public string DBLockingModule { get{ ReadDBLockStatus(); return m_strDBLockingModule; } }

			/// <summary>
			/// Neither property calls ReadRegistry. Before the first refresh they return the
			/// defaults, which are 60 in both cases.
			/// </summary>
			public int CacheDelay { get { return m_iCacheDelay; } }
			public int CommandTimeout { get { return m_iCommandTimeout; } }
		}

		/// <summary>
		/// Runs before Server is first used and reads ImageDir, so touching the type triggers a
		/// registry read. If that read throws, the type initializer fails, and later uses of Server
		/// throw TypeInitializationException.
		/// </summary>
		static Server()
		{
			PhysicalLocation = new PhysicalFolder(Config.ImageDir);
		}

		/// <summary>
		/// SchemaRead (4) has no matching DBLockStatus flag, whose highest combined value is 3. A
		/// schema-only request is therefore never reported as locked by CheckDBLockSilent.
		/// </summary>
		[Flags]
		public enum DBRequestType { DataRead = 1, DataWrite = 2, SchemaRead = 4 }
		
		/// <summary>
		/// This method will register the class as a remoting object.
		/// </summary>
		/// <returns></returns>
		public static bool Register()
		{
			// Public method with Exception Handling, no try/catch needed
			if( !ms_bRegistered )
			{
				// Sets a default application name only if the host has not already set one.
				if( (RemotingConfiguration.ApplicationName == null))
					RemotingConfiguration.ApplicationName = "WelleTec.Api.Remoting";

				// Registers SingleCall at the URI Api.rem. Each remote call then gets a fresh
				// Server instance.
				RemotingConfiguration.RegisterWellKnownServiceType(
					typeof(WelleTec.Api.Remoting.Server),
					"Api.rem", 
					System.Runtime.Remoting.WellKnownObjectMode.SingleCall );
				ms_bRegistered = true;
			}

			return( ms_bRegistered );
		}

		/// <summary>
		/// A request of zero returns false without touching the database. Otherwise the cached lock
		/// status is refreshed and ANDed with the request. For example, DataRead|DataWrite (3)
		/// against NoWrites (2) gives 3 &amp; 2 = 2, which counts as locked.
		/// </summary>
		bool CheckDBLockSilent( DBRequestType type )
		{
			// Public Method with Exception Handling

			bool bDBLocked = false;

			// no security precautions on a no-op
			if( type == 0 ) return false;

			Config.ReadDBLockStatus();
			bDBLocked = ((int)CurrentDBLockStatus & (int)type) != 0;

			return( bDBLocked );
		}

		/// <summary>
		/// Throws an Exception naming the requested operation types, the current lock, and the
		/// locking user and module. Callers use this before reading or writing.
		/// </summary>
		void CheckDBLock( DBRequestType type )
		{
			// Public Method with Exception Handling

			if( CheckDBLockSilent( type ) )
			{
				throw new Exception( String.Format("The operation would involve the following type(s) of database manipulation:  {0}.\nThe database is currently locked for the following operation(s): {1} by user {2} using application {3} \n",
					type.ToString(), CurrentDBLockStatus.ToString(), DBLockingUserID, DBLockingModule ) );
			}
		}

		/// <summary>
		/// Converts the flags into two 0/1 shorts for the native call, the write flag first and the
		/// read flag second. SchemaRead has no effect on the request. The login ID and module come
		/// from the caller's info.
		/// </summary>
		public void RequestDatabaseLock( CallerInfo ci, string strPassword, DBRequestType types )
		{
			// Public Method with Exception Handling, no try/catch/finally needed
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxRequestDatabaseLock( rfapi.Handle, ci.m_strLoginID, strPassword, ci.m_strModule, 
					(short)( (types&DBRequestType.DataWrite) == 0 ? 0 : 1 ), 
					(short)( (types&DBRequestType.DataRead) == 0 ? 0 : 1 ),
					0);
			}
		}

		/// <summary>
		/// Releases the lock for the caller's login ID and module, authenticated with the given
		/// password.
		/// </summary>
		public void ReleaseDatabaseLock( CallerInfo ci, string strPassword )
		{
			// Public Method with Exception Handling, no try/catch/finally needed
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxReleaseDatabaseLock( rfapi.Handle, ci.m_strLoginID, strPassword, ci.m_strModule, 0);
			}
		}

		#region Sql Methods

		/// <summary>
		/// SqlFill, SqlDelete, ExecuteNonQuery, ExecuteScalar and ReadSqlBinary pass their
		/// statement text through this before running it. This instance is the source for macro
		/// values.
		/// </summary>
		string ExpandMacros( string strSrc )
		{
			return( Strings.ExpandMacros( strSrc, this, "RemoteServer" ) );
		}

		/// <summary>
		/// Logs each error by severity class: 10 or lower as info, 11 to 16 as warning, above 16 as
		/// error. For example, class 14 is logged as a warning. It opens a separate connection only
		/// to put its DataSource in the message, so tracing itself needs a reachable database.
		/// </summary>
		public void SqlExceptionTrace(SqlException e, string strSqlStatement )
		{
			using( SqlConnection sqlCon = NewSqlConnection )
			{
				try
				{
					for (int i=0 ; i<e.Errors.Count ; i++)
					{
						String strMessage = String.Format("(server {0}): {1}\n executing statement:\n{2}", sqlCon.DataSource, e.Errors[i].Message, strSqlStatement );
						if( e.Errors[i].Class <= 10 )
							trace.Info( "SQL info " + strMessage );
						else if(e.Errors[i].Class <= 16)
							trace.Warning( "SQL warning " + strMessage );
						else
							trace.Error( "SQL error " + strMessage );
					}
				}
				finally
				{
					sqlCon.Close();
				}
			}
		}

		#region SELECT

		/// <summary>
		/// Checks the read lock, expands macros, and loads rows and then schema into a table with
		/// the given name. DateTime values are converted to local time before the table is
		/// returned. A SqlException is traced together with the expanded statement and rethrown;
		/// any other exception is traced as an error and rethrown.
		/// </summary>
		public DataTable SqlFill( CallerInfo ci, String sqlStatement, String table )
		{
			using( SqlConnection sqlCon = NewSqlConnection )
			{
				try
				{
					CheckDBLock( DBRequestType.DataRead );

					sqlStatement = ExpandMacros( sqlStatement );

					DataTable	datatable;
					using( SqlCommand	sqlcmd = new SqlCommand( sqlStatement, sqlCon ) )
					{
						sqlcmd.CommandTimeout = _config.CommandTimeout;
						using(SqlDataAdapter sqlda = new SqlDataAdapter(sqlcmd))
						{
							datatable = new DataTable( table );
							sqlda.Fill( datatable );
							// Running FillSchema after Fill adds key information, such as
							// PrimaryKey, to the loaded table. SqlUpdate_RowUpdated checks that
							// primary key when the table is later sent back for update.
							sqlda.FillSchema(datatable, SchemaType.Mapped);
						}
					}

					// Values come back as stored in the database and are shifted to the server's
					// local time zone. SqlUpdate reverses this before writing.
					ConvertTimesToSpecifiedTime( true, datatable );

					return(  datatable );
				}
				catch( SqlException sqlex )
				{
					SqlExceptionTrace( sqlex, sqlStatement );
					throw sqlex;
				}
				catch(System.Exception e)
				{
					trace.Error( e.ToString() );
					throw e;
				}
				finally
				{
					sqlCon.Close();
				}
			}
		}

		public DataTable SqlFill( CallerInfo ci, String sqlStatement, SqlTable table )
		{
			return( SqlFill( ci, sqlStatement, table.ToString() ) );
		}

		public DataTable SqlFill( CallerInfo ci, String sqlStatement, SqlTable table, int startRecord, int maxRecords )
		{
			return( SqlFill( ci, sqlStatement, table.ToString(), startRecord, maxRecords ) );
		}

		/// <summary>
		/// startRecord is zero-based and maxRecords caps how many rows are loaded. For example, 20
		/// and 10 load rows 20 through 29 of the result. The table is placed in a DataSet because
		/// this paging Fill overload takes a DataSet and a source table name.
		/// </summary>
		public DataTable SqlFill( CallerInfo ci, String sqlStatement, String table, int startRecord, int maxRecords )
		{
			using( SqlConnection sqlCon = NewSqlConnection )
			{
				try
				{
					CheckDBLock( DBRequestType.DataRead );

					sqlStatement = ExpandMacros( sqlStatement );

					DataSet	dataset;
					using( SqlCommand	sqlcmd = new SqlCommand( sqlStatement, sqlCon ) )
					{
						sqlcmd.CommandTimeout = _config.CommandTimeout;
						using(SqlDataAdapter sqlda = new SqlDataAdapter(sqlcmd))
						{
							var	datatable = new DataTable( table );
							dataset = new DataSet();
							dataset.Tables.Add( datatable );
							sqlda.Fill( dataset, startRecord, maxRecords, table );
							sqlda.FillSchema(dataset, SchemaType.Mapped, table );
						}
					}

					ConvertTimesToSpecifiedTime( true, dataset.Tables[ table.ToString() ] );

					return(  dataset.Tables[ table.ToString() ] );
				}
				catch( SqlException sqlex )
				{
					SqlExceptionTrace( sqlex, sqlStatement );
					throw sqlex;
				}
				catch(System.Exception e)
				{
					trace.Error( e.ToString() );
					throw e;
				}
				finally
				{
					sqlCon.Close();
				}
			}
		}

		/// <summary>
		/// The WHERE 1 = 0 clause returns no rows, so only the column metadata from the source is
		/// loaded. Only SchemaRead is checked, and no lock status blocks it. RecordAuditEvent and
		/// CreateUser use the empty table as a template for new rows.
		/// </summary>
		public DataTable SqlGetSchema( CallerInfo ci, String strObject )
		{
			using( SqlConnection sqlCon = NewSqlConnection )
			{
				string	strSqlStatement = String.Empty;
				try
				{
					CheckDBLock( DBRequestType.SchemaRead );

					DataTable	datatable;
					using(SqlDataAdapter sqlda = new SqlDataAdapter("SELECT * FROM " + strObject + " WHERE 1 = 0", sqlCon))
					{
						// Captured before FillSchema so a failing statement can be traced. It
						// stays empty if building the adapter fails.
						strSqlStatement = sqlda.SelectCommand.CommandText;
						datatable = new DataTable( strObject );
						sqlda.FillSchema(datatable, System.Data.SchemaType.Source);
					}

					return(  datatable );
				}
				catch( SqlException sqlex )
				{
					SqlExceptionTrace( sqlex, strSqlStatement );
					throw sqlex;
				}
				catch(System.Exception e)
				{
					trace.Error( e.ToString() );
					throw e;
				}
				finally
				{
					sqlCon.Close();
				}
			}
		}

		public DataTable SqlGetSchema( CallerInfo ci, SqlTable table )
		{
			return( SqlGetSchema( ci, table.ToString() ) );
		}

		#endregion

		#region DELETE

		/// <summary>
		/// Checks the write lock and builds the statement before opening a connection, and returns
		/// the number of rows affected. An empty Where deletes every row of the table. For example,
		/// "ID = 5" on UserFolders gives DELETE UserFolders WHERE ID = 5. There is no catch here,
		/// so exceptions pass up without being traced, and the command keeps its default timeout
		/// rather than CommandTimeout.
		/// </summary>
		public int SqlDelete( CallerInfo ci, SqlTable table, String Where)
		{
			// DON'T establish the SqlConnection then call this function!!! This could waste connection resources!
			CheckDBLock( DBRequestType.DataWrite );
			Where = ExpandMacros( Where );
			string	sqlstat = string.Empty;
			if( Where.Length != 0 )
				sqlstat = string.Format( "DELETE {0} WHERE {1}", table.ToString(), Where );
			else
				sqlstat = string.Format( "DELETE {0}", table.ToString() );

			int		iRows;
			using( SqlConnection sqlCon = NewSqlConnection )
			{
				iRows = 0;
				try
				{
					using( SqlCommand cmd = new SqlCommand( sqlstat, sqlCon ) )
					{
						iRows = cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					sqlCon.Close();
				}
			}

			return( iRows );
		}

		#endregion 

		#region Miscellaneous SQL

		/// <summary>
		/// Both the read and the write lock are checked, because the statement may do either. The
		/// result is whatever SqlCommand.ExecuteNonQuery reports, which is -1 for statements that
		/// do not report a row count.
		/// </summary>
		public int ExecuteNonQuery( CallerInfo ci, String sqlStatement )
		{
			using( SqlConnection sqlCon = NewSqlConnection )
			{
				int	iRowsAffected = -1;
				try
				{
					CheckDBLock( DBRequestType.DataRead | DBRequestType.DataWrite );

					sqlStatement = ExpandMacros( sqlStatement );

					using( SqlCommand sqlCommand = new SqlCommand( sqlStatement , sqlCon ) )
					{
						sqlCommand.CommandTimeout = _config.CommandTimeout;
						iRowsAffected = sqlCommand.ExecuteNonQuery() ;
					}
				}
				catch( SqlException sqlex )
				{
					SqlExceptionTrace( sqlex, sqlStatement );
					throw sqlex;
				}
				catch(System.Exception e)
				{
					trace.Error( e.ToString() );
					throw e;
				}
				finally
				{
					sqlCon.Close();
				}

				return( iRowsAffected );
			}
		}

		/// <summary>
		/// Returns the first column of the first row. The result is null when there are no rows and
		/// DBNull.Value when that cell is NULL, so callers such as GetCurrentUSN and IsFolderEmpty
		/// convert it themselves.
		/// </summary>
		public object ExecuteScalar( CallerInfo ci, String SqlStatement )
		{
			using( SqlConnection sqlCon = NewSqlConnection )
			{
				object	RetVal;
				try
				{
					CheckDBLock( DBRequestType.DataRead );

					SqlStatement = ExpandMacros( SqlStatement );

					using( SqlCommand sqlCommand = new SqlCommand( SqlStatement, sqlCon ) )
					{
						sqlCommand.CommandTimeout = _config.CommandTimeout;
						RetVal = sqlCommand.ExecuteScalar() ;
					}
				}
				catch( SqlException sqlex )
				{
					SqlExceptionTrace( sqlex, SqlStatement );
					throw sqlex;
				}
				catch(System.Exception e)
				{
					trace.Error( e.ToString() );
					throw e;
				}
				finally
				{
					sqlCon.Close();
				}

				return( RetVal );
			}
		}

		/// <summary>
		/// Reads the first column of the first row as a byte array, returning null when that value
		/// is DBNull. CommandBehavior.CloseConnection ties the connection to the reader, so closing
		/// the reader in finally also closes the connection.
		/// </summary>
		public byte[] ReadSqlBinary( CallerInfo ci, String SqlStatement )
		{
			using( SqlConnection sqlCon = NewSqlConnection )
			{
				SqlStatement = ExpandMacros( SqlStatement );

				using( SqlCommand	sqlcmd = new SqlCommand( SqlStatement, sqlCon ) )
				{
					using( SqlDataReader sqlReader = sqlcmd.ExecuteReader(CommandBehavior.CloseConnection) )
					{
						try
						{
							byte[] RetVal = null;
							CheckDBLock( DBRequestType.DataRead );

							sqlReader.Read();

							if( sqlReader.GetValue(0) != System.DBNull.Value )
								RetVal = (byte[])sqlReader[0];

							return( RetVal );
						}
						catch( SqlException sqlex )
						{
							SqlExceptionTrace( sqlex, SqlStatement );
							throw sqlex;
						}
						catch(System.Exception e)
						{
							trace.Error( e.ToString() );
							throw e;
						}
						finally
						{
							sqlReader.Close();
						}
					}
				}
			}
		}

		/// <summary>
		/// Handle the RowUpdated event so that we can update any Primary Key columns after the INSERT succeeds
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SqlUpdate_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
		{
			// A row error is thrown from inside the event, which stops DataAdapter.Update.
			// Concurrency failures are tagged with Data["ERROR"] = "CONCURRENCY" so callers can
			// tell them apart from other errors.
			if(e.Errors != null)
			{
				Exception er = new Exception(e.Errors.Message);
				if(e.Errors is DBConcurrencyException)
				{
					er.Data.Add("ERROR", "CONCURRENCY");
				}
				throw er;
			}
			// After an INSERT into a table with a primary key, the new identity value is copied
			// into the first key column. The caller's table, passed by ref through SqlUpdate, then
			// holds the key assigned by the database. CreateUser reads CopyRow["handle"] this way.
			if( e.StatementType == StatementType.Insert && e.Row.Table.PrimaryKey.Length != 0 )
			{
				SqlCommand	cmd = null;
				try
				{
					// SELECT @@IDENTITY runs on the connection that performed the insert. It
					// returns the last identity value created in that session.
					cmd = new SqlCommand("SELECT @@IDENTITY", e.Command.Connection);
					object	objid = cmd.ExecuteScalar();
					if( objid.GetType() != typeof( System.DBNull ) )
					{
						trace.Info( string.Format( "Mapping PK's for table {0} which has {1} columns in its PK.", e.Row.Table.TableName, e.Row.Table.PrimaryKey.Length ) );
						// change the primary key to the value we got back by executing SELECT @@IDENTITY.
						// if they send back the same thing, nothing should happen.
						DataColumn	PKCol = e.Row.Table.PrimaryKey[0];
						trace.Info( string.Format( "PK for table {0} which is column {1} and currently has value {2}.  New value is {3}.", e.Row.Table.TableName, PKCol.ColumnName, e.Row[PKCol], objid ) );
						int	id = Convert.ToInt32( objid );
						// ReadOnly, the table's primary key and Unique are lifted so the key value
						// can be overwritten, then restored. Without this, assigning a read-only
						// or constrained column would throw.
						bool ro = PKCol.ReadOnly; PKCol.ReadOnly = false;
						DataColumn[]	dcs = e.Row.Table.PrimaryKey; e.Row.Table.PrimaryKey = new DataColumn[0];
						bool	bUnique = PKCol.Unique; PKCol.Unique = false;
						e.Row[PKCol] = id;
						PKCol.ReadOnly = ro; PKCol.Unique = bUnique;
						e.Row.Table.PrimaryKey = dcs;
					}
				}
				catch( SqlException sqlex )
				{
					SqlExceptionTrace( sqlex, cmd != null ? cmd.CommandText : string.Empty);
					throw;
				}
				catch(System.Exception ex)
				{
					// Other failures, such as a value that Convert.ToInt32 rejects, are traced and
					// swallowed. The row keeps its old key value and the update continues.
					trace.Error(ex.ToString());
				}
			}
		}

		#endregion

		#region Directory

		// Private (no remoting necessary)
		static string GetPhysicalLogDir( LogicalDirectory logicalDirectory )
		{
			// Used for folders that are read or written directly on disk rather than through the
			// native file calls.
			return(Config.GetLogDir(logicalDirectory));
		}

		// Private (no remoting necessary)
		static string GetFileLogDir( LogicalDirectory logicalDirectory, string fileName )
		{
			// Path.GetFileName drops any folder part of the caller's name. For example,
			// "..\x\a.tif" resolves to a.tif inside the logical folder.
			return( Path.Combine( GetPhysicalLogDir( logicalDirectory ), Path.GetFileName( fileName ) ) );
		}

		private static SqlCommand GenerateUpdateCommandFor(DataTable tbl)
		{
			StringBuilder spcolList = new StringBuilder();
			spcolList.Append("UPDATE ").Append(tbl.TableName).Append(" SET ");
			StringBuilder wherespecs = new StringBuilder();
			wherespecs.Append("WHERE ");
			// First, setup the updating columns
			foreach(DataColumn col in tbl.Columns)
			{
				string temp = col.ColumnName + "=@" + col.ColumnName;
				if( ! col.Unique )
				{
					if( spcolList.Length > 0 )
						spcolList.Append(", ");
					spcolList.Append(temp);
				}
				else
				{
					if( wherespecs.Length > 0 )
						wherespecs.Append(" AND ");
					wherespecs.Append(temp);
				}
			}
			spcolList.Append(" ").Append(wherespecs.ToString());

			SqlCommand	cmd = new SqlCommand(spcolList.ToString());
			foreach(DataColumn col in tbl.Columns)
				cmd.Parameters.Add("@" + col.ColumnName);
			return( cmd );
		}

		/// <summary>
		/// Converts every DateTime cell that is not null, in place: to local time when bToLocal is
		/// true, otherwise to universal time, using the server's current time zone. For example,
		/// 12:00 stored on a server at UTC+2 reads back as 14:00. The DateTime columns are
		/// collected first so the row loop visits only those columns.
		/// </summary>
		protected void ConvertTimesToSpecifiedTime( bool bToLocal, DataTable tblToUpdate )
		{
			ArrayList	aDateTimeCols = new ArrayList();
			foreach( DataColumn	col in tblToUpdate.Columns )
				if( col.DataType == typeof( DateTime ) ) 
					aDateTimeCols.Add( col ); 

			foreach( DataRow	row in tblToUpdate.Rows )
			{
				foreach( DataColumn	col in aDateTimeCols )
				{
					if( row[ col ] != null && row[col] != DBNull.Value )
					{
						if( bToLocal )
							row[ col ] = TimeZone.CurrentTimeZone.ToLocalTime( Convert.ToDateTime( row[col] ) );
						else
							row[ col ] = TimeZone.CurrentTimeZone.ToUniversalTime( Convert.ToDateTime( row[col] ) );
					}
				}

				// If a column modified only DateTime's, then reject it so ADO.NET doesn't attempt to update it!
				if( aDateTimeCols.Count > 0 && row.RowState == DataRowState.Modified && ! bToLocal )
				{
					// Compares the current and original versions of every column. If none differ,
					// RejectChanges returns the row to Unchanged, and DataAdapter.Update then
					// sends nothing for it.
					bool	bOnlyDateTimesModified = true;

					foreach( DataColumn col in tblToUpdate.Columns )
						if( ! row[ col, DataRowVersion.Current ].Equals( row[ col, DataRowVersion.Original ] ) )
						{
							bOnlyDateTimesModified = false;
							break;
						}

					if( bOnlyDateTimesModified ) row.RejectChanges();
				}
			}
		}

		/// <summary>
		/// Converts DateTimes to UTC and checks the write lock. SqlCommandBuilder derives the
		/// INSERT, UPDATE and DELETE commands from SELECT * on the table name, and
		/// DataAdapter.Update sends every pending change. The rows affected are returned.
		/// SqlCommandBuilder can build UPDATE and DELETE only when the source table has a primary
		/// key or unique column.
		/// </summary>
		public int SqlUpdate( CallerInfo ci, ref DataTable tblToUpdate )
		{
			ConvertTimesToSpecifiedTime( false, tblToUpdate );

			trace.Verbose( string.Format( "Executing SqlUpdate for table \"{0}\" for {1} row(s)", tblToUpdate.TableName, tblToUpdate.Rows.Count ) );

			using( SqlConnection sqlCon = NewSqlConnection )
			{
				CheckDBLock( DBRequestType.DataWrite );

				int		iRowsAffected = 0;

				SqlDataAdapter		dataadaptor = new SqlDataAdapter( "SELECT * FROM " + tblToUpdate.TableName, sqlCon );
				SqlCommandBuilder	cmdbuilder = new SqlCommandBuilder( dataadaptor );

				// Attaching the handler before Update lets each inserted row receive its identity
				// value as it is written.
				dataadaptor.RowUpdated += new SqlRowUpdatedEventHandler( SqlUpdate_RowUpdated );

				try
				{
					// For Documents, only the first row's FolderIndex is compared. If it moved,
					// for example from 3 to 5, the flag goes false and the native notification
					// below is skipped.
					bool	bPossibleStatusChange = true;
					if( tblToUpdate.TableName == SqlTable.Documents.ToString() )
					{
						int	iOldFolder = (int) tblToUpdate.Rows[0][ "FolderIndex", DataRowVersion.Original ];
						int	iNewFolder = (int) tblToUpdate.Rows[0][ "FolderIndex", DataRowVersion.Current ];

						if( iOldFolder != iNewFolder ) bPossibleStatusChange = false;
					}

					// Update runs the INSERT, UPDATE and DELETE commands that match each row's
					// RowState.
					iRowsAffected = dataadaptor.Update( tblToUpdate );

					// For each row, a FAXINFO_10 holding only the handle and OwnerID is saved
					// through RFaxSaveFax4 at LOADFAX_10 level. Each call's result goes to
					// ErrorToEx.
					if( tblToUpdate.TableName == SqlTable.Documents.ToString() && bPossibleStatusChange )
					{
						// tell the server about the bulk update if we're modifying status related info
						using( WelleTec.Api.Remoting.TempRfApi32Handle rfapi = NewAPIHandle() )
						{
							WelleTec.Api.Common.RFApi32.FAXINFO_10		faxinfo;
							uint										fUpdate;
							foreach( DataRow row in tblToUpdate.Rows )
							{
								faxinfo = new WelleTec.Api.Common.RFApi32.FAXINFO_10();
								faxinfo.handle = Convert.ToUInt32( row[ "handle" ] );
								faxinfo.owner_id = Convert.ToString( row[ "OwnerID" ] );

								ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxSaveFax4( 
									rfapi.Handle, 
									ref faxinfo, 
									(short)WelleTec.Api.Common.RFApi32.LOADFAX.LOADFAX_10, 
									0, 
									out fUpdate, 
									1, 
									0, 
									0,
									0);
							}
						}
					}

					// Shifts the caller's table back to local time so it matches what SqlFill
					// returns.
					ConvertTimesToSpecifiedTime( true, tblToUpdate );

					return iRowsAffected;
				}
				catch( SqlException sqlex )
				{
					SqlExceptionTrace( sqlex, dataadaptor.UpdateCommand.CommandText );
					throw sqlex;
				}
				catch(System.Exception e)
				{
					trace.Warning( e.ToString() );
					throw e;
				}
				finally
				{
					sqlCon.Close();
				}
			}			
		}

		/// <summary>
		/// Lets callers update without ref. SqlUpdate changes the same table object rather than
		/// replacing it, so the caller still sees new key values and local times in it.
		/// </summary>
		public void SqlUpdate( CallerInfo ci, DataTable tblToUpdate )
		{
			// Public method with Exception Handling
			SqlUpdate( ci, ref tblToUpdate );
		}

		#endregion

		#region Documents

		// Private (no remoting necessary)
		byte[] GetDocumentPages( CallerInfo ci, int docHandle, AttachmentType attachmentType, AttachmentType optionalSrcType, bool bFirstPageOnly, bool coverOnly = false, bool skipCover = false, int? pageNumber = null )
		{
			// GetTempFileName creates an empty file. Deleting it keeps only the unique name, which
			// later receives the TIFF, PDF or copied PDF output.
			string		tempFileName = System.IO.Path.GetTempFileName();
			System.IO.File.Delete( tempFileName );

			string	strBodyFile;
			string	strFcsFile;
			GetDocumentFileNames( ci, docHandle, out strBodyFile, out strFcsFile );
			// A cover sheet is included only when the document has an FCS file name and the caller
			// did not ask to skip it. When coverOnly is set, there must be a cover, or the method
			// throws.
			bool bIncludeCover = !string.IsNullOrEmpty(strFcsFile) && !skipCover;

			if (!bIncludeCover && coverOnly)
				throw new InvalidOperationException("No cover sheet available.");
			// The archive folder is searched first when either the requested type or the source
			// type is Archive.
			bool usearchive = attachmentType == AttachmentType.Archive || optionalSrcType == AttachmentType.Archive;


			// Appending .301 to a newly created temp name leaves the empty original file behind.
			// Line-end cleanup removes it through Path.ChangeExtension.
			string		tempFile = System.IO.Path.GetTempFileName() + ".301";
			// Downloaded body pages are named after this temp name plus a page extension from
			// RFaxIntToImageExtVoid. The converters receive this name with .301 appended.
			string		body = System.IO.Path.GetTempFileName();
			string		dir = System.IO.Path.GetTempPath();

			//Specifying pageNumber asks the Image/ImageCollection class to select only certain page(s)
			//The specific method of requesting this recommends the value 999
			short sendpagecount = (short)(pageNumber ?? 999);

			if (bFirstPageOnly)
				sendpagecount = bIncludeCover ? (short)0 : (short)1; //If we include a cover sheet we send zero pages, and only Continuation starter
			bool fCoverTempUsed = false;

			bool fUsedPDF = false;
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				FAXINFO_11	fr;
				// Loads the record at LOADFAX_11 level only to read fr_flags2. That field shows
				// whether a stored PDF image exists.
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxLoadFax4_F11( rfapi.Handle, (uint)docHandle, null, null, (ushort)LOADFAX.LOADFAX_11, 0, out fr, (short)LOADFAX.LOADFAX_11 );
				// When PDF output is wanted and the document has a stored PDF, that file is copied
				// straight into the output name. fUsedPDF then makes the PDF conversion below
				// skip.
				if( attachmentType == AttachmentType.PDF && (fr.fr_flags2 & (uint)FAXFLAG2.PDF_IMAGE) != 0)
				{
					// load the PDF image
					if( WelleTec.Api.Common.RFApi32.RFaxFileRead2( 
						rfapi.Handle, 
						LOGDIR.USERNAME, 
						strBodyFile + ".PDF",
						dir,
						System.IO.Path.GetFileName(tempFileName)) != 0 )
						throw new InvalidOperationException("Failed to load PDF image.");

					fUsedPDF = fCoverTempUsed = true;
				}
				else if (bIncludeCover)
				{
					// load the fax cover sheet
					if( WelleTec.Api.Common.RFApi32.RFaxFileRead2( 
						rfapi.Handle,
						usearchive ? LOGDIR.ARCHIVE_DIRECTORY : LOGDIR.USERNAME,
						strFcsFile + ".301",
						dir,
						System.IO.Path.GetFileName(tempFile)) != 0 )
					{
						//Failed to find the cover file - let's try the user folder
						if( WelleTec.Api.Common.RFApi32.RFaxFileRead2(
							rfapi.Handle,
							LOGDIR.USERNAME,
							strFcsFile + ".301",
							dir,
							System.IO.Path.GetFileName(tempFile)) != 0 )
							throw new InvalidOperationException("Failed to load FCS image.");


						usearchive = false; //Look for the body pages in the user folder as well
					}


					fCoverTempUsed = true;
				}

				// load each page
				for( uint i = 1 ; i <= sendpagecount || sendpagecount == -1 ; i++ )
				{
					// Each page i is fetched from the archive folder or the user folder into the
					// temp directory. Once an archive read fails, the rest of the pages come from
					// the user folder too.
					StringBuilder strPageNum = new StringBuilder( 5 );
					WelleTec.Api.Common.RFApi32.RFaxIntToImageExtVoid( i, strPageNum );

					string strTempBodySuffix = System.IO.Path.GetFileName(body) + "." + strPageNum.ToString();

					// load the body pages
					uint RetVal = WelleTec.Api.Common.RFApi32.RFaxFileRead2( 
						rfapi.Handle, 

						usearchive ? LOGDIR.ARCHIVE_DIRECTORY: LOGDIR.USERNAME, 
						strBodyFile + "." + strPageNum.ToString(), 
						dir, 
						strTempBodySuffix );

					// The retry also sets usearchive to false. Every later page is then read only
					// from the user folder.
					if( usearchive && RetVal != 0 )
					{
						// Unluckly.  We didn't find the image here.  We need to see if its in the userdir.
						RetVal = WelleTec.Api.Common.RFApi32.RFaxFileRead2( 
							rfapi.Handle, 
							LOGDIR.USERNAME, 
							strBodyFile + "." + strPageNum.ToString(), 
							dir, 
							strTempBodySuffix );

						usearchive = false;
					}

					// With the 999 setting, the first missing page ends the loop, and
					// sendpagecount becomes the number of pages found. For example, if pages 1 to
					// 4 exist and page 5 fails, the count becomes 4. With a fixed page count, a
					// missing page is an error instead.
					if( sendpagecount == -1 || (sendpagecount == 999 && RetVal != 0) )
					{
						// we exhausted the pages
						RetVal = 0;
				
						if( sendpagecount == -1 )
						{
							sendpagecount = 1;
						}
						else
						{
							sendpagecount = (short)(i-1);
						}
						break;
					}
					
					// Removes the copied cover before throwing, so a failed download does not
					// leave it in the temp folder.
					if( RetVal != 0 ) 
					{
						// first check if we added a .301
						if( fCoverTempUsed ) 
							CleanupTempFiles( tempFile );

						throw new InvalidOperationException( "GetDocumentPages:Error downloading page" );
					}
				}
			}

			// The date is formatted with the invariant culture, so the text embedded by the
			// converters does not depend on the server's locale.
			string			strGenerateDate = System.DateTime.Now.ToString( CultureInfo.InvariantCulture );
			string			strGeneratingApp = ProductInfo.ProductNameShort;


			// TIFF, GIF and Archive all produce a TIFF here; the GIF case is re-encoded
			// afterwards. The page count from the loop tells the converter how many body pages to
			// merge behind the optional cover.
			switch( attachmentType )
			{
				case AttachmentType.TIFF:
				case AttachmentType.GIF:
				case AttachmentType.Archive:
					ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxG3ToTiffEx(
						bIncludeCover ? tempFile : "",
						1, 
						body + ".301", // needed to handle ASAs/CTAs
						sendpagecount, 
						tempFileName,
						strGeneratingApp,
						strGenerateDate );
					break;

				case AttachmentType.PDF:
					if( ! fUsedPDF )
					{
						ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxG3ToPdfEx(
							bIncludeCover? tempFile : "",
							1, 
							body + ".301", // needed to handle ASAs/CTAs
							sendpagecount, 
							tempFileName,
							strGeneratingApp,
							strGenerateDate );
					}
					break;
			}

			// CleanupTempFiles deletes every file that shares a base name. body.* removes the
			// empty body file and all downloaded pages, and the cover pattern removes the .301
			// copy. The converted output has its own base name and is kept.
			if( fCoverTempUsed ) 
				CleanupTempFiles( tempFile );
			CleanupTempFiles( body );
			File.Delete( Path.ChangeExtension( tempFile, null ) ); // the empty file GetTempFileName made

			// System.Drawing loads the TIFF. When pageNumber is given, the active frame is moved
			// to that index, and the current frame is then saved as GIF into memory.
			if( attachmentType == AttachmentType.GIF )
			{
				//First we create an Image object. This allows us to read the page count ...
				using( System.Drawing.Image img = System.Drawing.Image.FromFile( tempFileName ) )
				{
					if (pageNumber != null)
					{
						//and move the current selection to the page we want
						img.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, pageNumber.Value);
					}

					using( System.IO.MemoryStream mem = new MemoryStream() )
					{
						img.Save( mem, System.Drawing.Imaging.ImageFormat.Gif );
						return mem.ToArray();
					}
				}
			}
			else
			{
				// Reads the output and deletes the file. Read failures are rethrown as "Unable to
				// load requested file."
				return GetTempFileBytes( tempFileName );
			}
		}

		/// <summary>
		/// Deletes every file in the same folder whose name is the given name without its last
		/// extension, followed by .*. For example, C:\Temp\tmp1A.tmp.301 removes tmp1A.tmp.*. A
		/// root path, for which GetDirectoryName returns null, throws ArgumentNullException.
		/// </summary>
		void CleanupTempFiles( string fullfilename )
		{
			string dirname = Path.GetDirectoryName( fullfilename );
			if (dirname == null) throw new ArgumentNullException("fullfilename");
			foreach( string file in System.IO.Directory.GetFiles( dirname, 
				System.IO.Path.GetFileNameWithoutExtension(fullfilename) +".*" ) )
				File.Delete( file );
		}

		/// <summary>
		/// Joins the document to its DocFiles row through SqlFill, so the read lock and local-time
		/// conversion apply. Any result other than exactly one row throws. A NULL FCSFile becomes
		/// an empty string, which callers treat as having no cover sheet.
		/// </summary>
		void GetDocumentFileNames( CallerInfo ci, int docHandle, out string strBodyFile, out string strFcsFile )
		{
			string statement = string.Format( 
				"SELECT d.FCSFile, df.* FROM Documents d INNER JOIN DocFiles df ON d.DocFileDBA = df.handle WHERE d.handle = {0}", 
				docHandle );

			DataTable fileNamesTable = SqlFill( ci, statement, SqlTable.DocFiles );
			if (fileNamesTable.Rows.Count != 1)
				throw new Exception( "Unable to load requested file." );
			DataRow dr = fileNamesTable.Rows[ 0 ];
			strBodyFile = (string)dr[ Column.DocFiles.BodyFilename.ToString() ];
			strFcsFile = dr.IsNull( Column.Documents.FCSFile.ToString() ) ? string.Empty : (string)dr[ Column.Documents.FCSFile.ToString() ];
		}

		/// <summary>
		/// Combines the folder that PhysicalLocation chooses for the file name with the name
		/// itself. The Root location is the default.
		/// </summary>
		static string GetHashedLocation(string strFilename, PhysicalFolder.SpecialLocation specialLocation = PhysicalFolder.SpecialLocation.Root)
		{
			return Path.Combine(PhysicalLocation.FindFolder(strFilename, specialLocation), strFilename);
		}

		/// <summary>
		/// optionalSrcType matters only when it is Archive, which makes page reads try the archive
		/// folder first.
		/// </summary>
		public byte[] GetDocument( CallerInfo ci, int docHandle, AttachmentType attachmentType, AttachmentType optionalSrcType = AttachmentType.TIFF, bool bFirstPageOnly = false )
		{
			return GetDocumentPages(ci, docHandle, attachmentType, optionalSrcType, bFirstPageOnly);
		}

		/// <summary>
		/// Forwards TIFF as the source type, so the archive is searched only when attachmentType
		/// itself is Archive.
		/// </summary>
		public byte[] GetDocument(CallerInfo ci, int docHandle, AttachmentType attachmentType, bool bFirstPageOnly = false)
		{
			return GetDocument(ci, docHandle, attachmentType, AttachmentType.TIFF, bFirstPageOnly);
		}

		/// <summary>
		/// First-page mode with a cover requests zero body pages, so only the cover is converted. A
		/// document without a cover sheet makes GetDocumentPages throw InvalidOperationException.
		/// </summary>
		public byte[] GetDocumentCover(CallerInfo ci, int docHandle, AttachmentType attachmentType)
		{
			return GetDocumentPages(ci, docHandle, attachmentType, AttachmentType.TIFF, true, coverOnly: true);
		}

		/// <summary>
		/// Skips the cover. currentPage becomes the number of body pages downloaded and, for GIF
		/// output, the frame selected from the result.
		/// </summary>
		public byte[] GetDocumentBody(CallerInfo ci, int docHandle, AttachmentType attachmentType, int? currentPage = null)
		{
			return GetDocumentPages(ci, docHandle, attachmentType, AttachmentType.TIFF, false, skipCover: true, pageNumber: currentPage);
		}

		/// <summary>
		/// Loads the fax record with the temp directory and a temp base name. The returned record's
		/// cmddata field names the file in that directory whose bytes are returned and then
		/// deleted.
		/// </summary>
		public byte[] GetCmdFile(CallerInfo ci, int docHandle)
		{
			string tempFileName = Path.GetTempFileName();
			File.Delete( tempFileName );

			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				// get the cmd
				string dir = Path.GetTempPath();
				string tempFile = Path.GetFileNameWithoutExtension(tempFileName);

				LOADFAX		loadfax = LOADFAX.LOADFAX_11;
				FAXINFO_11	fr = new FAXINFO_11();
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxLoadFax4_F11( rfapi.Handle, (uint)docHandle, dir, tempFile, (ushort)loadfax, 0, out fr, (short)LOADFAX.LOADFAX_11 );

				tempFileName = Path.Combine(dir, fr.cmddata);
			}

			return GetTempFileBytes( tempFileName );
		}

		/// <summary>
		/// The file is deleted only after it has been read completely. Any failure is logged and
		/// rethrown with the original exception as the inner exception.
		/// </summary>
		static byte[] GetTempFileBytes( string tempFile )
		{
				try
				{
				var retVal = File.ReadAllBytes(tempFile);

					File.Delete( tempFile );

					return retVal;
				}
				catch( Exception e )
				{
					trace.Error("Exception while attempting to download file." , e );
					throw new Exception( "Unable to load requested file.", e );
				}
		}

		/// <summary>
		/// File.Create replaces any existing file at the path. Failures are logged and rethrown as
		/// "Unable to save requested file."
		/// </summary>
		void SaveTempFileBytes( string fullFilePath, byte[] fileBytes )
		{
			try
			{
				FileStream fileStream = File.Create( fullFilePath );
				fileStream.Write( fileBytes, 0, fileBytes.Length );
				fileStream.Close();
			}
			catch( Exception e )
			{
				trace.Error("Exception while attempting to save file." , e );
				throw new System.Exception( "Unable to save requested file.", e );
			}
		}

		/// <summary>
		/// Copies the cover and the body as W2W TIFF into the outgoing folder under a name made
		/// from a temp name, then lists the matching files there. For example, tmp4F2.tmp becomes
		/// 4F2_000.gif for the first file, and the body goes to 4F2_001.gif when a cover precedes
		/// it. The listing pattern is then 4F2_*, or just 4F2_000.gif when only the first page is
		/// wanted.
		/// </summary>
		public ArrayList GetDocumentImages( CallerInfo ci, int Handle, bool loadOnlyFirstPage = false )
		{
			string statement = string.Format( 
				"SELECT d.FCSFile, df.* FROM Documents d INNER JOIN DocFiles df ON d.DocFileDBA = df.handle WHERE d.handle = {0}", 
				Handle );

			DataTable activeDocTable = SqlFill( ci, statement, SqlTable.DocFiles );
			if (activeDocTable.Rows.Count != 1)
				throw new Exception( "Unable to load requested file." );
			DataRow dr = activeDocTable.Rows[ 0 ];
			string strBodyFile = (string)dr[ Column.DocFiles.BodyFilename.ToString() ];
			string strFcsFile = dr.IsNull( Column.Documents.FCSFile.ToString() ) ? string.Empty : (string)dr[ Column.Documents.FCSFile.ToString() ];
			if( loadOnlyFirstPage )
			{
				dr[ Column.DocFiles.NumPages.ToString() ] = 1;
			}
			else
			{
				int iNumPages	= Convert.ToInt32( dr[ Column.DocFiles.NumPages.ToString() ] );
			}

			string tempFile = Path.GetTempFileName();
			File.Delete( tempFile );

			const string TIFF_SUFFIX = "_000.gif";
			tempFile = Path.GetFileName( tempFile.Replace( ".tmp", TIFF_SUFFIX ).Replace( "tmp", "" ) );

			ArrayList retVal = new ArrayList();
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				// With a cover sheet, the cover takes the _000 name and the body _001. Without
				// one, the body takes _000.
				if (strFcsFile.Length > 0)
				{
					// download the cover sheet and set the first file
					ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxFileCopyType( 
						rfapi.Handle, 
						LOGDIR.USERNAME,
						strFcsFile,
						FILECOPY_TYPE.FCTYPE_W2W_TIFF, 
						LOGDIR.OUTGOING_DIRECTORY,
						tempFile );

					if (strBodyFile.Length > 0)
					{
						// change filename to match name of first body file
						string	tempFile2 = tempFile.Replace( "_000.gif", "_001.gif" );

						// download the body file and set it as the second file
						ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxFileCopyType( 
							rfapi.Handle, 
							LOGDIR.USERNAME,
							strBodyFile,
							FILECOPY_TYPE.FCTYPE_W2W_TIFF, 
							LOGDIR.OUTGOING_DIRECTORY, tempFile2 );
					}
				}
				else 
				{
					// download the body file and set it as the first file
					ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxFileCopyType( 
						rfapi.Handle, 
						LOGDIR.USERNAME, strBodyFile,
						FILECOPY_TYPE.FCTYPE_W2W_TIFF, 
						WelleTec.Api.Common.RFApi32.LOGDIR.OUTGOING_DIRECTORY,
						tempFile );
				}
			}

			// now determine the number of pages
			string strTempFileWithoutExt = Path.GetFileNameWithoutExtension(tempFile);
			if (strTempFileWithoutExt != null)
			{
				// GetFilesList returns full paths, so the list holds full paths from the outgoing
				// folder, not the bare names used above.
				string strTargetFormat = loadOnlyFirstPage ? tempFile : strTempFileWithoutExt.Replace(TIFF_SUFFIX.Replace(".gif", ""), "_") + "*";
				foreach (string name in GetFilesList(ci, LogicalDirectory.Outgoing, strTargetFormat))
					retVal.Add(name);
			}

			return( retVal );
		}

		/// <summary>
		/// Only TIFF input is handled; any other type returns without doing anything. pageNum
		/// counts from 0 across cover and body. With a cover, 0 targets the cover and 1 the first
		/// body page; without a cover, 0 is the first body page.
		/// </summary>
		public void SaveDocumentPage( CallerInfo ci, int Handle, AttachmentType attachmentType, byte[] imageBytes, int pageNum )
		{
			if( attachmentType.Equals( AttachmentType.TIFF ) )
			{
				string statement = string.Format( 
					"SELECT d.FCSFile, df.* FROM Documents d INNER JOIN DocFiles df ON d.DocFileDBA = df.handle WHERE d.handle = {0}", 
					Handle );

				DataTable activeDocTable = SqlFill( ci, statement, SqlTable.DocFiles );
				if( activeDocTable.Rows.Count != 1 )
					throw new Exception( "Unable to load the request document." );

				DataRow dr = activeDocTable.Rows[ 0 ];
				string strBodyFile = (string)dr[ Column.DocFiles.BodyFilename.ToString() ];
				string strFcsFile = dr.IsNull( Column.Documents.FCSFile.ToString() ) ? 
					string.Empty : (string)dr[ Column.Documents.FCSFile.ToString() ];

				using (Fax.IO.FileHelper.TempFile binaryTiff = Fax.IO.FileHelper.GetTempFile())
				{
					using (FileStream fs = File.OpenWrite(binaryTiff))
						fs.Write(imageBytes, 0, imageBytes.Length);

					if( strFcsFile.Length != 0 ) 
						pageNum--;

					// After the decrement, -1 means the cover. Both -1 and 0 map to native page 1
					// of their own file.
					string strTargetFile = pageNum == -1 ? strFcsFile : strBodyFile;
					StringBuilder strPageNum = new StringBuilder( 5 );
					// Need to convert from WelleTec 0-based pages to Eztiff/API 1-based pages...
					WelleTec.Api.Common.RFApi32.RFaxIntToImageExtVoid( (uint) (pageNum == -1 ? 1 : pageNum+1), strPageNum );
					strTargetFile = Path.ChangeExtension( strTargetFile, strPageNum.ToString() );

					// convert the page back into a TIFF file using eztiff
					using (Fax.IO.FileHelper.TempFile TempTiffLocation = Fax.IO.FileHelper.GetTempFile(Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), strPageNum.ToString())))
					{
						// Converts the uploaded bytes with the listed G3ToTiff options into a page
						// file under a random temp name with the page extension. G3ToTiffErrorToEx
						// receives the result code.
						G3ToTiffErrorToEx = G3ToTiff(new[] { "-T", "-I", binaryTiff, "-O", TempTiffLocation, "-L" });

						using (TempRfApi32Handle rfapi = NewAPIHandle())
						{
							// write the TIFF file T to the image dir with the name targetFile
							WelleTec.Api.Common.RFApi32.RFaxFileWrite(rfapi, LOGDIR.USERNAME, strTargetFile, TempTiffLocation);
						}
					}
				}
			}
			
		}

		/// <summary>
		/// Only TIFF input is handled. The upload is written to the outgoing folder, split into
		/// page files with RFaxMPTIFFToG3, and written over the document's stored files. Which
		/// files are replaced depends on whether a cover name, a body name or both exist.
		/// </summary>
		public void SaveDocument( CallerInfo ci, int Handle, AttachmentType attachmentType, byte[] imageBytes )
		{
			if( attachmentType.Equals( AttachmentType.TIFF ) )
			{
				string statement = string.Format( 
					"SELECT d.FCSFile, df.* FROM Documents d INNER JOIN DocFiles df ON d.DocFileDBA = df.handle WHERE d.handle = {0}", 
					Handle );

				DataTable activeDocTable = SqlFill( ci, statement, SqlTable.DocFiles );
				if (activeDocTable.Rows.Count != 1)
					throw new Exception( "Unable to load the request document." );

				DataRow dr = activeDocTable.Rows[ 0 ];
				string strBodyFile = (string)dr[ Column.DocFiles.BodyFilename.ToString() ];
				string strFcsFile = dr.IsNull( Column.Documents.FCSFile.ToString() ) ? 
					string.Empty : (string)dr[ Column.Documents.FCSFile.ToString() ];

				string tempFile = System.IO.Path.GetTempFileName();
				File.Delete( tempFile );

				// Builds a name in the outgoing folder from the temp name, ending in _000.tif. The
				// "tmp" parts are removed the same way as in GetDocumentImages.
				tempFile = System.IO.Path.Combine( Config.OutgoingDir, Path.GetFileName( tempFile.Replace( ".tmp", "_000.tif" ).Replace( "tmp", "" ) ) );
				FileStream fs = File.OpenWrite( tempFile );
				fs.Write( imageBytes, 0, imageBytes.Length );
				fs.Close();

				using( TempRfApi32Handle rfapi = NewAPIHandle() )
				{
					uint	iNumPages = 1;

					string	strDocTemp = Path.GetTempFileName();

					// With both a cover and a body, the split's .300 file replaces the cover's
					// .301. Each remaining split file is then written to the body name with that
					// file's own extension.
					if( strFcsFile.Length != 0 && strBodyFile.Length != 0 )
					{
						iNumPages = 0;
						// splits multi-page tiff into single pages and returns number of pages written
						ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxMPTIFFToG3( tempFile, strDocTemp, 999, ref iNumPages );
					
						// replace the files on the server

						ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxFileWrite( 
							rfapi,  
							LOGDIR.USERNAME, strFcsFile + ".301",
							strDocTemp + ".300" );
				
						File.Delete( strDocTemp + ".300" );
 
						foreach( string s in Directory.GetFiles(Path.GetDirectoryName(strDocTemp), Path.GetFileNameWithoutExtension(strDocTemp) +".*") )
						{
							ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxFileWrite(
								rfapi, 
								LOGDIR.USERNAME, Path.ChangeExtension(strBodyFile, Path.GetExtension(s)), 
								s );
							File.Delete( s );
						}
					}
					else if ( strBodyFile.Length != 0 && strFcsFile.Length == 0 )
					{
						ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxMPTIFFToG3( tempFile, strDocTemp, 0, ref iNumPages );
						foreach( string s in Directory.GetFiles(Path.GetDirectoryName(strDocTemp), Path.GetFileNameWithoutExtension(strDocTemp) +".*") )
						{
							ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxFileWrite(
								rfapi, 
								LOGDIR.USERNAME, Path.ChangeExtension(strBodyFile, Path.GetExtension(s)), 
								s );
							File.Delete( s );
						}
					}
					else if ( strFcsFile.Length != 0 && strBodyFile.Length == 0 )
					{
						// With only a cover, the split's .301 file replaces the cover file, and no
						// body page is written.
						ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxMPTIFFToG3( tempFile, strDocTemp, 0, ref iNumPages );
						ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxFileWrite( 
							rfapi,  
							LOGDIR.USERNAME, strFcsFile + ".301",
							strDocTemp + ".301" );
				
						File.Delete( strDocTemp + ".301" );
					}
				}

				// Removes the uploaded TIFF from the outgoing folder once the server copies have
				// been written.
				File.Delete( tempFile );
			}
		}

		#endregion

		#region History

		/// <summary>
		/// The request is passed by ref, so the native call may fill fields of the local copy. The
		/// caller does not see those changes.
		/// </summary>
		public void SaveEvent( CallerInfo ci, WORKREQUESTPRODNOTIFY workrequest )
		{
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxSaveEvent( rfapi.Handle, ref workrequest );
			}
		}

		/// <summary>
		/// RL_FRONT is passed as the record location for the new history element.
		/// </summary>
		public void SaveSecureDocsHistory( CallerInfo ci, int handle, SECUREDOCSHISTORYELEMENT hist )
		{
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxSaveSecureDocsHistory( rfapi.Handle, (uint)handle, (short)RECORDLOC.RL_FRONT, ref hist );
			}
		}

		/// <summary>
		/// Unlike the other history writers, failures here are traced at verbose level and
		/// swallowed, so the caller is not told.
		/// </summary>
		public void SavePrintHistory( CallerInfo ci, int handle, PRINTHISTORYELEMENT hist )
		{
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				try
				{
					ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxSavePrintHistory( rfapi.Handle, (uint)handle, (short)RECORDLOC.RL_FRONT, ref hist );
				}
				catch( Exception e )
				{
					trace.Verbose( e.Message );
				}			
			}
		}

		public void SaveGenericHistory( CallerInfo ci, int handle, GENERICHISTORYELEMENT hist )
		{
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxSaveGenericHistory( rfapi.Handle, (uint)handle, (short)RECORDLOC.RL_FRONT, ref hist );
			}
		}

		
		#endregion		
		
		#region SecureDocs
		
		/// <summary>
		/// Reads the machine's TCP/IP Domain value and the SMTP host under the base key's
		/// Production\INL. With no SMTP host it returns a localized message without sending
		/// anything. The return value is status text in every case: the success text, or the
		/// message of the exception thrown by Send.
		/// </summary>
		public string SendCertifiedDeliveryPasswordRecoveryMessage( CallerInfo callerInfo, string UserName, string Password )
		{
			// Public Method with Exception Handling
			string RetVal;

			string strDefGateway = RegistryUtil.GetValue<string>("\\HKLM\\System\\CurrentControlSet\\Services\\Tcpip\\Parameters", "Domain", "invaliddomain.xyz");
			string strSmtpHost = RegistryUtil.GetValue<string>(Path.Combine(ProductInfo.GetBaseRegKey(null), "Production\\INL"), "SMTPHost", "");

			if( string.IsNullOrEmpty (strSmtpHost) )
			{
				RetVal = string.Format( GetText( "NoSMTPServerError", "The server {0}, does not have an smtp server defined. Recovery message was not sent.", callerInfo.m_strUICultureName ), Config.FaxDBHost);
			}
			else
			{
				string strCertDelFromEmail = GetText( "CertifiedDeliveryEmailName", "CCD", callerInfo.m_strUICultureName);
				string strCertDelFromDisplayName = GetText( "CertifiedDeliveryFromName", "Certified Document Delivery", callerInfo.m_strUICultureName); 
				string strCertDelMessageSubject = GetText( "CertifiedDeliveryPwdRecoverySubject", "Requested CDD Password", callerInfo.m_strUICultureName);
				string  strCertDelMessageBody = string.Format( GetText( "CertifiedDeliveryPwdRecoveryBody", "Here is your requested Certified Document Delivery Password: {0}", callerInfo.m_strUICultureName), Password );
					
				System.Net.Mail.MailAddress from = new System.Net.Mail.MailAddress(strCertDelFromEmail+"@"+strDefGateway, strCertDelFromDisplayName);
				System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage(from.ToString(), UserName, strCertDelMessageSubject, strCertDelMessageBody);
				msg.IsBodyHtml=false;
				trace.Verbose( string.Format("Sending Certified Delivery Password Recovery Message to {0} from {1} through server {2}", UserName, from, strSmtpHost));
				System.Net.Mail.SmtpClient client = new System.Net.Mail.SmtpClient(strSmtpHost);

				try
				{
					client.Send(msg);
					RetVal = string.Format( GetText( "PasswordSentMessage", "The password for {0} on server {1} has been sent.", callerInfo.m_strUICultureName ), UserName, Config.FaxDBHost);
				}
				catch(Exception e)
				{
					RetVal = e.Message;
					trace.Info( RetVal );
				}	
			}

			return( RetVal );
		}
		#endregion SecureDocs

		#region OIM
		/// <summary>
		/// All of these GUID properties except NodeGuid return the same SharedGuid. NodeGuid comes
		/// from the per-machine Cluster sub-key instead.
		/// </summary>
		public string	SharedGuid			{ get{ return( Config.SharedGuid ); } }
        public string NodeGuid { get { return (Config.NodeGuid); } }

        public string	DocumentsGuid		{ get{ return( Config.SharedGuid ); } }
		public string	FormsGuid			{ get{ return( Config.SharedGuid ); } }
		public string	LocksGuid			{ get{ return( Config.SharedGuid ); } }
		public string	LibraryDocumentsGuid	{ get{ return( Config.SharedGuid ); } }
		public string	NewDocsGuid			{ get{ return( Config.SharedGuid ); } }
		public string	PrintersGuid		{ get{ return( Config.SharedGuid ); } }
		public string	SignaturesGuid		{ get{ return( Config.SharedGuid ); } }
		public string	WorkRequestsGuid	{ get{ return( Config.SharedGuid ); } }
		#endregion
		
		#region DLTI

		/// <summary>
		/// The first NextValue of this rate counter returns 0, so the second sample, taken one
		/// second later, gives the usage over that second. Every read therefore blocks the calling
		/// thread for about one second. Any failure leaves the text UNKNOWN.
		/// </summary>
		public string CPU { 
			get {
				string		strResult = "UNKNOWN";

				System.Diagnostics.PerformanceCounter proCounter	= null;
					
				try
				{
					// create a new performance counter so that we can retrieve CPU usage
					proCounter = new System.Diagnostics.PerformanceCounter("Processor","% Processor Time","_Total");

					// make a dummy call to init the counter
					proCounter.NextValue();

					// wait 1 second to ensure accurate CPU usage
					System.Threading.Thread.Sleep(1000);

					// store the result of the second call
					strResult = proCounter.NextValue().ToString();
					proCounter.Dispose();
				}
				catch(System.Exception e)
				{
					trace.Error(e.ToString());
					if(proCounter != null)
						proCounter.Dispose();
				}

			
				return (strResult);
			}
		}
		#endregion 

		/// <summary>
		/// Returns the highest CurrentUSN converted to ulong. A NULL result reaches Convert as
		/// DBNull, which it cannot convert, so the call then throws.
		/// </summary>
		public ulong GetCurrentUSN( CallerInfo ci )
		{
			return( System.Convert.ToUInt64( ExecuteScalar( ci, "SELECT MAX(CurrentUSN) FROM GlobalConfiguration" ) ) );
		}

		/// <summary>
		/// Each read makes one native call that asks for a single number. ret stays 0 unless the
		/// call writes it.
		/// </summary>
		public uint NextUniqueNumber
		{
			// Public Method with Exception Handling
			get
			{
				uint	ret = 0;
				using( TempRfApi32Handle rfapi = NewAPIHandle() )
				{
					ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxGetUniqueFileNumber(rfapi.Handle, 1, out ret );
				}

				return( ret );
			}
		}

		/************* Document Functions ************/

		public void MarkDocument( CallerInfo ci, int DocumentHandle, MARKFAX mark )
		{
			// Public Method with Exception Handling
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				// The caller's login ID is passed along with the mark.
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxMarkFax2( rfapi.Handle, (uint)DocumentHandle, mark, ci.m_strLoginID );
			}
		}

		public void KickDocument( CallerInfo ci, int DocumentHandle )
		{
			// Public Method with Exception Handling
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				// An empty string is passed as the final argument.
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxKickFax( rfapi.Handle, (uint)DocumentHandle, string.Empty );
			}
		}

		public void ApproveDocument( CallerInfo ci, int DocumentHandle, string strApproverID, string strNotes, bool bDisapprove )
		{
			// Public Method with Exception Handling
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxApproveFax( rfapi.Handle, (uint)DocumentHandle, strApproverID, strNotes, bDisapprove );
			}
		}

		/// <summary>
		/// Formats the status fields into text in a 256-character buffer. The buffer's capacity is
		/// passed so the native call knows its size, and statustype receives the status category.
		/// </summary>
		public string GetStatus( CallerInfo ci, ushort usStatus, ushort usErrorCode, uint ulFlags, uint ulSendDateTime, ushort usPagesInFront, uint ulFlags2, string strToName, ref STATUS_TYPE statustype )
		{
			// Public Method with Exception Handling
			StringBuilder strbld = new StringBuilder(256);

			ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxStringFaxStatus( usStatus, usErrorCode, ulFlags, ulSendDateTime, usPagesInFront, ulFlags2, strToName, strbld, (ushort)strbld.Capacity, out statustype );

			return( strbld.ToString() );
		}

		public void UpdateDocument( CallerInfo ci, int DocumentHandle )
		{
			// Public Method with Exception Handling

			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxUpdateDocument( rfapi.Handle, (uint)DocumentHandle );
			}
		}

		/// <summary>
		/// Loads the current record and replaces its status and error code. New flags2 bits are
		/// ORed in without clearing the existing ones; for example, 0x4 on an existing 0x1 gives
		/// 0x5. The delegate is set to the caller's login and the record is saved back. With
		/// statusOnly, the save flags ask to leave adjunct tables and files alone and to skip
		/// adding history; otherwise 0 is passed.
		/// </summary>
		public void UpdateDocumentStatus( CallerInfo callerInfo, int handle, FAXSTAT newStatus, ushort newErrCode, uint flags2, bool statusOnly )
		{
			// OIMPublic Method with Exception Handling
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				LOADFAX		loadfax = LOADFAX.LOADFAX_11;
				FAXINFO_11	faxinfo = new FAXINFO_11();
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxLoadFax4_F11( rfapi.Handle, (uint)handle, null, null, (ushort)loadfax, 0, out faxinfo, (short)LOADFAX.LOADFAX_11 );

				faxinfo.fax_status = newStatus;
				faxinfo.fax_error_code = newErrCode;
				faxinfo.fr_flags2 |= flags2;

				ushort	usLockingMode = 0;
				ushort  usFlagsForStateOnly = (ushort)( SAVEFAX_FLAGS.SAVEFAX_LEAVE_ADJUNCT_TABLES | SAVEFAX_FLAGS.SAVEFAX_LEAVE_ADJUNCT_FILES | SAVEFAX_FLAGS.SAVEFAX_SKIP_ADD_HISTORY );

				faxinfo.szDelegate_ID = callerInfo.m_strLoginID;
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxSaveFax4_F11( rfapi.Handle, ref faxinfo, (short)LOADFAX.LOADFAX_11, 0, out faxinfo.handle, 
					usLockingMode, statusOnly?usFlagsForStateOnly:(ushort)0, 0, 0 );
			}
		}

        public void UpdateDocumentImages( CallerInfo callerinfo, int handle, ArrayList localFiles)
        {
        }

		public void DeleteDocument( CallerInfo ci, int DocumentHandle )
		{
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				// Passes 0 for the extra argument of RFaxDeleteFax2.
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxDeleteFax2( rfapi.Handle, (uint)DocumentHandle, 0 );
			}
		}

		public void ForwardDocument( CallerInfo ci, int DocumentHandle, bool bIsRoute, string userList, string Notes, string strOwnerID )
		{
			// Public Method with Exception Handling
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				// Forwards with DT_USER as the delegate type. userList, Notes and the owner ID are
				// passed through unchanged.
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxForwardFax( rfapi.Handle, (uint)DocumentHandle, (ushort) delegate_type.DT_USER, bIsRoute, userList, Notes, strOwnerID );
			}
		}

		public void LibDocFromDocument( CallerInfo ci, int DocumentHandle, string Code, string Desc, int LibDocHandle)
		{
			// Public Method with Exception Handling
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				// Creates or updates the library document with the given code and description from
				// the document's current content.
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxLibDocFromFax( rfapi.Handle, (uint)DocumentHandle, Code, Desc, (uint)LibDocHandle );
			}
		}

		public void FormFromDocument( CallerInfo ci, int DocumentHandle, int RemoveLine, int Size, String User, String Code, int FormHandle)
		{
			// Public Method with Exception Handling
			FORMLISTELEMENT0 flzero = new FORMLISTELEMENT0();
			// The form element carries only the code and target handle. RemoveLine and Size are
			// narrowed to short for the native call.
			flzero.code = Code;
			flzero.handle = (uint) FormHandle;

			using (TempRfApi32Handle rfapi = NewAPIHandle())
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxFormFromFax(rfapi.Handle, (uint)DocumentHandle, (short)RemoveLine, (short)Size, User, ref flzero);
			}
		}

		public void PrintDocument( CallerInfo ci, int DocumentHandle, AUTOPRINTREQ apr )
		{
			// Public Method with Exception Handling
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				// The print request is passed by ref. The native result is not given to ErrorToEx
				// here.
				WelleTec.Api.Common.RFApi32.RFaxPrintFax( rfapi.Handle, (uint)DocumentHandle, ref apr );
			}
		}

		public void OCRDocument(CallerInfo ci, int DocumentHandle, int StartPage, int EndPage, OCRLAYOUT Layout, OCRFORMAT Format, string OutputFile, string UserID )
		{
			// Public Method with Exception Handling
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				// The page range, layout and format are narrowed to short. OutputFile and UserID
				// are passed unchanged.
				WelleTec.Api.Common.RFApi32.RFaxOCRFax( rfapi.Handle, 
					(uint)DocumentHandle, 
					(short)StartPage, 
					(short)EndPage,
					(short)Layout, 
					(short)Format, 
					OutputFile, 
					UserID );
			}
		}

		/// <summary>
		/// The password arrives encrypted and is decrypted with the API's key before the check. A
		/// result of 0 means the user is verified; any other code returns false instead of
		/// throwing.
		/// </summary>
		public bool VerifyUser( CallerInfo ci, string UserID, string Password )
		{
			// Public Method with Exception Handling, no try/catch/finally needed
			uint	ret;

			LOGININFO	li = new LOGININFO();
			Password = WelleTec.Api.Common.RFApi32.strDecrypt( Password , WelleTec.Api.Common.RFApi32.GetEncryptionKey() );

			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ret = WelleTec.Api.Common.RFApi32.RFaxVerifyUser2(rfapi.Handle, UserID, Password, 0, ref li, 0);
			}

			return( ret == 0 );
		}

		/// <summary>
		/// Forwards with an empty delegate ID.
		/// </summary>
		public uint CombineFaxes( CallerInfo ci, COMBINEFAXINFO[] cfi, string userId )
		{
			// Public Method with Exception Handling
			return CombineFaxes( ci, cfi, userId, "" );
		}

		/// <summary>
		/// Packs each entry's docHandle, startpage and endpage back to back with BitConverter into
		/// one unmanaged block, then passes the pointer and the entry count to RFaxCombineFaxes2,
		/// which writes ret. The block is freed in finally. An empty array throws on cfi[0].
		/// OutOfMemoryException is caught and returns 0.
		/// </summary>
		public uint CombineFaxes( CallerInfo ci, COMBINEFAXINFO[] cfi, string userId, string delegateID )
		{
			// Public Method with Exception Handling
			// this needs to be here, since we're dealing with unmanaged memory
			uint ret = 0;
			
			bool	bCleanup = true;
			IntPtr marshalInfo = new IntPtr();

			try 
			{
				// The block size is the marshalled size of the first entry times the count. For
				// example, if the struct marshals to 12 bytes, three entries take 36 bytes.
				int dataSize = Marshal.SizeOf(cfi[0]) * cfi.Length;
				marshalInfo = Marshal.AllocHGlobal(dataSize);

				byte[] rgBytes = null;
				byte [] infodata = new byte[dataSize];
				int offset = 0;
				for(int i = 0; i < cfi.Length; i++)
				{
					rgBytes = BitConverter.GetBytes(cfi[i].docHandle);
					for(int j = 0; j < rgBytes.Length; j++)
						infodata[offset + j] = rgBytes[j];
					offset += rgBytes.Length;

					rgBytes = BitConverter.GetBytes(cfi[i].startpage);
					for(int j = 0; j < rgBytes.Length; j++)
						infodata[offset + j] = rgBytes[j];
					offset += rgBytes.Length;

					rgBytes = BitConverter.GetBytes(cfi[i].endpage);
					for(int j = 0; j < rgBytes.Length; j++)
						infodata[offset + j] = rgBytes[j];
					offset += rgBytes.Length;
				}

				// Copies the packed bytes into the unmanaged block so the native call reads them
				// at the expected offsets.
				Marshal.Copy(infodata, 0, marshalInfo, infodata.Length);

				using( TempRfApi32Handle rfapi = NewAPIHandle() )
				{
					// do the actual COMBINE
					ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxCombineFaxes2(rfapi.Handle, 
						(uint)cfi.Length, 
						marshalInfo, userId, delegateID, out ret );
				}
			}
			catch( OutOfMemoryException oom ) // have no choice but to trap this one...
			{
				trace.Error( oom.ToString() );

				// skip cleanup
				bCleanup = false;

				// return error!
				ret = 0;
			}
			finally
			{
				if( bCleanup ) Marshal.FreeHGlobal( marshalInfo );
			}
			
			return( ret );
		}

		/// <summary>
		/// Counts the owner's documents in the folder whose Status lacks bit 0x08, together with
		/// subfolders whose parent is this folder. The folder counts as empty only when that count
		/// is 0.
		/// </summary>
		public bool IsFolderEmpty( CallerInfo ci, int hOwner, int iFolderID )
		{
			// Public Method with Exception Handling

			string	sqlstat = string.Format( "SELECT COUNT(*) FROM {0} FULL OUTER JOIN {1} ON {2} = {3} AND {4} = {5} WHERE ({6} = {7} AND {8} = {9} AND ({10}.{11} & 0x08) = 0) OR ({2} = {3} AND {4} = {5})",
				SqlTable.Documents.ToString(), SqlTable.UserFolders.ToString(), 
				Column.UserFolders.Owner, hOwner,
				Column.UserFolders.ParentID, iFolderID,
				Column.Documents.OwnerID, hOwner,
				Column.Documents.FolderIndex, iFolderID,
				SqlTable.Documents.ToString(), Column.Documents.Status.ToString() );

			return( Convert.ToInt32( ExecuteScalar( ci, sqlstat ) ) == 0 );
		}
        /// <summary>
        /// A zero owner deletes nothing. Only an empty folder is removed. Returns true when at
        /// least one row was deleted.
        /// </summary>
        public bool DeleteFolder(CallerInfo ci, int hOwner, int iFolderID)
        {
            // Public Method with Exception Handling

            bool bRetVal = false;

            if (hOwner != 0 && IsFolderEmpty(ci, hOwner, iFolderID))
            {
                string sqlstat =
                    string.Format("{0} = {1} AND {2} = {3}",
                    Column.UserFolders.Owner, hOwner, Column.UserFolders.ID, iFolderID);

                bRetVal = SqlDelete(ci, SqlTable.UserFolders, sqlstat) > 0;
            }

            return (bRetVal);
        }

        /// <summary>
        /// A zero owner deletes nothing. Returns true when at least one matching view row was
        /// deleted.
        /// </summary>
        public bool DeleteView(CallerInfo ci, int hOwner, ulong ID)
        {
            // Public Method with Exception Handling

            bool bRetVal = false;

            if (hOwner != 0)
            {
                string sqlstat =
                    string.Format("{0} = {1} AND {2} = {3}",
                    Column.UserViews.Owner, hOwner, Column.UserViews.ID, ID);

                bRetVal = SqlDelete(ci, SqlTable.UserViews, sqlstat) > 0;
            }

            return (bRetVal);
        }

        /// <summary>
        /// Returns true when at least one NewDocs row with that handle was deleted.
        /// </summary>
        public bool DeleteNewDoc( CallerInfo ci, int hNewDoc )
		{
			string sqlstat =
				string.Format("{0} = {1}", Column.NewDocs.handle, hNewDoc );

			return SqlDelete(ci, SqlTable.NewDocs, sqlstat) > 0;
		}

		/// <summary>
		/// Single quotes are doubled so the name fits inside the SQL literal; for example, O'Neil
		/// becomes 'O''Neil'. A null name matches an empty address.
		/// </summary>
		public bool DeleteCertifiedDeliveryAccount(CallerInfo ci, string UserName)
		{
			string sqlstat =
				string.Format("{0} = '{1}'", Column.SecureDocsContacts.WM_EMail, (UserName ?? string.Empty).Replace("'", "''"));

			return SqlDelete(ci, SqlTable.SecureDocsContacts, sqlstat) > 0;
		}

		/// <summary>
		/// Contacts are deleted through the native phone-book call rather than SQL.
		/// </summary>
		public void DeleteContact( CallerInfo ci, int ContactHandle )
		{
			// Public Method with Exception Handling
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxDeletePhone( rfapi.Handle, (uint)ContactHandle );
			}
		}

		/// <summary>
		/// Distribution lists are removed through the same call as single contacts.
		/// </summary>
		public void DeleteDistributionList( CallerInfo ci, int DistributionListHandle )
		{
			DeleteContact( ci, DistributionListHandle );
		}	
		
		/// <summary>
		/// Runs the purge stored procedure for the document and, if it returns a row, deletes the
		/// files it names. The procedure name is the enum member's name. The connection is closed
		/// in finally, and errors are logged and rethrown.
		/// </summary>
		public void PurgeDocument( CallerInfo ci, int DocumentHandle )
		{
			// Public Method with Exception Handling
			SqlConnection sqlCon = null;
			try
			{
				sqlCon = NewSqlConnection;

				SqlDataAdapter	sqlda = new SqlDataAdapter( SqlStoredProcedure.GetPurgeStoraged.ToString(),sqlCon );

				sqlda.SelectCommand.CommandTimeout = _config.CommandTimeout;
				sqlda.SelectCommand.CommandType = CommandType.StoredProcedure;
				sqlda.SelectCommand.Parameters.Add("@DocHandle",SqlDbType.Int);
				
				sqlda.SelectCommand.Parameters["@DocHandle"].Value = DocumentHandle;

				DataTable dtbl = new DataTable();
				sqlda.Fill( dtbl );

				if( dtbl.Rows.Count > 0 )
				{
					int		iRetVal = 0;

					// A NULL page count is treated as 0 pages, so no page file is deleted.
					if( dtbl.Rows[ 0 ][ 1 ] != System.DBNull.Value )
					{
						iRetVal = Int32.Parse( dtbl.Rows[ 0 ][ 1 ].ToString() );
					}

					// The columns are read by position: document file, page count, BFT file, input
					// file and FCS file.
					string	strDocFile = dtbl.Rows[ 0 ][ 0 ].ToString();
					string	strBFTFileName = dtbl.Rows[ 0 ][ 2 ].ToString();
					string	strInputFileName = dtbl.Rows[ 0 ][ 3 ].ToString();
					string	strFcsFile = dtbl.Rows[ 0 ][ 4 ].ToString();

					PurgeDocumentFiles( strDocFile, iRetVal, strBFTFileName, strInputFileName, strFcsFile );
				}					
			}
			catch( Exception e )
			{
				trace.Error( "PurgeDocument", e );
				throw e;			
			}
			finally
			{
				if ( sqlCon != null )
				{
					sqlCon.Close();
				}
			}
		}

		/// <summary>
		/// For each page from 1 to iNumPages, deletes the page from the user folder and the archive
		/// folder. The .enc companion is deleted only where the plain delete returned 0. Cover, BFT
		/// and input files are removed only when their names are not empty and the matching folder
		/// exists locally.
		/// </summary>
		protected void PurgeDocumentFiles( string strDocFile, int iNumPages, string strBFTFileName, string strInputFileName, string strFCSFile )
		{
			// Private method, no remoting required

			if( Directory.Exists( Config.ImageDir ) )
			{
				if( strDocFile.Length > 0 )
				{
					using( TempRfApi32Handle rfapi = NewAPIHandle() )
					{
						StringBuilder strPageNum = new StringBuilder( 5 );
						string	strTargetFile = null;

						for(int i = 1 ; i <= iNumPages ; i++ ) 
						{
							WelleTec.Api.Common.RFApi32.RFaxIntToImageExtVoid( (uint) i, strPageNum );
							strTargetFile = strDocFile + "." + strPageNum.ToString();

							if( WelleTec.Api.Common.RFApi32.RFaxFileDelete( rfapi.Handle, LOGDIR.USERNAME, strTargetFile ) == 0 )
							{
								// Delete crypto enhanced version
								WelleTec.Api.Common.RFApi32.RFaxFileDelete( rfapi.Handle, LOGDIR.USERNAME, strTargetFile + ".enc" );
							}

							if( WelleTec.Api.Common.RFApi32.RFaxFileDelete( rfapi.Handle, LOGDIR.ARCHIVE_DIRECTORY, strTargetFile ) == 0 )
							{
								// Delete crypto enhanced version
								WelleTec.Api.Common.RFApi32.RFaxFileDelete( rfapi.Handle, LOGDIR.ARCHIVE_DIRECTORY, strTargetFile + ".enc" );
							}
						}
					}
				}

				if( strFCSFile.Length > 0 )
				{
					using( TempRfApi32Handle rfapi = NewAPIHandle() )
					{
						WelleTec.Api.Common.RFApi32.RFaxFileDelete( rfapi.Handle, LOGDIR.USERNAME, strFCSFile + ".301" );
						// Delete crypto enhanced version
						WelleTec.Api.Common.RFApi32.RFaxFileDelete( rfapi.Handle, LOGDIR.USERNAME, strFCSFile + ".301.enc" );
					}
				}
			}

			if( strBFTFileName.Length > 0 && Directory.Exists( Config.BFTDir ) )
			{
				using( TempRfApi32Handle rfapi = NewAPIHandle() )
				{
					WelleTec.Api.Common.RFApi32.RFaxFileDelete( rfapi.Handle, LOGDIR.SAVED_DIRECTORY, strBFTFileName );
				}
			}

			if( strInputFileName.Length > 0 && Directory.Exists( Config.OutgoingDir ) )
			{
				using( TempRfApi32Handle rfapi = NewAPIHandle() )
				{
					WelleTec.Api.Common.RFApi32.RFaxFileDelete( rfapi.Handle, LOGDIR.OUTGOING_DIRECTORY, strInputFileName );
				}
			}
		}

		#endregion

		#region Users & Groups

		/// <summary>
		/// Builds one Audits row from the table's schema, filling the known columns by
		/// case-insensitive name, and inserts it with SqlUpdate. CreationTime is DateTime.Now
		/// formatted with the server culture, and SERVERGUID gets this node's GUID.
		/// </summary>
		public void RecordAuditEvent( SqlConnection sqlCon, CallerInfo ci, string sAction, string sType, string sValue )
		{
			// Public Method with Exception Handling

			SqlConnection sqlCon1 = sqlCon;

			bool			bDeleteConnectionOnClose	= false;

			// When no connection is passed, one is opened here so that finally can close it.
			if (sqlCon1 == null)
			{
				sqlCon1 = NewSqlConnection;
				bDeleteConnectionOnClose = true;
			}

			try
			{
				CheckDBLock( DBRequestType.DataRead );

				DataTable	datatable = SqlGetSchema( ci, "Audits" );
				string		strOffsetDateTime = DateTime.Now.ToString();

				DataRow	datarow = datatable.NewRow();
				foreach( DataColumn column in datatable.Columns )
				{
					switch( column.ColumnName.ToUpper() )
					{
						case "ACTION":						datarow[ column ] = sAction; break;
						case "AUDITEDTYPE":					datarow[ column ] = sType; break;
						case "CREATIONTIME":				datarow[ column ] = strOffsetDateTime; break;
						case "CREATOR":						datarow[ column ] = ci.m_strLoginID; break;
						case "AUDITEDVALUE":				datarow[ column ] = sValue; break;
						case "SERVERGUID":					datarow[ column ] = this.NodeGuid; break;
					}
				}

				datatable.Rows.Add( datarow );

				SqlUpdate( ci, ref datatable );
			}
			catch( UserLimitException ule )
			{
				trace.Error( ule.Message );
				throw ule;
			}
			catch( System.Exception ex )
			{
				trace.Error( "Couldn't record Audit Event.  Details: " + ex.ToString() );
				throw ex;
			}
			finally
			{
				if ( bDeleteConnectionOnClose )
				{
					sqlCon1.Close();
				}
			}
		}

		/// <summary>
		/// Throws UserLimitException when server info cannot be read, or when the licensed users
		/// already reach sMaxUsers; licensed means the USERFLAGS_NOT_LICENSED bit is not set. It
		/// then copies the template user's row into a new row, inserts it, copies the template's
		/// UserUsers rows to the new handle and records an audit entry. The new user's row is read
		/// back and returned.
		/// </summary>
		public DataTable CreateUser( CallerInfo ci, string strTemplateUserID, string strNewUserID, bool bEnsureUnique )
		{
			// Public Method with Exception Handling

			SqlConnection sqlCon = NewSqlConnection;
			try
			{
				CheckDBLock( DBRequestType.DataRead );

				DataTable	datatable = SqlGetSchema( ci, SqlTable.Users );

				WelleTec.Api.Common.RFApi32.SERVERINFO2	si = new WelleTec.Api.Common.RFApi32.SERVERINFO2();
				// Without the server's licence information (rfapi32) no user is created.
				if( ! GetServerInfo( ci, ref si, true ) )
					throw( new UserLimitException( 0 ) );
				// A sMaxUsers of 0 means no limit. int.MaxValue takes its place so the count
				// comparison still works.
				int	iMaxUsers = si.sMaxUsers;
				if (iMaxUsers == 0)
					iMaxUsers = int.MaxValue;

				string strSql = string.Format("SELECT COUNT(*) FROM Users WHERE ({0} & {1}) = 0", Column.Users.UserFlags, (long)WelleTec.Api.Common.RFApi32.USERFLAGS.USERFLAGS_NOT_LICENSED);
				if (Convert.ToInt32(ExecuteScalar(ci,strSql)) >= iMaxUsers)
					throw(new UserLimitException(iMaxUsers));

				SqlDataAdapter		dataadaptor = new SqlDataAdapter( 
					"SELECT * FROM Users WHERE UserID = @UserID", sqlCon );
				dataadaptor.SelectCommand.Parameters.AddWithValue( "@UserID", strTemplateUserID ?? string.Empty );
				DataTable			datasource = new DataTable();
				if( dataadaptor.Fill( datasource ) == 1 )
				{
                    // The builder starts with a capacity of 21. The suffix logic below trims an ID
                    // of exactly 21 characters to 20 before adding one suffix character, so such
                    // an ID stays at 21.
                    StringBuilder userID = new StringBuilder(strNewUserID, 0, strNewUserID.Length, 21);
					int		suffixPos = 0;
					bool	bUnique = false;

					// Ensure uniqueness of user ID
					for( int i = 0 ; i < 36 && bUnique == false; i++)
					{
						// Up to 36 tries. The first taken ID gets one suffix position, then digits
						// 0 to 9 and letters A to Z are tried in that position. For example, a
						// taken "jsmith" becomes "jsmith0", and if that is taken too, "jsmith1".
						// When bEnsureUnique is false, the first clash ends the search and the
						// method throws.
						strSql = string.Format("SELECT COUNT(*) FROM Users WHERE UserID = '{0}'",userID.ToString().Replace("'", "''") );

						if (Convert.ToInt32(ExecuteScalar(ci,strSql)) == 1) 	// User exists already
						{
							// We only bother to try to make it unique if we should do so.
							if( ! bEnsureUnique ) break;

							if( suffixPos == 0 )	{
								if (userID.Length == 21)
									userID.Length--;
								suffixPos = userID.Length;	// store the position
								userID.Append(' ');			// we need to create space for the suffix
							}
							// From i = 10 on, 65 + (i - 10) gives the letters, starting with A at
							// i = 10.
							if( i < 10 )
                                userID[suffixPos] = i.ToString()[0];
							else
                                userID[suffixPos] = (char) (65 + (i - 10));
						}
						else
						{
							bUnique = true;
						}
					}

					if (bUnique==true)
					{
						DataRow	CopyRow = datatable.NewRow();
						string strOldHandle = null;
						foreach(DataColumn dataColumn in datatable.Columns)
						{
							switch( dataColumn.ColumnName.ToUpper() )
							{
								// The handle is not copied, so the insert gets a new identity
								// value. The old handle is kept to find the template's UserUsers
								// rows.
								case "HANDLE":	strOldHandle = Convert.ToString( datasource.Rows[ 0 ][ dataColumn.ColumnName ] ); break;
								// Every copy gets a new ObjectGUID. The SSO bit is cleared from
								// the copied UserFlags, and the sync fields are left null.
								case "OBJECTGUID": CopyRow[dataColumn] = System.Guid.NewGuid(); break;
								case "USERFLAGS": CopyRow[dataColumn] = Convert.ToUInt64(datasource.Rows[ 0 ][ dataColumn.ColumnName ]) &
									~Convert.ToUInt64(WelleTec.Api.Common.RFApi32.USERFLAGS.USERS_SSO_USER);
									break;
								case "SYNCGUID":
								case "SYNCSOURCE": CopyRow[dataColumn] = null; break;

								// The template's UserID is skipped; the new ID is set just after
								// the loop.
								case "USERID": continue;
								default: 
									CopyRow[ dataColumn ] = datasource.Rows[ 0 ][ dataColumn.ColumnName ];
									break;
							}
						}

						CopyRow["UserID"] = userID.ToString();

						datatable.Rows.Add(CopyRow);
	
						// After this update, CopyRow["handle"] holds the new identity value
						// assigned by SqlUpdate_RowUpdated.
						SqlUpdate( ci, ref datatable );

						datatable = SqlFill( ci, "SELECT * FROM Users WHERE handle='" + CopyRow[ "handle" ] + "'", datatable.TableName );

						// duplicate user right
						string strNewHandle = Convert.ToString( CopyRow[ "handle" ] );

						// Each of the template's user-to-user rows is copied with UserOwner
						// changed to the new handle.
						DataTable	otable = SqlGetSchema( ci, "UserUsers" );
						DataTable	ntable = SqlGetSchema( ci, "UserUsers" );
						otable = SqlFill( ci, "Select * FROM UserUsers WHERE UserOwner='" + strOldHandle + "'", otable.TableName );
						foreach(DataRow row in otable.Rows)
						{
							DataRow newRow = ntable.NewRow();
							foreach(DataColumn oCol in otable.Columns)
							{
								switch(oCol.ColumnName.ToUpper() )
								{
									case "USEROWNER":
										newRow[ oCol.ColumnName ] = strNewHandle; break;
									default:
										newRow[ oCol.ColumnName ] = row[ oCol.ColumnName ]; break;
								}
							}
							ntable.Rows.Add( newRow );
						}

						if( ntable.Rows.Count > 0 )
							SqlUpdate( ci, ntable );

						// The connection opened above is passed in, and the event records the
						// final user ID, including any suffix.
						RecordAuditEvent( sqlCon, ci, AuditActions.Added.ToString(), AuditTypes.User.ToString(), userID.ToString() );
					}
					else 
					{
						string sError = string.Format("Could not create a unique UserID for requested value of '{0}'.", strNewUserID);
						trace.Warning( sError );
						throw new Exception( sError );
					}
				}
				else
				{
					string sError = string.Format("Could not find specified template UserID '{0}'.", strTemplateUserID);
					trace.Warning( sError );
					throw new Exception( sError );
				}

				return( datatable );
			}
			catch( UserLimitException ule )
			{
				trace.Error( ule.Message );
				throw ule;
			}
			catch( System.Exception ex )
			{
				trace.Error( "Couldn't create user.  Details: " + ex.ToString() );
				throw ex;
			}
			finally
			{
				sqlCon.Close();
			}
		}

		/// <summary>
		/// Returns true after a normal delete. One specific return code, checked below, turns into
		/// a false result instead of going to ErrorToEx. DeleteSyncedUsers reports false as a user
		/// left in place because it is not empty. onlyIfEmpty is passed to the native call as 0 or
		/// 1.
		/// </summary>
		public bool DeleteUser( CallerInfo ci, int handle, bool bOnlyIfEmpty )
		{
			// Public Method with Exception Handling
			
			bool	bRetVal = true;

			uint onlyIfEmpty = (uint)(bOnlyIfEmpty ? 1 : 0);
			uint Ret = 0;

			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				Ret = WelleTec.Api.Common.RFApi32.RFaxDeleteUser2( rfapi.Handle, (uint)handle, onlyIfEmpty, 0 );
			}

            if (Ret == 4294966284u)
			{
				bRetVal = false;
			}
			else ErrorToEx = Ret;

			return( bRetVal );
		}

		/// <summary>
		/// Creates the group with only its ID filled. Returns true when the native result is 0;
		/// other codes return false without throwing.
		/// </summary>
		public bool CreateGroup( CallerInfo ci, string groupID )
		{
			// Public Method with Exception Handling
			uint usRetVal;

			GROUPINFO_10	groupinfo = new GROUPINFO_10();
			groupinfo.groupid = groupID;

			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				usRetVal = WelleTec.Api.Common.RFApi32.RFaxSaveGroup( rfapi.Handle, (ushort)save_params.SP_GROUP_NEW, ref groupinfo );
			}

			return usRetVal == 0;
		}

		/// <summary>
		/// Selects users from the given sync source whose SyncUSN is NULL or below the minimum, and
		/// deletes each one through DeleteUser. The count of users actually removed is returned.
		/// For example, a minimum of 500 selects users at 499 or never synced, but keeps those at
		/// 500.
		/// </summary>
		public int DeleteSyncedUsers( CallerInfo ci, string strSyncSource, ulong lMinimumSyncUSN, bool bOnlyIfEmpty )
		{
			// Public Method with Exception Handling

			int		iRetVal = 0;
			SqlConnection sqlCon = NewSqlConnection;
			try
			{
				CheckDBLock( DBRequestType.DataRead );

				SqlDataAdapter		sourceAdapter = new SqlDataAdapter(
					String.Format("SELECT handle, UserID FROM Users WHERE (SyncSource = @SyncSource) AND (SyncUSN IS NULL OR SyncUSN < '{0}')", 
					lMinimumSyncUSN ), sqlCon );
				sourceAdapter.SelectCommand.Parameters.AddWithValue( "@SyncSource", strSyncSource ?? string.Empty );

				DataTable			CandidatesForDeletion = new DataTable();
				if( sourceAdapter.Fill( CandidatesForDeletion ) > 0 )
				{
					for( int u = 0; u < CandidatesForDeletion.Rows.Count; u++)
					{
						if( DeleteUser( ci, Convert.ToInt32( CandidatesForDeletion.Rows[u]["handle"]), bOnlyIfEmpty )) 
						{
							trace.Verbose( string.Format( "Synced user '{0}' has been deleted.", CandidatesForDeletion.Rows[u]["UserID"] ) );
							iRetVal++;
						}
						else
						{
							trace.Verbose( string.Format( "Synced user '{0}' was not deleted because it is not empty.", CandidatesForDeletion.Rows[u]["UserID"] ) );
						}
					}
				}
			}
			catch( System.Exception ex )
			{
				trace.Error( "Error while deleting synced users.  Details: " + ex.ToString() );
				throw ex;
			}
			finally
			{
				sqlCon.Close();
			}

			return( iRetVal );
		}

		#endregion

		#region RFAPI32 Functions

		public void SaveFile( CallerInfo ci, byte[] data, string fileName, LogicalDirectory logicalDirectory )
		{
			// Public Method with Exception handling

            LOGDIR logdir;

			// Each logical folder that the native API manages maps to its LOGDIR. Any other
			// folder, such as Root or Shared, takes the default branch and is written straight to
			// disk.
			switch( logicalDirectory )
			{
				case LogicalDirectory.Image:
					logdir = LOGDIR.USERNAME;
					break;
				case LogicalDirectory.Sig:
					logdir = LOGDIR.SIGNATURE_FILES;
					break;
				case LogicalDirectory.Papers:
					logdir = LOGDIR.FORM_FILES;
					break;
				case LogicalDirectory.FCS:
					logdir = LOGDIR.COVERSHEET_FILES;
					break;
				case LogicalDirectory.Bin:
					logdir = LOGDIR.USERBINARYIMAGE_DIRECTORY;
					break;
				case LogicalDirectory.Outgoing:
					logdir = LOGDIR.OUTGOING_DIRECTORY;
					break;
				case LogicalDirectory.BFT:
					logdir = LOGDIR.SAVED_DIRECTORY;
					break;
				case LogicalDirectory.MachineName_Override_Client:
					logdir = LOGDIR.MACHINENAME_OVERRIDE_CLIENT;
					break;
				case LogicalDirectory.CmdData:
					logdir = LOGDIR.COMM_IN_DIRECTORY;
					break;
				default:
					// FileMode.Create replaces an existing file at the resolved path.
					string		strDirFilename = GetFileLogDir( logicalDirectory,  fileName );
					// Not managed by rfapi, write the file directly
					FileStream fileStream = new FileStream( strDirFilename, FileMode.Create );
					BinaryWriter binaryWriter = new BinaryWriter( fileStream );
					binaryWriter.Write( data );
					binaryWriter.Close();
					fileStream.Close();
					return;
			}

			// The bytes are first written to the temp folder under the bare file name, then copied
			// into the managed folder through RFaxFileWrite.
			string tempFile = Path.Combine( Path.GetTempPath(), Path.GetFileName( fileName ) );
			FileStream fileStream2 = new FileStream( tempFile, FileMode.Create );
			BinaryWriter binaryWriter2 = new BinaryWriter( fileStream2 );
			binaryWriter2.Write( data );
			binaryWriter2.Close();
			fileStream2.Close();

			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxFileWrite( rfapi.Handle, logdir, Path.GetFileName( fileName ), tempFile );
			}
		}

		/// <summary>
		/// Reads straight from disk for every logical folder, unlike SaveFile. FileMode.Open throws
		/// FileNotFoundException when the file is missing.
		/// </summary>
		public byte[] LoadFile( CallerInfo ci, string fileName, LogicalDirectory logicalDirectory )
		{
			// Public Method with Exception Handling
			string		strDirFilename = GetFileLogDir( logicalDirectory, fileName);

			FileStream fileStream = new FileStream( strDirFilename, FileMode.Open );
			BinaryReader binaryReader = new BinaryReader( fileStream );
			byte[] retVal = new byte[ fileStream.Length ];
			binaryReader.Read( retVal, 0, retVal.Length );
			binaryReader.Close();
			fileStream.Close();
			return( retVal );
		}

		/// <summary>
		/// File.Delete does nothing when the file does not exist.
		/// </summary>
		public void DeleteFile(CallerInfo ci, string strFileName, LogicalDirectory logdir)
		{
			// Public Method with Exception Handling
			File.Delete( GetFileLogDir( logdir, strFileName ) );
		}

		/// <summary>
		/// Group handle 0 is passed to the filtered overload.
		/// </summary>
		public ArrayList GetCoverSheetList( CallerInfo ci )
		{
			return( GetCoverSheetList( ci, 0 ) );
		}

		/// <summary>
		/// Returns null when no list handle comes back. Otherwise there are two entries per cover
		/// sheet: its ID, or the short file name when the ID is empty, then the short file name.
		/// For example, sheet a.fcs with ID "Std" and sheet b.fcs without one give ["Std", "a.fcs",
		/// "b.fcs", "b.fcs"].
		/// </summary>
		public ArrayList GetCoverSheetList( CallerInfo ci, uint groupHandle )
		{
			// Public Method with Exception Handling
			ArrayList	ret = null;
			uint		fcsList = 0;

			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				try
				{
					// A failing list call is only traced. fcsList then stays 0 and the method
					// returns null.
					ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxGetGroupFilteredCoversList( rfapi.Handle, (ushort)COVERSHEETINFO_1X.COVERSHEETINFO_10, groupHandle, "", true, out fcsList );
				}
				catch( System.Exception ex )
				{
					trace.Verbose( ex.Message );
				}
			}

			if( fcsList > 0 )
			{
				uint			listCount;

				WelleTec.Api.Common.RFApi32.RFaxListGetElementCount( fcsList, out listCount );

				ret = new ArrayList();

				for( uint i = 0; i < listCount; i++ )
				{
					IntPtr			elementPtr;
					ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxListGetElementPtr( fcsList, i, out elementPtr );

					// This is a variable number of struct, so we have to handle manually
					COVERSHEETINFO_10		covInfo;

					// Each element is copied out of unmanaged memory as a COVERSHEETINFO_10 before
					// its fields are read.
					covInfo = (COVERSHEETINFO_10) Marshal.PtrToStructure( elementPtr, typeof( COVERSHEETINFO_10 ) );

                    // return ID of the cs and filename
                    ret.Add(string.IsNullOrEmpty(covInfo.szCoverSheetId) ? covInfo.szShortFilename : covInfo.szCoverSheetId);
                    ret.Add(covInfo.szShortFilename);
				}
			}
			
			return( ret );
		}

		/// <summary>
		/// Returns full paths for every spec in turn. A file matched by two specs appears twice.
		/// </summary>
		public ArrayList GetFilesList( CallerInfo ci, LogicalDirectory logdir, params string[] astrFileSpecs )
		{
			// Public Method with Exception Handling
			ArrayList	retVal = new ArrayList();

			string	strLogDir = GetPhysicalLogDir( logdir );

			foreach( string strFileSpec in astrFileSpecs )
			{
				retVal.AddRange(System.IO.Directory.GetFiles( strLogDir , strFileSpec ) );
			}

			return( retVal );
		}

		/// <summary>
		/// Reduces each full path to its file name in lower case.
		/// </summary>
		public ArrayList GetFileNamesList( CallerInfo ci, LogicalDirectory logdir, params string[] astrFileSpecs )
		{
			// Public Method with Exception Handling
			ArrayList filelist = GetFilesList( ci, logdir, astrFileSpecs );

			for(int i=0; i<filelist.Count; i++)
				filelist[i] = Path.GetFileName( filelist[i].ToString() ).ToLower();

			return( filelist );
		}

		/// <summary>
		/// Copies each file from the CmdData folder into a new GUID-named temp folder under its
		/// original name, and adds it to one zip using zip.exe from this machine's Shared folder. A
		/// file that fails to be added is traced and skipped. The zip's bytes are returned, and
		/// GetTempFileBytes deletes the zip.
		/// </summary>
		public byte[] LoadNativeArchive( CallerInfo ci, List<NativeFileInfo> list )
		{
			string zipfolder = Path.Combine( Path.GetTempPath(), Guid.NewGuid() + "\\" );
			if( Directory.Exists( zipfolder ) )
				Directory.Delete( zipfolder, true );

			Directory.CreateDirectory( zipfolder );

			string zipPath = Path.Combine(ProductInfo.GetLogicalFolder(Environment.MachineName, ProductInfo.LogicalFolder.Shared), "zip.exe");
			string zipFile = Path.Combine( zipfolder, Guid.NewGuid() + ".zip" );

			foreach( NativeFileInfo nfi in list )
			{
				string srcFilename = Path.Combine( zipfolder, Path.GetFileName( nfi.OriginalFileName ) );

				byte[] data = LoadFile( ci, nfi.SystemFileName, LogicalDirectory.CmdData );

				SaveTempFileBytes( srcFilename , data );

				// The zip file and the source file are quoted so paths with spaces work. Each call
				// adds a single file to the same archive.
				string zipCMD = string.Format( " -9 -j -D \"{0}\" \"{1}\"", zipFile, srcFilename );

				try 
				{
					ProcessUtils.SpawnProcess( zipPath, zipCMD );
				}
				catch( Exception e )
				{
					string message = string.Format( "Failed to add file: {0} to archive. Details: {1}",
						srcFilename, e.Message );

					trace.Verbose( message );
				}
			}

			return GetTempFileBytes( zipFile );
		}
		#endregion

		#region Accessors

		/// <summary>
		/// Asks the host for its feature bits and returns them as BUMP. On failure, if the native
		/// call left text in the source or reason buffers, that text is added before the message.
		/// The exception keeps its RFApi32Exception type and error code when it had them; otherwise
		/// the original exception is rethrown.
		/// </summary>
		public BUMP GetActivatedFeatures( CallerInfo ci )
		{
			// Public method with Exception Handling

			StringBuilder		strSource = new StringBuilder( 256 ); // to capacity
			StringBuilder		strCannotBe = new StringBuilder( 1024 );

			uint	temp = 0;

			try
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.LocateBumpBits3( Config.FaxDBHost, out temp, strCannotBe, (uint)strCannotBe.Capacity, strSource, (uint)strSource.Capacity );
			}
			catch( System.Exception e )
			{
				try
				{
					string			strRetVal = "";
					bool			bAnyAdditionalInfo = strSource.Length > 0 || strCannotBe.Length > 0;

					WelleTec.Api.Common.RFApi32Exception		se = e as WelleTec.Api.Common.RFApi32Exception;

					if( bAnyAdditionalInfo )
						strRetVal = string.Format( "LocateBumpBits failed in function \"{0}\" with message \"{1}\"\n", strSource, strCannotBe ) + e.Message;
					else
						strRetVal = e.Message;

					trace.Error( strRetVal + e.StackTrace );

					// only rethrow with new error message if we append additional information
					if( bAnyAdditionalInfo ) 
					{
						// The new exception keeps the native error code and the original as its
						// inner exception, so callers can still read the code.
						if (se != null)
							throw( new WelleTec.Api.Common.RFApi32Exception( strRetVal, se.ErrorCode, se ));
						throw( new System.Exception( strRetVal, e ) );
					}
					else
						throw e;
				}
				catch( System.Exception e2 )
				{
					trace.Warning( e2.ToString() );
					throw e2;
				}
			}

			return( (BUMP) temp );
		}

		#region Status & Version
		
		/// <summary>
		/// Keeps one static cached SERVERINFO2, refreshed when forced or when older than CacheDelay
		/// seconds. Returns true only when this call refreshed it successfully. A cache hit returns
		/// false but still copies the cached data into si. Failures are traced and also return
		/// false.
		/// </summary>
		public bool GetServerInfo( CallerInfo ci, ref WelleTec.Api.Common.RFApi32.SERVERINFO2 si, bool bForceFreshData )
		{
			// Public Method with Exception Handling, need no try/catch/finally block

			bool	bRetVal = false;

			try 
			{
				trace.Verbose( "Getting ServerInfo2" );

				if( bForceFreshData || System.DateTime.Now.Subtract( ms_LastGetServerInfo ).TotalSeconds > _config.CacheDelay )
				{
					using( TempRfApi32Handle rfapi = NewAPIHandle() )
					{
						if( WelleTec.Api.Common.RFApi32.GetServerInfo2( rfapi.Handle, ref ms_serverinfoCached ) )
						{
							bRetVal = true;
							ms_LastGetServerInfo = System.DateTime.Now;

							trace.Verbose( "ServerInfo2 succeeded" );
						}
					}
				}

				// The cache is copied into si even when no refresh happened or the refresh failed.
				// If nothing has ever loaded, si receives the default struct.
				si = ms_serverinfoCached;

                trace.Verbose(string.Format("SI.ImageEnhanceEnabled is: {0}", si.bEnhancedImageEnabled));
			} 
			catch( Exception e ) 
			{
				trace.Warning( string.Format( "GetServerInfo failed to retrieve server info.  Details: {0}", e.Message ) );
			}
			
			return( bRetVal );
		}

		/// <summary>
		/// Starts 1000 hours in the past, so the first GetServerInfo call always refreshes.
		/// </summary>
		static DateTime		ms_LastGetServerInfo = System.DateTime.Now.AddHours( -1000 );
		static WelleTec.Api.Common.RFApi32.SERVERINFO2 ms_serverinfoCached;


        /// <summary>
        /// Calls RFaxGetCollectiveList
        /// </summary>
        /// <returns>string contain all servers in this collective</returns>
        public string GetCollectiveList()
        {
            // Returns whatever text the native call wrote into the builder. It is empty when the
            // call fails or throws.
            var collective = new StringBuilder(200);
            try
            {
                trace.Verbose("Getting Collective List");

                using (var rfapi = NewAPIHandle())
                {
                    if (WelleTec.Api.Common.RFApi32.RFaxGetCollectiveList(rfapi.Handle, collective)  == 0)
                    {
                        trace.Verbose("GetCollectiveList succeeded");
                    }
                }
            }
            catch (Exception e)
            {
                trace.Warning(string.Format("GetCollectiveList failed to retrieve list of servers in collective.  Details: {0}", e.Message));
            }

            return collective.ToString();
        }

		/// <summary>
		/// Unlike GetServerInfo, a cache hit counts as success here. A failed refresh returns
		/// false, and vi still receives the cached copy.
		/// </summary>
		public bool GetVersionInfo( CallerInfo ci, string strServerName, ref WelleTec.Api.Common.RFApi32.RFVERSION vi, bool bForceFreshData )
		{
			// Public Method with Exception Handling, need no try/catch/finally block

			bool	bRetVal = false;

			try
			{
				if( bForceFreshData || System.DateTime.Now.Subtract( ms_LastGetVersionInfo ).TotalSeconds > _config.CacheDelay )
				{
					if( WelleTec.Api.Common.RFApi32.GetVersion( "", ref ms_versionInfoCached  ) ) 
					{
						bRetVal = true;
						ms_LastGetVersionInfo = System.DateTime.Now;
					}
				}
				else
					bRetVal = true;	// cached by a successful read within the cache delay

				vi = ms_versionInfoCached;
			} 
			catch( Exception e ) 
			{
				trace.Warning( string.Format( "GetVersion failed to retrieve version info.  Details: {0}", e.Message ) );
			}

			return( bRetVal );
		}

		/// <summary>
		/// Starts 1000 hours in the past, so the first GetVersionInfo call always refreshes.
		/// </summary>
		static DateTime ms_LastGetVersionInfo = System.DateTime.Now.AddHours( -1000 );
		static WelleTec.Api.Common.RFApi32.RFVERSION ms_versionInfoCached;

		/// <summary>
		/// Creates a server handle for the host and protocol, then fetches the service list through
		/// a separate API handle. Each SERVICEINFO becomes a row with Name, Description (the
		/// alternate name) and Status. An empty list returns a table with columns but no rows.
		/// </summary>
		public DataTable GetServices( CallerInfo ci )
		{
			// Public Method with Exception Handling, no try/catch/finally needed
			uint serverHandle;
			uint servicesInfo = 0;

			serverHandle = WelleTec.Api.Common.RFApi32.RFaxCreateServerHandle(
				Config.FaxDBHost,
				Config.CommProtocol,
				ref servicesInfo);

			ErrorToEx = servicesInfo;

			uint serviceInfoList = 0;
			using( TempRfApi32Handle rfapi = NewAPIHandle() )
			{
				ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxGetServiceInfoList(rfapi.Handle, ref serviceInfoList);
			}

			DataTable serviceInfo = new DataTable("Services");
			Type stringType = typeof(String);
			Type intType	= typeof(uint);

			serviceInfo.Columns.Add("Name"			,stringType);
			serviceInfo.Columns.Add("Description"	,stringType);
			serviceInfo.Columns.Add("Status"		,intType);

			if(serviceInfoList > 0)
			{
				uint serviceCount = 0;

				WelleTec.Api.Common.RFApi32.RFaxListGetElementCount(serviceInfoList, out serviceCount);

				if(serviceCount > 0)
				{
					for(uint i = 0; i < serviceCount; i++)
					{
						IntPtr			elementPtr;
						ErrorToEx = WelleTec.Api.Common.RFApi32.RFaxListGetElementPtr(serviceInfoList, i, out elementPtr);

						WelleTec.Api.Common.RFApi32.SERVICEINFO temp = ( (WelleTec.Api.Common.RFApi32.SERVICEINFO)Marshal.PtrToStructure(elementPtr, typeof( WelleTec.Api.Common.RFApi32.SERVICEINFO ) ) );

						DataRow datarow = serviceInfo.NewRow();
						datarow[ "Name" ]			= temp.ServiceName;
						datarow["Description"] = temp.AlternateServiceName;
						datarow["Status"]	= temp.Status;
						serviceInfo.Rows.Add(datarow);
					}
				}
				WelleTec.Api.Common.RFApi32.RFaxCloseListHandle(serviceInfoList);
				WelleTec.Api.Common.RFApi32.RFaxCloseServerHandle(serverHandle);
			}

			return( serviceInfo );
		}
		#endregion Status & Version

		#endregion

        /// <summary>
        /// Looks up key + ".Custom" and falls back to the default; for example, PasswordSentMessage
        /// reads PasswordSentMessage.Custom. The static Localizer is rebuilt when the requested
        /// culture name differs from its current one, ignoring case, so callers that alternate
        /// cultures rebuild it every time. An empty key returns the default unchanged.
        /// </summary>
        protected string GetText( string key, string defaultValue, string uiCultureName )
        {
            string RetVal = defaultValue;

            if ( !string.IsNullOrEmpty ( key) )
            {
                if( loc == null || string.Compare( loc.Culture.Name, uiCultureName, true ) != 0)
                {
                    var newCulture = new CultureInfo ( uiCultureName );
                    loc = new Localizer( this.GetType(),  newCulture);
                }

                RetVal = loc.Get( key + ".Custom", defaultValue );
            }

            return( RetVal );
        }
    }
}
