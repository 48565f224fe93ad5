using System.Text;
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;

namespace WelleTec
{
    /// <summary>
    /// Start-up helper that records assembly loads and resolves assemblies from registry-listed
    /// install folders.
    /// </summary>
    public class GlobalAppStart
    {
        static private bool bShowLoads		= false;
        static private bool bShowFails		= false;
        static private bool bShowSummary	= false;
        static private bool bIncludeSystem	= false;

        /// <summary>
        /// When false, every resolve request is logged as a failure and no folder search is made.
        /// </summary>
        private static readonly bool bUseSharedFoldersToResolveModules = true;

        static readonly ArrayList listLoaded = new ArrayList();
        static readonly ArrayList listFailed = new ArrayList();

        /// <summary>
        /// Diagnostic options only take effect through this entry point, because ParseArgs runs
        /// only here.
        /// </summary>
        [System.STAThread]
        static int Main(string[] args)
        {
            bool bError = false;
            int rslt = 0;
            // A non-null message means the hooks failed, so the application is not started and
            // only the message is shown.
            string strMessage = SetupAssemblyHooks(/*bShowMessage*/false);
            if (null != strMessage)
            {
                bError = true;
                rslt = -1;
            }

            if (null == strMessage)
            {
                // need to remove any !<opts> from the args
                // before letting the calling app see them
                args = ParseArgs(args);

                // Arguments go through ParseArgs first, so the application never sees the
                // diagnostic options.
                rslt = CallAppEntryPoint(args, out strMessage);

                // if the app ended up erroring then provide info
                if (strMessage != null)
                {
                    strMessage = "Application could not be started:\n\t" + strMessage + "\n\n";
                    // An application error always forces the summary, even without the showsummary
                    // option.
                    bShowSummary = true;
                    bError = true;
                }

                if (bShowSummary)
                {
                    if (listLoaded.Count > 0)
                    {
                        string[] asms = new string[listLoaded.Count];

                        listLoaded.CopyTo(asms);

                        // Each entry already holds its tab and location lines from
                        // CurrentDomain_AssemblyLoad.
                        strMessage += "The following assemblies were loaded:\n" + string.Join("\n", asms);
                    }
                    else
                        strMessage += "No assemblies were loaded.";

                    strMessage += "\n\n";

                    // show (<legal client lib> --> <actual loaded client lib>) directions
                    if (asms.Count > 0)
                    {
                        // Lists each request that was mapped to an assembly found by file name in
                        // a shared folder.
                        string[] rgs = new string[asmMsgs.Count];
                        asmMsgs.CopyTo(rgs);
                        string strTemp = string.Join("\n", rgs);
                        if (strTemp.Length > 0)
                        {
                            strMessage += "The following assembly requests were successfully mapped to less qualified assemblies:\n";
                            strMessage += strTemp;
                            strMessage += "\n\n";
                        }
                    }

                    // show failed loads
                    if (listFailed.Count > 0)
                    {
                        string[] asms = new string[listFailed.Count];

                        listFailed.CopyTo(asms);

                        strMessage += "The following assemblies failed to load:\n" + string.Join("\n", asms);
                    }
                    else
                        strMessage += "No assemblies failed to load.";

                    strMessage += "\n\n";
                }
            }

            if (null != strMessage)
                ShowMessage(strMessage, bError);

            // Returns -1 when the hooks failed; otherwise returns the application's result or a
            // negative error code.
            return rslt;
        }

        /// <summary>
        /// Hooks the AssemblyLoad/AssemblyResolve events
        /// </summary>
        static public string SetupAssemblyHooks(bool bShowMessage)
        {
            // Stays null on success, and callers use a null result to mean the hooks are in place.
            string strMessage = null;
            bool bError = true;

            try
            {
                // Each call adds another pair of handlers, so calling this twice makes every event
                // run twice.
                AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(CurrentDomain_AssemblyLoad);
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                bError = false;
            }
            catch (System.Security.Policy.PolicyException ex)
            {
                strMessage = ex.Message;
            }
            catch (System.Security.SecurityException ex)
            {
                // A security failure gets a longer message with advice about trust settings for
                // network locations.
                strMessage = string.Format("An exception of type {0} has occurred.\n", ex.GetType());
                strMessage += "\n";
                strMessage += "If you are attempting to run this application from a network location then you ";
                strMessage += "may be able to use the Microsoft .NET Framework Configuration tool to modify ";
                strMessage += "the level of trust granted to assemblies coming from a particular zone, such as ";
                strMessage += "your Local Intranet.  However, not all users are able to make such changes.";
                strMessage += "\n\n";
                strMessage += "Another solution may be to copy the application to a local drive and run it ";
                strMessage += "from that location.";
                strMessage += "\n\n";
                strMessage += "The above are offered as possible solutions to a common problem but please note ";
                strMessage += "that there are many other situations that can lead to this type of exception.";
            }

            // Callers that pass false must show the returned message themselves, as Main does.
            if ((null != strMessage) && bShowMessage)
            {
                ShowMessage(strMessage, bError);
            }

            return strMessage;
        }

        /// <summary>
        /// Reflects in the executing assembly to find the application entry point and calls it.
        /// </summary>
        static private int CallAppEntryPoint(string[] args, out string strMessage)
        {
            strMessage = null;

            int rslt;

            // invoke Main on the exported type that implements IGlobalAppStart

            try
            {
                Type[] aMyType = System.Reflection.Assembly.GetExecutingAssembly().GetExportedTypes();
                IGlobalAppStart iGlobalAppStart = null;

                foreach (Type myType in aMyType)
                {
                    Type[] aiType = myType.GetInterfaces();

                    foreach (Type interType in aiType)
                    {
                        if (interType == typeof(IGlobalAppStart))
                        {
                            // The break only leaves the inner loop, so the last exported type that
                            // implements the interface wins.
                            iGlobalAppStart = (IGlobalAppStart)Activator.CreateInstance(myType);
                            break;
                        }
                    }
                }

                if (iGlobalAppStart != null)
                {
                    try
                    {
                        rslt = iGlobalAppStart.Main(args);
                    }
                    catch (Exception ex)
                    {
                        strMessage = string.Format("Unhandled application exception.\n\n{0}", ex);
                        rslt = -1;
                    }
                }
                else
                {
                    strMessage = string.Format("Could not find type implementing " + typeof(IGlobalAppStart) + " in assembly.");
                    rslt = -2;
                }
            }
            catch (Exception exSearch)
            {
                string strBreak = System.Environment.NewLine + "\t";

                // When loads have already failed, the search error is most likely a result of
                // those failures, so the message says so.
                if (1 <= listFailed.Count)
                    strMessage = string.Format("Could not find application entry point, most likely because one or more assemblies failed to load.");
                else
                    strMessage = string.Format("Problem occurred while searching for application entry point.{1}\t({0})", FormatException(exSearch, strBreak), strBreak);

                // A type-load exception carries one loader exception per failed type, and each is
                // added on its own line.
                ReflectionTypeLoadException tle = exSearch as ReflectionTypeLoadException;

                if (null != tle)
                {
                    foreach (Exception ex in tle.LoaderExceptions)
                    {
                        strMessage += strBreak + FormatException(ex, strBreak);
                    }
                }

                rslt = -3;
            }

            return rslt;
        }

        /// <summary>
        /// Returns the name of the exe without path or extension.
        /// </summary>
        static private string GetExeDescriptor()
        {
            // Element 0 of the command-line arguments is the program path.
            string sDescriptor = Path.GetFileNameWithoutExtension(System.Environment.GetCommandLineArgs()[0]);

            // Falls back to a fixed label when no file name can be taken from the path.
            if (null == sDescriptor || 0 == sDescriptor.Length)
                sDescriptor = "Unknown Native Code";

            return sDescriptor;
        }

        /// <summary>
        /// Shows a message box if not 'headless' otherwise logs to the event log
        /// </summary>
        static public void ShowMessage(string strMessage, bool bError)
        {
            // show message
            if (System.Environment.UserInteractive)
            {
                // Only interactive sessions get a dialog; services and other non-interactive
                // sessions write to the event log instead.
                System.Windows.Forms.MessageBox.Show(strMessage, "WelleTec Startup Diagnostics",
                        System.Windows.Forms.MessageBoxButtons.OK, bError ? System.Windows.Forms.MessageBoxIcon.Error : System.Windows.Forms.MessageBoxIcon.None);
            }
            else
            {
                // Writing under the "WelleTec" source can fail if that source is not registered on
                // the machine.
                EventLog.WriteEntry("WelleTec",
                                       String.Format("WelleTec:{0}{1}{2}", GetExeDescriptor(), System.Environment.NewLine, strMessage),
                                       bError ? EventLogEntryType.Error : EventLogEntryType.Information);
            }
        }

        /// <summary>
        /// Copies a string array but removes any diagnostic options.
        /// Also sets class level members to control diagnostics based
        /// on the options.
        /// </summary>
        static private string[] ParseArgs(string[] args)
        {
            string[] tmpArgs = new string[args.Length];

            int iGood = 0;

            foreach (string sQuery in args)
            {
                if (0 == string.Compare(sQuery, "!showloads", true))
                {
                    bShowLoads = true;
                }
                else if (0 == string.Compare(sQuery, "!showfails", true))
                {
                    bShowFails = true;
                }
                else if (0 == string.Compare(sQuery, "!showsummary", true))
                {
                    bShowSummary = true;
                }
                else if (0 == string.Compare(sQuery, "!includesystem", true))
                {
                    bIncludeSystem = true;
                }
                else
                {
                    tmpArgs[iGood++] = sQuery;
                }
            }

            // Copies only the kept arguments, so the result holds no empty slots.
            string[] goodArgs = new string[iGood];

            for (int i = 0; i < iGood; i++)
                goodArgs[i] = tmpArgs[i];

            return goodArgs;
        }

        /// <summary>
        /// Method added to the event-handler sequence.  This method is called
        /// each time a new assembly is loaded, no matter what thread does the loading.
        /// </summary>
        static private void CurrentDomain_AssemblyLoad(Object sender, AssemblyLoadEventArgs args)
        {
            // skip the assembly if it's a system assembly unless the user wants to see these
            if (!args.LoadedAssembly.FullName.StartsWith("System") || bIncludeSystem)
            {
                // Every load that passes the filter is kept for the summary, whether or not it is
                // shown at once.
                string strMsg = string.Format("\t{0}", args.LoadedAssembly.FullName);

                try
                {
                    // A dynamic assembly has no file location, so its location is not read.
                    if (!args.LoadedAssembly.IsDynamic)
                        strMsg += string.Format("\n\t  from {0}", args.LoadedAssembly.Location);
                    else
                        strMsg += string.Format("\n\t  a dynamic assembly");
                }
                catch (Exception ex)
                {
                    // Reading the location can throw, and the message records why it is missing.
                    strMsg += string.Format("\n\t  Assembly location cannot be determined: {0}", ex.Message);
                }

                if (bShowLoads)
                    ShowMessage("The following assembly was loaded:\n" + strMsg, false);

                listLoaded.Add(strMsg);
            }
        }

        // keep track of the u/i values we discover for where the assembly resolution folders reside
        static private List<RegValue> sharedAssemblyFolderValues = new List<RegValue>(
            new RegValue[] { 
                new RegValue(Registry.ClassesRoot, @"WelleTec\Client", "Path", @"%ProgramFiles%\WelleTec"),
                new RegValue(Registry.ClassesRoot, @"WelleTec\Server", "Path", @"%ProgramFiles%\WelleTec") }
            );

        /// <summary>
        /// Stays null until first needed, and is then filled once from the registry.
        /// </summary>
        static private List<string> sharedAssemblyFolders = null;

        /// <summary>
        /// Add a folder that may be a hint for locating an assembly.  This will be useful if a folder would not normally be
        /// searched, eg most folders are not searched in dynamically loaded hosting applications.
        /// </summary>
        static public void AddSharedAssemblyFolder(string pathToAssembly)
        {
            // Loads the registry folders first, so a hint added before any resolve does not stop
            // them from being read.
            ResolveSharedFolders();

            sharedAssemblyFolders.Add(pathToAssembly);
        }

        /// <summary>
        /// Resolve a cached uninitialized reference to the shared folders that would contain 
        /// assemblies we don't find in the addon folder.
        /// </summary>
        static private void ResolveSharedFolders()
        {
            // Runs only once, so registry changes made after the first call are not seen.
            if (null == sharedAssemblyFolders)
            {
                sharedAssemblyFolders = new List<string>();

                foreach (RegValue asfv in sharedAssemblyFolderValues)
                {
                    // try to open the known registry entry -<appspecific>
                    using (RegistryKey rk = asfv.RootKey.OpenSubKey(asfv.SubKey))
                    {
                        // A missing registry key adds nothing; a missing value under an existing
                        // key falls back to the default path.
                        if (null != rk)
                        {
                            // try to get the root folder
                            string strAsmPath = (string)rk.GetValue(asfv.ValueName, asfv.DefaultValue);

                            if (null != strAsmPath)
                                sharedAssemblyFolders.Add(Environment.ExpandEnvironmentVariables(strAsmPath));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generic local class representing certain registry query parameters
        /// </summary>
        private class RegValueId
        {
            public readonly RegistryKey RootKey;
            public readonly string SubKey;
            public readonly string ValueName;

            public RegValueId(RegistryKey rootKey, string subKey, string valueName)
            {
                RootKey = rootKey;
                SubKey = subKey;
                ValueName = valueName;
            }
        }

        /// <summary>
        /// Generic local class representing certain registry query parameters
        /// </summary>
        private class RegValue : RegValueId
        {
            public readonly object DefaultValue;

            public RegValue(RegistryKey rootKey, string subKey, string valueName, object defaultValue)
                : base(rootKey, subKey, valueName)
            {
                DefaultValue = defaultValue;
            }
        }

        /// <summary>
        /// Cache of the logical assembly names/loaded assemblies
        /// </summary>
        static SortedList asms = new SortedList();

        /// <summary>
        /// Cache of mapping messages
        /// </summary>
        static ArrayList asmMsgs = new ArrayList();

        /// <summary>
        /// Searches the shared folders for the given assembly file and returns its full path.
        /// </summary>
        [DebuggerNonUserCode]
        static private string LocateAssembly(string asmOnly)
        {
            // Folders are searched in list order, and the first file that exists wins.
            ResolveSharedFolders();

            foreach (string strFolder in sharedAssemblyFolders)
            {
                string strAsmPath = Path.Combine(strFolder, asmOnly);

                if (File.Exists(strAsmPath))
                    return strAsmPath;
            }

            // Throwing here makes the resolver record the request as a failure, with the folders
            // it searched.
            throw new FileNotFoundException(string.Format("Unable to locate assembly {0} in {1}", asmOnly, string.Join(";", sharedAssemblyFolders.ToArray())), asmOnly);
        }

        [DebuggerNonUserCode]
        static private Assembly CurrentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
        {
            Assembly asm = null;

            // we know that if the run-time is looking for a serializer then there is no
            // reason to log the failure, look for an appdomain owned serialization assembly,
            // or try to use a shared serialization assembly
            if (!args.Name.Contains(".XmlSerializers, Version="))
            {
                bool bNotResolved = false;
                string reason = null;

                try
                {
                    if (bUseSharedFoldersToResolveModules)
                    {
                        // shave off the version spec
                        string strAssemblyFileName = args.Name;
                        int iVers = args.Name.IndexOf(',');

                        // A name with no comma is neither resolved nor logged, and the method
                        // returns null.
                        if (iVers > 0)
                        {
                            strAssemblyFileName = strAssemblyFileName.Substring(0, iVers);

                            // if we don't have this assembly already then try to find it normally
                            if (!asms.Contains(strAssemblyFileName))
                            {
                                // The name is marked before loading, so a failed lookup is not
                                // tried again and later requests get null without a log entry.
                                asms[strAssemblyFileName] = null;

                                // this will throw if file not found in any appropriate folders
                                string strAsmPath = LocateAssembly(strAssemblyFileName + ".dll");

                                // Loads from the path that was found, in the load-from context.
                                asm = System.Reflection.Assembly.LoadFrom(strAsmPath);

                                asms[strAssemblyFileName] = asm;

                                asmMsgs.Add(string.Format("\t{0} >> {1}", args.Name, asm.FullName));
                            }
                            else
                                asm = (Assembly)asms[strAssemblyFileName];
                        }
                    }
                    else
                        bNotResolved = true;
                }
                catch (Exception e)
                {
                    reason = e.Message;
                    bNotResolved = true;
                }

                // if unable to resolve then provide feedback
                if (bNotResolved)
                {
                    // Each failure is recorded for the summary, whether or not it is shown at
                    // once.
                    string strMsg = string.Format("\t{0}", args.Name);

                    if (null != reason)
                        strMsg += string.Format("({0})", reason);

                    if (bShowFails)
                        ShowMessage("The following assembly could not be resolved:\n" + strMsg, true);

                    listFailed.Add(strMsg);
                }
            }

            // Returning null lets the runtime report its usual load failure.
            return asm;
        }

        /// <summary>
        /// Helper method for reporting errors.
        /// </summary>
        static public string FormatException(Exception e, string strBreak)
        {
            StringBuilder sb = new StringBuilder();

            // Walks the whole inner-exception chain, outermost first, joining the messages with
            // strBreak.
            for (Exception ex = e; null != ex; ex = ex.InnerException)
            {
                if (sb.Length > 0)
                    sb.Append(strBreak);

                sb.Append(ex.Message);
            }

            return sb.ToString();
        }
    }
}
