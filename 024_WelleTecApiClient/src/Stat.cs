/*
 * Client for a remote statistics service reached through .NET Remoting, plus table wrappers for
 * sync schedules. A Stat gets its Server from the internal constructor, which connects at once, or
 * from OpenConnection with a server name and credentials after the parameterless constructor.
 * Until then Server is null and every remote call fails. Setup defines statistics, SetValue queues
 * values that UploadValues sends in one call, and GetValue reads them back. GetValue splits text
 * identifiers with a regular expression and converts times to UTC going out and to local time
 * coming back. SyncSchedules claims and clears rows with conditional SQL updates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Text.RegularExpressions;
using WelleTec.Api.Remoting;
using WelleTec.Tools.Text;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// COM identity for the class; with no class interface generated, COM clients use the
    /// implemented IStat, which the explicit SetInt, SetString and SetDouble members serve.
    /// </summary>
    [Guid ("A0D5894A-A9E7-4c40-8747-A2970F2D6B5B")]
    [ClassInterface (ClassInterfaceType.None)]
    public class Stat : IStat
    {
        #region Private Data Members

        /// <summary>
        /// When true, SetValue only queues and the caller must call UploadValues; when false, every
        /// SetValue uploads the queue at once.
        /// </summary>
        public bool   Batch         = true;


        private Server  m_server        = null;
        /// <summary>
        /// Values waiting for UploadValues, kept in call order and cleared only after the remote
        /// SetValues returns.
        /// </summary>
        private List<WelleTec.Api.Common.StatIDValue> BatchedStats = new List<Common.StatIDValue>();
        /// <summary>
        /// Remote proxy, null until OpenConnection succeeds; while it is set, OpenConnection does
        /// nothing, so the first URI stays in use.
        /// </summary>
        private WelleTec.Api.Remoting.Stat m_rs = null;
        private Globalization
                m_globalization = null;
        /// <summary>
        /// One trace source shared by all instances and used by OnException.
        /// </summary>
        internal static WelleTec.Tools.Diagnostics.EzTrace Trace = new WelleTec.Tools.Diagnostics.EzTrace(
            "WelleTec.Api.Client.Stat", "WelleTec Statistics API Client"
            );

        #endregion
        #region Internal Properties
        /// <summary>
        /// Internal constructor for use by server object.
        /// </summary>
        /// <param name="server"></param>
        internal Stat (Server server)
        {
            // The server must be assigned first, because OpenConnection reads its ConnectionInfo.
            m_server = server;
            OpenConnection();
        }

        public Server Server
        {
            get
            {
                return m_server;
            }
        }

        internal WelleTec.Api.Remoting.Stat RemoteStat
        {
            get
            {
                return m_rs;
            }
        }

        internal Globalization Globalization
        {
            get
            {
                if (m_globalization == null)
                {
                    // Loaded once on first use, keyed by the namespace of the runtime type, then
                    // reused for every description lookup and AutoAdd check.
                    m_globalization = Server.LoadGlobalization (GetType ().Namespace, false);
                }
                return m_globalization;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Tracing failures are swallowed so callers can still rethrow the exception they caught.
        /// </summary>
        private static void OnException (Exception ex)
        {
            try
            {
                Trace.Error (ex.ToString ());
            }
            catch (Exception) {}
        }


        /// <summary>
        /// ConnectionInfo.Module also falls back to this when no module is set.
        /// </summary>
        public static string GetModuleName ()
        {
            try
            {
                // Uses the namespace of the first exported type of the entry assembly; if nothing
                // is exported, it uses the assembly name.
                Assembly AssemblyInfo = Assembly.GetEntryAssembly ();
                if (AssemblyInfo != null)
                {
                    Type[] ExportedTypes = AssemblyInfo.GetExportedTypes ();
                    if (ExportedTypes.Length > 0)
                        return ExportedTypes[0].Namespace;
                    return AssemblyInfo.GetName ().Name;
                }
                else
                {
                    // With no managed entry assembly, the module name is the running executable's
                    // file name from the first command-line argument. If that is empty, a fixed
                    // placeholder is used.
                    string s = null;
                    s = Path.GetFileNameWithoutExtension (Environment.GetCommandLineArgs ()[0]);
                    if (s == null ||
                        s.Length == 0)
                        s = "Unknown Native Code";
                    return s;
                }
            }
            catch (Exception e)
            {
                OnException (e);
                throw e;
            }
        }
        private string GetLocalizationKey (string strModuleName, string strStatisticName)
        {
            // With module "Fax.Sender" and statistic "Sent" the key is "Fax.Sender.Sent"; Setup
            // writes and GetLocalizedStatDesc reads the same key.
            return strModuleName + "." + strStatisticName;
        }
        private string GetLocalizedStatDesc (string strModuleName, string strStatisticName, string strDefault)
        {
            // Looks up the key in the connection's UI culture, handing strDefault to GetElement as
            // the default text.
            return (Globalization.GetElement (
                GetLocalizationKey (strModuleName, strStatisticName),
                Server.ConnectionInfo.UICultureName,
                strDefault
                ).Data);
        }

        private void GetStatisticComponents (string strStatisticID, out string strModuleName, out string strStatisticName, out string strIndexers)
        {
            // The pattern has two alternatives: module.name[indexers], or plain module.name. The
            // plain form's named groups reuse numbers 1 and 2, so both forms fill the same groups.
            // The module part may contain dots and is greedy, so "Fax.Sender.Sent[LineA]" gives
            // module "Fax.Sender", statistic "Sent" and indexers "LineA".
            string filter = string.Format("({0})\\.({1})\\[([^\\]]+)\\]|(?<1>{0})\\.(?<2>{1})",
                "[A-Za-z0-9_.]+", "[A-Za-z0-9_]+");
            strModuleName = null;
            strStatisticName = null;
            strIndexers = null;
            Regex rSearch = new Regex(filter);
            // The pattern is not anchored, so text around a single match is ignored. Two separate
            // matches, such as "A.B C.D", are rejected below.
            MatchCollection mc = rSearch.Matches(strStatisticID);
            if (mc.Count == 0)
            {
                throw new ArgumentException(String.Format(
                    "Unable to parse statistic specified by \"{0}\"", strStatisticID
                    ), "Statistic ID");
            }
            if (mc.Count > 1)
            {
                throw new ArgumentException(String.Format(
                    "Only one statistic expected where multiple specified by \"{0}\"", strStatisticID
                    ), "Statistic ID");
            }
            foreach (Match m in mc)
            {
                // Because the alternatives share group numbers, any match reports four groups, so
                // this check does not fail for a string that matched.
                if (m.Groups.Count < 2 || m.Groups.Count > 4)
                {
                    throw new ArgumentException(String.Format(
                        "Unable to parse statistic specified by \"{0}\"", strStatisticID
                        ), "Statistic ID");
                }
                strModuleName = m.Groups[1].Value;
                strStatisticName = m.Groups[2].Value;
                // An unmatched group has an empty Value rather than null, so for the plain form
                // strIndexers ends up empty instead of staying null.
                if (m.Groups.Count > 2 && m.Groups[3].Value != null)
                {
                    strIndexers = m.Groups[3].Value;
                }
            }
        }
        #endregion


        #region Public Methods
        public void OpenConnection ()
        {
            try
            {
                if (m_rs == null)
                {
                    ConnectionInfo CI = Server.ConnectionInfo;

                    if (CI.ServerName == String.Empty ||
                        CI.ServerName == null)
                        throw new System.ArgumentException("The server name is empty.", "ServerName");

                    string strMarshallURI = string.Format ("{0}://{1}:{2}/WelleTec.Api.Remoting/Stat.rem", CI.Formatter, CI.ServerName, CI.Port);
                    WellKnownClientTypeEntry WKCTE;
                    Type WKOType = typeof (WelleTec.Api.Remoting.Stat);

                    // Registration is per application domain and done once. A RemotingException
                    // from registering is ignored, and the proxy below is built from this
                    // instance's own URI either way.
                    WKCTE = RemotingConfiguration.IsWellKnownClientType (WKOType);
                    if (WKCTE == null)
                    {
                        WKCTE = new WellKnownClientTypeEntry (WKOType, strMarshallURI);
                        try
                        {
                            RemotingConfiguration.RegisterWellKnownClientType (WKCTE);
                        }
                        catch (RemotingException) {}
                    }

                    // GetObject only builds a proxy; the server is first contacted by the first
                    // remote call.
                    m_rs = (WelleTec.Api.Remoting.Stat)Activator.GetObject (WKOType, strMarshallURI);
                }
            }
            catch (Exception e)
            {
                OnException (e);
                throw e;
            }
        }

        public void Setup(System.Enum eStatistic, string strDescription, TimeSpan tsLifetime, bool bRequiresAdmin, params string[] astrIndexers)
        {
            this.Setup(eStatistic.ToString(), strDescription, tsLifetime, bRequiresAdmin, astrIndexers);
        }
        public void Setup (string strStatistic, string strDescription, TimeSpan tsLifetime, bool bRequiresAdmin, params string [] astrIndexers)
        {
            Common.StatDesc sd   = new Common.StatDesc();
            sd.ModuleName        = Stat.GetModuleName();
            sd.StatisticName     = strStatistic;
            double TotalSeconds  = tsLifetime.TotalSeconds;
            // Lifetime is stored in whole seconds, capped at int.MaxValue: 30,000 days is
            // 2,592,000,000 seconds and is stored as 2,147,483,647.
            sd.Expiration        = TotalSeconds > int.MaxValue ? int.MaxValue : (int)TotalSeconds;
            sd.RequiresAdmin     = bRequiresAdmin;
            // Indexer names become one string, so "Line" and "Port" give "Line|Port".
            sd.IndexingFormat    = String.Join ("|", astrIndexers);

            RemoteStat.Setup     (Server.ConnectionInfo.CallerInfo, sd);

            string strKey = GetLocalizationKey(sd.ModuleName, sd.StatisticName);

            // The description is added only when AutoAdd is on and this culture has no entry yet,
            // so this code never overwrites an existing text.
            if (Globalization.AutoAdd &&
                !Globalization.IsElement(strKey, 
                        Server.ConnectionInfo.UICultureName))
            {
                Globalization.AddElement(strKey, 
                        Server.ConnectionInfo.UICultureName,
                        strDescription);
            }

        }
        public void SetValue(System.Enum eStatistic, object oValue, params object[] aoIndexers)
        {
            this.SetValue(eStatistic.ToString(), oValue, aoIndexers);
        }
        public void Pulse(TimeSpan tsNextPulse, object oConfigurationInstance)
        {
            RemoteStat.Pulse(Server.ConnectionInfo.CallerInfo, tsNextPulse, oConfigurationInstance);
        }
        public void Pulse(int iNextPulse, object oConfigurationInstance)
        {
            this.Pulse(TimeSpan.FromSeconds(iNextPulse), oConfigurationInstance);
        }
        public void SetValue (string strStatistic, object oValue, params object[] aoIndexers)
        {
            WelleTec.Api.Common.StatIDValue siv = new WelleTec.Api.Common.StatIDValue();
            siv.Value                           = oValue;
            // The module name comes from the running process, not from ConnectionInfo.Module.
            siv.ModuleName                      = Stat.GetModuleName();
            siv.StatisticName                   = strStatistic;
            siv.Indexer                         = Strings.Combine(aoIndexers, "|");

            // The value is queued even when batching is off, so a failed upload keeps it and any
            // earlier values for the next UploadValues.
            BatchedStats.Add(siv);
            if (!Batch)
                UploadValues();
        }
        public void UploadValues()
        {
            if (BatchedStats.Count > 0)
            {
                // Sends the whole queue in one call; if the call throws, nothing is cleared.
                RemoteStat.SetValues(Server.ConnectionInfo.CallerInfo, BatchedStats);
                BatchedStats.Clear();
            }
        }

        public WelleTec.Api.Common.StatDesc[] GetStats (string strModuleName)
        {
            return RemoteStat.GetDescs (Server.ConnectionInfo.CallerInfo, strModuleName);
        }
        public string GetStatDesc (string strModuleName, string strStatisticName)
        {
            return GetLocalizedStatDesc (strModuleName, strStatisticName, null);
        }
        public string GetStatDesc(WelleTec.Api.Common.StatDesc desc)
        {
            return GetStatDesc(desc.ModuleName, desc.StatisticName);
        }
        public string GetStatDesc (string strStatisticID)
        {
            string strModuleName = null;
            string strStatisticName = null;
            string strIndex = null;

            // Only the module and statistic parts are used, and any bracketed indexers are
            // ignored.
            GetStatisticComponents(strStatisticID, out strModuleName,
                    out strStatisticName, out strIndex);
            return GetStatDesc (strModuleName, strStatisticName);
        }

        public WelleTec.Api.Common.StatValue[] GetValue (string strStatisticID, DateTime dtFrom, DateTime dtTo)
        {
            string strModuleName = null;
            string strStatisticName = null;
            string strIndex = null;

            GetStatisticComponents(strStatisticID, out strModuleName,
                    out strStatisticName, out strIndex);
            // The bracketed indexer text is passed on as a single indexer value.
            return GetValue (strModuleName, strStatisticName, dtFrom, dtTo, strIndex);
        }
        public WelleTec.Api.Common.StatValue[] GetValue (string strModuleName, string strStatisticName, DateTime dtFrom, DateTime dtTo, params object[] aoIndexers)
        {
            WelleTec.Api.Common.StatID stat = new WelleTec.Api.Common.StatID ();

            stat.ModuleName                 = strModuleName;
            stat.StatisticName              = strStatisticName;
            stat.Indexer                    = Strings.Combine(aoIndexers, "|") ;

            // Bounds go to the server in UTC with an empty instance GUID, and recorded times are
            // turned back into local time in place.
            WelleTec.Api.Common.StatValue[] sv = RemoteStat.GetValue (Server.ConnectionInfo.CallerInfo, stat, dtFrom.ToUniversalTime (), dtTo.ToUniversalTime (), Guid.Empty);

            for (int c = 0; c < sv.Length; c++)
                sv[c].Recorded              = sv[c].Recorded.ToLocalTime ();

            return sv;
        }
        public WelleTec.Api.Common.StatValue[] GetValue (string strStatisticID)
        {
            // Uses DateTime.MaxValue for both bounds, as do the other overloads without dates.
            return GetValue (strStatisticID, DateTime.MaxValue, DateTime.MaxValue);
        }
        public WelleTec.Api.Common.StatValue[] GetValue (string strModuleName, string strStatisticName, params object[] aoIndexers)
        {
            return GetValue (strModuleName, strStatisticName, DateTime.MaxValue, DateTime.MaxValue, aoIndexers);
        }

        public WelleTec.Api.Common.StatValue[] GetValue (string strStatisticID, Guid guidInstance, DateTime dtFrom, DateTime dtTo)
        {
            string strModuleName = null;
            string strStatisticName = null;
            string strIndex = null;

            GetStatisticComponents(strStatisticID, out strModuleName,
                    out strStatisticName, out strIndex);
            return GetValue (strModuleName, strStatisticName, guidInstance, dtFrom, dtTo, strIndex);
        }
        public WelleTec.Api.Common.StatValue[] GetValue (string strModuleName, string strStatisticName, Guid guidInstance, DateTime dtFrom, DateTime dtTo, params object[] aoIndexers)
        {
            WelleTec.Api.Common.StatID stat = new WelleTec.Api.Common.StatID ();

            stat.ModuleName                 = strModuleName;
            stat.StatisticName              = strStatisticName;
            stat.Indexer                    = Strings.Combine(aoIndexers, "|");

            // Same as the overload above, but filtered by the given instance GUID.
            WelleTec.Api.Common.StatValue[] sv = RemoteStat.GetValue (Server.ConnectionInfo.CallerInfo, stat, dtFrom.ToUniversalTime (), dtTo.ToUniversalTime (), guidInstance);

            for (int c = 0; c < sv.Length; c++)
                sv[c].Recorded              = sv[c].Recorded.ToLocalTime ();

            return sv;
        }
        public WelleTec.Api.Common.StatValue[] GetValue (string strStatisticID, Guid guidInstance)
        {
            return GetValue (strStatisticID, guidInstance, DateTime.MaxValue, DateTime.MaxValue);
        }
        public WelleTec.Api.Common.StatValue[] GetValue (string strModuleName, string strStatisticName, Guid guidInstance, params object[] aoIndexers)
        {
            return GetValue (strModuleName, strStatisticName, guidInstance, DateTime.MaxValue, DateTime.MaxValue, aoIndexers);
        }

        public WelleTec.Api.Common.StatLife[] GetLifeTime (string strModuleName, DateTime dtFrom, DateTime dtTo, object oConfigInstance)
        {
            // All three pulse times arrive from the server and are converted to local time before
            // returning.
            WelleTec.Api.Common.StatLife[] sl = RemoteStat.GetLifeTime (Server.ConnectionInfo.CallerInfo, strModuleName, dtFrom.ToUniversalTime (), dtTo.ToUniversalTime (), oConfigInstance);

            for (int c = 0; c < sl.Length; c++)
            {
                sl[c].FirstPulse         = sl[c].FirstPulse.ToLocalTime ();
                sl[c].NextPulse          = sl[c].NextPulse.ToLocalTime ();
                sl[c].LastPulse          = sl[c].LastPulse.ToLocalTime ();
            }
            return sl;
        }
        public WelleTec.Api.Common.StatLife[] GetLifeTime (string strModuleName, object oConfigInstance)
        {
            return GetLifeTime (strModuleName, DateTime.MaxValue, DateTime.MaxValue, oConfigInstance);
        }

        public int PurgeStats ()
        {
            return RemoteStat.PurgeStats (Server.ConnectionInfo.CallerInfo);
        }


        #endregion








        #region Public Constructors

        /// <summary>
        /// Leaves Server unset; call OpenConnection with a server name and credentials before any
        /// other member.
        /// </summary>
        public Stat ()
        {
        }

        #endregion

        #region Public Methods


        public void OpenConnection (string strServerName, string strUserID, string strPassword)
        {
            this.m_server = new Server (strServerName, strUserID, strPassword);
            this.OpenConnection ();
        }

        public void Setup(string strStatistic, string strDescription, int iLifeTimeSeconds, bool bRequiresAdmin, string strIndexers)
        {
            // strIndexers is passed as one indexer name, so a string containing | is stored as
            // given.
            Setup(strStatistic, strDescription, TimeSpan.FromSeconds(iLifeTimeSeconds), bRequiresAdmin, strIndexers);
        }
        void IStat.SetInt(string strStatistic, int iValue, string strIndexers)
        {
            // The indexer text becomes a one-element array, so "LineA" is the only indexer.
            SetValue(strStatistic, iValue, new object[] { strIndexers });
        }
        void IStat.SetString(string strStatistic, string strValue, string strIndexers)
        {
            SetValue(strStatistic, strValue, new object[] { strIndexers });
        }
        void IStat.SetDouble(string strStatistic, double dValue, string strIndexers)
        {
            SetValue(strStatistic, dValue, new object[] { strIndexers });
        }

        public void Pulse(int iNextPulseSeconds, string strConfigurationInstance)
        {
            this.Pulse(TimeSpan.FromSeconds(iNextPulseSeconds), strConfigurationInstance);
        }

        #endregion
    }

    /// <summary>
    /// Typed view of one schedule row; each property reads or writes its column through the base
    /// row helpers.
    /// </summary>
    public class SyncSchedule : ApiBaseRow
    {
        public SyncSchedule(Server serverConnection, object parent, System.Data.DataRow row)
            : base(serverConnection, parent, row)
        { }
        public SyncSchedule(Server serverConnection, object parent)
            : base(serverConnection, parent)
        { }
        public System.Guid SyncId
        {
            get
            {
                return get_guidProp(Common.Column.SyncSchedule.SyncId);
            }
            set
            {
                set_Prop(Common.Column.SyncSchedule.SyncId, value);
            }
        }
        public System.DateTime TimeMarkStart
        {
            get
            {
                return get_datetimeProp(Common.Column.SyncSchedule.TimeMarkStart);
            }
            set
            {
                set_Prop(Common.Column.SyncSchedule.TimeMarkStart, value);
            }
        }
        public System.DateTime TimeLastStarted
        {
            get
            {
                return get_datetimeProp(Common.Column.SyncSchedule.TimeLastStarted);
            }
            set
            {
                set_Prop(Common.Column.SyncSchedule.TimeLastStarted, value);
            }
        }
        public System.DateTime TimeLastFinished
        {
            get
            {
                return get_datetimeProp(Common.Column.SyncSchedule.TimeLastFinished);
            }
            set
            {
                set_Prop(Common.Column.SyncSchedule.TimeLastFinished, value);
            }
        }
        public System.DateTime TimeNextStartSaved
        {
            get
            {
                return get_datetimeProp(Common.Column.SyncSchedule.TimeNextStartSaved);
            }
            set
            {
                set_Prop(Common.Column.SyncSchedule.TimeNextStartSaved, value);
            }
        }
        public System.Guid WorkerId
        {
            get
            {
                return get_guidProp(Common.Column.SyncSchedule.WorkerId);
            }
            set
            {
                set_Prop(Common.Column.SyncSchedule.WorkerId, value);
            }
        }
    }

    public class SyncSchedules : ApiBaseTable
    {
        public SyncSchedules(Server serverConnection, object parent) : base(serverConnection, parent)
        {
            // Without a sync id, only the table schema is loaded, giving an empty table for new
            // schedules.
            GetSchema(Api.Common.SqlTable.SYNCSCHEDULE);
        }

        public SyncSchedules(Server serverConnection, object parent, System.Guid syncId):base (serverConnection, parent)
        {
            // Loads every schedule row whose SyncId equals syncId, with the GUID placed in the
            // filter as quoted text.
            ExecSelect(Api.Common.SqlTable.SYNCSCHEDULE, string.Format("{0}='{1}'", Api.Common.Column.SyncSchedule.SyncId, syncId));
        }

        public int DeleteSyncSchedules(System.Guid syncId)
        {
            // Deletes by SyncId and returns ExecDelete's result; DeleteSyncSettings does the same
            // on the settings table.
            return ExecDelete(Api.Common.SqlTable.SYNCSCHEDULE, new string[] {
                string.Format("{0}='{1}'", Api.Common.Column.SyncSchedule.SyncId, syncId)
            });
        }
        public int DeleteSyncSettings(System.Guid syncId)
        {
            return ExecDelete(Api.Common.SqlTable.SYNCSETTING, new string[] {
                string.Format("{0}='{1}'", Api.Common.Column.SyncSetting.SyncId, syncId)
            });
        }
        public SyncSchedule NewSyncSchedule
        {
            get
            {
                return new SyncSchedule(Server, this);
            }
        }

        /// <summary>
        /// Claims the schedule in one UPDATE, and sets its start time in the same statement. The
        /// row is taken only if its WorkerId is Guid.Empty or already this worker. A competing
        /// worker then finds another WorkerId, updates no row and gets false.
        /// </summary>
        public bool CanStartSync(System.Guid syncId, System.Guid workerId)
        {
            System.DateTime utcNow = System.DateTime.Now.ToUniversalTime();
            // Current UTC time in the text form written into TimeLastStarted.
            string strTimeNow = utcNow.ToString("yyyyMMdd HH:mm:ss");

            int iNumRows = Server.RemoteServer.ExecuteNonQuery(
                Server.ConnectionInfo.CallerInfo,
                string.Format("UPDATE {0} SET {1} = '{2}', {6} = '{7}' WHERE ({1} = '{2}' OR {1} = '{3}') AND {4} = '{5}' ",
                Api.Common.SqlTable.SYNCSCHEDULE, Api.Common.SqlColumn.WorkerId, workerId, System.Guid.Empty, Api.Common.SqlColumn.SyncId, syncId, Api.Common.SqlColumn.TimeLastStarted, strTimeNow)
                );

            // Exactly one changed row means the claim succeeded. Zero means another worker holds
            // it or no such schedule exists.
            if (iNumRows == 1)
            {
                return true;
            }

            return false;
        }
        public bool UnmarkForceAsap(System.Guid syncId)
        {
            int iNumRows = Server.RemoteServer.ExecuteNonQuery(
                Server.ConnectionInfo.CallerInfo,
                string.Format("UPDATE {0} SET {1} = '{2}' WHERE {3} = '{4}'  ",
                Api.Common.SqlTable.SYNCSETTING, Api.Common.SqlColumn.ForceAsap, 0, Api.Common.SqlColumn.SyncId, syncId)
                );

            // True only when exactly one row is updated. No matching row, or several, gives false,
            // though several rows would still have been changed.
            if (iNumRows == 1)
            {
                return true;
            }

            return false;
        }

        public SyncSchedule this[int index]
        {
            get
            {
                // Each access builds a new wrapper over the loaded row, so two reads of one index
                // give different objects over the same row.
                return new SyncSchedule(m_server, this, m_data.Rows[index]);
            }
        }
    }

}
