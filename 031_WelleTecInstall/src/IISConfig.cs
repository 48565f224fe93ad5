/*
 * Installs and removes the server-side web applications on IIS. The Configure method for each web
 * app creates a virtual directory or application, adds Windows server features, picks an
 * application pool, and grants folder and registry rights to the anonymous web account and NETWORK
 * SERVICE. Each Deconfigure method deletes the matching virtual directory. Most branches start
 * from IISVersion, which reads the W3SVC registry values and encodes 7.5 as 75, so callers split
 * into a metabase path below 7 and an appcmd path from 7 up. On the older path the anonymous
 * account is read back from the metabase after the directory exists; on the newer path it is a
 * fixed built-in name. Several Configure methods return whether any added server feature asked for
 * a reboot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Text;
using WelleTec.Toolbox.Extended.Diagnostics;
using WelleTec.Toolbox.Extended.IO;

using System.Runtime.InteropServices;

using WelleTec.Install.Base;
using System.Diagnostics;
using System.IO;
using System.DirectoryServices;
using System.Security.AccessControl;
using System.Security.Principal;
using WelleTec.Tools.Security;
using System.Xml.Linq;
using System.Resources;
using System.Net;

namespace WelleTec.Install {
  public static class IISConfig {

    /// <summary>
    /// Registry path in the backslash-prefixed hive form that RegistryUtil takes throughout this
    /// class; IISVersion reads the major and minor IIS version values under it, passing 0 as the
    /// default when a value is absent.
    /// </summary>
    private const string regKeyName = @"\HKLM\SYSTEM\CurrentControlSet\Services\W3SVC\Parameters";
    private const string regValueName = @"MajorVersion";
    private const string regValueNameMinor = @"MinorVersion";

    /// <summary>
    /// Codes compared against the result of IISVersion: 7 means 7.0, 75 means 7.5 (major times ten
    /// plus minor), and 8 means any 8.x release.
    /// </summary>
    private const int IIS_SEVEN = 7;
    /// <summary>
    /// Because 75 is numerically above 8, any test meaning "IIS 8 or later" has to exclude
    /// IIS_SEVEN_5 explicitly, as ConfigureEDC does, and any test "&gt; IIS_SEVEN" includes 7.5.
    /// </summary>
    private const int IIS_SEVEN_5 = 75;
    private const int IIS_EIGHT = 8;

    /// <summary>
    /// IUSR is the built-in anonymous account and IIS_IUSRS the built-in worker group of IIS 7 and
    /// later; the 7+ branches grant rights to these fixed names, while the pre-7 branches read the
    /// account from the metabase instead.
    /// </summary>
    private const string IIS_7_AnonymousUser = "IUSR";
    private const string IIS_7_5_AnonymousUser = "IIS_IUSRS";

    /// <summary>
    /// Event log source names, registered only when absent. A source belongs to one log, so
    /// whichever method registers a source first fixes its log; later callers see SourceExists and
    /// skip creation.
    /// </summary>
    private const String CertifiedDeliveryEventLogSource = "RFCertifiedDelivery";
    private const String RWAEventLogSource = "RFWebAccess";
    private const String DashboardEventLogSource = "WelleTec.Connectors.REST.Service";

    // Configure a new Section 508 client installation.
    //
    [DllImport("rfwc.dll", EntryPoint = "InstallConfig", CallingConvention = CallingConvention.StdCall)]
    [CLSCompliant(false)]
    public static extern int Section508ClientInstall([In, MarshalAs(UnmanagedType.I4)] int noUI, [In, MarshalAs(UnmanagedType.LPStr)] string sServerName);

    /// <summary>
    /// Folds the IIS version into one int: 7.0 gives 7, 7.5 gives 75, 8.0 and 8.5 both give 8, 10.0
    /// gives 10, and a missing key gives 0, which the version checks treat as the pre-7 metabase
    /// path. Major 7 with minor 1 to 4 falls to the last branch and also gives 7. The registry is
    /// read again on every call.
    /// </summary>
    private static int IISVersion () {
      int iisMajorVersion = RegistryUtil.GetValue<int>(regKeyName, regValueName, 0);
      int iisMinorVersion = RegistryUtil.GetValue<int>(regKeyName, regValueNameMinor, 0);

      if (iisMajorVersion == IIS_SEVEN && iisMinorVersion == 0) {
        return iisMajorVersion;
      } else if (iisMajorVersion == IIS_SEVEN && iisMinorVersion >= 5) {
          // The only place the minor version is folded in; with major 7 and minor 5 this yields 7
          // * 10 + 5 = 75, matching IIS_SEVEN_5.
          return iisMajorVersion * 10 + iisMinorVersion;
      } else if (iisMajorVersion == IIS_EIGHT) {
        return iisMajorVersion;
      } else
        return iisMajorVersion;
    }

    /// <summary>
    /// Reads the AnonymousUserName property of the named virtual directory under the root of site 1
    /// through the ADSI IIS provider; the pre-7 branches call it after creating that directory, and
    /// ConfigureRwaTempFolder calls it directly. Any failure is logged and rethrown wrapped with
    /// the directory name, so the caller stops before setting any permission.
    /// </summary>
    private static string GetAnonymousUserName (string name, EzTrace traceLog) {
      try {

        //Get Anonymous user name from meta base
        DirectoryEntry de = new DirectoryEntry("IIS://localhost/W3SVC/1/Root");

        // Find matches on both the name and the schema class IIsWebVirtualDir; if the property has
        // no value, ToString on null throws and lands in the catch below.
        return de.Children.Find(name, "IIsWebVirtualDir").Properties["AnonymousUserName"].Value.ToString();
      } catch (Exception error) {
        string msg = "Failed to retrieve anonymous user name: " + name;

        traceLog.Error(msg, error);
        throw new Exception(msg, error);
      }
    }

    /// <summary>
    /// Builds an appcmd "add app" command that creates /name under the site literally named Default
    /// Web Site, pointing at path. The physical path is quoted so folders with spaces, such as
    /// "SOAP Server", survive. The app must exist before the pool helpers run "set app" on it,
    /// which is why the 7+ branches call this first.
    /// </summary>
    private static void CreateIIS7App (string name, string path, EzTrace traceLog) {
      string appCmdArgs = string.Format("add app /site.name:\"Default Web Site\" /path:/{0} /physicalPath:\"{1}\"", name, path);
      IIS.RunAppCMD("Creating IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);


    }

    /// <summary>
    /// Adds a virtual directory under an app; a null or empty appName leaves only the site in
    /// /app.name. Example: appName null and dirName ig_common give /app.name:"Default Web Site"/
    /// /path:/ig_common, putting the directory at the site root, as ConfigureRWA uses it.
    /// </summary>
    private static void CreateIIS7VDir (string appName, string dirName, string path, EzTrace traceLog) {
      string appCmdArgs = string.Format("add vdir /app.name:\"Default Web Site\"/{0} /path:/{1} /physicalPath:\"{2}\"", string.IsNullOrEmpty(appName) ? "" : appName, dirName, path);
      IIS.RunAppCMD("Creating IIS7 VDIR:'{0}', CMD:'{1}', ARGS:'{2}'", dirName, appCmdArgs, traceLog);
    }

    /// <summary>
    /// Moves the app into the pool named "ASP.NET v4.0 Classic", then turns on 32-bit mode for that
    /// whole pool. Every app sharing the pool therefore runs 32-bit, not just this one. The pool is
    /// referenced by name only and is not created here.
    /// </summary>
    public static void SetIIS7ClassicNet40AppPool (string name, EzTrace traceLog) {      
      string appCmdArgs = string.Format("set app \"Default Web Site\"/{0} /applicationPool:\"ASP.NET v4.0 Classic\"", name);
      IIS.RunAppCMD("Setting IIS7 Classic Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

      appCmdArgs = string.Format("set apppool /apppool.name:\"ASP.NET v4.0 Classic\" /enable32BitAppOnWin64:true");
      IIS.RunAppCMD("Setting IIS7 Classic Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);
    }

    /// <summary>
    /// The same two steps for the ".NET v4.5 Classic" pool, chosen by callers on version codes
    /// other than 7 and 75; the 32-bit switch again applies to the whole pool.
    /// </summary>
    public static void SetIIS8ClassicNet45AppPool(string name, EzTrace traceLog)
    {
      string appCmdArgs = string.Format("set app \"Default Web Site\"/{0} /applicationPool:\".NET v4.5 Classic\"", name);
      IIS.RunAppCMD("Setting IIS8 Classic Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

      appCmdArgs = string.Format("set apppool /apppool.name:\".NET v4.5 Classic\" /enable32BitAppOnWin64:true");
      IIS.RunAppCMD("Setting IIS8 Classic Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);
    }

    /// <summary>
    /// Non-Classic counterpart of the helper above, using the "ASP.NET v4.0" pool; Dashboard,
    /// RFREST and the mail app use these non-Classic pools, while the other apps go into the
    /// Classic pools.
    /// </summary>
    public static void SetIIS7Net40AppPool (string name, EzTrace traceLog) {
      string appCmdArgs = string.Format("set app \"Default Web Site\"/{0} /applicationPool:\"ASP.NET v4.0\"", name);
      IIS.RunAppCMD("Setting IIS7 Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

      appCmdArgs = string.Format("set apppool /apppool.name:\"ASP.NET v4.0\" /enable32BitAppOnWin64:true");
      IIS.RunAppCMD("Setting IIS7 Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);
    }

    /// <summary>
    /// Non-Classic 4.5 counterpart, used for Dashboard, RFREST and the mail app on version codes
    /// other than 7 and 75.
    /// </summary>
    public static void SetIIS8Net45AppPool(string name, EzTrace traceLog)
    {
      string appCmdArgs = string.Format("set app \"Default Web Site\"/{0} /applicationPool:\".NET v4.5\"", name);
      IIS.RunAppCMD("Setting IIS8 Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

      appCmdArgs = string.Format("set apppool /apppool.name:\".NET v4.5\" /enable32BitAppOnWin64:true");
      IIS.RunAppCMD("Setting IIS8 Pool for APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);
    }

    /// <summary>
    /// Appends an X-UA-Compatible entry to the customHeaders collection of the app's httpProtocol
    /// section. The app is addressed by a localhost URL config path, and the + prefix adds a
    /// collection entry. The 7+ branches call this where the pre-7 branches set
    /// IISVirDir.EmulateIE7 instead.
    /// </summary>
    private static void EmulateIE7 (string appName, EzTrace traceLog) {
      string appCmdArgs = string.Format("set config \"http://localhost/{0}\" /section:httpProtocol /+customHeaders.[name='X-UA-Compatible',value='IE=EmulateIE7']", appName);
      IIS.RunAppCMD("Setting IE7 Emulation HTTP Header for APP:'{0}', CMD:'{1}', ARGS:'{2}'", appName, appCmdArgs, traceLog);
    }
    #region 508 client //        
    // The 508 Client Control Panel
    //    
    public static void Configure508ClientControlpanel (string strInstallDir, string serverName) {
      // The native library, the control panel applet and the registered client path all live in
      // the Shared Files folder under the install folder.
      string filepath = Path.Combine(strInstallDir, "Shared Files");

      // Let's make sure rfwc.dll exists first.
      //
      IntPtr pHandle = IntPtr.Zero;
      // Probes for RFWC.dll in that folder before the imported InstallConfig entry point is
      // called, so a missing library surfaces here as a plain exception with a clear message.
      DllUtils.FindLibrary(Path.Combine(filepath, "RFWC.dll"), ref pHandle);
      if (pHandle == IntPtr.Zero) {
        throw new Exception("Unable to load rfwc.dll");
      }

      string strKey = @"Software\WelleTec\FaxUtilWeb";
      // Creates the HKLM settings key that CreateIISApplication later grants rights on and
      // Deconfigure508ClientIis7 deletes.
      RegistryUtil.Create(@"\HKLM\" + strKey);

      // Set people up for successful installation with other products, the server setup.
      //
      IISConfig.Section508ClientInstall(1, serverName);

      string cplPath = Path.Combine(filepath, "RFWCLauncher.cpl");
      // The applet path is stored in its 8.3 short form, so the registered value holds no spaces.
      cplPath = PathUtils.ToShortPathName(cplPath);
      // An entry under Control Panel\Cpls makes Windows load the applet file into the Control
      // Panel.
      RegistryUtil.SetValue(@"\HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Control Panel\Cpls", "RF WebClient", cplPath);

      // HKCR values record the Shared Files folder and a fixed English language for the client.
      RegistryUtil.SetValue(@"\HKCR\Welletec\Client", "Path", filepath);
      RegistryUtil.SetValue(@"\HKCR\Welletec\Client", "Language", "English");
    }

    #region configure IIS WebReporter (for optional multiple instances of application support)

    /// <summary>
    /// Only adds the Windows authentication feature of the web server role; no application,
    /// directory or permission is created here.
    /// </summary>
    public static void ConfigureWebReporter(string installFolder, string serverName, EzTrace traceLog) {
      Server2K8.AddServerFeature(ServerFeature.WEBWINDOWSAUTH, traceLog);
    }

    #endregion configure IIS WebReporter (for optional multiple instances of application support)

    #region configure 508 client for IIS7/8
    /// <summary>
    /// Creates a web site under IIS for the client
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="serverName"></param>
    /// <param name="traceLog"></param>
    public static void Configure508ClientIis7(string installFolder, string serverName, EzTrace traceLog) {
      // Runs the control panel and native client setup first, which creates the FaxUtilWeb
      // registry key, then publishes WebApps\WebClient as the WebClient application.
      string folderWebClientVDir = Path.Combine(installFolder, @"WebApps\WebClient");

      Configure508ClientControlpanel(installFolder, serverName);

      CreateIISApplication(installFolder, traceLog, "WebClient", folderWebClientVDir);
    }

    /// <summary>
    /// Covers IIS 7 and later only. It creates the app, adds the ISAPI extension and classic ASP
    /// features, and registers .NET 4. It then picks the Classic 4.0 pool on 7.0/7.5, or adds
    /// ASP.NET 4.5 and the Classic 4.5 pool otherwise. Next it unlocks handlers, allows unlisted
    /// ISAPI/CGI modules and adds a .woff2 MIME type server-wide. Last, it grants IUSR and NETWORK
    /// SERVICE full control on Cache, WebApps and three FaxUtilWeb keys.
    /// </summary>
    private static void CreateIISApplication(string installFolder, EzTrace traceLog, string name, string path) {
      // Create the web app
      CreateIIS7App(name, path, traceLog);

      // InstallPath is a static property on Server2K8, shared by every method here, so it is
      // assigned right before the feature calls that follow.
      Server2K8.InstallPath = installFolder;
      Server2K8.AddServerFeature(ServerFeature.ISAPIEXT, traceLog);

      Server2K8.AddServerFeature(ServerFeature.ASP, traceLog);
      IIS.DotNet40OnlyRegIIS(traceLog);

      var iisVersion = IISVersion();
      // Only codes 7 and 75 take the 4.0 branch; every other value, including 8, 10 and 0, adds
      // ASP.NET 4.5 and uses the Classic 4.5 pool.
      if (iisVersion == IIS_SEVEN || iisVersion == IIS_SEVEN_5) {
        //For IIS7/7.5 we want the default Classic ASP mode
        SetIIS7ClassicNet40AppPool(name, traceLog);       
      }
      else {
        Server2K8.AddServerFeature(ServerFeature.ASPDOTNET45, traceLog);
        SetIIS8ClassicNet45AppPool(name, traceLog);
      }

      // Always the built-in IUSR here, since this method has no pre-7 branch to read an account
      // from the metabase.
      string userName = IIS_7_AnonymousUser;

      //Set Handlermapping permissions
      string appCmdArgs = string.Format("unlock config /section:handlers");
      // Unlocking the handlers section at server level is what allows the next command to store an
      // accessPolicy for this app; IIS rejects writes of a locked section below the server level.
      IIS.RunAppCMD("HandlerMapping Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

      // Read, Script and Execute let script and ISAPI handlers run in this app; the path "Default
      // Web Site/name" selects the app's configuration location.
      appCmdArgs = string.Format("set config \"Default Web Site/{0}\" /section:handlers /accessPolicy:Read,Script,Execute", name);
      IIS.RunAppCMD("HandlerMapping Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

      // A server-wide switch that lets ISAPI and CGI modules not named in the restriction list
      // load on any site.
      appCmdArgs = string.Format("set config /section:isapiCgiRestriction /notListedCGIsAllowed:True /notlistedISAPIsAllowed:True");
      IIS.RunAppCMD("isapiCgiRestriction IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

      // http://stackoverflow.com/questions/13406856/iis-7-5-web-font-service-displays-eot-with-mime-type-application-vnd-ms-fontob
      appCmdArgs = "set config /section:staticContent /+\"[fileExtension='.woff2',mimeType='application/font-woff2']\"";
      // Appends a static-content MIME mapping for .woff2 at server level; the + prefix adds an
      // entry to the collection rather than replacing the list.
      IIS.RunAppCMD("Mimetype setup for .woff2:  APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

      // The Cache folder under the app is created on demand so the grant below has a target;
      // CreateDirectory also creates any missing parent folders.
      string cacheFolder = Path.Combine(path, "Cache");
      if (!Directory.Exists(cacheFolder)) {
        Directory.CreateDirectory(cacheFolder);
      }
      SecurityUtils.SetDirectoryPermissions(cacheFolder, userName, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);

      // Set the permissions on web app
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, "WebApps"), userName, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      // The grants repeat for NETWORK SERVICE, first on the WebApps folder and then on the same
      // three registry keys, each key named separately.
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, "WebApps"), "NETWORK SERVICE", FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb", userName, RegistryRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb\Settings", userName, RegistryRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb\Settings\MagLevels", userName, RegistryRights.FullControl, AccessControlType.Allow, traceLog);

      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb", "NETWORK SERVICE", RegistryRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb\Settings", "NETWORK SERVICE", RegistryRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\FaxUtilWeb\Settings\MagLevels", "NETWORK SERVICE", RegistryRights.FullControl, AccessControlType.Allow, traceLog);
    }

    /// <summary>
    /// Deletes the web site
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="traceLog"></param>
    public static void Deconfigure508ClientIis7(string installFolder, EzTrace traceLog) {
      // The name and folder match those used by Configure508ClientIis7, since IISVirDir identifies
      // the directory to delete by them.
      string name = "WebClient";
      string folderWebClientVDir = Path.Combine(installFolder, @"WebApps\WebClient");

      // refresh the application
      // 
      string pathIISReset = Path.Combine(System.Environment.SystemDirectory, "iisreset.exe");
      // iisreset.exe in the system directory is run twice: /STOP before the removal, waited on so
      // IIS is down when the app is deleted, and /START at the end, which is not waited on.
      string processArgsReset1 = "/STOP";
      string processArgsReset2 = "/START";

      // stop the application, after timeout of the browser, the web app will terminate.
      System.Diagnostics.Process stopProcess = System.Diagnostics.Process.Start(pathIISReset, processArgsReset1);
      // Process.Start can return null when no new process is started, so the wait is guarded.
      if (stopProcess != null) {
        stopProcess.WaitForExit();
      }

      // remove the web app.
      IISVirDir iisVirDir = new IISVirDir(name, folderWebClientVDir);
      // Removes the WebClient application while IIS is stopped.
      iisVirDir.Delete(traceLog);

      string strKey = @"Software\WelleTec\FaxUtilWeb";
      // Deletes the HKLM settings key that Configure508ClientControlpanel created and
      // CreateIISApplication granted rights on, together with its subkeys as RegistryUtil.Delete
      // handles them.
      RegistryUtil.Delete(@"\HKLM\" + strKey);

      // start the application
      System.Diagnostics.Process.Start(pathIISReset, processArgsReset2);
    }

    #endregion configure 508 client for IIS7/8

    /// <summary>
    /// Configures the Dashboard website
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="serverName"></param>
    /// <param name="traceLog"></param>
    public static bool ConfigureDashboard(string installFolder, string serverName, EzTrace traceLog) {
      // Returns true when any feature added on the 7+ path reports that a reboot is needed; the
      // pre-7 path leaves it false. The |= chain runs every AddServerFeature call whatever the
      // earlier results were.
      bool needsReboot = false;
      string name = "Dashboard";

      string folderDashboard = Path.Combine(installFolder, @"WebApps\Dashboard");
      // The logged version and the version used for branching come from two separate registry
      // reads.
      traceLog.Info(string.Format("IIS Version is '{0}'", IISVersion()));

      string userName = null;
      int iisVersion = IISVersion();

      //Dashboard for IIS6
      if (iisVersion < IIS_SEVEN) {
        // create the web application
        IISVirDir iisApp = new IISVirDir(name, folderDashboard);
        // On the pre-7 path, IISVirDir builds metabase directories. Create must run before
        // DotNet40RegIIS and the anonymous-user lookup, because both address the directory by its
        // name.
        iisApp.EnableParentPaths = false;
        iisApp.DefaultDoc = "Default.aspx";

        iisApp.EmulateIE7 = true;
        iisApp.Create(traceLog);

        // A second directory, ig_common, points at the same Dashboard folder, and RFREST at its
        // own folder; both have parent paths disabled.
        new IISVirDir("ig_common", Path.Combine(installFolder, @"WebApps\Dashboard")) {
          EnableParentPaths = false,
        }.Create(traceLog);

        var restApp = new IISVirDir("RFREST", Path.Combine(installFolder, @"WebApps\RFREST")) {
          EnableParentPaths = false,
        };
        restApp.Create(traceLog);

        // .NET 4 is registered for each of the two apps separately, then the ASP.NET 4 web service
        // extension is allowed, because IIS 6 blocks unlisted web service extensions.
        IIS.DotNet40RegIIS(iisApp.Name, traceLog);
        IIS.DotNet40RegIIS(restApp.Name, traceLog);

        // enable support for asp
        IIS iis = new IIS(iisApp.Name);
        iis.EnableWebServiceExtensions(IISWebServiceExtension.ASPNet40, traceLog);
        // On IIS 6 the anonymous account is a per-directory setting, so it is read back from the
        // metabase rather than assumed.
        userName = GetAnonymousUserName(name, traceLog);
      }
      //Dashboard for IIS7/8
      else {
        traceLog.Info("Creating the Dashboard web sites");

        // Both apps are created before the features and pools are set up. The variables name and
        // folderDashboard are reused for RFREST, and name is set back to Dashboard afterwards for
        // the unlock messages.
        CreateIIS7App(name, folderDashboard, traceLog);

        name = "RFREST";
        folderDashboard = Path.Combine(installFolder, @"WebApps\RFREST");
        CreateIIS7App(name, folderDashboard, traceLog);

        Server2K8.InstallPath = installFolder;

        // HTTP redirection and Windows authentication are added on every 7+ version; the first
        // result seeds needsReboot and the later ones are OR-ed in.
        needsReboot = Server2K8.AddServerFeature(ServerFeature.HTTPREDIRECTION, traceLog);
        needsReboot |= Server2K8.AddServerFeature(ServerFeature.WEBWINDOWSAUTH, traceLog);
        // 7.0 and 7.5 get ASP.NET 4.0 and the non-Classic 4.0 pool; any other code reaching here,
        // such as 8 or 10, gets ASP.NET 4.5 and the non-Classic 4.5 pool.
        if (iisVersion == IIS_SEVEN || iisVersion == IIS_SEVEN_5) {
          needsReboot |= Server2K8.AddServerFeature(ServerFeature.ASPDOTNET, traceLog);
          IIS.DotNet40OnlyRegIIS(traceLog);
          SetIIS7Net40AppPool("Dashboard", traceLog);
          SetIIS7Net40AppPool("RFREST", traceLog);
        }
        else {
          needsReboot |= Server2K8.AddServerFeature(ServerFeature.ASPDOTNET45, traceLog);
          IIS.DotNet40OnlyRegIIS(traceLog);
          SetIIS8Net45AppPool("Dashboard", traceLog);
          SetIIS8Net45AppPool("RFREST", traceLog);
        }

        name = "Dashboard";

        //IIS7
        //To allow the Web.Config to use Integrated Windows authentication
        traceLog.Info("unlock config sections for Dashboard");
        // Unlocks the four authentication sections server-wide so the apps' own web.config files
        // may set them; IIS locks these sections at server level by default, and a web.config that
        // sets a locked section fails with a configuration error.
        string appCmdArgs = string.Format("unlock config /section:anonymousAuthentication");
        IIS.RunAppCMD("Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        appCmdArgs = string.Format("unlock config /section:basicAuthentication");
        IIS.RunAppCMD("Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        appCmdArgs = string.Format("unlock config /section:windowsAuthentication");
        IIS.RunAppCMD("Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        appCmdArgs = string.Format("unlock config /section:digestAuthentication");
        IIS.RunAppCMD("Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        // On the 7+ path the anonymous account is the fixed built-in IUSR.
        userName = IIS_7_AnonymousUser;
      }

      //create event source for logging errors for Dashboard
      if (!EventLog.SourceExists(DashboardEventLogSource)) {
        // CreateEventSource needs administrator rights and throws if the source is already
        // registered, hence the SourceExists guard. The Dashboard source goes into a custom log
        // rather than Application, and that log is created if absent.
        EventLog.CreateEventSource(DashboardEventLogSource, "WelleTec");
      }

      // ExecuteKey is the same right as ReadKey, so the account can only read the Install key. On
      // the pre-7 path the account is whatever name the metabase returned.
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", userName, System.Security.AccessControl.RegistryRights.ExecuteKey, System.Security.AccessControl.AccessControlType.Allow, traceLog);

      traceLog.Info("Setting folder and file permission for Dashboard");

      // The anonymous account gets full control over the whole WebApps tree, and NETWORK SERVICE
      // gets full control over the two app folders and the REST web.config file itself.
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), userName, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\Dashboard"), "NETWORK SERVICE", FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\RFREST"), "NETWORK SERVICE", FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\RFREST\web.config"), "NETWORK SERVICE", FileSystemRights.FullControl, AccessControlType.Allow, traceLog);

      // True for 75, 8, 10 and any higher code, and false for 7.0 and the pre-7 path; when true,
      // the IIS_IUSRS group receives the same folder and file rights.
      if (IISVersion() > IIS_SEVEN) {
        SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
        SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\Dashboard"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
        SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\RFREST"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
        SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\RFREST\web.config"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      }

      return needsReboot;
    }

    /// <summary>
    /// Reapplies only the REST web.config grants from ConfigureDashboard: always for NETWORK
    /// SERVICE, and for IIS_IUSRS when the version code is above 7. IIS itself is not touched.
    /// </summary>
    public static void UpdateDashboardConfigPermissions(string installFolder, EzTrace traceLog) {
      SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\RFREST\web.config"), "NETWORK SERVICE", FileSystemRights.FullControl, AccessControlType.Allow, traceLog);

      if (IISVersion() > IIS_SEVEN) {
        SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\RFREST\web.config"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      }
    }

    /// <summary>
    /// Deletes the Dashboard website (IIS9 and below)
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="traceLog"></param>
    public static void DeconfigureDashboard(string installFolder, EzTrace traceLog) {
      // remove the vdir
      string name = "Dashboard";
      // Deletes the Dashboard and RFREST directories, rebuilding each IISVirDir from the same name
      // and folder used when it was configured.
      string folderVDir = Path.Combine(installFolder, @"WebApps\Dashboard");
      IISVirDir iisVirDir = new IISVirDir(name, folderVDir);
      iisVirDir.Delete(traceLog);

      name = "RFREST";
      folderVDir = Path.Combine(installFolder, @"WebApps\RFREST");
      IISVirDir iisVirDir2 = new IISVirDir(name, folderVDir);
      iisVirDir2.Delete(traceLog);
    }
    #endregion configure 508 client for IIS7/8



    #region Configure IIS and wherever needed for XML
    /// <summary>
    /// Configures the WelleTec Java API
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="isUpgrade"></param>
    /// <param name="traceLog"></param>
    public static void ConfigureJavaXML(string installFolder, bool isUpgrade, EzTrace traceLog) {
      //Don't do anything for an upgrade
      if (isUpgrade) return;

      // root path to welletec web server
      //      
      string name = "rfxml";
      // Upgrades return before this point, so an existing rfxml app and its grants are left as
      // they are. The app is served from WebApps\XML, while the grants below target the Production
      // XML, XSL and Inbox folders.
      string folderXML = Path.Combine(installFolder, @"WebApps\XML");
      string userName;
      int iisVersion = IISVersion();

      //IIS 6
      //
      if (iisVersion < IIS_SEVEN) {
        // On the pre-7 path the metabase directory gets Read, Execute and Script access, and the
        // ISAPI web service extension is allowed so native extensions in the folder can run.
        IISVirDir iisVirDir = new IISVirDir(name, folderXML);
        iisVirDir.EnableParentPaths = false;
        iisVirDir.Access = IISVirDir.AccessFlags.Read | IISVirDir.AccessFlags.Execute | IISVirDir.AccessFlags.Script;
        iisVirDir.Create(traceLog);

        // enable support for ISAPI
        IIS iis = new IIS(iisVirDir.Name);
        iis.EnableWebServiceExtensions(IISWebServiceExtension.ISAPI, traceLog);
        userName = GetAnonymousUserName(name, traceLog);
      }
      //IIS 7
      else {
        // create the web application
        CreateIIS7App(name, folderXML, traceLog);

        Server2K8.InstallPath = installFolder;

        // ISAPI extensions are added on every 7+ version. The two tests below are complements:
        // codes 7 and 75 get ASP.NET 4.0 and the Classic 4.0 pool, while any other code gets
        // ASP.NET 4.5 and the Classic 4.5 pool. Exactly one pool helper therefore runs.
        Server2K8.AddServerFeature(ServerFeature.ISAPIEXT, traceLog);
        if (iisVersion == IIS_SEVEN || iisVersion == IIS_SEVEN_5) {
          Server2K8.AddServerFeature(ServerFeature.ASPDOTNET, traceLog);
        }

        if (iisVersion != IIS_SEVEN && iisVersion != IIS_SEVEN_5) {
          Server2K8.AddServerFeature(ServerFeature.ASPDOTNET45, traceLog);
          SetIIS8ClassicNet45AppPool(name, traceLog);
        }
        else {
          SetIIS7ClassicNet40AppPool(name, traceLog);
        }
        IIS.DotNet40OnlyRegIIS(traceLog);

        userName = IIS_7_AnonymousUser;

        //Set Handlermapping permissions
        string appCmdArgs = string.Format("unlock config /section:handlers");
        IIS.RunAppCMD("HandlerMapping Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        // The app path is written out literally as rfxml, then handlers are given Read, Script and
        // Execute, as CreateIISApplication does for its app.
        appCmdArgs = string.Format("set config \"Default Web Site/rfxml\" /section:handlers /accessPolicy:Read,Script,Execute");
        IIS.RunAppCMD("HandlerMapping Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        appCmdArgs = string.Format("set config /section:isapiCgiRestriction /notListedCGIsAllowed:True /notlistedISAPIsAllowed:True");
        IIS.RunAppCMD("isapiCgiRestriction IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);
      }

      // set IUSR permissions on Production\XML
      FileSystemRights sysRights = FileSystemRights.FullControl;
      // Both accounts get full control on the three Production folders and the INL key, but only
      // read access (ExecuteKey) on the Install key.
      RegistryRights regRights = RegistryRights.FullControl;

      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\XML"), userName, sysRights, AccessControlType.Allow, traceLog);
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\XML\XSL"), userName, sysRights, AccessControlType.Allow, traceLog);
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\Inbox"), userName, sysRights, AccessControlType.Allow, traceLog);

      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\XML"), "NETWORK SERVICE", sysRights, AccessControlType.Allow, traceLog);
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\XML\XSL"), "NETWORK SERVICE", sysRights, AccessControlType.Allow, traceLog);
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"Production\Inbox"), "NETWORK SERVICE", sysRights, AccessControlType.Allow, traceLog);

      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Production\INL", userName, regRights, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", userName, RegistryRights.ExecuteKey, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Production\INL", "NETWORK SERVICE", regRights, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", "NETWORK SERVICE", RegistryRights.ExecuteKey, AccessControlType.Allow, traceLog);
    }


    /// <summary>
    /// Deletes the WelleTec Java API
    /// </summary>    
    /// <param name="installFolder"></param>
    public static void DeconfigureJavaXML(string installFolder, EzTrace traceLog) {
      // Only the rfxml directory is removed; the folder and registry grants made by
      // ConfigureJavaXML stay in place.
      string name = "rfxml";

      string folderXML = Path.Combine(installFolder, @"WebApps\XML");
      IISVirDir iisVirDirXML = new IISVirDir(name, folderXML);
      iisVirDirXML.Delete(traceLog);
    }
    #endregion Configure IIS and wherever needed for XML

    /// <summary>
    /// Configures the Certified Delivery website (Secure Docs)
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="welleTecServerName"></param>
    /// <param name="IsUpgrade"></param>
    /// <param name="traceLog"></param>
    public static bool ConfigureSecureDocs(string installFolder, string welleTecServerName, bool IsUpgrade, EzTrace traceLog) {
      // Reports a reboot when either the ASP feature or the ASP.NET feature asks for one on the 7+
      // path; on the pre-7 path it stays false.
      bool needsReboot = false;
      string name = "SecureDocs";

      // On upgrade, the existing SecureDocs directory under site 1 is deleted with its subtree
      // through ADSI before it is recreated below. Any failure, such as the directory not
      // existing, is logged at verbose level only, and setup continues.
      if (IsUpgrade) {
        //Delete this first because of odd behavior on upgrades
        traceLog.Verbose(string.Format("Removing old {0} Virtual Directory for upgrade", name));

        try {
          DirectoryEntry root = new DirectoryEntry(@"IIS://localhost/W3SVC/1/Root");
          // RefreshCache loads the root's current properties from the metabase before its children
          // are searched.
          root.RefreshCache();
          root.Children.Find(name, "IIsWebVirtualDir").DeleteTree();
          traceLog.Verbose(string.Format("Successfully deleted virtual directory {0} for upgrade.", name));
        }
        catch (Exception ex) {
          traceLog.Verbose(string.Format("Failed to delete virtual directory {0}.  It's possible it doesn't exist: \n{1}", name, ex));
        }
      }

      // Whatever the version path, the app is served from WebApps\CertifiedDelivery.
      string folderSecureDocs = Path.Combine(installFolder, @"WebApps\CertifiedDelivery");

      int iisVersion = IISVersion();

      // Create the web site
      //IIS 6
      if (iisVersion < IIS_SEVEN) {
        // On the pre-7 path the directory gets Default.aspx, Read/Execute/Script access and .NET 4
        // registration, and one call allows both the ASP and ASP.NET 4 web service extensions
        // through OR-ed flags.
        IISVirDir iisVirDirSecure = new IISVirDir(name, folderSecureDocs);
        iisVirDirSecure.DefaultDoc = "Default.aspx";
        iisVirDirSecure.Access = IISVirDir.AccessFlags.Read | IISVirDir.AccessFlags.Execute | IISVirDir.AccessFlags.Script;
        iisVirDirSecure.Create(traceLog);

        IIS.DotNet40RegIIS(iisVirDirSecure.Name, traceLog);

        // enable web service
        IIS iis = new IIS(iisVirDirSecure.Name);
        iis.EnableWebServiceExtensions(IISWebServiceExtension.ASP | IISWebServiceExtension.ASPNet40, traceLog);
      }
      //IIS 7/8
      else {
        // The two 7+ branches differ only in the ASP.NET feature (4.0 or 4.5) and the Classic pool
        // chosen. Each keeps the ASP.NET result in needBoot, assigns the ASP result to
        // needsReboot, then ORs the two, so both feature calls always run.
        if (iisVersion == IIS_SEVEN || iisVersion == IIS_SEVEN_5) {
          // create the web application
          CreateIIS7App(name, folderSecureDocs, traceLog);

          Server2K8.InstallPath = installFolder;
          bool needBoot = Server2K8.AddServerFeature(ServerFeature.ASPDOTNET, traceLog);

          //IIS7 needs both .NET and ASP classic enabeld
          needsReboot = Server2K8.AddServerFeature(ServerFeature.ASP, traceLog);
          IIS.DotNet40OnlyRegIIS(traceLog);
          // set the classic mode
          SetIIS7ClassicNet40AppPool(name, traceLog);

          needsReboot |= needBoot;
        }
        else {
          CreateIIS7App(name, folderSecureDocs, traceLog);

          Server2K8.InstallPath = installFolder;
          bool needBoot = Server2K8.AddServerFeature(ServerFeature.ASPDOTNET45, traceLog);

          //IIS8 needs both .NET and ASP classic enabeld
          needsReboot = Server2K8.AddServerFeature(ServerFeature.ASP, traceLog);
          IIS.DotNet40OnlyRegIIS(traceLog);
          // set the classic mode
          SetIIS8ClassicNet45AppPool(name, traceLog);

          needsReboot |= needBoot;
        }
      }

      // create event source for logging errors
      if (!EventLog.SourceExists(CertifiedDeliveryEventLogSource)) {
        // Unlike the Dashboard source, this source is registered under the Application log.
        EventLog.CreateEventSource(CertifiedDeliveryEventLogSource, "Application");
      }

      return needsReboot;
    }

    /// <summary>
    /// Deletes the Certified Delivery website
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="traceLog"></param>
    public static void DeconfigureSecureDocs(string installFolder, EzTrace traceLog) {
      // remove the vdir
      string name = "SecureDocs";
      string folderVDir = Path.Combine(installFolder, @"WebApps\SecureDocs");
      IISVirDir iisVirDirCD = new IISVirDir(name, folderVDir);
      iisVirDirCD.Delete(traceLog);

      //remove the Temp folder
      folderVDir = Path.Combine(folderVDir, @"Temporary Files");
      if (System.IO.Directory.Exists(folderVDir)) {
        WelleTec.Tools.IO.Directory.Delete(folderVDir, true, true);
      }
    }

    /// <summary>
    /// Configures the Enterprise Device Connector
    /// Will auto discover devices
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="isUpgrade"></param>
    /// <param name="traceLog"></param>
    public static bool ConfigureEDC(string installFolder, bool isUpgrade, bool is2008R2, EzTrace traceLog) {
      // On a new install, server features are added and any existing device directories are moved
      // into a Classic pool. On an upgrade, the device connector utility is rerun, and module,
      // device and monitor registry data are copied from the EDC_old tree into the EDC tree. Only
      // the new-install path can report a reboot, and only from the ASP.NET 4.0 feature.
      bool needsReboot = false;

      if (!isUpgrade) {
        traceLog.Info(string.Format("Configure EDC for a new install"));

        //Needed for IIS8
        Server2K8.InstallPath = installFolder;
        needsReboot = Server2K8.AddServerFeature(ServerFeature.ASPDOTNET, traceLog);

        // The web server feature set is chosen by the is2008R2 flag that the caller passes, not by
        // the detected IIS version.
        Server2K8.AddServerFeature(is2008R2 ? ServerFeature.WEBSERVERFEATURES2008R2 : ServerFeature.WEBSERVERFEATURES, traceLog);

        IIS.DotNet40OnlyRegIIS(traceLog);

        int iisVersion = IISVersion();
        // Because 7.5 is encoded as 75, a plain ">= 8" test would also catch 7.5; the extra check
        // keeps 7.5 on the 4.0 pool. Results: 7 gives false, 75 false, 8 true, 10 true and 0
        // false.
        bool iis8 = iisVersion >= IIS_EIGHT && iisVersion != IIS_SEVEN_5;
        // Each of the three device directories is moved into a Classic pool only when it already
        // exists; none is created here.
        if (IIS.ExistsVirtualDir(@"/XeroxDIB/")) {
          if (iis8) SetIIS8ClassicNet45AppPool("XeroxDIB", traceLog); else SetIIS7ClassicNet40AppPool("XeroxDIB", traceLog);
        }
        if (IIS.ExistsVirtualDir(@"/RicohDIB/")) {
          if (iis8) SetIIS8ClassicNet45AppPool("RicohDIB", traceLog); else SetIIS7ClassicNet40AppPool("RicohDIB", traceLog);
        }
        if (IIS.ExistsVirtualDir(@"/DIB/")) {
          if (iis8) SetIIS8ClassicNet45AppPool("DIB", traceLog); else SetIIS7ClassicNet40AppPool("DIB", traceLog);
        }

      }
      else {
        traceLog.Info(string.Format("BEGIN:Configure EDC for an upgrade"));

        //Just in case
        string EDCUtilexe = Path.Combine(Path.Combine(installFolder, @"EDC\Bin"), "EDCUtil.exe");      
        traceLog.Info(string.Format("EDCUtil exe = {0}", EDCUtilexe));
        // The -Update run happens only if the utility file exists; a launch failure is logged and
        // the upgrade continues.
        string EDCUtilargs = string.Format("-Update");
        traceLog.Info(string.Format("LaunchInstall:exe = {0}, args = {1}", EDCUtilexe, EDCUtilargs));

        if (File.Exists(EDCUtilexe)) {
          try {
            WelleTec.Tools.Processes.Processes processes = new WelleTec.Tools.Processes.Processes();
            processes.SetRunInBackground(true);
            processes.LaunchInstall(EDCUtilexe, EDCUtilargs, 999);
          }
          catch (Exception e) {

            traceLog.Error(string.Format("LaunchInstall:Exception error {0}", e.Message));
          }
        }

        // The module lists sit under EDC\Modules and, for the previous install, under
        // EDC_old\Modules below the base registry key; Path.Combine joins these registry paths
        // with a backslash.
        string regPathEDCModules = Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), @"EDC\Modules");
        string regPathEDCOldModules = Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), @"EDC_old\Modules");

        traceLog.Info(string.Format("regPathEDCModules = {0}", regPathEDCModules));
        traceLog.Info(string.Format("regPathEDCOldModules = {0}", regPathEDCOldModules));

        //Reinstall the modules if they existed before and this is an upgrade
        int moduleCount = 1;
        // Old modules are numbered Module1, Module2 and so on, and are scanned until the first
        // missing number. With Module1 and Module2 present and Module3 absent, the loop runs
        // twice; a gap at Module2 would stop the scan before Module3.
        bool doneModules = false;

        while (doneModules == false) {
          string regPathEDCOldModule = regPathEDCOldModules + string.Format(@"\Module{0}", moduleCount);
          traceLog.Info(string.Format("regPathEDCOldModule = {0}", regPathEDCOldModule));

          if (WelleTec.Tools.Registry.RegistryUtil.Exists(regPathEDCOldModule)) {

            int module_is_added = WelleTec.Tools.Registry.RegistryUtil.GetValue<int>(regPathEDCOldModule, "Added", 0);
            string moduleName = WelleTec.Tools.Registry.RegistryUtil.GetValue<string>(regPathEDCOldModule, "Name", "");
            traceLog.Info(string.Format("RegPath exists:Module Added = {0}, Module Name = {1}", module_is_added, moduleName));

            // A module is re-added only when its Added value is positive, its Name is non-empty,
            // and the Name is neither of the two names compared here; Equals compares
            // case-sensitively.
            if (module_is_added > 0 && moduleName.Length > 0 && moduleName.Equals("Canon") == false && moduleName.Equals("Sharp") == false) {
              // After the utility is asked to add the module by name, the new Modules tree is
              // searched for an entry with the same Name; only when one is found do the manifest
              // and macro steps run.
              EDCUtilargs = string.Format("-AddModule:{0}", moduleName);
              traceLog.Info(string.Format("LaunchInstall:exe = {0}, args = {1}", EDCUtilexe, EDCUtilargs));

              if (File.Exists(EDCUtilexe)) {
                try {
                  WelleTec.Tools.Processes.Processes processes = new WelleTec.Tools.Processes.Processes();
                  processes.SetRunInBackground(true);
                  processes.LaunchInstall(EDCUtilexe, EDCUtilargs, 999);
                }
                catch (Exception e) {

                  traceLog.Error(string.Format("LaunchInstall:Exception error {0}", e.Message));
                }
              }

               //Now add the new Module registry entries to the list checking for the moduleName
              int module_count = 1;
              bool modules_added = false;
              bool done_looking = false;
              string regPathEDCNewModule = "";

              // Scans the new ModuleN keys in order until one has a matching Name or a number is
              // missing. On a miss, modules_added stays false and regPathEDCNewModule is left at
              // the first missing key, so nothing below runs.
              while (done_looking == false) {
                regPathEDCNewModule = regPathEDCModules + string.Format(@"\Module{0}", module_count);
                if (WelleTec.Tools.Registry.RegistryUtil.Exists(regPathEDCNewModule)) {
                  if (WelleTec.Tools.Registry.RegistryUtil.GetValue<string>(regPathEDCNewModule, "Name", "").Equals(moduleName)) {
                    modules_added = true;
                    done_looking = true;
                  }
                  else
                    module_count++;
                }
                else
                  done_looking = true;
              }

              if (modules_added == true) {
                //Read MFT for ProductName
                string moduleProductName = "";
                bool foundModuleProduct = false;

                // The manifest file is looked up in the folder named by the new module's Directory
                // value.
                string mftPath = WelleTec.Tools.Registry.RegistryUtil.GetValue<string>(regPathEDCNewModule, "Directory", "") + string.Format(@"\Manifest.mft");
                traceLog.Info(string.Format("EDC Manifest File = {0}", mftPath));

                if (File.Exists(mftPath)) {
                  System.IO.FileStream fs = System.IO.File.OpenRead(mftPath);
                  System.IO.StreamReader r = new System.IO.StreamReader(fs);
                  string line;
                  // Takes the first line containing "ProductName " and removes every occurrence of
                  // that text from it; for example, "ProductName Device Suite" becomes "Device
                  // Suite".
                  while (foundModuleProduct == false && (line = r.ReadLine()) != null) {
                    if (line.Contains("ProductName ")) {
                      foundModuleProduct = true;
                      moduleProductName = line.Replace("ProductName ", "");
                      traceLog.Info(string.Format("EDC Manifest File ProductName = {0}", moduleProductName));
                    }
                  }
                  r.Close();
                  fs.Close();

                  // The name is written only when a line was found and something remains after the
                  // replacement, so a missing or empty entry leaves the registry as it is.
                  if (foundModuleProduct == true && moduleProductName.Length > 0) {
                    traceLog.Info(string.Format("Writing Product Name to registry: regPathEDCNewModule = {0}, moduleProductName = {1}", regPathEDCNewModule, moduleProductName));
                    WelleTec.Tools.Registry.RegistryUtil.SetValue(regPathEDCNewModule, "ProductName", moduleProductName);
                  }
                }

                //Reinstate registry Macros key
                string regPathEDCNewModuleMacros = regPathEDCNewModule + string.Format(@"\Macros");
                string regPathEDCOldModuleMacros = regPathEDCOldModule + string.Format(@"\Macros");

                // Macros are carried over by deleting any Macros key the new module already has
                // and copying the old key into its place. A failure logs the module name and the
                // loop moves on.
                if (WelleTec.Tools.Registry.RegistryUtil.Exists(regPathEDCOldModuleMacros)) {
                  try {
                    if (WelleTec.Tools.Registry.RegistryUtil.Exists(regPathEDCNewModuleMacros))
                      WelleTec.Tools.Registry.RegistryUtil.Delete(regPathEDCNewModuleMacros);

                    WelleTec.Tools.Registry.RegistryUtil.Copy(regPathEDCOldModuleMacros, regPathEDCNewModuleMacros, true);
                  }
                  catch (Exception e) {
                    traceLog.Error(string.Format("Unable to re-instate Macros for module {0}", moduleName));
                  }
                }
              }
            }
            // The counter advances for every old module key that exists, whether or not that
            // module was re-added.
            moduleCount++;

          }
          else
            doneModules = true; //Got all the modules
        }

        //Reinstate Devices registry key
        string regPathEDCNew = Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), @"EDC");
        // Devices and EDCMon are restored with the same delete-then-copy step used for Macros.
        // Each step is skipped when the old key is absent, and a copy failure is only logged.
        string regPathEDCOld = Path.Combine(ProductInfo.GetBaseRegKey(string.Empty), @"EDC_old");

        string regPathEDCNewDevices = regPathEDCNew + string.Format(@"\Devices");
        string regPathEDCOldDevices = regPathEDCOld + string.Format(@"\Devices");

        traceLog.Info(string.Format("regPathEDCNewDevices = {0}", regPathEDCNewDevices));
        traceLog.Info(string.Format("regPathEDCOldDevices = {0}", regPathEDCOldDevices));

        //Reinstate registry entry for Devices key
        if (WelleTec.Tools.Registry.RegistryUtil.Exists(regPathEDCOldDevices) == true) {
          try {
            if (WelleTec.Tools.Registry.RegistryUtil.Exists(regPathEDCNewDevices))
              WelleTec.Tools.Registry.RegistryUtil.Delete(regPathEDCNewDevices);

            WelleTec.Tools.Registry.RegistryUtil.Copy(regPathEDCOldDevices, regPathEDCNewDevices, true);
          }
          catch (Exception e) {
            traceLog.Error(string.Format("Unable to re-instate Devices registry entries"));
          }
        }

        //Reinstate registry entry for EDCMon key
        string regPathEDCNewEDCMon = regPathEDCNew + string.Format(@"\EDCMon");
        string regPathEDCOldEDCMon = regPathEDCOld + string.Format(@"\EDCMon");

        traceLog.Info(string.Format("regPathEDCNewEDCMon = {0}", regPathEDCNewEDCMon));
        traceLog.Info(string.Format("regPathEDCOldEDCMon = {0}", regPathEDCOldEDCMon));

        if (WelleTec.Tools.Registry.RegistryUtil.Exists(regPathEDCOldEDCMon) == true) {
          try {
            if (WelleTec.Tools.Registry.RegistryUtil.Exists(regPathEDCNewEDCMon))
              WelleTec.Tools.Registry.RegistryUtil.Delete(regPathEDCNewEDCMon);

            WelleTec.Tools.Registry.RegistryUtil.Copy(regPathEDCOldEDCMon, regPathEDCNewEDCMon, true);
          }
          catch (Exception e) {
            traceLog.Error(string.Format("Unable to re-instate EDCMon registry entries"));
          }
        }

        traceLog.Info(string.Format("END:Configure EDC for an upgrade"));
      }

      return needsReboot;
    }

    /// <summary>
    /// Reapplies the WebUtil temporary-folder and Install-key grants for the account that the
    /// metabase holds for WebUtil, without creating any IIS app. GetAnonymousUserName throws if
    /// that directory cannot be read, and the method otherwise always returns false.
    /// </summary>
    public static bool ConfigureRwaTempFolder(string installFolder, EzTrace traceLog) {
      // add event source if needed
      if (!EventLog.SourceExists(RWAEventLogSource)) {
        EventLog.CreateEventSource(RWAEventLogSource, "Application");
      }

      string userName = GetAnonymousUserName("WebUtil", traceLog);

      // add event source if needed
      if (!EventLog.SourceExists(RWAEventLogSource)) {
        EventLog.CreateEventSource(RWAEventLogSource, "Application");
      }

      // set permissions on Temporary Files directory inside of web.config
      //
      string folderTemporaryFiles = Path.Combine(installFolder, @"WebApps\WebUtil\Temporary Files");
      // Created on demand so the grant has a target; CreateDirectory also creates any missing
      // parent folders.
      if (!Directory.Exists(folderTemporaryFiles)) {
        Directory.CreateDirectory(folderTemporaryFiles);
      }

      SecurityUtils.SetDirectoryPermissions(folderTemporaryFiles, userName, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", userName, RegistryRights.ExecuteKey, AccessControlType.Allow, traceLog);

      return false;
    }


    /// <summary>
    /// Conffigures the Web Access Client
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="isUpgrade"></param>
    /// <param name="traceLog"></param>
    public static bool ConfigureRWA(string installFolder, bool isUpgrade, EzTrace traceLog) {
      // Has three branches: pre-7 builds metabase directories and reads the account back, while
      // 7.0/7.5 and every other code differ only in the ASP.NET feature and the Classic pool
      // chosen. needsReboot comes only from the ASP.NET feature call.
      bool needsReboot = false;

      // add event source if needed
      if (!EventLog.SourceExists(RWAEventLogSource)) {
        EventLog.CreateEventSource(RWAEventLogSource, "Application");
      }

      string name = "WebUtil";
      string folderWebUtil = Path.Combine(installFolder, @"WebApps\WebUtil");

      int iisVersion = IISVersion();
      string userName;

      // create the web application
      //IIS 6
      if (iisVersion < IIS_SEVEN) {
        IISVirDir iisVirDirWebUtil = new IISVirDir(name, folderWebUtil);
        iisVirDirWebUtil.EnableParentPaths = false;
        iisVirDirWebUtil.DefaultDoc = "Default.aspx";

        iisVirDirWebUtil.EmulateIE7 = true;
        iisVirDirWebUtil.Create(traceLog);

        // ig_common is a separate directory pointing at a component folder under WebUtil; it is
        // created and registered for .NET 4 alongside the app.
        IISVirDir iisVirDirWebUtilIG = new IISVirDir("ig_common", Path.Combine(installFolder, @"WebApps\WebUtil\Infragistics")) {
          EnableParentPaths = false,
        };
        iisVirDirWebUtilIG.Create(traceLog);

        IIS.DotNet40RegIIS(iisVirDirWebUtil.Name, traceLog);
        IIS.DotNet40RegIIS(iisVirDirWebUtilIG.Name, traceLog);

        // enable support for .Net Framework 4.0
        IIS iis = new IIS(iisVirDirWebUtil.Name);
        iis.EnableWebServiceExtensions(IISWebServiceExtension.ASPNet40, traceLog);

        userName = GetAnonymousUserName(name, traceLog);
      }
      //IIS 7/7.5
      else if (iisVersion == IIS_SEVEN || iisVersion == IIS_SEVEN_5) {
        // create the web application
        CreateIIS7App(name, folderWebUtil, traceLog);
        // Passing null as the app name puts ig_common at the site root, the same place the pre-7
        // branch creates it.
        CreateIIS7VDir(null, "ig_common", Path.Combine(installFolder, @"WebApps\WebUtil\Infragistics"), traceLog);
        EmulateIE7(name, traceLog);

        Server2K8.InstallPath = installFolder;
        needsReboot = Server2K8.AddServerFeature(ServerFeature.ASPDOTNET, traceLog);

        IIS.DotNet40OnlyRegIIS(traceLog);
        SetIIS7ClassicNet40AppPool(name, traceLog);

        userName = IIS_7_AnonymousUser;
      }
      //8 or better
      else  {
        CreateIIS7App(name, folderWebUtil, traceLog);
        CreateIIS7VDir(null, "ig_common", Path.Combine(installFolder, @"WebApps\WebUtil\Infragistics"), traceLog);
        EmulateIE7(name, traceLog);

        Server2K8.InstallPath = installFolder;
        needsReboot = Server2K8.AddServerFeature(ServerFeature.ASPDOTNET45, traceLog);

        IIS.DotNet40OnlyRegIIS(traceLog);
        SetIIS8ClassicNet45AppPool(name, traceLog);

        userName = IIS_7_AnonymousUser;
      }

      // add event source if needed
      if (!EventLog.SourceExists(RWAEventLogSource)) {
        EventLog.CreateEventSource(RWAEventLogSource, "Application");
      }

      // The account gets only read access (ExecuteKey) on the Install key, but full control on
      // Temporary Files below.
      System.Security.AccessControl.RegistryRights regRights = System.Security.AccessControl.RegistryRights.ExecuteKey;

      // set permissions on Temporary Files directory inside of web.config
      //
      string folderTemporaryFiles = Path.Combine(installFolder, @"WebApps\WebUtil\Temporary Files");
      if (!Directory.Exists(folderTemporaryFiles)) {
        Directory.CreateDirectory(folderTemporaryFiles);
      }

      SecurityUtils.SetDirectoryPermissions(folderTemporaryFiles, userName, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", userName, regRights, AccessControlType.Allow, traceLog);

      return needsReboot;
    }

    /// <summary>
    /// Deletes the Web Access Client
    /// </summary>    
    /// <param name="installFolder"></param>
    public static void DeconfigureRWA(string installFolder, EzTrace traceLog) {
      // Removes WebUtil and the root-level ig_common directory, then deletes the WebUtil Temporary
      // Files folder recursively if it exists.
      string name = "WebUtil";
      string folderWebUtil = Path.Combine(installFolder, @"WebApps\WebUtil");
      IISVirDir iisVirDirWebUtil = new IISVirDir(name, folderWebUtil);
      iisVirDirWebUtil.Delete(traceLog);

      IISVirDir iisVirDirWebUtilIG = new IISVirDir(@"ig_common", Path.Combine(installFolder, @"WebApps\WebUtil\Infragistics"));
      iisVirDirWebUtilIG.Delete(traceLog);

      //remove the Temp folder
      folderWebUtil = Path.Combine(folderWebUtil, @"Temporary Files");
      if (System.IO.Directory.Exists(folderWebUtil)) System.IO.Directory.Delete(folderWebUtil, true);
    }

    /// <summary>
    /// Configures the Web EFM website
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="isUpgrade"></param>
    /// <param name="traceLog"></param>
    public static bool ConfigureWebEFM(string installFolder, bool isUpgrade, EzTrace traceLog) {
      // Both 7+ branches grant to the IIS_IUSRS group rather than IUSR. The reboot flag combines
      // the ASP and ASP.NET results, and both calls are always made.
      bool needsReboot = false;

      // Create the web site
      string name = "WebEFM";
      string folderWebEFM = Path.Combine(installFolder, @"WebApps\WebEFM");

      int iisVersion = IISVersion();
      String userName;

      // IIS 6
      if (iisVersion < IIS_SEVEN) {
        IISVirDir iisVirDirWebEFM = new IISVirDir(name, folderWebEFM);
        iisVirDirWebEFM.EnableParentPaths = false;
        iisVirDirWebEFM.DefaultDoc = "Default.aspx";
        iisVirDirWebEFM.Create(traceLog);

        IIS.DotNet40RegIIS(iisVirDirWebEFM.Name, traceLog);

        // enable support for asp
        IIS iis = new IIS(iisVirDirWebEFM.Name);
        // The ASP and ASP.NET 4 extensions are allowed together by OR-ing the flags in one call.
        iis.EnableWebServiceExtensions(IISWebServiceExtension.ASP | IISWebServiceExtension.ASPNet40, traceLog);

        userName = GetAnonymousUserName(name, traceLog);
      }
      //IIS 7 7.5 8+
      else if (iisVersion == IIS_SEVEN || iisVersion == IIS_SEVEN_5) {
        // create the web application
        CreateIIS7App(name, folderWebEFM, traceLog);

        Server2K8.InstallPath = installFolder;
        needsReboot = Server2K8.AddServerFeature(ServerFeature.ASP, traceLog);
        bool bNeedsReboot = Server2K8.AddServerFeature(ServerFeature.ASPDOTNET, traceLog);

        IIS.DotNet40OnlyRegIIS(traceLog);
        SetIIS7ClassicNet40AppPool(name, traceLog);

        needsReboot |= bNeedsReboot;
        userName = IIS_7_5_AnonymousUser;
      }
      else
      {
        CreateIIS7App(name, folderWebEFM, traceLog);

        Server2K8.InstallPath = installFolder;
        needsReboot = Server2K8.AddServerFeature(ServerFeature.ASP, traceLog);
        bool bNeedsReboot = Server2K8.AddServerFeature(ServerFeature.ASPDOTNET45, traceLog);

        IIS.DotNet40OnlyRegIIS(traceLog);
        SetIIS8ClassicNet45AppPool(name, traceLog);

        needsReboot |= bNeedsReboot;
        userName = IIS_7_5_AnonymousUser;
      }

      //Set permissions on the Temporary Files in the web folder:
      //
      string folderTemporaryFilesEFM = Path.Combine(installFolder, @"WebApps\WebEFM\Temporary Files");
      // Created on demand so the grant below has a target on every version path.
      if (!Directory.Exists(folderTemporaryFilesEFM)) {
        Directory.CreateDirectory(folderTemporaryFilesEFM);
      }

      SecurityUtils.SetDirectoryPermissions(folderTemporaryFilesEFM, userName, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);

      RegistryRights regRights = RegistryRights.ExecuteKey;
      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", userName, regRights, AccessControlType.Allow, traceLog);

      return needsReboot;
    }

    /// <summary>
    /// Deletes the Web EFM website
    /// </summary>    
    /// <param name="installFolder"></param>
    public static void DeconfigureWebEFM(string installFolder, EzTrace traceLog) {
      // remove the vdir
      string name = "WebEFM";
      // Only the WebEFM directory is removed; its Temporary Files folder and grants stay in place.
      string folderVDir = Path.Combine(installFolder, @"WebApps\WebEFM");
      IISVirDir iisVirDirEFM = new IISVirDir(name, folderVDir);
      iisVirDirEFM.Delete(traceLog);
    }

    /// <summary>
    /// Configures the WelleTec SOAP Server
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="isUpgrade"></param>
    public static void ConfigureSOAPServer(string installFolder, bool isUpgrade, EzTrace traceLog) {
      // root path to welletec web server
      //      
      string name = "RfIpcSoapServer";
      string folderSOAP = Path.Combine(installFolder, @"WebApps\SOAP Server");
      // The DLL path is converted to its 8.3 short form before it is used as the script-map target
      // on the pre-7 path.
      string nameRfIpcSOAPDll = PathUtils.ToShortPathName(Path.Combine(installFolder, @"WebApps\SOAP Server\RFIpcSoapServer.dll"));

      traceLog.Verbose("Found short path to Soap Dll: " + nameRfIpcSOAPDll);

      int iisVersion = IISVersion();

      String userName;
      //IIS 6
      if (iisVersion < IIS_SEVEN) {
        IISVirDir iisVirDir = new IISVirDir(name, folderSOAP);
        iisVirDir.EnableParentPaths = false;
        iisVirDir.Access = IISVirDir.AccessFlags.Read | IISVirDir.AccessFlags.Execute | IISVirDir.AccessFlags.Script;
        iisVirDir.DefaultDoc = "Default.asp";

        // add file mapping
        List<IISVirDir.AppMapping> appMappings = new List<IISVirDir.AppMapping>();
        // Requests for .dll and .srf files are mapped to the server DLL for the GET, HEAD, POST
        // and DEBUG verbs; the verb list is split from one comma-separated string into an array.
        // All these properties are set before Create runs.
        appMappings.Add(new IISVirDir.AppMapping(".dll", nameRfIpcSOAPDll, "GET,HEAD,POST,DEBUG".Split(',')));
        appMappings.Add(new IISVirDir.AppMapping(".srf", nameRfIpcSOAPDll, "GET,HEAD,POST,DEBUG".Split(',')));
        iisVirDir.ScriptMaps = appMappings.ToArray();


        iisVirDir.Create(traceLog);

        // enable support for ISAPI
        IIS iis = new IIS(iisVirDir.Name);
        iis.EnableWebServiceExtensions(IISWebServiceExtension.ISAPI, traceLog);
        userName = GetAnonymousUserName(name, traceLog);
      }
      //IIS 7
      else if (iisVersion == IIS_SEVEN || iisVersion == IIS_SEVEN_5) {
        // create the web application
        CreateIIS7App(name, folderSOAP, traceLog);

        Server2K8.InstallPath = installFolder;
        // The 7+ branches add only the ISAPI extension feature, register .NET 4 and use a Classic
        // pool; this method returns no reboot flag.
        Server2K8.AddServerFeature(ServerFeature.ISAPIEXT, traceLog);

        IIS.DotNet40OnlyRegIIS(traceLog);

        // set the classic mode
        SetIIS7ClassicNet40AppPool(name, traceLog);
        userName = IIS_7_AnonymousUser;
      }
      else //IIS 8
      {
        // create the web application
        CreateIIS7App(name, folderSOAP, traceLog);

        Server2K8.InstallPath = installFolder;
        Server2K8.AddServerFeature(ServerFeature.ISAPIEXT, traceLog);

        IIS.DotNet40OnlyRegIIS(traceLog);

        // set the classic mode
        SetIIS8ClassicNet45AppPool(name, traceLog);
        userName = IIS_7_AnonymousUser;
      }

      System.Security.AccessControl.RegistryRights regRights = System.Security.AccessControl.RegistryRights.ExecuteKey;

      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", userName, regRights, AccessControlType.Allow, traceLog);
      // The account gets only read-and-execute on the app folder and read access (ExecuteKey) on
      // the Install key.
      SecurityUtils.SetDirectoryPermissions(folderSOAP, userName, FileSystemRights.ReadAndExecute, AccessControlType.Allow, traceLog);
    }

    /// <summary>
    /// Deletes the WelleTec SOAP Server    
    /// </summary>
    /// <param name="installFolder"></param>
    public static void DeconfigureSOAPServer(string installFolder, EzTrace traceLog) {
      // remove the vdir
      string name = "RfIpcSoapServer";
      // Only the RfIpcSoapServer directory is removed.
      string folderVDir = Path.Combine(installFolder, @"WebApps\SOAP Server");
      IISVirDir iisVirDir = new IISVirDir(name, folderVDir);
      iisVirDir.Delete(traceLog);
    }


    #region MailApp Configuration
    /// <summary>
    /// Creates a web site under IIS for the Microsoft Outlook MailApp
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="serverName"></param>
    /// <param name="traceLog"></param>
    public static bool ConfigureOfficeMailApp(string installFolder, string serverName, EzTrace traceLog) {
      // Follows the same pattern as ConfigureDashboard for the single RFMailApp app, then rewrites
      // the app manifest with this host's URL as its last step. needsReboot is set only on the 7+
      // path.
      bool needsReboot = false;
      string name = "RFMailApp";

      string folderOutlookASP = Path.Combine(installFolder, @"WebApps\OutlookMailApp");
      traceLog.Info(string.Format("IIS Version is '{0}'", IISVersion()));

      string userName = null;
      int iisVersion = IISVersion();

      //Outlook MailApp for IIS6
      if (iisVersion < IIS_SEVEN) {
        // create the web application
        IISVirDir iisApp = new IISVirDir(name, folderOutlookASP);
        iisApp.EnableParentPaths = false;

        // The default document is a page path inside the folder rather than a file at its root.
        iisApp.DefaultDoc = "AppCompose/Home/Home.html";
        
        iisApp.EmulateIE7 = true;
        iisApp.Create(traceLog);

        // As in ConfigureDashboard, ig_common points at the same folder as the app.
        new IISVirDir("ig_common", Path.Combine(installFolder, @"WebApps\OutlookMailApp")) {
          EnableParentPaths = false,
        }.Create(traceLog);

        IIS.DotNet40RegIIS(iisApp.Name, traceLog);

        // enable support for asp
        IIS iis = new IIS(iisApp.Name);
        iis.EnableWebServiceExtensions(IISWebServiceExtension.ASPNet40, traceLog);
        userName = GetAnonymousUserName(name, traceLog);
      }
      //Outlook MailApp for IIS7/8
      else {

        traceLog.Info("Creating the WelleTec Outlook MailApp web sites");

        CreateIIS7App(name, folderOutlookASP, traceLog);
        

        Server2K8.InstallPath = installFolder;

        // Only HTTP redirection and the ASP.NET feature feed needsReboot here; Windows
        // authentication is not added on this path.
        needsReboot = Server2K8.AddServerFeature(ServerFeature.HTTPREDIRECTION, traceLog);
        if (iisVersion == IIS_SEVEN || iisVersion == IIS_SEVEN_5) {
          needsReboot |= Server2K8.AddServerFeature(ServerFeature.ASPDOTNET, traceLog);
          IIS.DotNet40OnlyRegIIS(traceLog);
          SetIIS7Net40AppPool("RFMailApp", traceLog);
        }
        else {
          needsReboot |= Server2K8.AddServerFeature(ServerFeature.ASPDOTNET45, traceLog);
          IIS.DotNet40OnlyRegIIS(traceLog);
          SetIIS8Net45AppPool("RFMailApp", traceLog);
        }

        name = "RFMailApp";
        //IIS7
        //To allow the Web.Config to use Integrated Windows authentication
        traceLog.Info("unlock config sections for Ofiice MailApp");
        // Unlocks the four authentication sections server-wide so the app's web.config may set
        // them, as the Dashboard setup does.
        string appCmdArgs = string.Format("unlock config /section:anonymousAuthentication");
        IIS.RunAppCMD("Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        appCmdArgs = string.Format("unlock config /section:basicAuthentication");
        IIS.RunAppCMD("Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        appCmdArgs = string.Format("unlock config /section:windowsAuthentication");
        IIS.RunAppCMD("Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        appCmdArgs = string.Format("unlock config /section:digestAuthentication");
        IIS.RunAppCMD("Unlock Permissions IIS7 APP:'{0}', CMD:'{1}', ARGS:'{2}'", name, appCmdArgs, traceLog);

        userName = IIS_7_AnonymousUser;
      }

      //create event source for logging errors for Outlook MailApp
      if (!EventLog.SourceExists(RWAEventLogSource)) {
        // This reuses the web access source under the custom log. If ConfigureRWA has already
        // registered it under Application, the guard skips creation and it stays there.
        EventLog.CreateEventSource(RWAEventLogSource, "WelleTec");
      }

      SecurityUtils.SetRegistryPermissions(@"\HKLM\Software\WelleTec\Install", userName, System.Security.AccessControl.RegistryRights.ExecuteKey, System.Security.AccessControl.AccessControlType.Allow, traceLog);

      traceLog.Info("Setting folder and file permission for WelleTec Outlook MailApp");

      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), userName, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp"), "NETWORK SERVICE", FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      // NETWORK SERVICE gets full control on the users configuration file and the Logs folder, and
      // the anonymous account also gets full control on Logs.
      SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Config\UsersConfig.xml"), "NETWORK SERVICE", FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Logs"), "NETWORK SERVICE", FileSystemRights.FullControl, AccessControlType.Allow, traceLog);

      SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Logs"), userName, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);

      // True for 75, 8 and higher codes; the IIS_IUSRS group then receives the same folder and
      // file rights.
      if (IISVersion() > IIS_SEVEN) {
        SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
        SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
        SecurityUtils.SetFilePermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Config\UsersConfig.xml"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
        SecurityUtils.SetDirectoryPermissions(Path.Combine(installFolder, @"WebApps\OutlookMailApp\Logs"), IIS_7_5_AnonymousUser, FileSystemRights.FullControl, AccessControlType.Allow, traceLog);
      }

      traceLog.Info("Updating WelleTec Outlook MailApp manifest file URL");

      // Runs after all grants and rewrites the manifest in place; a missing or malformed manifest
      // makes XDocument.Load throw out of this method.
      UpdateAppManifestWithIP(folderOutlookASP, traceLog);

      return needsReboot;
    }

    private static void UpdateAppManifestWithIP(string folderPath, EzTrace traceLog) {
      string manifestXmlFile = folderPath + @"\Manifest\WelleTecOutlookMailApp.xml";
      traceLog.Info("WelleTec Outlook MailApp: Getting the IP");

      string URL = GetAppRemoteURL();
      URL = "https://" + URL + @"/RFMailApp";
      traceLog.Info("WelleTec Outlook MailApp: website URL is " + URL);
      string[] eleUrls = new string[] { "IconUrl", "HighResolutionIconUrl" };
      string[] eleFrmStngs = new string[] { "DesktopSettings", "TabletSettings", "PhoneSettings" };

      traceLog.Info("WelleTec Outlook MailApp: Reading the manifest file from " + folderPath);
      var doc = XDocument.Load(manifestXmlFile);
      // Element names are qualified with the root's default namespace, so matching follows
      // whatever namespace the manifest declares, or none.
      var ns = doc.Root.GetDefaultNamespace();

      foreach (var ele in eleUrls) {
        // SingleOrDefault yields null when the element is absent, which UpdateDefaultValueUrl
        // skips, and throws when the manifest holds more than one such element.
        UpdateDefaultValueUrl(doc.Descendants(ns + ele)
          .Select(p => p)
          .SingleOrDefault(), URL);
      }

      // Every Form element under FormSettings is visited, and each of its device-specific
      // SourceLocation elements is updated the same way.
      foreach (var form in (from s in doc.Descendants(ns + "FormSettings").Elements(ns + "Form")
                            select s).ToList()) {
        foreach (var ele in eleFrmStngs) {
          UpdateDefaultValueUrl(form.Elements(ns + ele)
          .Elements(ns + "SourceLocation")
          .Select(p => p)
          .SingleOrDefault(), URL);
        }
      }

      doc.Save(manifestXmlFile);
      traceLog.Info("WelleTec Outlook MailApp: Updated the remote URL in manifest file.");
    }
    /// <summary>
    /// Replaces every occurrence of the token in the attribute value. A null element is a no-op,
    /// but a present element is expected to carry a DefaultValue attribute.
    /// </summary>
    private static void UpdateDefaultValueUrl(XElement element, string hostURL) {
      if (element != null) {
        XAttribute attr = element.Attribute("DefaultValue");
        attr.Value = attr.Value.Replace("~remoteAppUrl", hostURL);
      }
    }
    /// <summary>
    /// Gets the host name, with the port of the first HTTPS binding if there is one
    /// </summary>    
    /// <returns></returns>
    public static String GetAppRemoteURL() {
      // Starts from the machine's DNS host name; when there is no bindings XML, the bare host name
      // is returned.
      String remoteURL = Dns.GetHostName();

      string bindingsXML = WelleTec.Install.Base.IIS.GetBindingsXML();
      if (string.IsNullOrEmpty(bindingsXML)) {
        return remoteURL;
      }

      // Collects the bindings attribute of each SITE element, with a missing attribute read as an
      // empty string, but only the first site's list is examined.
      var bindingKeys = (from s in XDocument.Parse(bindingsXML).Root.Elements("SITE") select ((string)s.Attribute("bindings") ?? string.Empty)).ToList();
      if (bindingKeys.Count > 0) {
        foreach (string binding in bindingKeys[0].Split(',')) {
          if (binding.StartsWith("https")) {
            int startDomain = binding.IndexOf(':');
            int startPort = binding.LastIndexOf(':');
            remoteURL = remoteURL + binding.Substring(startDomain, (startPort - startDomain));
            break;
          }
        }
      }
      return remoteURL;
  }

    /// <summary>
    /// Deletes the application
    /// </summary>
    /// <param name="installFolder"></param>
    /// <param name="traceLog"></param>
    public static void DeconfigureOfficeMailApp(string installFolder, EzTrace traceLog) {
      // remove the vdir
      string name = "RFMailApp";
      // Only the RFMailApp directory is removed; the rewritten manifest and the grants stay as
      // they are.
      string folderVDir = Path.Combine(installFolder, @"WebApps\OutlookMailApp");
      IISVirDir iisVirDir = new IISVirDir(name, folderVDir);
      iisVirDir.Delete(traceLog);
    }
    #endregion MailApp Configuration
  }
}
