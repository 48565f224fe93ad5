/*
 * Sets up and tears down a group of web applications on the local IIS default web site, branching
 * on the version that IISVersion reads from the W3SVC registry values. Below version 7, apps are
 * built as metabase virtual directories through IISVirDir, the IIS helper and ADSI. From 7 on,
 * they are created with appcmd argument strings passed to IIS.RunAppCMD, followed by
 * Server2K8.AddServerFeature calls and a 4.0 or 4.5 app pool chosen by version.
 * Server2K8.InstallPath is static state that these paths assign before adding features, and
 * several Configure methods return the OR of the feature results they keep as a reboot flag. After
 * IIS setup, the app-creating Configure methods register event log sources or grant file, folder
 * and registry rights, while the Deconfigure methods delete the matching virtual directories and
 * some temporary folders or registry keys.
 */
namespace WelleTec.Install
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using System.DirectoryServices;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Linq;
    using System.ServiceProcess;
    using System.Reflection;

    using Microsoft.VisualBasic;
    
    using WelleTec.Install.Base;
    using WelleTec.Tools.Diagnostics;
    using WelleTec.Tools.Configuration;
    using WelleTec.Tools.Registry;
    using WelleTec.Tools.Processes;
    using WelleTec.Tools.Text;

	/// <summary>
	/// Configures and removes the web applications in IIS.
	/// </summary>
	[ComVisible(false)]
	public static class IISConfig
	{
		
		/// <summary>
		/// Read by IISVersion through RegistryUtil, which takes the backslash-prefixed hive form
		/// used by the other literal registry paths in this class as well.
		/// </summary>
		const string regKeyName = @"\HKLM\SYSTEM\CurrentControlSet\Services\W3SVC\Parameters";
		/// <summary>
		/// Both this value and MinorVersion are read with a default of 0, so a machine without the
		/// W3SVC key yields a major and minor of 0.
		/// </summary>
		const string regValueName = "MajorVersion";
		const string regValueNameMinor = "MinorVersion";
		
		/// <summary>
		/// IISVersion encodes 7.5 as 75 so the version stays an int, which means 75 sorts above 8
		/// in numeric comparisons. That is why branches separating 7.x from later versions name 7
		/// and 75 explicitly, and why ConfigureEDC excludes 75 from its test for 8 and up.
		/// </summary>
		const int IIS_SEVEN = 7;
		const int IIS_SEVEN_5 = 75;
		const int IIS_EIGHT = 8;
		
		/// <summary>
		/// IUSR is the built-in anonymous account of IIS 7 and later. The 7-and-later branches
		/// other than ConfigureWebEFM's assign it directly, while only the below-7 branches look
		/// the account up in the metabase.
		/// </summary>
		const string IIS_7_AnonymousUser = "IUSR";
		/// <summary>
		/// IIS_IUSRS is the built-in IIS worker group. It receives extra grants wherever
		/// IISVersion() &gt; 7 holds (that is, for 75, 8 or 10), and it is the account used by
		/// ConfigureWebEFM's 7-and-later branches.
		/// </summary>
		const string IIS_7_5_AnonymousUser = "IIS_IUSRS";
		/// <summary>
		/// Each source is registered only when EventLog.SourceExists reports it missing, so the
		/// first method to register a source also fixes which log it belongs to.
		/// </summary>
		const string CertifiedDeliveryEventLogSource = "RFCertifiedDelivery";
		const string RWAEventLogSource = "RFWebAccess";
		const string DashboardEventLogSource = "WelleTec.Connectors.REST.Service";
		
		/// <summary>
		/// Binds to the InstallConfig export of rfwc.dll with the stdcall convention; the first
		/// argument marshals as a 4-byte integer and the server name as an ANSI string.
		/// </summary>
		[DllImport("rfwc.dll", EntryPoint = "InstallConfig", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        [CLSCompliant(false), ComVisible(false)]
		public static extern int Section508ClientInstall
			([In,MarshalAs(UnmanagedType.I4)] int noUI, [In, MarshalAs(UnmanagedType.LPStr)] string sServerName);

		
		/// <summary>
		/// Get IIS version
		/// </summary>
		private static int IISVersion()
		{
			// Because both reads default to 0, a missing key gives major 0 and minor 0 and the
			// method returns 0, which the below-7 branches elsewhere treat as the metabase case.
			int majorVersion = RegistryUtil.GetValue<int>(regKeyName, regValueName, 0);
            int minorVersion = RegistryUtil.GetValue<int>(regKeyName, regValueNameMinor, 0);
			
			// Worked values: 7.0 returns 7; 7.5 returns 7*10+5 = 75; 7.1 through 7.4 fail both of
			// the 7 tests and fall through to the final return of 7.
			if(majorVersion == IIS_SEVEN && minorVersion == 0)
			{
				return majorVersion;
			}
			
			if(majorVersion == IIS_SEVEN && minorVersion >= 5)
			{
				return (majorVersion * 10) + minorVersion;
			}

            // Version 8 returns 8 whatever the minor value, so 8.5 also gives 8. Any other major,
            // such as 6 or 10, is returned unchanged by the last line.
            if (majorVersion == IIS_EIGHT)
            {
                return majorVersion;
            }
			
			return majorVersion;
		}
		
		/// <summary>
		/// Gets Anonymous User Name
		/// </summary>
		private static string GetAnonymousUserName(string name, EzTrace traceLog)
		{
			try
			{
				// The ADSI path addresses the root of site 1 in the metabase. Find looks up a
				// child of class IIsWebVirtualDir called name, and its AnonymousUserName property
				// is returned as text.
				DirectoryEntry w3SRoot = new DirectoryEntry("IIS://localhost/W3SVC/1/Root");


				return w3SRoot.Children.Find(name, "IIsWebVirtualDir").Properties["AnonymousUserName"].Value.ToString();
			}
			catch (Exception e)
			{
				// Any failure, from a missing directory to a null property value, is logged and
				// rethrown wrapped, so the calling configure method stops before granting rights
				// to an unknown account.
				string message = "Failed to retrieve anonymous user name: " + name;
				traceLog.Error(message, e);
				throw new Exception(message, e);
			}
		}
		
		
		/// <summary>
		/// Creates a new IIS7 app
		/// </summary>
		private static void CreateIIS7App(string name, string path, EzTrace traceLog)
		{
			// For name WebUtil and path C:\P\WebApps\WebUtil, this builds add app
			// /site.name:"Default Web Site" /path:/WebUtil /physicalPath:"C:\P\WebApps\WebUtil".
			// The physical path is quoted and the name is not.
			var args = string.Format(@"add app /site.name:""Default Web Site"" /path:/{0} /physicalPath:""{1}""", name, path);
			
			IIS.RunAppCMD(@"Creating IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, args, traceLog);
		}
		
		/// <summary>
		/// Creates an IIS7 virtual directory
		/// </summary>
		private static void CreateIIS7VDir(string appName, string dirName, string path, EzTrace traceLog)
		{
			var how = @"Creating IIS7 VDIR:'{0}', CMD:'{1}', ARGS:'{2}'";
			// A null or empty appName yields app.name:"Default Web Site"/, which targets the site
			// root application. ConfigureRWA passes null with ig_common, so that directory lands
			// at /ig_common under the root rather than under WebUtil.
			var args = string.Format(@"add vdir /app.name:""Default Web Site""/{0} /path:/{1} /physicalPath:""{2}""", (string.IsNullOrEmpty(appName) ? "" : appName), dirName, path);
			
			IIS.RunAppCMD(how, dirName, args, traceLog);
		}
		
		/// <summary>
		/// Sets app pool for IIS7 to use the .net 40 32bit enabled pool for classic net pipeline
		/// </summary>
		[ComVisible(false)]
		public static void SetIIS7ClassicNet40AppPool(string name, EzTrace traceLog)
		{
			// Two steps: the app is moved into the ASP.NET v4.0 Classic pool, then that pool is
			// allowed to run 32-bit code on 64-bit Windows. The second setting applies to the
			// whole pool, so it affects every app in it; name is used only in the log template.
			var args = string.Format(@"set app ""Default Web Site""/{0} /applicationPool:""ASP.NET v4.0 Classic""", name);
			IIS.RunAppCMD(@"Setting IIS7 Classic Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, args, traceLog);
			
			args = string.Format(@"set apppool /apppool.name:""ASP.NET v4.0 Classic"" /enable32BitAppOnWin64:true");
			IIS.RunAppCMD(@"Setting IIS7 Classic Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, args, traceLog);
		}

        [ComVisible(false)]
        public static void SetIIS8ClassicNet45AppPool(string name, EzTrace traceLog)
        {
            // Same two steps as SetIIS7ClassicNet40AppPool, but for the .NET v4.5 Classic pool. It
            // is chosen when IISVersion is neither 7 nor 75.
            var args = string.Format(@"set app ""Default Web Site""/{0} /applicationPool:"".NET v4.5 Classic""", name);
            IIS.RunAppCMD(@"Setting IIS8 Classic Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, args, traceLog);

            args = string.Format(@"set apppool /apppool.name:"".NET v4.5 Classic"" /enable32BitAppOnWin64:true");
            IIS.RunAppCMD(@"Setting IIS8 Classic Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, args, traceLog);
        }
		
		/// <summary>
		/// Sets app pool for IIS7 to use the .net 40 32bit enabled pool
		/// </summary>
		[ComVisible(false)]
		public static void SetIIS7Net40AppPool(string name, EzTrace traceLog)
		{
			// Non-Classic counterpart of the 4.0 Classic setter: the app joins the ASP.NET v4.0
			// pool and that pool gets 32-bit support enabled. ConfigureDashboard and
			// ConfigureOfficeMailApp choose this one on 7 and 75.
			var args = string.Format(@"set app ""Default Web Site""/{0} /applicationPool:""ASP.NET v4.0""", name);
			IIS.RunAppCMD(@"Setting IIS7 Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, args, traceLog);
			
			args = string.Format(@"set apppool /apppool.name:""ASP.NET v4.0"" /enable32BitAppOnWin64:true");
			IIS.RunAppCMD(@"Setting IIS7 Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, args, traceLog);
		}
		
        /// <summary>
        /// Sets app pool for IIS8 to use the .net 4.5 32bit enabled pool
        /// </summary>
        [ComVisible(false)]
        public static void SetIIS8Net45AppPool(string name, EzTrace traceLog)
        {
            // 4.5 counterpart of SetIIS7Net40AppPool, chosen by the same two callers on versions
            // other than 7 and 75.
            var args = string.Format(@"set app ""Default Web Site""/{0} /applicationPool:"".NET v4.5""", name);
            IIS.RunAppCMD(@"Setting IIS8 Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, args, traceLog);

            args = string.Format(@"set apppool /apppool.name:"".NET v4.5"" /enable32BitAppOnWin64:true");
            IIS.RunAppCMD(@"Setting IIS8 Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, args, traceLog);
        }
		
		/// <summary>
		/// Set HTTP Header to emulate IE7 for IIS 7 installations
		/// </summary>
		private static void EmulateIE7(string appName, EzTrace traceLog)
		{
			var how = @"Setting IE7 Emulation HTTP Header for APP:'{0}', CMD:'{1}', ARGS:'{2}'";
			var args = string.Format(@"set config ""http://localhost/{0}"" /section:httpProtocol /+customHeaders.[name='X-UA-Compatible',value='IE=EmulateIE7']", appName);
			
			IIS.RunAppCMD(how, appName, args, traceLog);
		}



		#region Group: Configure

		/// <summary>
		/// Configure 508 ClientSetting
		/// </summary>
		[ComVisible(false)]
		public static void Configure508ClientControlpanel(string strInstallDir, string serverName)
		{
			// Both the native DLL and the control panel applet are taken from the Shared Files
			// subfolder of the install directory.
			string sharedFilesDir = Path.Combine(strInstallDir, "Shared Files");

			IntPtr hLib = IntPtr.Zero;
			DllUtils.FindLibrary(Path.Combine(sharedFilesDir, "RFWC.dll"), ref hLib);
			// A zero handle after FindLibrary aborts with an exception before the native
			// InstallConfig entry is called.
			if (hLib == IntPtr.Zero) { throw new Exception("Unable to load rfwc.dll"); }

			// This local hides the class constant of the same name inside this method only, so
			// IISVersion still reads the W3SVC key.
			string regKeyName = "Software\\WelleTec\\FaxUtilWeb";
			// The key is created before the native call. Configure508ClientIis7 runs this method
			// before CreateIISApplication, which later grants rights on this key.
			RegistryUtil.Create(@"\HKLM\" + regKeyName);

			// noUI is passed as 1, and the server name goes through as an ANSI string.
			Section508ClientInstall(1, serverName);

			// Registers the applet under the Control Panel Cpls key, storing the path as converted
			// by PathUtils.ToShortPathName.
			RegistryUtil.SetValue(@"\HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Control Panel\Cpls", "RF WebClient", PathUtils.ToShortPathName(Path.Combine(sharedFilesDir, "RFWCLauncher.cpl")));
			// HKCR values record the shared folder and a fixed English language setting for the
			// client.
			RegistryUtil.SetValue(@"\HKCR\Welletec\Client", "Path", sharedFilesDir);
			RegistryUtil.SetValue(@"\HKCR\Welletec\Client", "Language", "English");
		}
		
		/// <summary>
		/// For Web Reporter we need these server features installed
		/// </summary>
		[ComVisible(false)]
		public static void ConfigureWebReporter(string installFolder, string serverName, EzTrace traceLog)
		{
			// Only the Windows authentication feature is added. Server2K8.InstallPath is not
			// assigned here, so it keeps whatever value an earlier call left in that static
			// property.
			Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.WEBWINDOWSAUTH, traceLog);
		}
		
		/// <summary>
		/// Configures 508 Client Web Application
		/// </summary>
		[ComVisible(false)]
		public static void Configure508ClientIis7(string installFolder, string serverName, EzTrace traceLog)
		{
			// Order matters: the control panel and registry setup runs first, so the FaxUtilWeb
			// key exists when CreateIISApplication grants rights on it.
			var webAppPath = Path.Combine(installFolder, @"WebApps\WebClient");
			
			Configure508ClientControlpanel(installFolder, serverName);

			// Configure web application
			CreateIISApplication(installFolder, traceLog, "WebClient", webAppPath);
		}


		/// <summary>
		/// Shared setup for the web client app. It creates the app, adds the ISAPI extension and
		/// ASP features, registers ASP.NET 4.0, picks a Classic pool by version and relaxes handler
		/// and ISAPI/CGI limits. It then adds a font MIME type and grants IUSR and NETWORK SERVICE
		/// rights. The feature results are not kept, so this path returns no reboot flag.
		/// </summary>
		private static void CreateIISApplication(string installFolder, EzTrace traceLog, string name, string path)
		{
			// The app must exist before the pool assignment and the app-level handler setting
			// below, both of which address Default Web Site/name.
			CreateIIS7App(name, path, traceLog);
			
			// Server2K8.InstallPath is static state shared by every configure method. It is
			// assigned here before the AddServerFeature calls, as the other appcmd paths also do.
			WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
			WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ISAPIEXT, traceLog);
			WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASP, traceLog);
			
			WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
			
			int iisVer = IISVersion();
			// Only 7 and 75 get the 4.0 Classic pool. Any other value, including 8, 10 and also 0
			// from missing registry values, adds ASP.NET 4.5 and uses the 4.5 Classic pool.
			if (iisVer == IIS_SEVEN || iisVer == IIS_SEVEN_5)
			{
				SetIIS7ClassicNet40AppPool(name, traceLog);
			}
            else
            {
                WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET45, traceLog);
                SetIIS8ClassicNet45AppPool(name, traceLog);
            }
			
			// This path always grants to IUSR; the metabase lookup used for older IIS is not
			// consulted here.
			var user = IIS_7_AnonymousUser;
			
			// remove handler mapping lock
			var how = @"HandlerMapping Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
			// Unlocks the handlers section at server level, so the app-level accessPolicy change
			// that follows can be stored for Default Web Site/name. A locked section cannot be
			// overridden at app level.
			var args = string.Format(@"unlock config /section:handlers");
			
			IIS.RunAppCMD(how, name, args, traceLog);
			
			
			how = @"HandlerMapping Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
			args = string.Format(@"set config ""Default Web Site/{0}"" /section:handlers /accessPolicy:Read,Script,Execute", name);
			
			IIS.RunAppCMD(how, name, args, traceLog);
			
			
			how = @"isapiCgiRestriction IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
			// No site path is given, so this isapiCgiRestriction change applies to the whole
			// server: unlisted CGI and ISAPI modules are allowed for every site.
			args = string.Format(@"set config /section:isapiCgiRestriction /notListedCGIsAllowed:True /notlistedISAPIsAllowed:True");
			
			IIS.RunAppCMD(how, name, args, traceLog);



            // Fonts
            how = @"Mimetype setup for .woff2:  APP:'{0}', CMD:'{1}', ARGS:'{2}'";
            // Adds a .woff2 MIME mapping to the server-level staticContent section. The quotes
            // keep the bracketed collection item together as one argument.
            args = @"set config /section:staticContent /+""[fileExtension='.woff2',mimeType='application/font-woff2']""";
            IIS.RunAppCMD(how, name, args, traceLog);
			
			// set dir permissions for 'Cache'
			var cachePath = Path.Combine(path, "Cache");
			
			// The Cache folder under the app is created if absent, so the ACL call below has a
			// target.
			if(!Directory.Exists(cachePath))
			{
				Directory.CreateDirectory(cachePath);
			}
			
			Base.SecurityUtils.SetDirectoryPermissions(cachePath, user, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			

			// WebApps, the parent folder of the app directories, gets full control for IUSR and
			// then for NETWORK SERVICE.
			Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), user, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), "NETWORK SERVICE", FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);



			// Three keys at increasing depth each get full control, first for IUSR and then, in
			// the same order, for NETWORK SERVICE.
			Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb", user, System.Security.AccessControl.RegistryRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb\Settings", user, System.Security.AccessControl.RegistryRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb\Settings\MagLevels", user, System.Security.AccessControl.RegistryRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);

            Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb", "NETWORK SERVICE", System.Security.AccessControl.RegistryRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb\Settings", "NETWORK SERVICE", System.Security.AccessControl.RegistryRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb\Settings\MagLevels", "NETWORK SERVICE", System.Security.AccessControl.RegistryRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
        }
		#endregion
		
		#region Group: Deconfigure

		/// <summary>
		/// Deconfigures 508 Client Web Application
		/// </summary>
        [ComVisible(false)]
        public static void Deconfigure508ClientIis7(string installFolder, EzTrace traceLog)
        {
            // Uninstall sequence: stop IIS and wait for it, remove the WebClient virtual
            // directory, delete the FaxUtilWeb key, then start IIS again without waiting for it.
            string vDirName = "WebClient";
            string vDirPath = Path.Combine(installFolder, @"WebApps\WebClient");
            // stop iis
            string iisResetPath = Path.Combine(Environment.SystemDirectory, @"iisreset.exe");
            string stopArgs = "/STOP";
            string startArgs = "/START";

            // Process.Start can return null, leaving nothing to wait on. Otherwise, the wait keeps
            // the deletions from starting while IIS is still stopping.
            Process iisProc = Process.Start(iisResetPath, stopArgs);

			if(iisProc != null)
			{
				iisProc.WaitForExit();
			}

            // delete vdir for WebClient
            WelleTec.Install.Base.IISVirDir webClient = new WelleTec.Install.Base.IISVirDir(vDirName, vDirPath);
            // Removal goes through IISVirDir.Delete here, as in every Deconfigure method of this
            // class, including those for apps created with appcmd.
            webClient.Delete(traceLog);

            // Delete app root setting
            string regKeyName = "Software\\WelleTec\\FaxUtilWeb";
            // The local name again hides the class constant; the key removed is the one
            // Configure508ClientControlpanel created.
            WelleTec.Tools.Registry.RegistryUtil.Delete(@"\HKLM\" + regKeyName);

            // Start IIS
            Process.Start(iisResetPath, startArgs);
        }
		#endregion




		
		/// <summary>
		/// Configure Dashboard
		/// </summary>
        [ComVisible(false)]
		public static bool ConfigureDashboard(string installFolder, string serverName, EzTrace traceLog)
		{
            // The flag collects AddServerFeature results only on the 7-and-later branch, so the
            // metabase branch returns false.
            bool reboot = false;
            string dName = "Dashboard";
			string dPath = Path.Combine(installFolder, @"WebApps\Dashboard");
			// IISVersion is called here, on the next line and once more further down. Each call
			// rereads the registry, so all three see the same value unless the keys change during
			// the run.
			traceLog.Info(string.Format("IIS Version is '{0}'", IISVersion()));

			int iisVer = IISVersion();
			string user;
			
			// Below 7, including 0 from absent values, three metabase directories are built:
			// Dashboard, ig_common pointing at the same Dashboard folder, and RFREST.
			if (iisVer < IIS_SEVEN)
			{
				WelleTec.Install.Base.IISVirDir DashboardSite = new WelleTec.Install.Base.IISVirDir(dName, dPath );
				//Remove the parent paths.
				DashboardSite.EnableParentPaths = false;
				DashboardSite.DefaultDoc = "Default.aspx";
				DashboardSite.EmulateIE7 = true;
				DashboardSite.Create(traceLog);
				
				// Create RWA's virtual directory to access 
				WelleTec.Install.Base.IISVirDir RWCCommon = new WelleTec.Install.Base.IISVirDir("ig_common", Path.Combine(installFolder, @"WebApps\Dashboard"));
				//Remove the parent paths.
				RWCCommon.EnableParentPaths = false;
				RWCCommon.Create(traceLog);

                // Create REST Distribution's virtual directory to access 
                WelleTec.Install.Base.IISVirDir RESTCommon = new WelleTec.Install.Base.IISVirDir("RFREST", Path.Combine(installFolder, @"WebApps\RFREST"));
                //Remove the parent paths.
                RESTCommon.EnableParentPaths = false;
                RESTCommon.Create(traceLog);
				
				// ASP.NET 4.0 is registered for Dashboard and RFREST only; ig_common gets no
				// registration call of its own.
				WelleTec.Install.Base.IIS.DotNet40RegIIS(DashboardSite.Name, traceLog);
                WelleTec.Install.Base.IIS.DotNet40RegIIS(RESTCommon.Name, traceLog);

                WelleTec.Install.Base.IIS iis = new WelleTec.Install.Base.IIS(DashboardSite.Name);
				iis.EnableWebServiceExtensions(WelleTec.Install.Base.IISWebServiceExtension.ASPNet40, traceLog);

				// The account is read back from the Dashboard directory created just above, so
				// that Create must have succeeded for this lookup to find it.
				user = GetAnonymousUserName(dName, traceLog);
			}
			else
			{
				traceLog.Info("Creating the Dashboard web sites");
				
				// On 7 and later both apps are created first, because the pool setters further
				// down address them by name.
				CreateIIS7App(dName, dPath, traceLog);
				

				//deploy REST App
				dName = "RFREST";
				// dName now names RFREST and is set back to Dashboard below, where it only labels
				// the unlock log lines.
				dPath = Path.Combine(installFolder, @"WebApps\RFREST");
				CreateIIS7App(dName, dPath, traceLog);
				
				
				WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
				// The first feature result assigns the flag and later ones OR into it, so a single
				// true result makes the method return true.
				reboot = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.HTTPREDIRECTION, traceLog);
				reboot |= WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.WEBWINDOWSAUTH, traceLog);

				// On 7 and 75, ASP.NET is added and both apps use the non-Classic 4.0 pool. Other
				// versions get ASP.NET 4.5 and the non-Classic 4.5 pool, and both branches run
				// DotNet40OnlyRegIIS.
				if(iisVer == IIS_SEVEN || iisVer == IIS_SEVEN_5)
				{
					reboot |= WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET, traceLog);
					WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
					SetIIS7Net40AppPool("Dashboard", traceLog);
					SetIIS7Net40AppPool("RFREST", traceLog);
				}
				else
				{
                    reboot |= WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET45, traceLog);
                    WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
					SetIIS8Net45AppPool("Dashboard", traceLog);
					SetIIS8Net45AppPool("RFREST", traceLog);
				}
				
				dName = "Dashboard";
				
				// unlock config sections
				
				traceLog.Info("unlock config sections for Dashboard");
				
				var how = @"Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
				// The four authentication sections are unlocked at server level, with no site
				// path, so the apps' own configuration can set them. ConfigureOfficeMailApp
				// repeats the same four unlocks.
				var args = string.Format(@"unlock config /section:anonymousAuthentication");
				
				IIS.RunAppCMD(how, dName, args, traceLog);
				
				how = @"Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
				args = string.Format(@"unlock config /section:basicAuthentication");
				
				IIS.RunAppCMD(how, dName, args, traceLog);
				
				how = @"Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
				args = string.Format(@"unlock config /section:windowsAuthentication");
				
				IIS.RunAppCMD(how, dName, args, traceLog);
				
				
				how = @"Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
				args = string.Format(@"unlock config /section:digestAuthentication");
				
				IIS.RunAppCMD(how, dName, args, traceLog);

                user = IIS_7_AnonymousUser;

			}
            // setup event log source
            if (!EventLog.SourceExists(DashboardEventLogSource))
            {
                // The Dashboard source is registered in a "WelleTec" log rather than Application.
                // SourceExists is checked first because CreateEventSource throws for a source that
                // is already registered.
                EventLog.CreateEventSource(DashboardEventLogSource, "WelleTec");
            }
			// ExecuteKey, which equals read access, is granted on the Install key to whichever
			// account the branch chose: the metabase value below 7, IUSR otherwise.
			Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", user, System.Security.AccessControl.RegistryRights.ExecuteKey, System.Security.AccessControl.AccessControlType.Allow, traceLog);

			traceLog.Info("Setting folder and file permission for Dashboard");
			// The chosen account gets full control on WebApps, and NETWORK SERVICE gets full
			// control on the Dashboard and RFREST folders.
			Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), user, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\Dashboard"), "NETWORK SERVICE", FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\RFREST"), "NETWORK SERVICE", FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			// Writes the connection string into the web.config
			Base.SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\RFREST\web.config"), "NETWORK SERVICE", FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			
			// only need to modify permissions above IIS 7
			if(IISVersion() > IIS_SEVEN)
			{
				// For 75, 8 and 10, the IIS_IUSRS group gets the same folder and web.config
				// rights. At exactly 7, or below, these four grants are skipped.
				Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
				Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\Dashboard"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
				Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\RFREST"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
				Base.SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\RFREST\web.config"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			}

            // True when any kept feature install reported true; always false from the metabase
            // branch.
            return reboot;
        }

        /// <summary>
        /// Reapplies only the RFREST web.config grants from the end of ConfigureDashboard, with no
        /// IIS or folder changes. The version test works the same way: 75, 8 and 10 add IIS_IUSRS.
        /// </summary>
        [ComVisible(false)]
        public static void UpdateDashboardConfigPermissions(string installFolder, EzTrace traceLog)
        {
            // Writes the connection string into the web.config
            Base.SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\RFREST\web.config"), "NETWORK SERVICE", FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            // only need to modify permissions above IIS 7
            if (IISVersion() > IIS_SEVEN)
            {
                Base.SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\RFREST\web.config"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            }
        }

        /// <summary>
        /// Removes the Dashboard virtual directory first and then RFREST, each through
        /// IISVirDir.Delete with its name and folder.
        /// </summary>
        [ComVisible(false)]
		public static void DeconfigureDashboard(string installFolder, EzTrace traceLog)
		{
            string dName = "Dashboard";
            string dPath = Path.Combine(installFolder, @"WebApps\Dashboard");

            WelleTec.Install.Base.IISVirDir DashBoard = new WelleTec.Install.Base.IISVirDir(dName, dPath);
            DashBoard.Delete(traceLog);

            dName = "RFREST";
            dPath = Path.Combine(installFolder, @"WebApps\RFREST");
            WelleTec.Install.Base.IISVirDir RESTService = new WelleTec.Install.Base.IISVirDir(dName, dPath);
            RESTService.Delete(traceLog);
		}

		/// <summary>
		/// Configure Java/XML
		/// </summary>
        [ComVisible(false)]
		public static void ConfigureJavaXML(string installFolder, bool isUpgrade, EzTrace traceLog)
		{
			// An upgrade returns at once, leaving the existing rfxml app, its features and all
			// granted rights as they are.
			if (isUpgrade) { return; }

			string aName = "rfxml";
			string aPath = Path.Combine(installFolder, @"WebApps\XML");
			
			var iisVer = IISVersion();
			string user;
			// Below 7 the directory gets read, execute and script access, and the ISAPI web
			// service extension is enabled for it.
			if (iisVer < IIS_SEVEN)
			{
				WelleTec.Install.Base.IISVirDir iisVirDir = new WelleTec.Install.Base.IISVirDir(aName, aPath);
				iisVirDir.EnableParentPaths = false;
				iisVirDir.Access = WelleTec.Install.Base.IISVirDir.AccessFlags.Read
					| WelleTec.Install.Base.IISVirDir.AccessFlags.Execute
					| WelleTec.Install.Base.IISVirDir.AccessFlags.Script;
				iisVirDir.Create(traceLog);

				WelleTec.Install.Base.IIS iis = new WelleTec.Install.Base.IIS(iisVirDir.Name);
				iis.EnableWebServiceExtensions(WelleTec.Install.Base.IISWebServiceExtension.ISAPI, traceLog);

				user = GetAnonymousUserName(aName, traceLog);
			}
			else
			{
				// On 7 and later the app is created first, then ISAPI extensions are added, then
				// the version-specific ASP.NET feature and Classic pool.
				CreateIIS7App(aName, aPath, traceLog);
				
				WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
				WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ISAPIEXT, traceLog);
				// IIS 7.x adds ASP.NET here and uses the 4.0 Classic pool. Later versions, such as
				// 8 and 10, get the 4.5 feature and the 4.5 Classic pool.
				if (iisVer == IIS_SEVEN || iisVer == IIS_SEVEN_5)
				{
                    WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET, traceLog);
				}
				if (iisVer != IIS_SEVEN && iisVer != IIS_SEVEN_5)
				{
                    WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET45, traceLog);
                    SetIIS8ClassicNet45AppPool(aName, traceLog);
				}
                else
                {
                    SetIIS7ClassicNet40AppPool(aName, traceLog);
                }

                WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);				
				
				user = IIS_7_AnonymousUser;
				
				// remove handler mapping lock
				var how = @"HandlerMapping Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
				var args = string.Format(@"unlock config /section:handlers");
				
				IIS.RunAppCMD(how, aName, args, traceLog);


				how = @"HandlerMapping Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
				// The site path is written out as Default Web Site/rfxml rather than built from
				// aName, so renaming the app means editing this literal as well.
				args = string.Format(@"set config ""Default Web Site/rfxml"" /section:handlers /accessPolicy:Read,Script,Execute");
				
				IIS.RunAppCMD(how, aName, args, traceLog);


				how = @"isapiCgiRestriction IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
				args = string.Format(@"set config /section:isapiCgiRestriction /notListedCGIsAllowed:True /notlistedISAPIsAllowed:True");
				
				IIS.RunAppCMD(how, aName, args, traceLog);
			}

			// fullControl is used for folders; iisFullControl is a RegistryRights value and is
			// used only for the INL key.
			var fullControl = FileSystemRights.FullControl;
			var iisFullControl = System.Security.AccessControl.RegistryRights.FullControl;

			// The XML, XSL and Inbox folders under Production each get full control, first for the
			// chosen account and then for NETWORK SERVICE.
			Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\XML"), user, fullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\XML\XSL"), user, fullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			
			// Inbox
			// Needed by Docbox to turn in printable files for mail merge, etc.
			Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\Inbox"), user, fullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);


            Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\XML"), "NETWORK SERVICE", fullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\XML\XSL"), "NETWORK SERVICE", fullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\Inbox"), "NETWORK SERVICE", fullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			
			// Set registry permissions
			Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Production\INL", user, iisFullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);

			// To find the proper file paths:
			// In particular, Inbox location, which is located at HKLM\Software\WelleTec\Service Manager Service\Settings\BatchesIn
			Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", user, System.Security.AccessControl.RegistryRights.ExecuteKey, System.Security.AccessControl.AccessControlType.Allow, traceLog);



            // NETWORK SERVICE receives the same INL and Install registry rights as the chosen
            // account above.
            Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Production\INL", "NETWORK SERVICE", iisFullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);

            // To find the proper file paths:
            // In particular, Inbox location, which is located at HKLM\Software\WelleTec\Service Manager Service\Settings\BatchesIn
            Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", "NETWORK SERVICE", System.Security.AccessControl.RegistryRights.ExecuteKey, System.Security.AccessControl.AccessControlType.Allow, traceLog);

		}
		
		
		/// <summary>
		/// Deconfigure Java XML
		/// </summary>
        [ComVisible(false)]
		public static void DeconfigureJavaXML(string installFolder, EzTrace traceLog)
		{
            string aName = "rfxml";
            string aPath = Path.Combine(installFolder, @"WebApps\XML");

            WelleTec.Install.Base.IISVirDir RFXML = new WelleTec.Install.Base.IISVirDir(aName, aPath);
            RFXML.Delete(traceLog);
		}
		/// <summary>
		/// Configure SecureDocs
		/// </summary>
        [ComVisible(false)]
		public static bool ConfigureSecureDocs(string installFolder, string welleTecServerName, bool IsUpgrade, EzTrace traceLog)
		{
            // reboot stays false on the metabase branch; the other two branches OR their ASP.NET
            // and ASP feature results into it.
            bool reboot = false;
            string aName = "SecureDocs";
			
			// Delete previous vdir if this is an upgrade.  This is needed because OLS upgrades
			// 3.9 FW 1.0 => to 4.2 FW 2.0.
			if (IsUpgrade)
			{
				traceLog.Verbose(string.Format("Removing old {0} Virtual Directory for upgrade", aName));
				try
				{
					// Only the metabase is touched here, through ADSI on the root of site 1.
					// RefreshCache loads the entry before Find looks up the SecureDocs child.
					DirectoryEntry rootDir = new DirectoryEntry(@"IIS://localhost/W3SVC/1/Root");
					
					rootDir.RefreshCache();
					rootDir.Children.Find(aName, "IIsWebVirtualDir").DeleteTree();
					
					traceLog.Verbose(string.Format("Successfully deleted virtual directory {0} for upgrade.", aName));
				}
				catch(Exception ex)
				{
					// Find throws when the child is missing, so an upgrade with no old directory
					// lands here. The error is logged only at verbose level, and configuration
					// continues.
					traceLog.Verbose(string.Format("Failed to delete virtual directory {0}.  It's possible it doesn't exist: \n{1}", aName, ex));
				}
			}
			
			
			// The physical folder is CertifiedDelivery while the app name stays SecureDocs.
			string aPath = Path.Combine(installFolder, @"WebApps\CertifiedDelivery");


			int iisVer = IISVersion();
			// Versions below 7 use the metabase, 7.0 and 7.5 use the 4.0 Classic pool, and any
			// later version, such as 8 or 10, uses the 4.5 Classic pool.
			if (iisVer < IIS_SEVEN)
			{
				WelleTec.Install.Base.IISVirDir certifiedDelivery = new WelleTec.Install.Base.IISVirDir(aName, aPath);
				certifiedDelivery.DefaultDoc = "Default.aspx";
				certifiedDelivery.Access = WelleTec.Install.Base.IISVirDir.AccessFlags.Read
					| WelleTec.Install.Base.IISVirDir.AccessFlags.Execute
					| WelleTec.Install.Base.IISVirDir.AccessFlags.Script;
				certifiedDelivery.Create(traceLog);

				WelleTec.Install.Base.IIS.DotNet40RegIIS(certifiedDelivery.Name, traceLog);

				WelleTec.Install.Base.IIS iis = new WelleTec.Install.Base.IIS(certifiedDelivery.Name);
				iis.EnableWebServiceExtensions(WelleTec.Install.Base.IISWebServiceExtension.ASP | WelleTec.Install.Base.IISWebServiceExtension.ASPNet40, traceLog);
			}
			else if (iisVer == IIS_SEVEN || iisVer == IIS_SEVEN_5)
			{
				CreateIIS7App(aName, aPath, traceLog);
				
				WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
				
				// The ASP.NET result is held in aspRequired and merged after the pool is set, so
				// both feature results count toward the returned flag.
				var aspRequired = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET, traceLog);
				reboot = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASP, traceLog);
				
				WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
				
				SetIIS7ClassicNet40AppPool(aName, traceLog);
				
				reboot |=  aspRequired;
			}
            else
            {
                CreateIIS7App(aName, aPath, traceLog);

                WelleTec.Install.Base.Server2K8.InstallPath = installFolder;

                var aspRequired = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET45, traceLog);
                reboot = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASP, traceLog);

                WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);

                SetIIS8ClassicNet45AppPool(aName, traceLog);

                reboot |= aspRequired;
            }

            // setup event log source
            if (!EventLog.SourceExists(CertifiedDeliveryEventLogSource))
            {
                // Registered in the Application log if no source of that name exists yet,
                // whichever branch ran.
                EventLog.CreateEventSource(CertifiedDeliveryEventLogSource, "Application");
            }
            return reboot;
        }

        [ComVisible(false)]
        public static void DeconfigureSecureDocs(string installFolder, EzTrace traceLog)
        {
            string aName = "SecureDocs";
            string aPath = Path.Combine(installFolder, @"WebApps\SecureDocs");

            WelleTec.Install.Base.IISVirDir SecDoc = new WelleTec.Install.Base.IISVirDir(aName, aPath);
            SecDoc.Delete(traceLog);
            //Delete Certified_Delivery temporary files folder
            aPath = Path.Combine(aPath, @"Temporary Files");
            // The path now points at WebApps\SecureDocs\Temporary Files, and the folder is removed
            // through the tools Directory helper only when it is present.
            if (Directory.Exists(aPath))
            {
                WelleTec.Tools.IO.Directory.Delete(aPath, true, true);
            }
        }

		/// <summary>
		/// Configure EDC
		/// </summary>
        [ComVisible(false)]
		public static bool ConfigureEDC(string installFolder,bool isUpgrade, bool is2008R2, EzTrace traceLog)
		{
			// There are two separate paths. A new install adds features and moves any existing
			// device apps into a Classic pool, while an upgrade runs EDCUtil and copies saved
			// registry data from EDC_old into EDC. Only the new-install path can set the returned
			// flag, from the ASP.NET feature result.
			bool rebootRequired = false;

			if (!isUpgrade)
			{
				traceLog.Info(string.Format("Configure EDC for a new install"));

                WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
                int iisVer = IISVersion();
                // iis8 is true for 8 and any major above it, with 75 excluded because it is
                // numerically above 8. Worked: 7 gives false, 75 false, 8 true, 10 true, 0 false.
                bool iis8 = iisVer >= IIS_EIGHT && iisVer != IIS_SEVEN_5;
                rebootRequired = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET, traceLog);
                // The second feature depends on is2008R2: ASP when it is set, ASP.NET 4.5
                // otherwise. Its result does not affect rebootRequired.
                WelleTec.Install.Base.Server2K8.AddServerFeature(is2008R2 ? Install.Base.ServerFeature.ASP : Install.Base.ServerFeature.ASPDOTNET45, traceLog);

                WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);

                // Only device applications that already exist are moved. IIS 8 and later use the
                // 4.5 Classic pool; earlier versions use the 4.0 Classic pool.
                if (WelleTec.Install.Base.IIS.ExistsVirtualDir("/XeroxDIB/")) { if (iis8) { SetIIS8ClassicNet45AppPool("XeroxDIB", traceLog); } else { SetIIS7ClassicNet40AppPool("XeroxDIB", traceLog); } }
                if (WelleTec.Install.Base.IIS.ExistsVirtualDir("/RicohDIB/")) { if (iis8) { SetIIS8ClassicNet45AppPool("RicohDIB", traceLog); } else { SetIIS7ClassicNet40AppPool("RicohDIB", traceLog); } }
                if (WelleTec.Install.Base.IIS.ExistsVirtualDir("/DIB/")) { if (iis8) { SetIIS8ClassicNet45AppPool("DIB", traceLog); } else { SetIIS7ClassicNet40AppPool("DIB", traceLog); } }
			}
			else
			{
				traceLog.Info(string.Format("BEGIN:Configure EDC for an upgrade"));

				//then we invoke EDCUtil.exe -Update to complete the upgrade
				string edcUtilPath = Path.Combine(Path.Combine(installFolder, @"EDC\Bin"), "EDCUtil.exe");
				// EDCUtil is expected in EDC\Bin under the install folder. If the file is absent,
				// the -Update run and every -AddModule run below are skipped, while the registry
				// restore still proceeds.
				traceLog.Info(string.Format("EDCUtil exe = {0}", edcUtilPath));
				string LaunchEXEArgs = string.Format(@"-Update");
				traceLog.Info(string.Format("LaunchInstall:exe = {0}, args = {1}", edcUtilPath, LaunchEXEArgs));
				if (File.Exists(edcUtilPath))
				{
					try
					{
						// A launch failure is logged and not rethrown, so the module and registry
						// restore below still runs.
						Processes launchProcess = new Processes();
						launchProcess.SetRunInBackground(true);
						launchProcess.LaunchInstall(edcUtilPath, LaunchEXEArgs, 999);
					}
					catch (Exception x)
					{
						traceLog.Error(string.Format("LaunchInstall:Exception error {0}", x.Message));
					}
				}



				//EDC Upgrade. For module (such as Xeroxsetting.xml etc) files configuration was managed
				//by the uninstaller when the older version was removed. However unist only
				//preserved the registry entries for specific modules that users can install
				//directly from the Admin Center such as Canon, Konica-minolta etc. In pre 4.5 version
				//some OEM modules like Ricoh, Xerox etc were also directly installable by users that we
				//decided to make 'hidden' so these entries were not backed up and so were never
				//restored upon upgrade. This left migrated users with non-functional devices that are not detectible
				//by the EDC service. To fix this we are just going to grab that stuff from the registry
				//during upgrade. This code will effectivly restore 'hidden' modules during upgrade.

				string regPathEDCModules = Path.Combine(WelleTec.Tools.Configuration.ProductInfo.GetBaseRegKey(string.Empty), @"EDC\Modules");
				// Both roots come from GetBaseRegKey: EDC holds the current module data and
				// EDC_old the saved entries that the loops below read from.
				string regPathEDCOldModules = Path.Combine(WelleTec.Tools.Configuration.ProductInfo.GetBaseRegKey(string.Empty), @"EDC_old\Modules");
				traceLog.Info(string.Format("regPathEDCModules = {0}", regPathEDCModules));
				traceLog.Info(string.Format("regPathEDCOldModules = {0}", regPathEDCOldModules));
				// Old modules are read as Module1, Module2 and so on, and the first missing number
				// ends the scan. For Module1, Module2 and Module4, the scan stops after Module2.
				// moreOldModules is set to true to end the loop.
				int oldModuleNum = 1;
				bool moreOldModules = false;
				while(!moreOldModules)
				{
					string regPathEDCOldModule = regPathEDCOldModules + string.Format(@"\Module{0}", oldModuleNum);
					traceLog.Info(string.Format("regPathEDCOldModule = {0}", regPathEDCOldModule));
					if(RegistryUtil.Exists(regPathEDCOldModule))
					{
						var moduleAdded = RegistryUtil.GetValue<int>(regPathEDCOldModule, "Added", 0);
						var moduleName = RegistryUtil.GetValue<string>(regPathEDCOldModule, "Name", "");
						traceLog.Info(string.Format("RegPath exists:Module Added = {0}, Module Name = {1}", moduleAdded, moduleName));
						// A module is restored only if Added is above 0, its Name is non-empty and
						// it is not one of the two names excluded here. Skipped modules still
						// advance oldModuleNum.
						if(moduleAdded>0 && moduleName.Length>0 && !moduleName.Equals("Canon") && !moduleName.Equals("Sharp"))
						{
							LaunchEXEArgs = string.Format(@"-AddModule:{0}", moduleName);
							traceLog.Info(string.Format("LaunchInstall:exe = {0}, args = {1}", edcUtilPath, LaunchEXEArgs));
							if (File.Exists(edcUtilPath))
							{
								try
								{
									Processes launchProcess = new Processes();
									launchProcess.SetRunInBackground(true);
									launchProcess.LaunchInstall(edcUtilPath, LaunchEXEArgs, 999);
								}
								catch (Exception x)
								{
									traceLog.Error(string.Format("LaunchInstall:Exception error {0}", x.Message));
								}
							}

							// Searches EDC\Modules from Module1 for an entry whose Name equals
							// moduleName: moreModules marks a match, and moduleRegAvail marks a
							// gap that ended the search first. Example: with new Module1 named A
							// and Module2 named B, a search for B stops at Module2 with a match. A
							// search for C reaches the missing Module3 instead.
							int moduleNum = 1;
							bool moreModules = false;
							bool moduleRegAvail = false;
							string regPathEDCModule = "";
							while(!moreModules && !moduleRegAvail)
							{
								regPathEDCModule = regPathEDCModules + string.Format(@"\Module{0}", moduleNum);
								if(RegistryUtil.Exists(regPathEDCModule))
								{
									var existingModuleName = RegistryUtil.GetValue<string>(regPathEDCModule, "Name", "");
									if (existingModuleName.Equals(moduleName))
									{
										moreModules = true;
									}
									else
									{
										moduleNum++;
									}
								}
								else
								{
									moduleRegAvail = true;
								}
							}
							// Only a matched entry gets its ProductName and Macros restored; when
							// the search hit a gap, nothing more is done for this module.
							if(moreModules)
							{
								//Need to make sure the ProductName is read from the Manifest file. There
								//is a bug where it isn't being written correctly on upgrades.
								var moduleProductName = "";
								var moduleProductNameFound = false;
								// The manifest is Manifest.mft inside the folder named by the
								// matched entry's Directory value; an empty Directory gives just
								// \Manifest.mft.
								var manifestPath = RegistryUtil.GetValue<string>(regPathEDCModule, "Directory", "") + string.Format(@"\Manifest.mft");
								traceLog.Info(string.Format("EDC Manifest File = {0}", manifestPath));
								if (File.Exists(manifestPath))
								{
									FileStream fs = File.OpenRead(manifestPath);
									StreamReader sr = new StreamReader(fs);
									string sLine;
									// Reads line by line and stops at the first line containing
									// ProductName followed by a space. Replace removes every such
									// occurrence, so the line "ProductName Model 9" yields "Model
									// 9".
									while (!moduleProductNameFound && (sLine = sr.ReadLine()) != null)
									{
										if (sLine.Contains("ProductName "))
										{
											moduleProductNameFound = true;
											moduleProductName = sLine.Replace("ProductName ", "");
											traceLog.Info(string.Format("EDC Manifest File ProductName = {0}", moduleProductName));
										}
									}
									sr.Close();
									fs.Close();
									// The registry is written only when a non-empty product name
									// was found in the manifest.
									if (moduleProductNameFound && !string.IsNullOrEmpty(moduleProductName))
									{
										//try writing ProductName back out to registry
										traceLog.Info(string.Format("Writing Product Name to registry: regPathEDCNewModule = {0}, moduleProductName = {1}", regPathEDCModule, moduleProductName));
										RegistryUtil.SetValue(regPathEDCModule, "ProductName", moduleProductName);
									}
								}
								
								var regPathEDCNewModuleMacros = regPathEDCModule + string.Format(@"\Macros");
								var regPathEDCOldModuleMacros = regPathEDCOldModule + string.Format(@"\Macros");
								// Macros are replaced as a whole: any existing new Macros key is
								// deleted before the old one is copied, so none of the new key's
								// earlier contents remain.
								if (RegistryUtil.Exists(regPathEDCOldModuleMacros))
								{
									try
									{
										if(RegistryUtil.Exists(regPathEDCNewModuleMacros))
										{
											RegistryUtil.Delete(regPathEDCNewModuleMacros);
										}
										RegistryUtil.Copy(regPathEDCOldModuleMacros, regPathEDCNewModuleMacros, true);
									}
									catch (Exception)
									{
										// A failed delete or copy is logged, and the loop goes on
										// to the next old module.
										traceLog.Error(string.Format("Unable to re-instate Macros for module {0}", moduleName));
									}
								}
							}
						}
						// Incremented only where the old module exists; the else branch ends the
						// loop instead.
						oldModuleNum++;
					}
					else
					{
						moreOldModules = true;
					}
				}

				//Restore the Devices
				var regPathEDCNew = Path.Combine(WelleTec.Tools.Configuration.ProductInfo.GetBaseRegKey(string.Empty), @"EDC");
				var regPathEDCOld = Path.Combine(WelleTec.Tools.Configuration.ProductInfo.GetBaseRegKey(string.Empty), @"EDC_old");
				var regPathEDCNewDevices = regPathEDCNew + string.Format(@"\Devices");
				var regPathEDCOldDevices = regPathEDCOld + string.Format(@"\Devices");
				traceLog.Info(string.Format("regPathEDCNewDevices = {0}", regPathEDCNewDevices));
				traceLog.Info(string.Format("regPathEDCOldDevices = {0}", regPathEDCOldDevices));
				// Devices and then EDCMon are restored like Macros: delete the new key if present,
				// then copy the old one. Each has its own try block, so a failure on one does not
				// stop the other.
				if(RegistryUtil.Exists(regPathEDCOldDevices))
				{
					try
					{
						if (RegistryUtil.Exists(regPathEDCNewDevices))
						{
							RegistryUtil.Delete(regPathEDCNewDevices);
						}
						RegistryUtil.Copy(regPathEDCOldDevices, regPathEDCNewDevices, true);
					}
					catch(Exception)
					{
						traceLog.Error(string.Format("Unable to re-instate Devices registry entries"));
					}
				}
				
				//Now we restore the EDCMon key in case it has a different TimeOutSeconds than the default
				var regPathEDCNewEDCMon = regPathEDCNew + string.Format(@"\EDCMon");
				var regPathEDCOldEDCMon = regPathEDCOld + string.Format(@"\EDCMon");
				traceLog.Info(string.Format("regPathEDCNewEDCMon = {0}", regPathEDCNewEDCMon));
				traceLog.Info(string.Format("regPathEDCOldEDCMon = {0}", regPathEDCOldEDCMon));
				if (RegistryUtil.Exists(regPathEDCOldEDCMon))
				{
					try
					{
						if (RegistryUtil.Exists(regPathEDCNewEDCMon))
						{
							RegistryUtil.Delete(regPathEDCNewEDCMon);
						}
						RegistryUtil.Copy(regPathEDCOldEDCMon, regPathEDCNewEDCMon, true);
					}
					catch(Exception)
					{
						traceLog.Error(string.Format("Unable to re-instate EDCMon registry entries"));
					}
				}
				
				traceLog.Info(string.Format("END:Configure EDC for an upgrade"));
			}
			
			// Always false after an upgrade, since only the new-install path assigns the flag.
			return rebootRequired;
		}


        #region Group: RWA

		/// <summary>
		/// Configure RWA Temporary Files Folder With Permissions
		/// </summary>
        [ComVisible(false)]
		public static bool ConfigureRwaTempFolder(string installFolder, EzTrace traceLog)
		{
			// setup event log source
			if (!EventLog.SourceExists(RWAEventLogSource))
			{
				// Registers the RWA source in the Application log before anything else in this
				// method.
				EventLog.CreateEventSource(RWAEventLogSource, "Application");
			}

			// The account is looked up in the metabase whatever the IIS version, so this method
			// needs a WebUtil directory under the root of site 1. GetAnonymousUserName throws
			// otherwise.
			var user = GetAnonymousUserName("WebUtil", traceLog);
			
			// setup event log source
			if (!EventLog.SourceExists(RWAEventLogSource))
			{
				// After the registration above, this second check finds the source and does
				// nothing.
				EventLog.CreateEventSource(RWAEventLogSource, "Application");
			}

			// setup temporary files folder permissions
			var tempDir = Path.Combine(installFolder, @"WebApps\WebUtil\Temporary Files");

			// The folder is created if needed, so the ACL call has a target.
			if (!Directory.Exists(tempDir)) {	Directory.CreateDirectory(tempDir); }


			Base.SecurityUtils.SetDirectoryPermissions(tempDir, user, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);

			// ExecuteKey gives the account read access to the Install key. The method returns
			// false on every path that completes.
			Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", user, System.Security.AccessControl.RegistryRights.ExecuteKey, System.Security.AccessControl.AccessControlType.Allow, traceLog);

            return false;
		}

		/// <summary>
		/// Configure RWA
		/// </summary>
        [ComVisible(false)]
		public static bool ConfigureRWA(string installFolder, bool isUpgrade, EzTrace traceLog)
		{
            // reboot is set only on the 7-and-later branches, from the ASP.NET or ASP.NET 4.5
            // feature result.
            bool reboot = false;
            // setup event log source
            if (!EventLog.SourceExists(RWAEventLogSource))
            {
                EventLog.CreateEventSource(RWAEventLogSource, "Application");
            }
            string waName = "WebUtil";
			string waPath = Path.Combine(installFolder, @"WebApps\WebUtil");
			
			var iisVer = IISVersion();
			string user;
			// Below 7, WebUtil and ig_common become metabase directories, with ig_common pointing
			// at a subfolder of WebUtil, and both are registered for ASP.NET 4.0.
			if (iisVer < IIS_SEVEN)
			{
				WelleTec.Install.Base.IISVirDir webAccess = new WelleTec.Install.Base.IISVirDir(waName, waPath);
				
				webAccess.EnableParentPaths = false;
				webAccess.DefaultDoc = "Default.aspx";
				webAccess.EmulateIE7 = true;

				webAccess.Create(traceLog);

				// Create RWA's virtual directory to access
				WelleTec.Install.Base.IISVirDir RWACommon = new WelleTec.Install.Base.IISVirDir("ig_common", Path.Combine(installFolder, @"WebApps\WebUtil\Infragistics"));
				//Remove the parent paths.
				RWACommon.EnableParentPaths = false;
				RWACommon.Create(traceLog);

				
				WelleTec.Install.Base.IIS.DotNet40RegIIS(webAccess.Name, traceLog);
				WelleTec.Install.Base.IIS.DotNet40RegIIS(RWACommon.Name, traceLog);

				WelleTec.Install.Base.IIS iis = new WelleTec.Install.Base.IIS(webAccess.Name);
				iis.EnableWebServiceExtensions(WelleTec.Install.Base.IISWebServiceExtension.ASPNet40, traceLog);

				// The account is read from the WebUtil directory created above.
				user = GetAnonymousUserName(waName, traceLog);
			}
			else if (iisVer == IIS_SEVEN || iisVer == IIS_SEVEN_5)
			{
				// On 7 and 75, WebUtil becomes an app and ig_common a root-level directory through
				// the null appName. The IE7 header is added before the feature and 4.0 Classic
				// pool steps.
				CreateIIS7App(waName, waPath, traceLog);
				CreateIIS7VDir(null, "ig_common", Path.Combine(installFolder, @"WebApps\WebUtil\Infragistics"), traceLog);
				EmulateIE7(waName, traceLog);

                WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
                var aspRequired = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET, traceLog);

                WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);

				SetIIS7ClassicNet40AppPool(waName, traceLog);

                reboot = aspRequired; 
                user = IIS_7_AnonymousUser;
			}
            else
            {
                CreateIIS7App(waName, waPath, traceLog);
                CreateIIS7VDir(null, "ig_common", Path.Combine(installFolder, @"WebApps\WebUtil\Infragistics"), traceLog);
                EmulateIE7(waName, traceLog);

                WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
                var aspRequired = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET45, traceLog);

                WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);

                SetIIS8ClassicNet45AppPool(waName, traceLog);

                reboot = aspRequired;
                user = IIS_7_AnonymousUser;
            }

            // Repeats the source check from the top of the method, registering the source only if
            // it is still missing.
            if (!EventLog.SourceExists(RWAEventLogSource))
            {
                EventLog.CreateEventSource(RWAEventLogSource, "Application");
            }

			var registryAccessRights = System.Security.AccessControl.RegistryRights.ExecuteKey;

			// temporary files folder
			var tempDir = Path.Combine(installFolder, @"WebApps\WebUtil\Temporary Files");
			
			if (!Directory.Exists(tempDir)) {	Directory.CreateDirectory(tempDir); }
			
			// The WebUtil Temporary Files folder gets full control for the account the branch
			// chose.
			Base.SecurityUtils.SetDirectoryPermissions(tempDir, user, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
					
			Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", user, registryAccessRights, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            return reboot;
        }

        [ComVisible(false)]
		public static void DeconfigureRWA(string installFolder, EzTrace traceLog)
		{
            string cName = "WebUtil";
            string cPath = Path.Combine(installFolder, @"WebApps\WebUtil");

            WelleTec.Install.Base.IISVirDir WebUtil = new WelleTec.Install.Base.IISVirDir(cName, cPath);
            WebUtil.Delete(traceLog);

            WelleTec.Install.Base.IISVirDir RWCCommon = new WelleTec.Install.Base.IISVirDir("ig_common", Path.Combine(cPath, "Infragistics"));
            RWCCommon.Delete(traceLog);

            //delete the old temporary files folder
            cPath = Path.Combine(cPath, @"Temporary Files");
            // The folder is deleted only if it still exists.
            if (Directory.Exists(cPath))
            {
                // Recursive delete of Temporary Files. An exception here, such as from a file in
                // use, reaches the caller after both virtual directories are already gone.
                Directory.Delete(cPath, true);
            }
		}

		#endregion




        
		/// <summary>
		/// Configure Web EFM
		/// </summary>
        [ComVisible(false)]
		public static bool ConfigureWebEFM(string installFolder, bool isUpgrade, EzTrace traceLog)
		{
			// reboot stays false below 7; on later versions it is the OR of the ASP and ASP.NET
			// feature results.
			bool reboot = false;
			string cName = "WebEFM";
			string cPath = Path.Combine(installFolder, @"WebApps\WebEFM");

			int iisVer = IISVersion();
			string user;
			
			// Below 7, the directory has the ASP and ASP.NET 4.0 extensions enabled together in
			// one call.
			if (iisVer < IIS_SEVEN)
			{
				WelleTec.Install.Base.IISVirDir webEFM = new WelleTec.Install.Base.IISVirDir(cName, cPath);
				webEFM.EnableParentPaths = false;
				webEFM.DefaultDoc = "Default.aspx";
				webEFM.Create(traceLog);

				WelleTec.Install.Base.IIS.DotNet40RegIIS(webEFM.Name, traceLog);
				// use this since there is an .asp file in this app
				WelleTec.Install.Base.IIS iis = new WelleTec.Install.Base.IIS(webEFM.Name);
				iis.EnableWebServiceExtensions(WelleTec.Install.Base.IISWebServiceExtension.ASP | WelleTec.Install.Base.IISWebServiceExtension.ASPNet40, traceLog);
				
				user = GetAnonymousUserName (cName, traceLog);
			}
			else if (iisVer == IIS_SEVEN || iisVer == IIS_SEVEN_5)
			{
				CreateIIS7App(cName, cPath, traceLog);
				
				WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
				
				reboot = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASP, traceLog);
				var aspNetRequired = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET, traceLog);
				
				WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
				SetIIS7ClassicNet40AppPool(cName, traceLog);
				
				reboot |=  aspNetRequired;

				// Unlike the other 7-and-later paths in this class, WebEFM grants its rights to
				// the IIS_IUSRS group rather than to IUSR.
				user = IIS_7_5_AnonymousUser;
			}
            else
            {
                CreateIIS7App(cName, cPath, traceLog);

                WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
                reboot = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASP, traceLog);
                var aspNetRequired = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET45, traceLog);

                WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
                SetIIS8ClassicNet45AppPool(cName, traceLog);
                
                reboot |= aspNetRequired;

                user = IIS_7_5_AnonymousUser;

            }

			
			
			// setup temporary files folder permissions
			var tempDir = Path.Combine(installFolder, @"WebApps\WebEFM\Temporary Files");
			
			// Temporary Files under WebEFM is created if missing, then given full control for that
			// account.
			if (!Directory.Exists(tempDir)) {	Directory.CreateDirectory(tempDir); }
				
			Base.SecurityUtils.SetDirectoryPermissions(tempDir, user, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			
			var registryAccessRights = System.Security.AccessControl.RegistryRights.ExecuteKey;
			WelleTec.Install.Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", user, registryAccessRights, System.Security.AccessControl.AccessControlType.Allow, traceLog);


			return reboot;

		}


		/// <summary>
		/// Deconfigure Web EFM
		/// </summary>
        [ComVisible(false)]
		public static void DeconfigureWebEFM(string installFolder, EzTrace traceLog)
		{
            string dName = "WebEFM";
            string dPath = Path.Combine(installFolder, @"WebApps\WebEFM");
            WelleTec.Install.Base.IISVirDir webEFM = new WelleTec.Install.Base.IISVirDir(dName, dPath);
            webEFM.Delete(traceLog);
		}




        /// <summary>
		/// Configure SOAP Server
		/// </summary>
        [ComVisible(false)]
		public static void ConfigureSOAPServer(string installFolder, bool isUpgrade, EzTrace traceLog)
		{
			string cName = "RfIpcSoapServer";
			string cPath = Path.Combine(installFolder, @"WebApps\SOAP Server");
			
			// dllPath is the DLL path after ToShortPathName. It is computed for every version, but
			// only the below-7 script maps use it.
			string dllPath = PathUtils.ToShortPathName(Path.Combine(installFolder, @"WebApps\SOAP Server\RFIpcSoapServer.dll"));
			traceLog.Verbose("Found short path to Soap Dll: "+dllPath);

			var iisVer = IISVersion();
			string user;
			if (iisVer < IIS_SEVEN)
			{
				// create the virtual directory
				WelleTec.Install.Base.IISVirDir iisVirDir = new WelleTec.Install.Base.IISVirDir(cName, cPath);
				iisVirDir.EnableParentPaths = false;
				// Read, execute and script access are combined as flags into one value.
				iisVirDir.Access = WelleTec.Install.Base.IISVirDir.AccessFlags.Read
					| WelleTec.Install.Base.IISVirDir.AccessFlags.Execute
						| WelleTec.Install.Base.IISVirDir.AccessFlags.Script;

				iisVirDir.DefaultDoc = "Default.asp";

				// Two script maps send .dll and .srf requests to the same DLL for four verbs.
				// Split turns "GET,HEAD,POST,DEBUG" into the array that AppMapping takes.
				List<WelleTec.Install.Base.IISVirDir.AppMapping> mappings = new List<WelleTec.Install.Base.IISVirDir.AppMapping>();
				mappings.Add(new WelleTec.Install.Base.IISVirDir.AppMapping(".dll", dllPath, "GET,HEAD,POST,DEBUG".Split(',')));
				mappings.Add(new WelleTec.Install.Base.IISVirDir.AppMapping(".srf", dllPath, "GET,HEAD,POST,DEBUG".Split(',')));
				iisVirDir.ScriptMaps = mappings.ToArray();

				iisVirDir.Create(traceLog);

				WelleTec.Install.Base.IIS iis = new WelleTec.Install.Base.IIS(iisVirDir.Name);
				iis.EnableWebServiceExtensions(WelleTec.Install.Base.IISWebServiceExtension.ISAPI, traceLog);

				user = GetAnonymousUserName("RfIpcSoapServer", traceLog);
			}
            else if (iisVer == IIS_SEVEN || iisVer == IIS_SEVEN_5)
            {
				// On 7 and later only the ISAPI extension feature is added; the pool setter is the
				// only step that depends on the version.
				CreateIIS7App(cName, cPath, traceLog);
				
				WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
				WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ISAPIEXT, traceLog);
				
                WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
				SetIIS7ClassicNet40AppPool(cName, traceLog);
                
                user = IIS_7_AnonymousUser;
			}
            else
            {
                CreateIIS7App(cName, cPath, traceLog);

                WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
                WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ISAPIEXT, traceLog);

                WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
                SetIIS8ClassicNet45AppPool(cName, traceLog);

                user = IIS_7_AnonymousUser;
			}

            // Rights here are narrower than for the other apps: read on the Install key, and
            // ReadAndExecute rather than full control on the SOAP Server folder.
            var registryAccessRights = System.Security.AccessControl.RegistryRights.ExecuteKey;
            WelleTec.Install.Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", user, registryAccessRights, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            WelleTec.Install.Base.SecurityUtils.SetDirectoryPermissions(cPath, user, FileSystemRights.ReadAndExecute, System.Security.AccessControl.AccessControlType.Allow, traceLog);
		}


		/// <summary>
		/// Deconfigure SOAP Server
		/// </summary>
        [ComVisible(false)]
		public static void DeconfigureSOAPServer(string installFolder, EzTrace traceLog)
		{
            string cName = "RfIpcSoapServer";
            string cPath = Path.Combine(installFolder, @"WebApps\SOAP Server");
            WelleTec.Install.Base.IISVirDir RFIPCSoapServer = new WelleTec.Install.Base.IISVirDir(cName, cPath);
            RFIPCSoapServer.Delete(traceLog);
		}





        /// <summary>
        /// Configure Outlook Mail App
        /// </summary>
        [ComVisible(false)]
        public static bool ConfigureOfficeMailApp(string installFolder, string serverName, EzTrace traceLog)
        {
            // Same shape as ConfigureDashboard for a single app, RFMailApp, whose folder name
            // differs from the app name.
            bool reboot = false;
            string dName = "RFMailApp";
            string dPath = Path.Combine(installFolder, @"WebApps\OutlookMailApp");
            traceLog.Info(string.Format("IIS Version is '{0}'", IISVersion()));

            int iisVer = IISVersion();
            string user;

            if (iisVer < IIS_SEVEN)
            {
                WelleTec.Install.Base.IISVirDir OutlookMailAppSite = new WelleTec.Install.Base.IISVirDir(dName, dPath);
                //Remove the parent paths.
                OutlookMailAppSite.EnableParentPaths = false;
                // The default document is a nested HTML page rather than an .aspx file.
                OutlookMailAppSite.DefaultDoc = "AppCompose/Home/Home.html";
                OutlookMailAppSite.EmulateIE7 = true;
                OutlookMailAppSite.Create(traceLog);

                // ig_common below 7 points at the same folder as the app itself.
                WelleTec.Install.Base.IISVirDir outlookMailAppCommon = new WelleTec.Install.Base.IISVirDir("ig_common", Path.Combine(installFolder, @"WebApps\OutlookMailApp"));
                //Remove the parent paths.
                outlookMailAppCommon.EnableParentPaths = false;
                outlookMailAppCommon.Create(traceLog);

                WelleTec.Install.Base.IIS.DotNet40RegIIS(OutlookMailAppSite.Name, traceLog);

                WelleTec.Install.Base.IIS iis = new WelleTec.Install.Base.IIS(OutlookMailAppSite.Name);
                iis.EnableWebServiceExtensions(WelleTec.Install.Base.IISWebServiceExtension.ASPNet40, traceLog);

                user = GetAnonymousUserName(dName, traceLog);
            }
            else
            {
                traceLog.Info("Creating the WelleTec Outlook MailApp web sites");

                CreateIIS7App(dName, dPath, traceLog);

                WelleTec.Install.Base.Server2K8.InstallPath = installFolder;
                // HTTP redirection sets the flag first, and the version-specific ASP.NET feature
                // result is ORed into it.
                reboot = WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.HTTPREDIRECTION, traceLog);

                if (iisVer == IIS_SEVEN || iisVer == IIS_SEVEN_5)
                {
                    reboot |= WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET, traceLog);
                    WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
                    SetIIS7Net40AppPool("RFMailApp", traceLog);
                }
                else
                {
                    reboot |= WelleTec.Install.Base.Server2K8.AddServerFeature(Install.Base.ServerFeature.ASPDOTNET45, traceLog);
                    WelleTec.Install.Base.IIS.DotNet40OnlyRegIIS(traceLog);
                    SetIIS8Net45AppPool("RFMailApp", traceLog);
                }

                // dName is given the value it already holds; it only labels the unlock log lines
                // that follow.
                dName = "RFMailApp";

                // unlock config sections

                traceLog.Info("unlock config sections for Ofiice MailApp");

                var how = @"Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
                // These are the same four server-level unlocks that ConfigureDashboard issues, so
                // either method leaves the sections unlocked on its own.
                var args = string.Format(@"unlock config /section:anonymousAuthentication");

                IIS.RunAppCMD(how, dName, args, traceLog);

                how = @"Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
                args = string.Format(@"unlock config /section:basicAuthentication");

                IIS.RunAppCMD(how, dName, args, traceLog);

                how = @"Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
                args = string.Format(@"unlock config /section:windowsAuthentication");

                IIS.RunAppCMD(how, dName, args, traceLog);


                how = @"Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'";
                args = string.Format(@"unlock config /section:digestAuthentication");

                IIS.RunAppCMD(how, dName, args, traceLog);

                user = IIS_7_AnonymousUser;

            }
            // setup event log source
            if (!EventLog.SourceExists(RWAEventLogSource))
            {
                // This registers the RWA source in a separate log, but only if it does not exist
                // yet. When ConfigureRWA or ConfigureRwaTempFolder ran first, the source stays in
                // Application, so the log it lands in depends on call order.
                EventLog.CreateEventSource(RWAEventLogSource, "WelleTec");
            }
            Base.SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", user, System.Security.AccessControl.RegistryRights.ExecuteKey, System.Security.AccessControl.AccessControlType.Allow, traceLog);

            traceLog.Info("Setting folder and file permission for WelleTec Outlook MailApp");
            Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), user, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp"), "NETWORK SERVICE", FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            // NETWORK SERVICE gets full control on the app folder, its Config\UsersConfig.xml and
            // its Logs folder, and the chosen account also gets Logs.
            Base.SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Config\UsersConfig.xml"), "NETWORK SERVICE", FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
			Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Logs"), "NETWORK SERVICE", FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Logs"), user, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);

            // only need to modify permissions above IIS 7
            if (IISVersion() > IIS_SEVEN)
            {
                // For 75, 8 and 10, IIS_IUSRS receives the matching grants; at 7 or below they are
                // skipped.
                Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
                Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
                Base.SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Config\UsersConfig.xml"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
                Base.SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Logs"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow, traceLog);
            }

            // The manifest rewrite runs last and uses dPath, the app's physical folder, which the
            // dName reassignments above do not change.
            traceLog.Info("Updating WelleTec Outlook MailApp manifest file URL");
			//Update app manifest with remote end point URL
			UpdateAppManifestWithIP(dPath, traceLog);

            return reboot;
        }

        private static void UpdateAppManifestWithIP(string folderPath, EzTrace traceLog)
        {
            var manifestPath = folderPath + "\\Manifest\\WelleTecOutlookMailApp.xml";
            traceLog.Info("WelleTec Outlook MailApp: Getting the IP");
            var metadataIpAddress = GetAppRemoteURL();
            // The scheme is https even when GetAppRemoteURL found no https binding and returned
            // the bare host name.
            metadataIpAddress = "https://" + metadataIpAddress + "/RFMailApp";
            traceLog.Info("WelleTec Outlook MailApp: website URL is " + metadataIpAddress);
            var nodeNames = new String[] { "IconUrl", "HighResolutionIconUrl" };

            var detailsNodeNames = new String[] { "DesktopSettings", "TabletSettings", "PhoneSettings" };
            traceLog.Info("WelleTec Outlook MailApp: Reading the manifest file from " + folderPath);
            // Finding XML file.    
            XDocument xdoc = XDocument.Load(manifestPath);
            // Element names are matched in the root's default namespace, so elements in any other
            // namespace are not found.
            XNamespace prefix = xdoc.Root.GetDefaultNamespace();

            //Finding all elements with the name ‘IconUrl’ and ‘HighResolutionIconUrl’ and update the “DefaultValue” attribute. 
            foreach (string nodeName in nodeNames)
            {
                // SingleOrDefault returns null when the manifest lacks the element, which
                // UpdateDefaultValueUrl skips, and throws if the element occurs more than once in
                // the document.
                var iconURLElement = xdoc.Descendants(prefix + nodeName).Select(p => p).SingleOrDefault();
                UpdateDefaultValueUrl(iconURLElement, metadataIpAddress);
            }

            //Updating the SourceLocation element for all the request settings 
            var retrieveRequestSettings = xdoc.Descendants(prefix + "FormSettings").Elements(prefix + "Form").Select(p => p).ToList();
            // Visits each Form under FormSettings and, for each of the desktop, tablet and phone
            // settings, updates its single SourceLocation; a missing one is skipped.
            foreach (var retrieveElem in retrieveRequestSettings)
            {
                foreach (string nodeName in detailsNodeNames)
                {
                    var sourceLocation = retrieveElem.Elements(prefix + nodeName).Elements(prefix + "SourceLocation").Select(ele => ele).SingleOrDefault();
                    UpdateDefaultValueUrl(sourceLocation, metadataIpAddress);
                }
            }
            // Saved back to the same file, so the token text is replaced for good and a second run
            // finds nothing left to replace.
            xdoc.Save(manifestPath);
            traceLog.Info("WelleTec Outlook MailApp: Updated the remote URL in manifest file.");
        }

        /// <summary>
        /// Only the token text is replaced, and anything around it in the URL is kept. A null
        /// element is ignored, but an element that is present must carry a DefaultValue attribute.
        /// </summary>
        private static void UpdateDefaultValueUrl(XElement element, string hostURL)
        {
            if (element != null)
            {
                XAttribute defatulValue = element.Attribute("DefaultValue");
                var urlValue = defatulValue.Value;
                defatulValue.Value = urlValue.Replace("~remoteAppUrl", hostURL);
            }
        }

        [ComVisible(false)]
        public static string GetAppRemoteURL()
        {
            // Dns.GetHostName gives the DNS host name, not an address, even though the variable is
            // called ipAddress.
            var ipAddress = System.Net.Dns.GetHostName();
            var iisElements = IIS.GetBindingsXML();
            if (string.IsNullOrEmpty(iisElements))
                return ipAddress;
            var xDoc = XDocument.Parse(iisElements);
            // A SITE element without a bindings attribute contributes an empty string, so the
            // Split below still works on it.
            var attributes = xDoc.Root.Elements("SITE").Select(p => (string)p.Attribute("bindings") ?? string.Empty).ToList();
            if (attributes.Count > 0)
            {
                var bindings = attributes[0].Split(',');
                foreach (string b in bindings)
                {
                    if (b.StartsWith("https"))
                    {
                        var firstIndx = b.IndexOf(":");
                        var lastIndx = b.LastIndexOf(":");
                        ipAddress += b.Substring(firstIndx, lastIndx - firstIndx);
                        break;
                    }
                }
            }
            return ipAddress;
        }



        /// <summary>
        /// Deconfigure Outlook Mail App
        /// </summary>
        [ComVisible(false)]
        public static void DeconfigureOfficeMailApp(string installFolder, EzTrace traceLog)
        {
            string dName = "RFMailApp";
            string dPath = Path.Combine(installFolder, @"WebApps\OutlookMailApp");

            WelleTec.Install.Base.IISVirDir OutlookMailAppSite = new WelleTec.Install.Base.IISVirDir(dName, dPath);
            OutlookMailAppSite.Delete(traceLog);
        }
    }
}
