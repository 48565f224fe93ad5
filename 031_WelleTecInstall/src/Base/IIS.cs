using System;
using System.IO;
using WelleTec.Tools;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Processes;

namespace WelleTec.Install.Base
{
    /// <summary>
    /// Provides IIS helper functions...
    /// </summary>
    public class IIS
    {
        private static readonly Localizer loc = new Localizer();

        private readonly string virtualDirName;

        /// <summary>
        /// Creates an instance for the specified virtual directory.
        /// </summary>
        /// <param name="virtualDirName"></param>
        public IIS(string virtualDirName)
        {
            this.virtualDirName = virtualDirName;
        }

        /// <summary>
        /// Gets the virtual directory name.
        /// </summary>
        public string VirtualDirName
        {
            get { return this.virtualDirName; }
        }

        /// <summary>
        /// Enables specified web service extensions for the virtual directory.
        /// </summary>
        /// <param name="wse"></param>
        /// <param name="traceLog"></param>
        public void EnableWebServiceExtensions(IISWebServiceExtension wse, EzTrace traceLog)
        {
            // Each flag is tested on its own, so several extensions can be enabled in one call.
            // They always run in this fixed order, whatever order the flags were combined in.
            if ((wse & IISWebServiceExtension.ASPNet11) > 0)
            {
                string strDesc = loc.Get("EnablingASPNET11", "Enabling ASP.NET 1.1 (virtual directory '{0}'): {1}");
                RunIISExt(strDesc, "/EnApp \"ASP.NET v1.1.4322\"", traceLog);
            }
            if ((wse & IISWebServiceExtension.ISAPI) > 0)
            {
                string strDesc = loc.Get("EnablingISAPI", "Enabling ISAPI (virtual directory '{0}'): {1}");
                RunIISExt(strDesc, "/EnFile \"*.dll\"", traceLog);
            }
            if ((wse & IISWebServiceExtension.ServerSideIncludes) > 0)
            {
                string strDesc = loc.Get("EnablingSSI", "Enabling Server Side Includes (virtual directory '{0}'): {1}");
                RunIISExt(strDesc, "/EnExt \"SSINC\"", traceLog);
            }
            if ((wse & IISWebServiceExtension.ASP) > 0)
            {
                string strDesc = loc.Get("EnablingASP", "Enabling Active Server Pages (virtual directory '{0}'): {1}");
                RunIISExt(strDesc, "/EnExt \"ASP\"", traceLog);
            }
            if ((wse & IISWebServiceExtension.ASPNet20) > 0)
            {
                string strDesc = loc.Get("EnablingASPNET20", "Enabling ASP.NET 2.0 (virtual directory '{0}'): {1}");
                RunIISExt(strDesc, "/EnApp \"ASP.NET v2.0.50727\"", traceLog);
            }
            if ((wse & IISWebServiceExtension.ASPNet40) > 0)
            {
                string strDesc = loc.Get("EnablingASPNET20", "Enabling ASP.NET 4.0 (virtual directory '{0}'): {1}");
                RunIISExt(strDesc, "/EnApp \"ASP.NET v4.0.30319\"", traceLog);
            }
        }

        /// <summary>
        /// desc is a format string. {0} gets the virtual directory name and {1} the full iisext
        /// command line, or the exception message when the call fails. A failure is logged and
        /// rethrown wrapped, with the original kept as the inner exception.
        /// </summary>
        private void RunIISExt(string desc, string args, EzTrace traceLog)
        {
            string cscript = Path.Combine(Environment.SystemDirectory, "cscript.exe");
            string iisextVbs = Path.Combine(Environment.SystemDirectory, "iisext.vbs");
            // The script path is quoted and placed first, so cscript runs iisext.vbs with the
            // given switch. For example "/EnExt \"ASP\"" becomes "\"<system dir>\iisext.vbs\"
            // /EnExt \"ASP\"".
            args = string.Format("\"{0}\" {1}", iisextVbs, args);

            string strMsg = string.Format(desc, virtualDirName, args);
            traceLog.Verbose(strMsg);
            try
            {
                ProcessUtils.SpawnProcess(cscript, args);
            }
            catch (Exception ex)
            {
                string strMessage = string.Format(desc, virtualDirName, ex.Message);
                traceLog.Verbose(strMessage);

                throw new Exception(string.Format(loc.Get("IISExtError", "IIS configuration problem: {0}"), strMessage), ex);
            }
        }

        /// <summary>
        /// Checks to see if a virtual dir exists.
        /// </summary>
        /// <param name="virtualDir"></param>
        /// <returns></returns>
        public static bool ExistsVirtualDir(string virtualDir)
        {
            // This is a plain substring search over the whole APPCMD listing, so a name that
            // appears inside another directory's name or path also returns true. The exit code and
            // error output are ignored.
            string strOut, strError;

            //Determine if virtual dir exists already.
            ProcessUtils.SpawnProcess(Path.Combine(Environment.SystemDirectory, @"inetsrv\APPCMD"), "list vdir", null, 0, String.Empty, out strOut, out strError);

            //Check if exists.
            return strOut.Contains(virtualDir);
        }


        /// <summary>
        /// SiteBindings returns a string with all the IIS site bindings XML contents
        /// </summary>
        public static string GetBindingsXML()
        {
            string strOut, strError;
            // Returns the raw standard output. If APPCMD fails, the caller gets whatever it
            // printed, possibly nothing, and strError is discarded.
            ProcessUtils.SpawnProcess(Path.Combine(Environment.SystemDirectory, @"inetsrv\APPCMD"), "list site /xml", null, 0, String.Empty, out strOut, out strError);

            return strOut;
        }

        /// <summary>
        /// Runs APPCMD to add a web app or virtual dir to IIS.
        /// </summary>
        /// <param name="desc"></param>
        /// <param name="name"></param>
        /// <param name="args"></param>
        /// <param name="traceLog"></param>
        public static void RunAppCMD(string desc, string name, string args, EzTrace traceLog)
        {
            // desc is formatted with {0} as the name, {1} as the APPCMD path and {2} as the
            // arguments. On failure it is formatted again with {2} replaced by the exception
            // message.
            string appCmd = Path.Combine(Environment.SystemDirectory, @"inetsrv\APPCMD");

            string strMsg = string.Format(desc, name, appCmd, args);
            traceLog.Verbose(strMsg);

            try
            {
                string strOut, strError;
                int iRtn = ProcessUtils.SpawnProcess(appCmd, args, null, 0, String.Empty, out strOut, out strError);
                // Exit code 183 is logged as "already exists" and treated like success, so running
                // setup again over an existing app or directory does not fail. Any other non-zero
                // code throws and is wrapped below.
                switch (iRtn)
                {
                    case 0:
                        traceLog.Verbose(string.Format("Successfully added web app or virtual directory: {0}", name));
                        break;
                    case 183:
                        traceLog.Verbose(string.Format("{0} could not be added because it already exists.", name));
                        break;
                    default:
                        throw new ApplicationException(string.Format("{0} returned error code {1}", appCmd, iRtn));
                }
            }
            catch (Exception ex)
            {
                string strMessage = string.Format(desc, name, appCmd, ex.Message);
                traceLog.Verbose(strMessage);

                throw new Exception(string.Format(loc.Get("IISRunAppCmdError", "IIS configuration problem: {0}"), strMessage), ex);
            }
        }

        
        /// <summary>
        /// Runs an Asp.NET 1.1 registry tool and enables it for the virtual directory.
        /// </summary>
        /// <param name="strVirDirName">Virtual directory Name.</param>
        /// <param name="traceLog"></param>
        public static void DotNet11RegIIS(string strVirDirName, EzTrace traceLog)
        {
            string strAspNetRegIISPath = Path.Combine(Environment.SystemDirectory, @"..\Microsoft.Net\Framework\v1.1.4322\aspnet_regiis.exe");

            DotNetRegIIS(strVirDirName, strAspNetRegIISPath, traceLog);

        }

        /// <summary>
        /// Runs an Asp.NET 2.0 registry tool and enables it for the virtual directory.
        /// </summary>
        /// <param name="strVirDirName">Virtual directory Name.</param>
        /// <param name="traceLog"></param>
        public static void DotNet20RegIIS(string strVirDirName, EzTrace traceLog)
        {
            string strAspNetRegIISPath = Path.Combine(Environment.SystemDirectory, @"..\Microsoft.Net\Framework\v2.0.50727\aspnet_regiis.exe");
            DotNetRegIIS(strVirDirName, strAspNetRegIISPath, traceLog);
        }

        /// <summary>
        /// Runs an Asp.NET 4.0 registry tool and enables it for the virtual directory.
        /// </summary>
        /// <param name="strVirDirName">Virtual directory Name.</param>
        /// <param name="traceLog"></param>
        public static void DotNet40RegIIS(string strVirDirName, EzTrace traceLog)
        {
            string strAspNetRegIISPath = Path.Combine(Environment.SystemDirectory, @"..\Microsoft.Net\Framework\v4.0.30319\aspnet_regiis.exe");
            DotNetRegIIS(strVirDirName, strAspNetRegIISPath, traceLog);
        }

        /// <summary>
        /// Installs ASP.NET 4.0 into IIS without registering script maps for any virtual directory.
        /// </summary>
        public static void DotNet40OnlyRegIIS(EzTrace traceLog)
        {
            string strAspNetRegIISPath = Path.Combine(Environment.SystemDirectory, @"..\Microsoft.Net\Framework\v4.0.30319\aspnet_regiis.exe");
            DotNetRegIIS(string.Empty, strAspNetRegIISPath, traceLog, true);
        }


        /// <summary>
        /// Runs an Asp.NET registry tool and enables it for the virtual directory.
        /// </summary>
        /// <param name="strVirDirName">Virtual directory name.</param>
        /// <param name="traceLog"></param>
        /// <param name="strAspNetRegIISPath">Full path to .NET\Framework for the version of AspNet to register through the specifed Virtual Directory</param>
        /// <param name="skipVirtual">Skip Website virtual dir directory</param>
        public static void DotNetRegIIS(string strVirDirName, string strAspNetRegIISPath, EzTrace traceLog, bool skipVirtual = false)
        {
            try
            {
                //
                // INSTALL AND ENABLE ASPNET
                //
                traceLog.Verbose("Installing and enabling aspnet11");
                // This step always runs, even when the directory name is empty or skipVirtual is
                // true.
                ProcessUtils.SpawnProcess(strAspNetRegIISPath, "-ir -enable");

                if (!skipVirtual)
                {
                    //
                    // REGISTER WEBSITE AT IIS FOR VIRTUAL DIR FOR GIVEN ASPNET VERSION
                    //
                    if (String.IsNullOrEmpty(strVirDirName)) return;
                    // Site 1 is fixed here, so script maps are registered only under the first
                    // site's root. For example "Sales" becomes "W3SVC/1/ROOT/Sales". An empty name
                    // returns quietly once the install step has run.
                    string virdir = string.Format("W3SVC/1/ROOT/{0}", strVirDirName);
                    traceLog.Verbose("Registering scriptmaps for aspnet, virdir " + virdir);
                    

                    ProcessUtils.SpawnProcess(strAspNetRegIISPath, string.Format("-s \"{0}\"", virdir));
                }
            }
            catch (Exception ex)
            {
                traceLog.Error("Failed to register ASPNet with IIS", ex);
                // The error is logged here and rethrown unchanged, so callers still see the
                // original exception type and stack.
                throw;
            }
        }
    }
}
