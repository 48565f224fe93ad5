/*
 * Writes and removes the Windows registry settings that a server, client and Outlook add-in
 * installation of the product depend on. These include version and install-folder values, Control
 * Panel applet entries, event-log sources, service credentials, a Windows SNMP extension agent,
 * the open-server list, print-driver settings and add-in registration. Most writes go through
 * Utility.WriteRegistryValue with the caller's trace, while some paths use RegistryUtil,
 * RegUtilx64 or Microsoft.Win32 directly so that a given hive or registry view is reached. Create
 * methods pair with Remove methods, CreateServer and RemoveServer also add and remove the SNMP
 * agent, and RemoveAll deletes the product's root keys. Add-in registration first tries a per-user
 * path for a click-to-run Office install and uses the machine-wide path only when that returns
 * false. The static Localizer is the only state the methods share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using Microsoft.Win32;

using WelleTec.Install.Base;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace WelleTec.Install
{
	/// <summary>
	/// Methods for configuring registry keys for WelleTec.
	/// </summary>
	public static class RegistryConfig
	{
		/// <summary>
		/// Every user-visible message is fetched from this by key, and the English text is passed
		/// alongside the key; one instance is shared by all methods, since the class is static.
		/// </summary>
		private static readonly Localizer loc = new Localizer();

		/// <summary>
		/// Base registry key for WelleTec
		/// </summary>
		public const string BaseKey = "\\HKLM\\Software\\WelleTec";

		/// <summary>
		/// Has no hive prefix, unlike BaseKey. RemoveSNMPExtension appends a suffix to it to
		/// rebuild the exact string that AddSNMPExtension stores as the extension-agent value, so
		/// these two strings must stay equal or the uninstall will no longer find the agent.
		/// </summary>
		private const string BaseKeyMin = @"Software\WelleTec";

		/// <summary>
		/// Path to client component of WelleTec (Communications Client) that stores settings for current user.
		/// </summary>
		public const string BaseClientKeyCu = @"\HKCU\Software\WelleTec Client";

		/// <summary>
		/// Path to client component of WelleTec (Communications Client) that stores settings for all users on the local machine.
		/// </summary>
		public const string BaseClientKey = @"\HKLM\Software\WelleTec Client";

		/// <summary>
		/// Registry Base key for WelleTec Classes
		/// </summary>
		public const string BaseClassesKey = @"\HKLM\Software\Classes\WelleTec";

		/// <summary>
		/// Common values for server or client installations
		/// </summary>
		/// <param name="installFolder">Install folder.</param>
		/// <param name="defaultLanguage">Install language.</param>
		/// <param name="trace">Trace.</param>
		public static void CreateCommon(string installFolder, string defaultLanguage, EzTrace trace)
		{
			// Base key values
			Utility.WriteRegistryValue(BaseClassesKey + @"\Client", "Language", defaultLanguage, trace);
			// Path.Combine runs here before installFolder gets its trailing backslash below, so
			// this path is built from the folder exactly as the caller passed it.
			Utility.WriteRegistryValue(BaseClassesKey + @"\Client", "Path", Path.Combine(installFolder, "Shared Files"), trace);

			// Install key
			if (installFolder.EndsWith(@"\") == false)
			{
				// InstallDir is always stored with a trailing backslash, so "C:\Prog\WelleTec" is
				// written as "C:\Prog\WelleTec\" and a folder that already ends in "\" is left
				// unchanged.
				installFolder = installFolder + @"\";
			}
			// Writes the same InstallDir value as CreateServerComponentsCommon, so when both run
			// the later call's folder is the one that remains.
			Utility.WriteRegistryValue(BaseKey + @"\Install", "InstallDir", installFolder, trace);
		}

		/// <summary>
		/// These numbers are stored as the print driver's UseNetID value. CreateFaxCtrl_Silent maps
		/// its string argument onto them, and CreateFaxCtrl writes 2 (USE_NTAUTH) as a literal.
		/// </summary>
		private enum NETID
		{
			USE_SPECIFIED = 0,
			USE_NETLOGIN = 1,
			USE_NTAUTH = 2
		}
		/// <summary>
		/// Client Components
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="welleTecServerName"></param>
		/// <param name="trace"></param>
		public static void CreateClientComponentsCommon(string installFolder, string welleTecServerName, EzTrace trace)
		{
			// Base key values
			// type: 2-4
			//      2:	Fax Server	- Designed for the server should be the same version as the Fax Server build.
			//      3:	Client		- Pro Client and Server
			//      4:	ER			- WelleTec ER only
			//
			// major/minor radix: Hex
			// sp:  Integer
			//
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "Version",
				int.Parse(InstallVersionInfo.ThisVersion.Major.ToString(CultureInfo.InvariantCulture),
					NumberStyles.AllowHexSpecifier), trace);
			// The Version line above prints the major number in decimal and reparses that text as
			// hex, so major 9 is stored as 9 and major 10 as 0x10 (16). Minor is multiplied by 16,
			// so minor 3 becomes 48 (0x30), and a reader that formats both values in hex sees the
			// original digits.
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "MinorVersion", InstallVersionInfo.ThisVersion.Minor * 16, trace);
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "Service Pack", InstallVersionInfo.ThisVersion.Build, trace);
			// Hotfix is reset to 0 on every call, so any value left by an earlier install is
			// overwritten.
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "Hotfix", 0, trace);
		}

		/// <summary>
		/// Server Components
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="welleTecServerName"></param>
		/// <param name="trace"></param>
		public static void CreateServerComponentsCommon(string installFolder, string welleTecServerName, EzTrace trace)
		{
			// Registers the shared Control Panel host applet. RemoveServerComponentsCommon deletes
			// only this one value, and RemoveServer deletes the other applets.
			Utility.WriteRegistryValue(@"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\",	"RFControlPanelHost", Path.Combine(installFolder, @"Shared Files\RFControlPanelHost.cpl"), trace);

			// Base key values
			// type: 2-4
			//      2:	Fax Server	- Designed for the server should be the same version as the Fax Server build.
			//      3:	Client		- Pro Client and Server
			//      4:	ER			- WelleTec ER only
			//
			// major/minor radix: Hex
			// sp:  Integer
			//
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "Version",
				int.Parse(InstallVersionInfo.ThisVersion.Major.ToString(CultureInfo.InvariantCulture),
					NumberStyles.AllowHexSpecifier), trace);
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "MinorVersion", InstallVersionInfo.ThisVersion.Minor * 16, trace);
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "Service Pack", InstallVersionInfo.ThisVersion.Build, trace);
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "Hotfix", 0, trace);
			// Product Type is written as an empty string, so any earlier value is replaced rather
			// than left in place.
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "Product Type", "", trace);

			// Install key
			string installDir = installFolder;
			// The trailing backslash is added to a copy, so the Control Panel path above is built
			// from the original installFolder.
			if (installDir.EndsWith(@"\") == false)
			{
				installDir = installDir + @"\";
			}
			Utility.WriteRegistryValue(RegistryConfig.BaseKey + @"\Install", "InstallDir", installDir, trace);

			// RFServerName under \Install is also written by CreateDocTransport on a fresh
			// install, so whichever method runs last decides the stored name.
			Utility.WriteRegistryValue(RegistryConfig.BaseKey + @"\Install", "RFServerName", welleTecServerName, trace);
		}

		/// <summary>
		/// Server Components
		/// </summary>
		/// <param name="trace"></param>
		public static void RemoveServerComponentsCommon(EzTrace trace)
		{
			// Control Panel
			Utility.DeleteRegistryValue(@"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\", "RFControlPanelHost", trace);
		}

		/// <summary>
		/// Server Components
		/// </summary>
		/// <param name="sqlConnectionInfo"></param>
		/// <param name="trace"></param>
		public static void CreateServerConnectionStrings(SqlConnectionStringInfo sqlConnectionInfo, EzTrace trace)
		{
			// Both connection values come from the User-role connection string. This one is
			// converted to ODBC syntax for the database service, and the next line keeps the ADO
			// form.
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "ODBC SqlConnection",
				SqlConnectionStringInfo.ConvertToOdbc(sqlConnectionInfo.GetString(SqlConnectionStringRole.User),
					ProductInfo.Service.Database), trace);
			// The builder reparses the User-role string and turns on MultipleActiveResultSets, so
			// the ADO value always contains MARS=true even if the source string set it false.
			Utility.WriteRegistryValue(RegistryConfig.BaseKey, "ADO SqlConnection", new System.Data.SqlClient.SqlConnectionStringBuilder(sqlConnectionInfo.GetString(SqlConnectionStringRole.User)) { MultipleActiveResultSets = true }.ConnectionString, trace);
		}

		/// <summary>
		/// Write values common to a standard WelleTec server
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="serviceAccount">Credentials to be used for all services.</param>
		/// <param name="welleTecServerName"></param>
		/// <param name="serverGuid"></param>
		/// <param name="clusterGuid"></param>
		/// <param name="defaultLanguage"></param>
		/// <param name="isUpgrade"></param>
		/// <param name="trace"></param>
		public static void CreateServer(string installFolder, ServiceCredentials serviceAccount,
			string welleTecServerName, Guid serverGuid, Guid clusterGuid, string defaultLanguage, bool isUpgrade, EzTrace trace)
		{
			const string ControlPanelKeyPath = @"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\";

			// The "B" format writes the GUID inside braces with hyphens, for example
			// {00000000-0000-0000-0000-000000000000}; the same text is written again under the
			// per-server cluster key below.
			Utility.WriteRegistryValue(BaseKey + @"\FaxServer", "ServerGUID", serverGuid.ToString("B"), trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production", "Protocol", "0", trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production", "WelleTecServerName", welleTecServerName, trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production\INL", "Web Site", "SecureDocs", trace);
			Utility.WriteRegistryValue(BaseKey + @"\Cluster", "ClusterGUID", clusterGuid.ToString("B"), trace);
			// Each server gets its own subkey under \Cluster, named by welleTecServerName, which
			// holds that server's GUID alongside the shared ClusterGUID.
			Utility.WriteRegistryValue(BaseKey + @"\Cluster\" + welleTecServerName, "ServerGUID", serverGuid.ToString("B"), trace);

			// Classes
			Utility.WriteRegistryValue(BaseClassesKey + @"\Server", "", Path.Combine(installFolder, @"Bin\Faxserv.exe"), trace);
			// An empty value name writes the key's default value, so each Classes subkey's default
			// holds the full path to its executable.
			Utility.WriteRegistryValue(BaseClassesKey + @"\Database", "", Path.Combine(installFolder, @"Bin\FaxDB.exe"), trace);
			Utility.WriteRegistryValue(BaseClassesKey + @"\Server", "Path", Path.Combine(installFolder, @"Shared Files"), trace);
			Utility.WriteRegistryValue(BaseClassesKey + @"\Server", "Company", "AlraVia, Inc.", trace);
			Utility.WriteRegistryValue(BaseClassesKey + @"\Server", "Language", defaultLanguage, trace);

			// Control panel classsets
			Utility.WriteRegistryValue(ControlPanelKeyPath, "RFGate", Path.Combine(installFolder, @"Shared Files\GateLauncher.cpl"), trace);
			Utility.WriteRegistryValue(ControlPanelKeyPath, "RFServer", Path.Combine(installFolder, @"Shared Files\FaxsLauncher.cpl"), trace);
			Utility.WriteRegistryValue(ControlPanelKeyPath, "RFProd", Path.Combine(installFolder, @"Shared Files\RFProdLauncher.cpl"), trace);
			Utility.WriteRegistryValue(ControlPanelKeyPath, "RFSAP", Path.Combine(installFolder, @"Shared Files\SAPLauncher.cpl"), trace);

			// Registry hacking for OK to simulate the LPD pass through feature turned on
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\LPDSvc\Parameters\", "SimulatePassThrough", 1, trace);

			// Reconfigure logging to not overwrite the faxserv.log file at shutdown
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\WelleTec\", "AutoBackupLogFiles", 0, trace);
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\WelleTec\", "Retention", 0, trace);
			// 8388608 bytes is 8 × 1024 × 1024, which is the 8 MB noted on the line.
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\WelleTec\", "MaxSize", 8388608, trace);  /* 8 MB */
			// These two values are written under ControlSet001 directly rather than
			// CurrentControlSet, and both are set to 0.
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\ControlSet001\services\LanmanWorkstation\Parameters\", "DirectoryCacheLifetime", 0, trace);
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\ControlSet001\services\LanmanWorkstation\Parameters\", "FileNotFoundCacheLifetime", 0, trace);

			#region add recovery password settings
			// Service credentials are set only on a fresh install. On an upgrade this method
			// writes none, and instead deletes the listed Application-log source keys.
			if (!isUpgrade)
			{
				ProductInfo.SetServiceCredentials(string.Empty, ProductInfo.Service.Server, serviceAccount);
				ProductInfo.SetServiceCredentials(string.Empty, ProductInfo.Service.WorkerHost, serviceAccount);
				ProductInfo.SetServiceCredentials(string.Empty, ProductInfo.Service.Alerting, serviceAccount);
				ProductInfo.SetServiceCredentials(string.Empty, ProductInfo.Service.Archive, serviceAccount);
				ProductInfo.SetServiceCredentials(string.Empty, ProductInfo.Service.Sync, serviceAccount);
			}
			else
			{
				// On upgrade, event sources under the Application log are removed, because this
				// product's sources are registered under their own WelleTec log (see
				// CreateAlerting, CreateRPC and AddSNMPExtension).
				RegistryUtil.Delete(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\Application\CapaSync");
				RegistryUtil.Delete(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\Application\Lorvidex Product Licensing Utility");
				RegistryUtil.Delete(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\Application\Lorvidex Sync Module");
	            RegistryUtil.Delete(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\Application\RFWebAccess");
	            RegistryUtil.Delete(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\Application\WelleTec");
	            RegistryUtil.Delete(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\Application\WelleTec SNMP Agent");
				RegistryUtil.Delete(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\Application\WelleTec Sync Module");
			}
			#endregion

			// The SNMP agent is registered last, and AddSNMPExtension catches its own registration
			// errors, so a missing SNMP feature does not stop the server configuration.
			AddSNMPExtension(installFolder, trace);
		}

		/// <summary>
		/// Remove server module
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="trace"></param>
		public static void RemoveServer(string installFolder, EzTrace trace)
		{
			const string ControlPanelKeyPath = @"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\";

			Utility.DeleteRegistryValue(ControlPanelKeyPath, "RFGate", trace);
			Utility.DeleteRegistryValue(ControlPanelKeyPath, "RFProd", trace);
			Utility.DeleteRegistryValue(ControlPanelKeyPath, "RFSAP", trace);
			Utility.DeleteRegistryValue(ControlPanelKeyPath, "RFServer", trace);
			// Deletes a whole key, not just a value; the four Cpls values above are deleted one by
			// one because their parent key is shared with other applets.
			RegistryUtil.Delete(@"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Extended Properties\{305CA226-D286-468e-B848-2B2E8E697B74} 2");

			// Registry hacking for OK to simulate the LPD pass through feature turned on
			Utility.DeleteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\LPDSvc\Parameters\", "SimulatePassThrough", trace);

			// Removes only the ExtensionAgents entry that points at this product; the SNMPAgent
			// settings under BaseKey are left for RemoveAll.
			RemoveSNMPExtension(trace);
		}

		/// <summary>
		/// Get the SQL connection string from the registry in an existing install
		/// </summary>
		/// <param name="welleTecServerName"></param>
		/// <param name="trace"></param>
		/// <returns></returns>
		public static string ReadServerSqlConnectionString(string welleTecServerName, EzTrace trace)
		{
			// Stays null when the connection fails, so callers must treat null as "could not read
			// from the server" and not as an empty connection string.
			string result = null;
			try
			{
				// Proper way:
				// Log in to the remote WelleTec server and read the connection string from there instead of reading from our local HKLM.
				// This ensures that if an account restriction is turned on in the connection string, we don't grab the wrong one by accident.
				RfDbConnection dbConnection = new RfDbConnection(welleTecServerName, true);
				// The string comes from the connection object built for the named server, not from
				// the local HKLM values written by CreateServerConnectionStrings.
				result = dbConnection.ConnectionString;
			}
			catch (Exception ex)
			{
				// The failure is logged only at Verbose level and is not rethrown; the method
				// returns null instead.
				string message = loc.Get("CantReadSqlConnectionStringFromServer", "Unable to read SQL connection string from WelleTec server '{0}': {1}");
				message = string.Format(message, welleTecServerName, ex.Message);
				trace.Verbose(message, ex);
			}

            return result;
		}

		/// <summary>
		/// Create the alert module configuration
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="serviceAccount">Credentials to use for alerting service.</param>
		/// <param name="isUpgrade"></param>
		/// <param name="trace"></param>
		public static void CreateAlerting(string installFolder, ServiceCredentials serviceAccount, bool isUpgrade, EzTrace trace)
		{
			Utility.WriteRegistryValue(@"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\", "RFAlert", Path.Combine(installFolder, @"Shared Files\AlertLauncher.cpl"), trace);
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\WelleTec\WelleTec Alert Module\", "EventMessageFile", Path.Combine(installFolder, @"Bin\Messages.dll"), trace);
			// 7 is the event-log bit mask for error (1), warning (2) and information (4), so the
			// source can log all three types.
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\WelleTec\WelleTec Alert Module\", "TypesSupported", 0x00000007, trace);

			// As in CreateServer, the Alerting credentials are written only on a fresh install;
			// upgrades keep whatever is already configured.
			if (!isUpgrade)
			{
				ProductInfo.SetServiceCredentials(string.Empty, ProductInfo.Service.Alerting, serviceAccount);
			}
		}

		/// <summary>
		/// Create the JAVA config XML
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="serviceAccount">Credentials to use for alerting service.</param>
		/// <param name="isUpgrade"></param>
		/// <param name="trace"></param>
		public static void CreateJAVA_XML(string installFolder, ServiceCredentials serviceAccount, bool isUpgrade, EzTrace trace)
		{
			// XMLDirectory and XSL_Dir below point at the same Production\XML\xsl folder.
			Utility.WriteRegistryValue(BaseKey + @"\Production", "XMLDirectory", Path.Combine(installFolder, @"Production\XML\xsl"), trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production\XML", "Default_SUBMIT_XSL", "XML_FAX_SUBMIT.XSL", trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production\XML", "DTD_Dir", Path.Combine(installFolder, @"Production\XML\dtds"), trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production\XML", "ERR_Dir", Path.Combine(installFolder, @"Production\XML\err"), trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production\XML", "IN_Dir", Path.Combine(installFolder, @"Production\XML\in"), trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production\XML", "OUT_Dir", Path.Combine(installFolder, @"Production\XML\out"), trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production\XML", "SCHEMA_Dir", Path.Combine(installFolder, @"Production\XML\schemas"), trace);
			Utility.WriteRegistryValue(BaseKey + @"\Production\XML", "XSL_Dir", Path.Combine(installFolder, @"Production\XML\xsl"), trace);
		}

		/// <summary>
		/// Remove the alert module configuration
		/// </summary>
		/// <param name="trace"></param>
		public static void RemoveAlerting(EzTrace trace)
		{
			Utility.DeleteRegistryValue(@"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\", "RFAlert", trace);
		}

		/// <summary>
		/// Remove the EDC control panel entry
		/// </summary>
		/// <param name="trace"></param>
		public static void RemoveEDC(EzTrace trace)
		{
			const string ControlPanelKeyPath = @"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\";

			// Only the CAPA_EDC value under Cpls is deleted; the parent key and its other applet
			// values stay in place.
			Utility.DeleteRegistryValue(ControlPanelKeyPath, "CAPA_EDC", trace);
		}

		/// <summary>
		/// Create a work server configuration
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="serviceAccount">Credentials to use for work server.</param>
		/// <param name="isUpgrade"></param>
		/// <param name="trace"></param>
		/// <param name="existingVer"></param>
		public static void CreateWorkServer(string installFolder, ServiceCredentials serviceAccount, bool isUpgrade, Version existingVer, EzTrace trace)
		{
			const string ControlPanelKeyPath = @"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\";

			Utility.WriteRegistryValue(ControlPanelKeyPath, "RFWork", Path.Combine(installFolder, @"Shared Files\WorkLauncher.cpl"), trace);

			if (!isUpgrade)
			{
				Utility.WriteRegistryValue(BaseClassesKey + @"\Server", "Path", Path.Combine(installFolder, @"Shared Files"), trace);
				ProductInfo.SetServiceCredentials(string.Empty, ProductInfo.Service.Production, serviceAccount);
				Version Rf93 = new Version("9.3.0.0");
				if (existingVer == null || existingVer < Rf93)
				{
					ProductInfo.SetServiceCredentials(string.Empty, ProductInfo.Service.Remoting, serviceAccount);
				}
			}
		}

		/// <summary>
		/// Remove the work server configuration
		/// </summary>
		/// <param name="trace"></param>
		public static void RemoveWorkServer(EzTrace trace)
		{
			const string ControlPanelKeyPath = @"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\";
			Utility.DeleteRegistryValue(ControlPanelKeyPath, "RFWork", trace);
		}

		/// <summary>
		/// Create the doc transport configuration
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="doctransportServerGuid"></param>
		/// <param name="welleTecServerName"></param>
		/// <param name="dbConnectionString"></param>
		/// <param name="serviceAccount">Credentials to use for all services.</param>
		/// <param name="isUpgrade"></param>
		/// <param name="is64Bit"></param>
		/// <param name="is2008R2"></param>
		/// <param name="trace"></param>
		public static void CreateDocTransport(string installFolder, Guid doctransportServerGuid, string welleTecServerName,
			string dbConnectionString, ServiceCredentials serviceAccount, bool isUpgrade, bool is64Bit, bool is2008R2,
			EzTrace trace)
		{
			const string ControlPanelKeyPath = @"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\";

			Utility.WriteRegistryValue(ControlPanelKeyPath, "RFDocTrans", Path.Combine(installFolder, @"Shared Files\TransportsLauncher.cpl"), trace);
			// A fresh install writes the service account, server name, GUID, ODBC connection and
			// class paths. An upgrade writes none of those; it only carries over board-server
			// settings and deletes the Eicon key.
			if (!isUpgrade)
			{
				ProductInfo.SetServiceCredentials(string.Empty, ProductInfo.Service.DocTransport, serviceAccount);
				Utility.WriteRegistryValue(BaseKey + @"\Install", "RFServerName", welleTecServerName, trace);
				Utility.WriteRegistryValue(BaseKey + @"\DocTransport", "ServerGUID", doctransportServerGuid.ToString("B"), trace);
				// The caller's connection string is converted to ODBC syntax for the DocTransport
				// service before it is stored.
				Utility.WriteRegistryValue(BaseKey + @"\DocTransport", "SqlConnection", SqlConnectionStringInfo.ConvertToOdbc(dbConnectionString, ProductInfo.Service.DocTransport), trace);
				Utility.WriteRegistryValue(BaseClassesKey + @"\Board", "", Path.Combine(installFolder, @"RFBoard\BOARDSRV.EXE"), trace);
				Utility.WriteRegistryValue(BaseClassesKey + @"\DocTransport", "", Path.Combine(installFolder, @"DocTransport\DocTransport.exe"), trace);
			}
			else
			{
				// remove remote board from DocTransport
				if (is64Bit && is2008R2)
				{
					// On 64-bit 2008 R2 the BoardServers value is read as one string from the
					// Wow6432Node path through the 64-bit helper; the other branch reads it as a
					// string array from the plain path.
					string strBoardServers = RegUtilx64.GetValue_x64(@"SOFTWARE\Wow6432Node\WelleTec\FaxServer", "BoardServers", "");
					if (!string.IsNullOrEmpty(strBoardServers))
					{
						// The split is capped at three parts, so "A,B,C,D" gives ["A","B","C,D"].
						// The second and third parts become RemoteImage and RemoteBFT, and any
						// extra commas stay inside RemoteBFT.
						string[] words = strBoardServers.Split(new char[] { ',' }, 3);
						// Don't use the referencing version since we want to create the key as the service user.
						RegistryUtil.SetValue(RegistryConfig.BaseKey + @"\DocTransport", "RemoteImage", words[1]);
						RegistryUtil.SetValue(RegistryConfig.BaseKey + @"\DocTransport", "RemoteBFT", words[2]);
					}

					//Delete Eicon key so DocTransport monitoring of it is reverted back to default (True)
					RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport\Transports\Eicon");
				}
				else
				{

					string[] arrValues = new string[1];
					// The one-element empty array is the default that is returned when
					// BoardServers is missing, so result[0] can be read without a null check.
					string[] result = (string[])RegistryUtil.GetValue(@"\HKLM\SOFTWARE\WelleTec\FaxServer", "BoardServers", arrValues, typeof(string[]));
					// The first string of the multi-string value holds the comma-separated entry;
					// an empty or missing value skips the Remote* writes but still deletes the
					// Eicon key.
					if (!string.IsNullOrEmpty(result[0]))
					{
						string[] words = result[0].Split(new char[] { ',' }, 3);
						// Don't use the referencing version since we want to create the key as the service user.
						RegistryUtil.SetValue(RegistryConfig.BaseKey + @"\DocTransport", "RemoteImage", words[1]);
						RegistryUtil.SetValue(RegistryConfig.BaseKey + @"\DocTransport", "RemoteBFT", words[2]);
					}

					//Delete Eicon key so DocTransport monitoring of it is reverted back to default (True)
					RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport\Transports\Eicon");
				}
			}
		}

		/// <summary>
		/// Remove the doc transport configuration
		/// </summary>
		/// <param name="trace"></param>
		public static void RemoveDocTransport(EzTrace trace)
		{
			const string ControlPanelKeyPath = @"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\";

			Utility.DeleteRegistryValue(ControlPanelKeyPath, "RFDocTrans", trace);
			// Deletes the whole DocTransport subtree, including the ServerGUID, SqlConnection and
			// Remote* values written by CreateDocTransport.
			RegistryUtil.Delete(@"\HKLM\Software\WelleTec\DocTransport");
		}

		/// <summary>
		/// Create the RPC server module event log configuration
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="trace"></param>
		public static void CreateRPC(string installFolder, EzTrace trace)
		{
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\WelleTec\WelleTec RPC Server Module\", "EventMessageFile", Path.Combine(installFolder, @"Bin\Messages.dll"), trace);
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\WelleTec\WelleTec RPC Server Module\", "TypesSupported", 0x00000007, trace);

		}

		/// <summary>
		/// Create the EFM server configuration.
		/// </summary>
		/// <param name="serverName">WelleTec server name</param>
		/// <param name="trace"></param>
		public static void CreateEFM(string serverName, EzTrace trace)
		{
			// Unlike RegisterServerWithEFM, no check is made here; a null or empty name adds no
			// entry, but NumOpenServers is still rewritten.
			UpdateEFMServers(serverName, trace);
		}

		/// <summary>
		/// Register the EFM server in the EFM configuration.
		/// </summary>
		/// <param name="serverName">WelleTec server name</param>
		/// <param name="trace"></param>
		public static void RegisterServerWithEFM(string serverName, EzTrace trace)
		{
			if (string.IsNullOrEmpty(serverName))
			{
				// An empty name is rejected here because UpdateEFMServers would otherwise skip the
				// add silently and only rewrite the count.
				throw new ArgumentException("Server name must be specified.", "serverName");
			}

			UpdateEFMServers(serverName, trace);
		}

		/// <summary>
		/// Add the server to the list of EFM servers if it is not there yet.
		/// </summary>
		/// <param name="serverName"></param>
		/// <param name="trace"></param>
		private static void UpdateEFMServers(string serverName, EzTrace trace)
		{
			int numServers;
			// A missing value reads as "0", and text that is not a number makes TryParse leave
			// numServers at 0, so the list is then treated as empty.
			int.TryParse(Utility.ReadRegistryValue(BaseClientKey + @"\FAW32", "NumOpenServers", "0", trace), out numServers);

			// Check if server is already in list
			if (!string.IsNullOrEmpty(serverName))
			{
				List<string> serverNames = new List<string>();
				for (int server = 0; server < numServers; server++)
				{
					string key = "OpenServer" + server;
					string val = Utility.ReadRegistryValue(BaseClientKey + @"\FAW32", key, string.Empty, trace);
					if (val != string.Empty)
					{
						// Each OpenServerN value starts with the server name and ends at the first
						// comma; pos must be at least 1, so entries with no comma or with an empty
						// name are not collected.
						int pos = val.IndexOf(',');
						if (pos >= 1)
						{
							string regName = val.Substring(0, pos);
							serverNames.Add(regName.ToUpperInvariant());
						}
					}
				}

				// Names are compared after ToUpperInvariant, so "faxsrv" matches an existing
				// "FAXSRV,4,1" and no duplicate entry is added.
				if (!serverNames.Contains(serverName.ToUpperInvariant()))
				{
					// Add it!
					string key = "OpenServer" + numServers;
					// The new entry takes the next index. For example, with NumOpenServers 2 and
					// OpenServer0 and OpenServer1 present, "FAXC" is written as OpenServer2 =
					// "FAXC,4,1" and the count becomes 3.
					string val = string.Format("{0},4,1", serverName);
					Utility.WriteRegistryValue(BaseClientKey + @"\FAW32", key, val, trace);
					// Increment server count (assuming it was properly added!)
					numServers++;
				}
			}

			// The count is written back as text, and this happens even when nothing was added.
			Utility.WriteRegistryValue(BaseClientKey + @"\FAW32", "NumOpenServers", numServers.ToString(CultureInfo.InvariantCulture), trace);
		}

		/// <summary>
		/// Configure the Outlook extension to use the given server
		/// </summary>
		/// <param name="welleTecServerName"></param>
		/// <param name="onServer"></param>
		/// <param name="trace"></param>
		public static void ConfigureOutlookClient(string welleTecServerName, bool onServer, EzTrace trace)
		{
			Utility.WriteRegistryValue(BaseClientKey + @"\OutlookExtension", "Server0Name", welleTecServerName, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\OutlookExtension", "Server0Protocol", @"TCP/IP", trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\OutlookExtension", "ServerName", welleTecServerName, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\OutlookExtension", "ServerProtocol", @"TCP/IP", trace);
		}

		/// <summary>
		/// Register or unregister the Outlook add-in
		/// </summary>
		/// <param name="install"></param>
		/// <param name="installFolder"></param>
		/// <param name="trace"></param>
		public static void ConfigureAdvancedOutlookClient(bool install, string installFolder, EzTrace trace)
		{
			// Both directions try the per-user click-to-run path first and fall back to the
			// machine-wide HKLM path.
			if (install)
			{
				RegisterVsto(installFolder, trace);
			}
			else
			{
				UnRegisterVSTO(installFolder, trace);
			}
		}

		private static bool IsOffice365ProPlusInstalled(EzTrace trace)
		{

			// HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\15.0\ClickToRun
			//  Version = 15.0.3509.1002
			//
			// Software\Microsoft\Windows\CurrentVersion\Uninstall\O365ProPlusRetail - Office 2013 Pro Plus - en-us - 15.0.3509.1002
			// Software\Microsoft\Windows\CurrentVersion\Uninstall\O365ProPlusRetail - Office 2013 Pro Plus - ja-jp - 15.0.3509.1002

			bool bRetVal = false;
			try
			{
				// Checks the 64-bit view of HKLM for Office 14.0 and 15.0 ClickToRun keys and
				// stops at the first one with a non-empty InstallPath.
				RegistryKey ver32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				for (int ver = 14; ver <= 15; ver++)
				{
					string sKey = string.Format(@"SOFTWARE\Microsoft\Office\{0}.0\ClickToRun", ver);
					RegistryKey k = ver32.OpenSubKey(sKey);
					if (k != null)
					{
						// InstallPath is converted to a string and compared with empty; any
						// exception in the loop ends the check with false through the catch below.
						string instLocation = k.GetValue("InstallPath").ToString();
						if (instLocation != string.Empty)
						{
							trace.Info(string.Format("{0}/InstallPath is {1}", sKey, instLocation));
							bRetVal = true;
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, so this method never throws and reports "not
				// installed" on failure.
				trace.Error(string.Format("IsOffice365ProPlusInstalled error: '{0}'", ex.Message));
			}
			return bRetVal;
		}

		private static bool RegisterVsto365ProPlus(string installFolder, EzTrace trace)
		{
			// Returning false here makes RegisterVsto continue with the machine-wide HKLM
			// registration.
			if (!IsOffice365ProPlusInstalled(trace))
			{
				return false;
			}

			trace.Info(string.Format("RegisterVSTO365ProPlus"));
			bool bRetVal = false;

			try
			{
				// 64bit check
				bool b64bit = Environment.Is64BitOperatingSystem;
				trace.Info(string.Format("OS Bitness is: '{0}'", b64bit ? "64" : "32"));
				string OfficeBitness;
				// On a 64-bit OS the Outlook 14.0 Bitness is read first and then 15.0, which
				// defaults to "x64" when absent; on a 32-bit OS "x86" is assumed without reading
				// anything.
				if (b64bit)
				{
					// Check Outlook 2010 (64bit)
					OfficeBitness = RegUtilx64.GetValue_x64(@"SOFTWARE\Wow6432Node\Microsoft\Office\14.0\Outlook", "Bitness", "");
					trace.Info(string.Format("Outlook Bitness is: '{0}'", OfficeBitness));
					if (OfficeBitness == "")
					{
						// Check Outlook 2013 (64bit)
						OfficeBitness = RegUtilx64.GetValue_x64(@"SOFTWARE\Wow6432Node\Microsoft\Office\15.0\Outlook", "Bitness", "x64");
					}
				}
				else
				{
					// Check Outlook 2010 (32bit)
					OfficeBitness = "x86";
				}
				trace.Info(string.Format("Outlook Bitness (2) is: '{0}'", OfficeBitness));

				// "x86" writes through Registry.SetValue, which creates missing keys; any other
				// bitness writes the same add-in values through the 64-bit view of HKCU.
				if (OfficeBitness == "x86")
				{
					// 32bit windows || 32bit office

					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\Addins\Outlook2010AddIn", @"Description", @"Enables users to send Outlook messages as faxes by using the AlraVia WelleTec server.");
					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\Addins\Outlook2010AddIn", @"FriendlyName", @"AlraVia WelleTec Outlook Add-In");
					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\Addins\Outlook2010AddIn", @"LoadBehavior", 3);
					string val = string.Format(@"file:///{0}/Client/OutlookAddIn/Outlook2010AddIn.vsto|vstolocal", installFolder);
					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\Addins\Outlook2010AddIn", @"Manifest", val);

					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"Outlook2010AddIn.FaxAddressingRegion", "=Outlook2010AddIn");
					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"RFOutlookAddIn2010.AdvancedFaxingOptions", " =Outlook2010AddIn");
					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"RFOutlookAddIn2010.FaxFormRegion", "=RFOutlookAddIn2010");
					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"WelleTecOutlookAddIn.AdvancedFaxingOptions", "=WelleTecOutlookAddIn");
					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"WelleTecOutlookAddIn.QuickFaxEntry", "=WelleTecOutlookAddIn");

					Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp", @"Outlook2010AddIn.SmtpAddressingRegion", "=Outlook2010AddIn");
					bRetVal = true;
				}
				else
				{
					// HKCU\SOFTWARE\Microsoft\Office\Outlook\Addins\Outlook2010AddIn
					//	Description (REG_SZ) = Enables users to send Outlook messages as faxes by using the AlraVia WelleTec server.
					//	FriendlyName (REG_SZ) = AlraVia WelleTec Outlook Add-In
					//	LoadBehavior (REG_DWORD) = 0x00000003
					//	Manifest (REG_SZ) = file:///<install folder>/Client/OutlookAddIn/Outlook2010AddIn.vsto|vstolocal
					// HKCU\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv
					//	Outlook2010AddIn.FaxAddressingRegion (REG_SZ) = =Outlook2010AddIn
					//	RFOutlookAddIn2010.AdvancedFaxingOptions (REG_SZ) =  =Outlook2010AddIn
					//	RFOutlookAddIn2010.FaxFormRegion (REG_SZ) = =RFOutlookAddIn2010
					// HKCU\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp
					//	Outlook2010AddIn.SmtpAddressingRegion (REG_SZ) = =Outlook2010AddIn

					// Outlook 2010 Add-in BITNESS=32

					RegistryKey hkcu32 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);

					/* HKCU\SOFTWARE\Microsoft\Office\Outlook\Addins\Outlook2010AddIn */
					hkcu32.CreateSubKey(@"SOFTWARE\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn");
					// The key is created first and then opened writable, because SetValue needs a
					// writable handle and OpenSubKey returns null for a key that does not exist.
					RegistryKey AddInsOutlook2010AddIn = hkcu32.OpenSubKey(@"SOFTWARE\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn", true);
					AddInsOutlook2010AddIn.SetValue(@"Description", @"Enables users to send Outlook messages as faxes by using the AlraVia WelleTec server.");
					AddInsOutlook2010AddIn.SetValue(@"FriendlyName", @"AlraVia WelleTec Outlook Add-In");
					AddInsOutlook2010AddIn.SetValue(@"LoadBehavior", 3);
					string val = string.Format(@"file:///{0}/Client/OutlookAddIn/Outlook2010AddIn.vsto|vstolocal", installFolder);
					AddInsOutlook2010AddIn.SetValue(@"Manifest", val);
					AddInsOutlook2010AddIn.Close();
					hkcu32.Close();

					/* HKCU\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv */
					RegistryKey hkcu64 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64);
					// This branch writes only three of the five Adv values the x86 branch writes;
					// the two WelleTecOutlookAddIn values are not set here.
					hkcu64.CreateSubKey(@"Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv");
					// Each subkey is opened from its own base key, and every handle is closed
					// before the next one is opened.
					RegistryKey outlookFormRegions = hkcu64.OpenSubKey(@"Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", true);

					outlookFormRegions.SetValue(@"Outlook2010AddIn.FaxAddressingRegion", @"=Outlook2010AddIn");
					outlookFormRegions.SetValue(@"RFOutlookAddIn2010.AdvancedFaxingOptions", @" =Outlook2010AddIn");
					outlookFormRegions.SetValue(@"RFOutlookAddIn2010.FaxFormRegion", @"=RFOutlookAddIn2010");

					outlookFormRegions.Close();
					hkcu64.Close();

					/* HKCU\SOFTWARE\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp */
					RegistryKey hkcu66 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64);
					hkcu66.CreateSubKey(@"Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp");
					RegistryKey outlookFormRegionsSmtp = hkcu66.OpenSubKey(@"Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp", true);

					outlookFormRegionsSmtp.SetValue(@"Outlook2010AddIn.SmtpAddressingRegion", @"=Outlook2010AddIn");

					outlookFormRegionsSmtp.Close();
					hkcu66.Close();
					// True is set only after all three keys are written; an exception in any of
					// them leaves it false, so RegisterVsto then also attempts the HKLM
					// registration.
					bRetVal = true;
				}

			}
			catch (Exception ex)
			{
				// The error is logged but not rethrown, so a failed per-user registration falls
				// back to the HKLM path instead of stopping the install.
				trace.Error(string.Format("RegistryVSTO365ProPlus error: '{0}'", ex.Message));
			}
			return (bRetVal);
		}

		/// <summary>
		/// Register the Outlook advanced client
		/// </summary>
		/// <param name="trace"></param>
		/// <param name="installFolder"></param>
		public static void RegisterVsto(string installFolder, EzTrace trace)
		{
			// When the per-user registration succeeds, nothing is written under HKLM.
			if (RegisterVsto365ProPlus(installFolder, trace))
			{
				return;	// registered office 365
			}

			trace.Info(string.Format("RegisterVSTO"));
			try
			{

				// Reads Bitness from the non-Wow6432Node Office paths; when 14.0 has none, 15.0 is
				// read with a default of "x64", so a machine with neither value is treated as
				// 64-bit.
				string officeBitness = RegUtilx64.GetValue_x64(@"SOFTWARE\Microsoft\Office\14.0\Outlook", "Bitness", "");
				trace.Info(string.Format("Outlook Bitness is: '{0}'", officeBitness));

				if (officeBitness == "")
				{
					officeBitness = RegUtilx64.GetValue_x64(@"SOFTWARE\Microsoft\Office\15.0\Outlook", "Bitness", "x64");
				}

				trace.Info(string.Format("Outlook Bitness is: '{0}'", officeBitness));

				// "x86" writes through Registry.SetValue under HKLM; otherwise the same values go
				// through RegUtilx64 handles, which are created, written and closed one key at a
				// time.
				if (officeBitness == "x86")
				{
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn", @"Description", @"Enables users to send Outlook messages as faxes by using the AlraVia WelleTec server.");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn", @"FriendlyName", @"AlraVia WelleTec Outlook Add-In");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn", @"LoadBehavior", 3);
					string val = string.Format(@"file:///{0}/Client/OutlookAddIn/Outlook2010AddIn.vsto|vstolocal", installFolder);
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn", @"Manifest", val);

					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"Outlook2010AddIn.FaxAddressingRegion", "=Outlook2010AddIn");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"RFOutlookAddIn2010.AdvancedFaxingOptions", " =Outlook2010AddIn");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"RFOutlookAddIn2010.FaxFormRegion", "=RFOutlookAddIn2010");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"WelleTecOutlookAddIn.AdvancedFaxingOptions", "=WelleTecOutlookAddIn");
					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv", @"WelleTecOutlookAddIn.QuickFaxEntry", "=WelleTecOutlookAddIn");

					Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp", @"Outlook2010AddIn.SmtpAddressingRegion", "=Outlook2010AddIn");
				}
				else
				{
					// Outlook 2010 Add-in BITNESS=32
					// Same values as above, written to the 64-bit view of HKLM.

					UIntPtr hkcu32 = RegUtilx64.CreateKeyLocalMachineX64(@"Software\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn");
					RegUtilx64.SetValue_String_X64(hkcu32, @"Description", @"Enables users to send Outlook messages as faxes by using the AlraVia WelleTec server.");
					RegUtilx64.SetValue_String_X64(hkcu32, @"FriendlyName", @"AlraVia WelleTec Outlook Add-In");
					RegUtilx64.SetValue_DWORD_X64(hkcu32, @"LoadBehavior", 3);
					string val = string.Format(@"file:///{0}/Client/OutlookAddIn/Outlook2010AddIn.vsto|vstolocal", installFolder);
					RegUtilx64.SetValue_String_X64(hkcu32, @"Manifest", val);
					RegUtilx64.SetValue_Close_X64(hkcu32);

					// This key gets three form-region values, while the x86 branch writes five;
					// the two WelleTecOutlookAddIn values are not written in this branch.
					UIntPtr hkcu64 = RegUtilx64.CreateKeyLocalMachineX64(@"Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv");
					RegUtilx64.SetValue_String_X64(hkcu64, @"Outlook2010AddIn.FaxAddressingRegion", @"=Outlook2010AddIn");
					RegUtilx64.SetValue_String_X64(hkcu64, @"RFOutlookAddIn2010.AdvancedFaxingOptions", @" =Outlook2010AddIn");
					RegUtilx64.SetValue_String_X64(hkcu64, @"RFOutlookAddIn2010.FaxFormRegion", @"=RFOutlookAddIn2010");
					RegUtilx64.SetValue_Close_X64(hkcu64);

					UIntPtr hkcu66 = RegUtilx64.CreateKeyLocalMachineX64(@"Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp");
					RegUtilx64.SetValue_String_X64(hkcu66, @"Outlook2010AddIn.SmtpAddressingRegion", @"=Outlook2010AddIn");
					RegUtilx64.SetValue_Close_X64(hkcu66);
				}
			}
			catch (Exception ex)
			{
				// Failures are logged only, so the caller cannot tell whether the add-in was
				// registered.
				trace.Error(string.Format("RegistryVSTO error: '{0}'", ex.Message));
			}
		}

		private static bool UnRegisterVSTO365ProPlus(string installFolder, EzTrace trace)
		{
			// Returning false sends UnRegisterVSTO on to the HKLM cleanup as well.
			if (!IsOffice365ProPlusInstalled(trace))
			{
				return false;
			}
			trace.Info(string.Format("UnRegisterVSTO365ProPlus"));
			bool bRetVal = false;

			bool b64bit = Environment.Is64BitOperatingSystem;
			trace.Info(string.Format("OS Bitness is: '{0}'", b64bit ? "64" : "32"));

			try
			{
				// 64bit check
				string OfficeBitness;
				// Bitness is detected in the same way as in RegisterVsto365ProPlus, so removal
				// targets the same view that registration wrote to.
				if (b64bit)
				{
					// Check Outlook 2010 (64bit)
					OfficeBitness = RegUtilx64.GetValue_x64(@"SOFTWARE\Wow6432Node\Microsoft\Office\14.0\Outlook", "Bitness", "");
					trace.Info(string.Format("Outlook Bitness is: '{0}'", OfficeBitness));
					if (OfficeBitness == "")
					{
						// Check Outlook 2013 (64bit)
						OfficeBitness = RegUtilx64.GetValue_x64(@"SOFTWARE\Wow6432Node\Microsoft\Office\15.0\Outlook", "Bitness", "x64");
					}
				}
				else
				{
					// Check Outlook 2010 (32bit)
					OfficeBitness = "x86";
				}

				trace.Info(string.Format("Outlook Bitness (2) is: '{0}'", OfficeBitness));

				// RegistryUtil.Delete removes whole key trees under HKCU in the x86 case.
				if (OfficeBitness == "x86")
				{
					// 32bit windows || 32bit office
					RegistryUtil.Delete(@"\HKCU\Software\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn");
					RegistryUtil.Delete(@"\HKCU\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv");
					RegistryUtil.Delete(@"\HKCU\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp");
				}
				else
				{
					// 64bit Windows || 32bit Office
					// Outlook 2010 Add-in BITNESS=32

					RegistryKey hkcu32 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64);
					// The parent is created if missing so that OpenSubKey cannot return null; the
					// actual removal is DeleteSubKey below.
					hkcu32.CreateSubKey(@"SOFTWARE\Microsoft\Office\Outlook\AddIns");
					RegistryKey AddIns = hkcu32.OpenSubKey(@"SOFTWARE\Microsoft\Office\Outlook\AddIns", true);
					// DeleteSubKey throws if the subkey does not exist or has subkeys of its own.
					// Either case jumps to the catch, skips the FormRegions deletes and returns
					// false.
					AddIns.DeleteSubKey("Outlook2010AddIn");
					AddIns.Close();
					hkcu32.Close();

					RegistryKey hkcu64 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64);
					hkcu64.CreateSubKey(@"Software\Microsoft\Office\Outlook\FormRegions");
					RegistryKey outlookFormRegions = hkcu64.OpenSubKey(@"Software\Microsoft\Office\Outlook\FormRegions", true);
					// If the Adv key is missing, the exception also stops the Smtp delete on the
					// next line.
					outlookFormRegions.DeleteSubKey("IPM.Note.WelleTec.Adv");
					outlookFormRegions.DeleteSubKey("IPM.Note.WelleTec.Smtp");
					outlookFormRegions.Close();
					hkcu64.Close();
				}
				bRetVal = true;
			}
			catch (Exception ex)
			{
				// Failures are logged at Info level, not Error, and the false result lets
				// UnRegisterVSTO try the HKLM cleanup.
				trace.Info(string.Format("UnRegisterVSTO365ProPlus error: '{0}'", ex.Message));
			}
		    return (bRetVal);
		}

		/// <summary>
		/// Unregister the Outlook advanced client
		/// </summary>
		/// <param name="installFolder"></param>
		/// <param name="trace"></param>
		public static void UnRegisterVSTO(string installFolder, EzTrace trace)
		{
			// A successful per-user removal skips the HKLM cleanup; a failed one falls through to
			// it.
			if (UnRegisterVSTO365ProPlus(installFolder, trace))
			{
				return;	// already did office 365 check
			}

			trace.Info(string.Format("UnRegistryVSTO"));
			try
			{
				// Uses the same bitness lookup as RegisterVsto, including the "x64" default, so it
				// removes from the view that registration wrote to.
				string officeBitness = RegUtilx64.GetValue_x64(@"SOFTWARE\Microsoft\Office\14.0\Outlook", "Bitness", "");
				if (officeBitness == "")
				{
					officeBitness = RegUtilx64.GetValue_x64(@"SOFTWARE\Microsoft\Office\15.0\Outlook", "Bitness", "x64");
				}

				trace.Info(string.Format("Outlook Bitness is: '{0}'", officeBitness));

				if (officeBitness == "x86")
				{
					RegistryUtil.Delete(@"\HKLM\Software\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn");
					RegistryUtil.Delete(@"\HKLM\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv");
					RegistryUtil.Delete(@"\HKLM\Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp");
				}
				else
				{
					// The 64-bit helper deletes these keys through the 64-bit registry view,
					// matching where RegUtilx64.CreateKeyLocalMachineX64 created them.
					RegUtilx64.Delete64bitRegKey(@"Software\Microsoft\Office\Outlook\AddIns\Outlook2010AddIn");
					RegUtilx64.Delete64bitRegKey(@"Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Adv");
					RegUtilx64.Delete64bitRegKey(@"Software\Microsoft\Office\Outlook\FormRegions\IPM.Note.WelleTec.Smtp");
				}
			}
			catch (Exception ex)
			{
				trace.Info(string.Format("UnRegistryVSTO error: '{0}'", ex.Message));
			}
		}

		/// <summary>
		/// Creates the fax utility registry entries.
		/// </summary>
		/// <param name="welleTecServerName"></param>
		/// <param name="onServer"></param>
		/// <param name="trace"></param>
		public static void CreateFaxUtil(string welleTecServerName, bool onServer, EzTrace trace)
		{
			// These values go only to the machine-wide client key; nothing is written under the
			// HKCU client key.
			Utility.WriteRegistryValue(BaseClientKey + @"\FUW32", "EnableScanner", 1, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\FUW32", "Server0Name", welleTecServerName, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\FUW32", "Server0Protocol", @"TCP/IP", trace);
		}

		/// <summary>
		/// Creates the FaxCtrl registry entries for a silent install.
		/// </summary>
		/// <param name="welleTecServerName"></param>
		/// <param name="installFolder"></param>
		/// <param name="useNetId"></param>
		/// <param name="specifiedUser"></param>
		/// <param name="trace"></param>
		public static void CreateFaxCtrl_Silent(string welleTecServerName, string installFolder, string useNetId, string specifiedUser, EzTrace trace)
		{
			int nId;
			// A null or empty useNetId means USE_NTAUTH.
			if (!string.IsNullOrEmpty(useNetId))
			{
				// A non-numeric string makes TryParse set nId to 0, which is USE_SPECIFIED; for
				// example "abc" gives 0, while "1" gives USE_NETLOGIN.
				int.TryParse(useNetId, out nId);
			}
			else
			{
				nId = (int)NETID.USE_NTAUTH;
			}

			// Any number outside 0–2 is turned into USE_NTAUTH, so "7" or "-1" is stored as 2.
			switch (nId)
			{
				case (int)NETID.USE_SPECIFIED:
				case (int)NETID.USE_NTAUTH:
				case (int)NETID.USE_NETLOGIN:
					break;
				default:
					nId = (int)NETID.USE_NTAUTH;
					break;

			}

			// UserName is written only for USE_SPECIFIED with a non-empty user; otherwise any
			// existing UserName is left as it is.
			if (nId == (int)NETID.USE_SPECIFIED && !string.IsNullOrEmpty(specifiedUser))
			{
				Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "UserName", specifiedUser, trace);
			}

			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "Name", welleTecServerName, trace);
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "Protocol", @"TCP/IP", trace);
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "ProtocolSecure", 0, trace);
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "ReloadUser", 1, trace);
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "UseAllQueues", 0, trace);
			// The same six print-driver values are written to the current-user key here and to the
			// machine-wide key below.
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "UseNetID", nId, trace);

			// The HKLM copy repeats the HKCU values, including the same UseNetID.
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "Name", welleTecServerName, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "Protocol", @"TCP/IP", trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "ProtocolSecure", 0, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "ReloadUser", 1, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "UseAllQueues", 0, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "UseNetID", nId, trace);

			// FaxCtrlCmd and the Run entry both point at the same faxctrl.exe; the Run entry makes
			// Windows start it at every user logon.
			Utility.WriteRegistryValue(BaseClientKey, "FaxCtrlCmd", Path.Combine(installFolder, @"Client\faxctrl.exe"), trace);

			Utility.WriteRegistryValue(@"\HKLM\Software\Microsoft\Windows\CurrentVersion\Run", "WelleTec Print-to-Fax Driver", Path.Combine(installFolder, @"Client\faxctrl.exe"), trace);
		}

		/// <summary>
		/// Creates the FaxCtrl registry entries.
		/// </summary>
		/// <param name="welleTecServerName"></param>
		/// <param name="installFolder"></param>
		/// <param name="trace"></param>
		public static void CreateFaxCtrl(string welleTecServerName, string installFolder, EzTrace trace)
		{
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "Name", welleTecServerName, trace);
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "Protocol", @"TCP/IP", trace);
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "ProtocolSecure", 0, trace);
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "ReloadUser", 1, trace);
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "UseAllQueues", 0, trace);
			// The literal 2 is NETID.USE_NTAUTH, the same value the silent variant falls back to.
			Utility.WriteRegistryValue(BaseClientKeyCu + @"\PrintDriver", "UseNetID", 2, trace);

			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "Name", welleTecServerName, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "Protocol", @"TCP/IP", trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "ProtocolSecure", 0, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "ReloadUser", 1, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "UseAllQueues", 0, trace);
			Utility.WriteRegistryValue(BaseClientKey + @"\PrintDriver", "UseNetID", 2, trace);

			Utility.WriteRegistryValue(BaseClientKey, "FaxCtrlCmd", Path.Combine(installFolder, @"Client\faxctrl.exe"), trace);

			Utility.WriteRegistryValue(@"\HKLM\Software\Microsoft\Windows\CurrentVersion\Run", "WelleTec Print-to-Fax Driver", Path.Combine(installFolder, @"Client\faxctrl.exe"), trace);
		}

		/// <summary>
		/// Removes the FaxCtrl registry entries.
		/// </summary>
		/// <param name="trace"></param>
		public static void RemoveFaxCtrl(EzTrace trace)
		{
			// Deletes the RFClient applet value and the Run entry, then removes the current user's
			// PrintDriver key as a whole.
			Utility.DeleteRegistryValue(@"\HKLM\Software\Microsoft\Windows\CurrentVersion\Control Panel\Cpls\", "RFClient", trace);
			Utility.DeleteRegistryValue(@"\HKLM\Software\Microsoft\Windows\CurrentVersion\Run", "WelleTec Print-to-Fax Driver", trace);
			RegistryUtil.Delete(@"\HKCU\Software\WelleTec Client\PrintDriver");
		}

		private static void RemoveSNMPExtension(EzTrace trace)
		{
			// This builds the same string that AddSNMPExtension writes as the agent's value; only
			// values equal to it are removed.
			string snmpKeyPath = BaseKeyMin + @"\SNMPAgent\CurrentVersion";
			string snmpExtensionAgentsKey = @"\HKLM\SYSTEM\CurrentControlSet\Services\SNMP\Parameters\ExtensionAgents";	//Windows Server

			trace.Info("Removing SNMP registry key");
			// Only the Services ExtensionAgents key is searched; every value name whose data
			// matches is deleted.
			DeleteSNMPExtensionName(snmpExtensionAgentsKey, snmpKeyPath, trace);
		}

		private static void AddSNMPExtension(string installFolder, EzTrace trace)
		{
			// The DLL path is stored both as the agent's Pathname and as the event source's
			// message file.
			string snmpKeyPath = Path.Combine(installFolder, @"SNMP\RFSNMP.dll");
			string snmpKeyPathNet = @"Software\WelleTec\SNMPAgent\CurrentVersion";

			// These SNMPAgent settings and the event source are written before the try block, so
			// an error here is not caught by it.
			Utility.WriteRegistryValue(BaseKey + @"\SNMPAgent\CurrentVersion", "EnableCriticalTrap", 1, trace);
			Utility.WriteRegistryValue(BaseKey + @"\SNMPAgent\CurrentVersion", "EnableErrorTrap", 1, trace);
			Utility.WriteRegistryValue(BaseKey + @"\SNMPAgent\CurrentVersion", "EnableInformationTrap", 1, trace);
			Utility.WriteRegistryValue(BaseKey + @"\SNMPAgent\CurrentVersion", "EnableWarningTrap", 1, trace);
			Utility.WriteRegistryValue(BaseKey + @"\SNMPAgent\CurrentVersion", "Pathname", snmpKeyPath, trace);

			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\WelleTec\WelleTec SNMP Agent\", "EventMessageFile", snmpKeyPath, trace);
			Utility.WriteRegistryValue(@"\HKLM\SYSTEM\CurrentControlSet\Services\EventLog\WelleTec\WelleTec SNMP Agent\", "TypesSupported", 0x00000007, trace);

			// Now add the SNMP registry values.
			try
			{
				string snmpExtensionAgentsKey = @"\HKLM\SYSTEM\CurrentControlSet\Services\SNMP\Parameters\ExtensionAgents";	//Windows Server
				string snmpControlExtensionAgentsKey = @"\HKLM\SYSTEM\CurrentControlSet\Control\SNMP\Parameters\ExtensionAgents";

				// The agent is registered under a numbered name when the Services key exists;
				// otherwise the Control key only decides whether to register at all.
				if (RegistryUtil.Exists(snmpExtensionAgentsKey))
				{
					// Reuses the name of an entry that already holds our value, so repeated
					// installs do not add duplicate agent entries.
					string agentName = GenerateSNMPExtensionName(snmpExtensionAgentsKey, snmpKeyPathNet);
					WriteSNMPExtensionValues(snmpExtensionAgentsKey, agentName, snmpKeyPathNet, trace);
				}
				else if (RegistryUtil.Exists(snmpControlExtensionAgentsKey))
				{
					// When only the Control key exists, the value is still written to the Services
					// key path, and the fixed name "WelleTec" is used.
					string agentName = "WelleTec";	// no generator needed since no list!
					WriteSNMPExtensionValues(snmpExtensionAgentsKey, agentName, snmpKeyPathNet, trace);
				}
				else
				{
					// A missing SNMP feature is logged as information and is not treated as an
					// error.
					string warning = loc.Get("SNMPNotInstalled", "Windows SNMP feature is not installed so WelleTec SNMP agent was not added.");
					trace.Info(warning);
				}
			}
			catch (Exception ex)
			{
				// Any registration error is reported as a warning and swallowed, so CreateServer
				// continues after it.
				string test = loc.Get("SNMPExtensionFailed", "Failed to register WelleTec SNMP agent: {0}");
				test = string.Format(test, ex.Message);
				trace.Warning(test);
			}
		}

		/// <summary>
		/// Writes a single value named agentName whose data is the agent's key path, then logs a
		/// confirmation.
		/// </summary>
		private static void WriteSNMPExtensionValues(string extensionAgentsKey, string agentName, string agentValue, EzTrace trace)
		{
			Utility.WriteRegistryValue(extensionAgentsKey, agentName, agentValue, trace);
			trace.Info(string.Format(loc.Get("AddedSNMPAgent", "WelleTec SNMP extension agent was registered."))); 
		}

		/// <summary>
		/// Scans every value name: numeric names raise the running maximum, and a value equal to
		/// ourAgentValue returns its name at once.
		/// </summary>
		private static string GenerateSNMPExtensionName(string extensionAgentsKey, string ourAgentValue)
		{
			int maxValueName = 0;

			IEnumerable<string> agentNames = RegistryUtil.GetValueNames(extensionAgentsKey);
			foreach (string agentName in agentNames)
			{

				int agentNumber;
				// Non-numeric names do not count toward the maximum.
				if (int.TryParse(agentName, out agentNumber))
				{
					maxValueName = Math.Max(agentNumber, maxValueName);
				}

				string existingValue = RegistryUtil.GetValue<string>(extensionAgentsKey, agentName, "");
				// Values are compared by exact, case-sensitive string equality.
				if (existingValue == ourAgentValue)
				{
					return agentNumber.ToString(CultureInfo.InvariantCulture);
				}
			}

			// With no match the result is one above the largest numeric name, so names "1", "2"
			// and "5" give "6", and an empty key gives "1".
			maxValueName++;
			return maxValueName.ToString(CultureInfo.InvariantCulture);
		}

		private static void DeleteSNMPExtensionName(string extensionAgentsKey, string ourAgentValue, EzTrace trace)
		{
			// ToList takes a snapshot of the names before any value is deleted, so deleting inside
			// the loop does not disturb the enumeration.
			IEnumerable<string> agentNames = RegistryUtil.GetValueNames(extensionAgentsKey).ToList();
			foreach (string agentName in agentNames)
			{
				string existingValue = RegistryUtil.GetValue<string>(extensionAgentsKey, agentName, "");
				// Every match is deleted, not just the first, so duplicate entries are cleared as
				// well.
				if (existingValue == ourAgentValue)
				{
					Utility.DeleteRegistryValue(extensionAgentsKey, agentName, trace);
				}
			}
		}

		/// <summary>
		/// Removes all WelleTec registry keys.
		/// </summary>
		/// <param name="trace"></param>
		public static bool RemoveAll(EzTrace trace)
		{
			// Returns false only if one of the deletes throws; a key that does not exist is left
			// to RegistryUtil.Delete to handle.
			bool retVal = true;
			trace.Info(loc.Get("BeginningRemoval", "Beginning registry key removal."));
			try
			{
				// The four roots are deleted in order, and the first exception skips the rest, so
				// a failure can leave later keys in place.
				RegistryUtil.Delete(BaseKey);
				RegistryUtil.Delete(BaseClientKey);
				RegistryUtil.Delete(BaseClientKeyCu);
				RegistryUtil.Delete(@"\HKCR\WelleTec");
				trace.Info(loc.Get("CompletedRemovingKeys", "Completed removing registry keys."));
			}
			catch (Exception Xcptn)
			{
				// The exception is logged with the localized message and not rethrown; the caller
				// learns of the failure only through the return value.
				retVal = false;
				trace.Error(loc.Get("FailedToRemove", "Failed to remove registry configuration information."), Xcptn);
			}
		    return retVal;
		}
	}
}
