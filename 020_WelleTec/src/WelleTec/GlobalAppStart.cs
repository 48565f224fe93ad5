/*
 * Starts a module by hooking assembly loading, then finding and running the exported class in the
 * executing assembly that implements IGlobalAppStart. Main subscribes the load and resolve
 * handlers first, strips the "!" diagnostic switches, and only then calls the entry point, so the
 * handlers are already in place when the module's assemblies are needed. The resolve handler maps
 * a requested assembly to "<simple name>.dll" in folders read lazily from the registry and caches
 * the result per simple name. Both handlers record into static lists that Main joins into a
 * summary, shown in a message box when interactive and otherwise written to the event log.
 */
namespace WelleTec
{
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Security.Policy;
    using System.Text;
    using System.Windows.Forms;

    public class GlobalAppStart
    {
        #region private fields.
        /// <summary>
        /// Set by ParseArgs from !showloads and !showfails; when true, each load or each resolve
        /// failure raises its own message as it happens.
        /// </summary>
        private static bool bShowLoads = false;
        private static bool bShowFails = false;
        /// <summary>
        /// Main also forces this on when the entry point cannot be started.
        /// </summary>
        private static bool bShowSummary = false;  // Assemblies resolved by the WelleTec resolver and exceptions caught by the .NET framework.
        /// <summary>
        /// Read by the load handler; while false, names starting with "System" are not recorded.
        /// </summary>
        private static bool bIncludeSystem = false; // Assemblies loaded from the .NET framework.

        /// <summary>
        /// Readonly and true, so the resolver always takes the shared-folder path.
        /// </summary>
        readonly private static bool bUseSharedFoldersToResolveModules = true;

        /// <summary>
        /// Entries are tab-indented text lines that Main joins with newlines in its summary; the
        /// count in listFailed also decides the wording when the entry point search throws.
        /// </summary>
        readonly private static ArrayList listLoaded = new ArrayList();
        readonly private static ArrayList listFailed = new ArrayList();
        #endregion

        #region AssemblyLoadFolders
        /// <summary>
        /// Searched in array order, Client before Server. A missing key adds nothing, while a
        /// present key without a Path value adds the default, so two keys that both lack the value
        /// list the same folder twice.
        /// </summary>
        readonly static RegValue[] sharedAssemblyFolderValues = new RegValue[] {
                    new RegValue(Registry.ClassesRoot, @"WelleTec\Client",     "Path", @"%ProgramFiles%\WelleTec"),
                    new RegValue(Registry.ClassesRoot, @"WelleTec\Server",     "Path", @"%ProgramFiles%\WelleTec"),
                };
        // We need to load the assemblies specyfing the exact file
        // This collection keeps track of resolved assemblies in order to do this
        static readonly SortedList asms = new SortedList();
        /// <summary>
        /// Holds one "requested &gt;&gt; loaded" line for each successful mapping, listed in the
        /// summary.
        /// </summary>
        static readonly ArrayList asmMsgs = new ArrayList();

        /// <summary>
        /// Identifies one registry value by its root key, subkey and value name.
        /// </summary>
        private class RegValueId
        {
            public readonly RegistryKey RootKey;
            public readonly String SubKey;
            public readonly String ValueName;

            public RegValueId(RegistryKey rootKey, String subKey, String valueName)
            {
                this.RootKey = rootKey;
                this.SubKey = subKey;
                this.ValueName = valueName;
            }
        }
        /// <summary>
        /// Adds the value returned when the key exists but lacks the named value.
        /// </summary>
        private class RegValue : RegValueId
        {
            public readonly Object DefaultValue;

            public RegValue(RegistryKey rootKey, String subKey, String valueName, Object defaultValue) : base(rootKey, subKey, valueName)
            {
                this.DefaultValue = defaultValue;
            }
        }

        /// <summary>
        /// Null until ResolveSharedFolders first runs; after that it holds the registry folders,
        /// followed by any added with AddSharedAssemblyFolder.
        /// </summary>
        static List<String> sharedAssemblyFolders;
        #endregion

        #region Application Entry Point -- Main.

        /// <summary>
        /// Returns -1 when the hooks cannot be set up and otherwise the entry point's result, so a
        /// module's return value becomes the process exit code.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // Decides the icon or event log entry type: error when the hooks or the entry point
            // fail, plain information when only the summary was requested.
            bool bShowProblemWithMessageBox = false;
            int iResult = 0;
            // Explicitly hook up for assembly load and resolution.
            string strMessage = SetupAssemblyHooks(false);
            if (strMessage != null)
            {
                bShowProblemWithMessageBox = true;
                iResult = -1;
            }

            if (strMessage == null)
            {
                // past the point, the framework will be able to automatically get the WelleTec assemblies.

                // Check for our arguments.
                args = ParseArgs(args);

                // Reflectively find our entry point.
                // We are going to eliminate a requirement for a separate, entry point class.
                // At load time we should be able to find exactly one class that implements
                // the IGlobalAppStart interface.  This interface signature becomes the entry
                // point for the running module.
                iResult = CallAppEntryPoint(args, out strMessage);

                if (strMessage != null)
                {
                    // We had a problem calling the application.
                    bShowProblemWithMessageBox = true;
                    strMessage = string.Format("Application could not be started:\n\t{0}\n\n", strMessage);
                    // Forces the summary so the failure message is followed by the lists of loaded
                    // and failed assemblies.
                    bShowSummary = true;
                }

                // Optionally, display all loaded and failed assemblies, attempting to appropriately prefix a 
                // startup diagnostic message if and only if a fatal problem has occurred.
                if (bShowSummary)
                {
                    // With only !showsummary and no failure, strMessage starts out null; C#
                    // concatenation treats null as empty, so the text begins with the first list.
                    if (listLoaded.Count > 0)
                    {
                        String[] strings = new String[listLoaded.Count];
                        listLoaded.CopyTo(strings);
                        strMessage += "The following assemblies were loaded:\n" + string.Join("\n", strings);
                    }
                    else
                    {
                        strMessage += "No assemblies were loaded.";
                    }

                    strMessage += "\n\n";

                    // asms can hold names whose load threw, stored as null, so asmMsgs may still
                    // be empty; the length check keeps the heading out in that case.
                    if (asms.Count > 0)
                    {
                        string resRes;
                        String[] strings = new String[asmMsgs.Count];
                        asmMsgs.CopyTo(strings);
                        resRes = string.Join("\n", strings);
                        if (resRes.Length > 0)
                        {
                            strMessage += "The following assembly requests were successfully mapped to less qualified assemblies:\n";
                            strMessage += resRes;
                            strMessage += "\n\n";
                        }
                    }

                    if (listFailed.Count > 0)
                    {
                        String[] strings = new String[listFailed.Count];
                        listFailed.CopyTo(strings);
                        strMessage += "The following assemblies failed to load:\n" + string.Join("\n", strings);
                    }
                    else
                    {
                        strMessage += "No assemblies failed to load.";
                    }

                    strMessage += "\n\n";
                }
            }

            // Null only when setup and start succeeded and no summary was requested, in which case
            // nothing is shown.
            if (strMessage != null)
            {
                ShowMessage(strMessage, bShowProblemWithMessageBox);
            }

            return iResult;
        }
        #endregion

        #region Assembly load/resolve event handling.
        /// <summary>
        /// Returns null when both handlers were attached, otherwise text describing the security
        /// failure; Main passes false and shows the text itself.
        /// </summary>
        public static string SetupAssemblyHooks(bool bShowMessage)
        {
            string strMessage = null;
            bool bIsError = true;

            // Attempt to hook assembly load and resolve events.
            try
            {
                // We want to know what manifested when.
                AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(CurrentDomain_AssemblyLoad);
                // Give us a chance to force WelleTec assemblies to resolve from appropriate paths.
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

                // Reached only when both subscriptions succeeded, so any message that is returned
                // is shown as an error.
                bIsError = false;
            }
            catch (PolicyException se)
            {
                strMessage = se.Message;
            }
            catch (SecurityException se2)
            {
                strMessage = String.Format("An exception of type {0} has occurred.\n", se2.GetType());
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

            if (strMessage != null & bShowMessage)
            {
                ShowMessage(strMessage, bIsError);
            }

            return strMessage;
        }
        #endregion

        #region CallAppEntryPoint
        /// <summary>
        /// Return codes: the module's own Main result, -1 when that Main throws, -2 when no
        /// exported type implements the interface, and -3 when the search or instantiation throws.
        /// </summary>
        private static int CallAppEntryPoint(string[] args, out string strMessage)
        {
            strMessage = null;

            // We need to load our executing assembly and get at the types contained therein.
            Assembly asm = Assembly.GetExecutingAssembly();

            try
            {
                // Get the exported types and find one that implements IGlobalAppStart, start there.
                Type[] types = asm.GetExportedTypes();

                IGlobalAppStart instance = null;

                // The break leaves only the interface loop, so every matching type is instantiated
                // and the last one returned by GetExportedTypes is the one called.
                foreach (Type type in types)
                {
                    Type[] interfaces = type.GetInterfaces();

                    foreach (Type intf in interfaces)
                    {
                        // Activator.CreateInstance needs a public parameterless constructor; if it
                        // fails, the outer catch handles it and -3 is returned.
                        if (intf == typeof(IGlobalAppStart))
                        {
                            // Create the sucker.
                            instance = (IGlobalAppStart)Activator.CreateInstance(type);
                            break;
                        }
                    }
                }

                if (instance != null)
                {
                    try
                    {
                        return instance.Main(args);
                    }
                    catch (Exception e)
                    {
                        strMessage = string.Format("Unhandled application exception.\n\n{0}",
                            e);

                        return -1;
                    }
                }
                else
                {
                    strMessage = string.Format("Could not find type implementing {0} in assembly.",
                        typeof(IGlobalAppStart));
                    return -2;
                }
            }
            catch (Exception e)
            {
                string strBreak = Environment.NewLine + "\t";

                // If the resolver has already recorded failures, the message points at them
                // instead of giving the exception text; loader exceptions are appended either way.
                if (listFailed.Count > 0)
                {
                    strMessage = string.Format("Could not find application entry point, most likely because one or more assemblies failed to load.");
                }
                else
                {
                    strMessage = string.Format("Problem occurred while searching for application entry point.{1}\t({0})",
                        FormatException(e, strBreak), strBreak);
                }

                // GetExportedTypes throws ReflectionTypeLoadException when some types cannot load;
                // each loader exception, with its inner messages, goes on its own tab-indented
                // line.
                ReflectionTypeLoadException rtle = e as ReflectionTypeLoadException;

                if (rtle != null)
                {
                    foreach (Exception ex in rtle.LoaderExceptions)
                    {
                        strMessage += strBreak + FormatException(ex, strBreak);
                    }
                }

                return -3;
            }
        }
        #endregion

        #region ShowMessage - Displays strMessage in a Windows MessageBox if the environment is interactive, otherwise write to EventLog.
        /// <summary>
        /// Element 0 of the command-line args is the program path, so "C:\Apps\Tool.exe" gives
        /// "Tool".
        /// </summary>
        private static string GetExeDescriptor()
        {
            string strExeDesc = Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]);

            if (strExeDesc == null || strExeDesc.Length == 0)
            {
                strExeDesc = @"Unknown Native Code";
            }

            return strExeDesc;
        }

        /// <summary>
        /// Interactive sessions get a message box; otherwise, as under a service, the text goes to
        /// the event log under the WelleTec source, prefixed with the executable name.
        /// </summary>
        public static void ShowMessage(string strMessage, bool bError)
        {
            if (Environment.UserInteractive)
            {
                MessageBox.Show(strMessage, "WelleTec Startup Diagnostics", MessageBoxButtons.OK, bError ? MessageBoxIcon.Error : MessageBoxIcon.None);
            }
            else
            {
                EventLog.WriteEntry("WelleTec", string.Format("WelleTec:{0}{1}{2}", GetExeDescriptor(), Environment.NewLine, strMessage), bError ? EventLogEntryType.Error : EventLogEntryType.Information);
            }
        }
        #endregion

        #region Application Command-line argument parsing.
        /// <summary>
        /// Switches match whole tokens, ignoring case, and the remaining args keep their order, so
        /// {"!ShowLoads", "-t", "11"} sets bShowLoads and returns {"-t", "11"}.
        /// </summary>
        private static string[] ParseArgs(string[] args)
        {
            string[] outArgs = new string[args.Length];
            int argi = 0;

            string[] rArgs;

            for (int i = 0; i < args.Length; i++)
            {
                if (string.Compare(args[i], @"!showloads", true) == 0)
                {
                    bShowLoads = true;
                }
                else if (string.Compare(args[i], @"!showfails", true) == 0)
                {
                    bShowFails = true;
                }
                else if (string.Compare(args[i], @"!showsummary", true) == 0)
                {
                    bShowSummary = true;
                }
                else if (string.Compare(args[i], @"!includesystem", true) == 0)
                {
                    bIncludeSystem = true;
                }
                else
                {
                    outArgs[argi++] = args[i];
                }
            }


            // Copies into an array of the exact count so callers see no trailing null slots.
            rArgs = new string[argi];

            for (int i = 0; i < argi; i++)
            {
                rArgs[i] = outArgs[i];
            }

            return rArgs;
        }
        #endregion

        #region Assembly Load Event Handler - Determine which assemblies loaded.
        /// <summary>
        /// Runs for each assembly loaded into the domain after SetupAssemblyHooks; names starting
        /// with "System" (case-sensitive) are skipped unless !includesystem was given.
        /// </summary>
        static private void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            if (bIncludeSystem || !args.LoadedAssembly.FullName.StartsWith("System"))
            {
                string strMessage = String.Format("\t{0}", args.LoadedAssembly.FullName);

                try
                {
                    // A dynamic assembly has no file location, so Location is not read for it; any
                    // other failure to read the location is noted in the entry rather than thrown.
                    if (!args.LoadedAssembly.IsDynamic)
                    {
                        strMessage += String.Format("\n\t  from {0}", args.LoadedAssembly.Location);
                    }
                    else
                    {
                        strMessage += String.Format("\n\t  a dynamic assembly");
                    }
                }
                catch (Exception e)
                {
                    strMessage += String.Format("\n\t  Assembly location cannot be determined: {0}", e.Message);
                }

                if (bShowLoads)
                {
                    ShowMessage("The following assembly was loaded:\n" + strMessage, false);
                }

                listLoaded.Add(strMessage);
            }
        }
        #endregion

        #region Assembly Resolve Event Handler - Determine and possibly override which assemblies resolved where.
        /// <summary>
        /// Loads the registry folders first so that the added path is searched after them rather
        /// than in place of them.
        /// </summary>
        public static void AddSharedAssemblyFolder(string pathToAssembly)
        {
            ResolveSharedFolders();
            sharedAssemblyFolders.Add(pathToAssembly);
        }

        /// <summary>
        /// Builds the folder list once; later calls return at once, so registry changes made after
        /// the first resolve are not seen.
        /// </summary>
        static void ResolveSharedFolders()
        {
            if (sharedAssemblyFolders == null)
            {
                sharedAssemblyFolders = new List<string>();
                // look for the values in registry

                foreach (RegValue regValue in sharedAssemblyFolderValues)
                {
                    using (RegistryKey key = regValue.RootKey.OpenSubKey(regValue.SubKey))
                    {
                        if (key != null)
                        {
                            // The value is cast to String, and environment variables such as
                            // %ProgramFiles% are expanded before it is stored.
                            String strValue = (String)key.GetValue(regValue.ValueName, regValue.DefaultValue);

                            if (strValue != null)
                            {
                                sharedAssemblyFolders.Add(Environment.ExpandEnvironmentVariables(strValue));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first folder that holds the file wins; if none does, the FileNotFoundException lists
        /// every searched folder joined with ';', and the resolver catches it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        static string LocateAssembly(string asmOnly)
        {
            ResolveSharedFolders();
            foreach (string sharedFolder in sharedAssemblyFolders)
            {
                string fullPath = System.IO.Path.Combine(sharedFolder, asmOnly);
                if (System.IO.File.Exists(fullPath))
                {
                    return fullPath;
                }
            }

            throw new FileNotFoundException(string.Format("Unable to locate assembly {0} in {1}", asmOnly, string.Join(";", sharedAssemblyFolders.ToArray())), asmOnly);
        }


        /// <summary>
        /// Returning null tells the runtime that this handler did not resolve the request;
        /// XmlSerializers requests always get null and are not recorded as failures.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        static private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly asm = null;
            if (!args.Name.Contains(".XmlSerializers, Version="))
            {
                bool bDoDefaultResolution = false;
                string strMessage = null;
                try
                {
                    if (bUseSharedFoldersToResolveModules)
                    {
                        string strAsmName = args.Name;

                        int i = args.Name.IndexOf(',');

                        if (i > 0)
                        {
                            strAsmName = strAsmName.Substring(0, i);

                            if (!asms.Contains(strAsmName))
                            {
                                // The null placeholder is stored before loading. A nested request
                                // for the same name during LoadFrom gets null from the cache, and
                                // if loading throws, later requests also get the cached null with
                                // no retry and no further failure entry.
                                asms[strAsmName] = null;
                                asm = Assembly.LoadFrom(LocateAssembly(strAsmName + ".dll"));
                                asms[strAsmName] = asm;
                                asmMsgs.Add(String.Format("\t{0} >> {1}", args.Name, asm.FullName));
                            }
                            else
                                asm = (Assembly)asms[strAsmName];
                        }
                    }
                    else
                    {
                        bDoDefaultResolution = true;
                    }
                }
                catch (Exception e)
                {
                    strMessage = e.Message;
                    bDoDefaultResolution = true;
                }

                // Reached when locating or loading threw; the request is listed with the exception
                // message in parentheses.
                if (bDoDefaultResolution)
                {
                    // We could not resolve the assembly to one of our own.
                    // Give 'em the default treatment.
                    string strFailMsg = string.Format("\t{0}", args.Name);

                    if (strMessage != null)
                    {
                        strFailMsg += String.Format("({0})", strMessage);
                    }

                    if (bShowFails)
                    {
                        ShowMessage("The following assembly could not be resolved:\n" + strFailMsg, true);
                    }

                    listFailed.Add(strFailMsg);
                }
            }
            return asm;
        }
        #endregion

        #region Application Utility/Helper Methods.
        /// <summary>
        /// Walks the InnerException chain from the outermost exception inward, so "A" wrapping "B",
        /// with a newline plus tab as the break, gives "A", the break, then "B".
        /// </summary>
        public static string FormatException(Exception e, string strBreak)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception e2 = e; e2 != null; e2 = e2.InnerException)
            {
                if (sb.Length > 0)
                {
                    sb.Append(strBreak);
                }
                sb.Append(e2.Message);
            }
            return sb.ToString();
        }
        #endregion
    }
}
