using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

namespace WelleTec {
	/// <summary>
	/// Utility code to start a Global Application.
	/// </summary>
	public class GlobalAppStart {
		/// <summary>
		/// Whether to show a message box whenever an assembly is loaded.
		/// </summary>
		private static bool bShowLoads = false;
		/// <summary>
		/// Whether to show a message box if an assembly fails to resolve.
		/// </summary>
		private static bool bShowFails = false;
		/// <summary>
		/// Whether to show a message box giving a summary of what was loaded.
		/// </summary>
		private static bool bShowSummary = false;
		/// <summary>
		/// Whether to include System assemblies.
		/// </summary>
		private static bool bIncludeSystem = false;

		/// <summary>
		/// Whether to rely on Shared Folder information to resolve module file names.
		/// </summary>
		private static readonly bool bUseSharedFoldersToResolveModules = true;

		private static readonly ArrayList listLoaded = new ArrayList(); // Assemblies that were successfully loaded.
		private static readonly ArrayList listFailed = new ArrayList(); // Assemblies that failed to load.
		private static readonly RegValue[] sharedAssemblyFolderValues = // Registry keys/values referencing shared assembly folder(s).
			new RegValue[]{
							  new RegValue(Microsoft.Win32.Registry.ClassesRoot, @"WelleTec\Client", "Path", @"%ProgramFiles%\WelleTec"),
							  new RegValue(Microsoft.Win32.Registry.ClassesRoot, @"WelleTec\Server", "Path", @"%ProgramFiles%\WelleTec"),
						  };
		private static List<string> sharedAssemblyFolders; // Folders in which extra modules live.

		private static readonly SortedList asms = new SortedList();	// Mapping from requested assembly --> resolved assembly.
		private static readonly ArrayList asmMsgs = new ArrayList(); // Log of all mappings.

		/// <summary>
		/// Main method intended to be called instead of the application's usual Main entry point.
		/// This method installs user-defined CLR event handlers to facilitate dynamic assembly 
		/// resolution and logging.  When implementing a Main method for an application, make the 
		/// Main method call this method, then pass along its return value.
		/// </summary>
		/// <param name="args">The args passed to Main.</param>
		/// <returns>The return value from Main.</returns>
		[STAThread]
		private static int Main(string[] args) {
			bool bError = false;
			int returnValue = 0;

			// Hooks must be installed before any type from another assembly is touched, so that
			// resolution failures while finding the entry point are captured.
			string strMessage = SetupAssemblyHooks(false);
			if (strMessage != null) {
				bError = true;
				returnValue = -1;
			}

			if (strMessage == null) {			
                // if hooking worked...
				// Strip out our own arguments, which are only for the Exe, not for the assembly's Main.
				args = ParseArgs(args);

				// Having installed assembly event handlers, call the actual application 
				// entry point, which is expected to be TheAppEntryPoint.Main in some loaded 
				// assembly.
				returnValue = CallAppEntryPoint(args, out strMessage);

                // if we encountered an error setting up main, update flag and message box options.
                if (strMessage != null) {
					strMessage = "Application could not be started:\n\t" + strMessage + "\n\n";
					bShowSummary = true;
					bError = true;
				}

				// A startup error forces the summary on, so the user sees which assemblies loaded
				// or failed.
				if (bShowSummary) {
					if (listLoaded.Count > 0) {
						string[] strLoaded = new string[listLoaded.Count];
						listLoaded.CopyTo(strLoaded);
						strMessage += "The following assemblies were loaded:\n" + string.Join("\n", strLoaded);
					} else {
						strMessage += "No assemblies were loaded.";
					}
					strMessage += "\n\n";
					// Tests the mapping table but joins the message log; entries whose load failed
					// are in the table without a message, so the joined text may be empty.
					if (asms.Count > 0) {
						string[] strLoaded = new string[asmMsgs.Count];
						asmMsgs.CopyTo(strLoaded);
						string s = string.Join("\n", strLoaded);
						if (s.Length > 0) {
							strMessage += "The following assembly requests were successfully mapped to less qualified assemblies:\n";
							strMessage += s;
							strMessage += "\n\n";
						}
					}
					if (listFailed.Count > 0) {
						string[] strLoaded = new string[listFailed.Count];
						listFailed.CopyTo(strLoaded);
						strMessage += "The following assemblies failed to load:\n" + string.Join("\n", strLoaded);
					} else {
						strMessage += "No assemblies failed to load.";
					}
					strMessage += "\n\n";
				}
			}

			// When startup succeeds without the summary switch, the message is still null and
			// nothing is shown.
			if (strMessage != null) {
				ShowMessage(strMessage, bError);
			}

			return returnValue;
		}

		/// <summary>
		/// Sets up the event hooks that allow us to track what assemblies are loaded/referenced, and 
		/// to dynamically find assemblies when the customary resolution logic fails.
		/// </summary>
		/// <param name="bShowMessage">Whether to show a message box to the user in case of error.</param>
		/// <returns>The error message, or null if the hooking-up succeeded.</returns>
		public static string SetupAssemblyHooks(bool bShowMessage) {
			string strMessage = null;
			bool bError = true;
			try {
				// Set up hooks to allow us to track all assembly resolving whether successful or not.
				AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(CurrentDomain_AssemblyLoad);
				AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
				bError = false;
			} catch (System.Security.Policy.PolicyException e) {
				strMessage = e.Message;
			} catch (System.Security.SecurityException e) {
				strMessage = string.Format("An exception of type {0} has occurred.\n", e.GetType());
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
			if (strMessage != null) {
				// Show diagnostic message box.
				if (bShowMessage) {
					ShowMessage(strMessage, bError);
				}
			}
			return strMessage;
		}

		private static int CallAppEntryPoint(string[] args, out string strMessage) {
			strMessage = null;

			Type[] types;
			try {
				// Only public types of this executable are scanned, and the last type implementing
				// IGlobalAppStart wins, because the break leaves only the inner loop.
				types = Assembly.GetExecutingAssembly().GetExportedTypes();

				IGlobalAppStart appMain = null;

				// Look for the asembly's designated entry point class.
				foreach (Type t in types) {
					Type[] faces = t.GetInterfaces();
					foreach (Type ti in faces) {
						// Creating the instance needs a public parameterless constructor; a
						// failure there lands in the outer catch and returns -3.
						if (ti.Equals(typeof(IGlobalAppStart))) {
							appMain = (IGlobalAppStart) Activator.CreateInstance(t);
							break;
						}
					}
				}

				if (appMain != null) {
					// Pass control to application.
					try {
						// Return codes: the application's own value, -1 if it threw, -2 if no
						// entry type exists, -3 if scanning types failed.
						return appMain.Main(args);
					} catch (Exception e) {
						strMessage = string.Format("Unhandled application exception.\n\n{0}", e);
						return - 1;
					}
				} else {
					strMessage = string.Format("Could not find type implementing " + typeof(IGlobalAppStart) + " in assembly.");
					return - 2;
				}
			} catch (Exception e) {
				string strBreak = Environment.NewLine + "\t";
				// Failed resolutions usually explain a type load error better than the exception
				// itself, so the exception text is replaced by that hint.
				if (listFailed.Count > 0) {
					strMessage = string.Format("Could not find application entry point, most likely because one or more assemblies failed to load.");
				} else {
					strMessage = string.Format("Problem occurred while searching for application entry point.{1}\t({0})", FormatException(e, strBreak), strBreak);
				}
				System.Reflection.ReflectionTypeLoadException e2 = e as System.Reflection.ReflectionTypeLoadException;
				if (e2 != null) {
					foreach (Exception e3 in e2.LoaderExceptions) {
						strMessage += strBreak + FormatException(e3, strBreak);
					}
				}
				return - 3;
			}
		}

		private static string GetExeDescriptor() {
			string desc = Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]);
			if ((desc == null) || (desc.Length == 0)) {
				desc = "Unknown Native Code";
			}
			return desc;
		}

		/// <summary>
		/// Shows a diagnostic message, in a message box when interactive, otherwise in the event log.
		/// </summary>
		/// <param name="strMessage">The message to show.</param>
		/// <param name="bError">Whether to show the message as an error.</param>
		public static void ShowMessage(string strMessage, bool bError) {
			// Services and other non-interactive processes cannot show a message box, so the
			// message goes to the event log under the "WelleTec" source.
			if (Environment.UserInteractive) {
				MessageBox.Show(strMessage, "WelleTec Startup Diagnostics", MessageBoxButtons.OK, bError ? MessageBoxIcon.Error : MessageBoxIcon.None);
			} else {
				EventLogEntryType logType = bError ? EventLogEntryType.Error : EventLogEntryType.Information;
				EventLog.WriteEntry("WelleTec", string.Format("WelleTec:{0}{1}{2}", GetExeDescriptor(), Environment.NewLine, strMessage), logType);
			}
		}

		private static string[] ParseArgs(string[] args) {
			// Switches are matched case-insensitively and removed wherever they appear; other
			// arguments keep their order.
			string[] newArgs = new string[args.Length];
			int newArgCount = 0;
			for (int i = 0; i < args.Length; ++ i) {
				if (string.Compare(args[i], "!showloads", true) == 0) {
					bShowLoads = true;
				} else if (string.Compare(args[i], "!showfails", true) == 0) {
					bShowFails = true;
				} else if (string.Compare(args[i], "!showsummary", true) == 0) {
					bShowSummary = true;
				} else if (string.Compare(args[i], "!includesystem", true) == 0) {
					bIncludeSystem = true;
				} else {
					newArgs[newArgCount ++] = args[i];
				}
			}
			string[] args2 = new string[newArgCount];
			for (int i = 0; i < newArgCount; ++ i) {
				args2[i] = newArgs[i];
			}
			return args2;
		}

		/// <summary>
		/// Called whenever an assembly is loaded.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">Load event arguments.</param>
		private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args) {
			// Only prefix matching is done, so any assembly whose full name starts with "System"
			// is skipped unless !includesystem was given.
			if ((!args.LoadedAssembly.FullName.StartsWith("System") || bIncludeSystem)) {
				// A dynamic assembly (e.g. generated by XmlSerializer) has no location; reading it would throw.
				string strAssembly = string.Format("\t{0}\n\t  from {1}", args.LoadedAssembly.FullName, args.LoadedAssembly.IsDynamic ? "(dynamic)" : args.LoadedAssembly.Location);
				if (GlobalAppStart.bShowLoads) {
					ShowMessage("The following assembly was loaded:\n" + strAssembly, false);
				}
				listLoaded.Add(strAssembly);
			}
		}

		/// <summary>
		/// Allows application modules to add shared assembly folders on the fly, necessary 
		/// for libraries being loaded as interop dll wrappers as modules (e.g. modules 
		/// that delegate API calls to the ODBC driver in the 64-bit case).
		/// </summary>
		/// <param name="pathToAssembly">The full path to an assembly file in a shared assembly folder.</param>
		public static void AddSharedAssemblyFolder(string pathToAssembly) {
			// Registry folders must be read first; otherwise the lazy initialisation would see a
			// non-null list and never add them.
			ResolveSharedFolders();
			// The argument is added as a folder to probe, even though it is described as a path to
			// an assembly file.
			sharedAssemblyFolders.Add(pathToAssembly);
		}

		private static void ResolveSharedFolders() {
			// Registry is read once; later calls reuse the cached list.
			if (sharedAssemblyFolders == null) {
				sharedAssemblyFolders = new List<string>();
				foreach(RegValue regValueId in sharedAssemblyFolderValues) {
					using (RegistryKey key = regValueId.RootKey.OpenSubKey(regValueId.SubKey)) {
						if (key != null) {
							// The default applies only when the key exists but the value does not;
							// a missing key contributes no folder at all.
							string path = (string) key.GetValue(regValueId.ValueName, regValueId.DefaultValue);
							if (path != null) {
								sharedAssemblyFolders.Add(Environment.ExpandEnvironmentVariables(path));
							}
						}
					}
				}
			}
		}

		private static string LocateAssembly(string asmOnly) {
			ResolveSharedFolders();
			// Folders are probed in order: registry-derived folders first, then any added through
			// AddSharedAssemblyFolder, so the first match wins.
			foreach (string path in sharedAssemblyFolders) {
				string pathToFile = Path.Combine(path, asmOnly);
				if (File.Exists(pathToFile)) {
					return pathToFile;
				}
			}
			throw new FileNotFoundException(string.Format("Unable to locate assembly {0} in {1}", asmOnly, string.Join(";", sharedAssemblyFolders.ToArray())), asmOnly);
		}

		/// <summary>
		/// Called whenever an assembly is loaded and contains a reference to another 
		/// assembly that was not resolved by the default resolution logic.
		/// 
		/// This handler looks for an assembly in WelleTec shared assembly folders of the same name as the failed attempted assembly.
		/// </summary>
		/// <param name="sender">Unused..</param>
		/// <param name="args">Details about the unresolved assembly.</param>
		/// <returns>The resolved assembly, or null if not resolveable, in which case the customary failure mode ensues.</returns>
		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
			Assembly asm = null;
			// XmlSerializers assemblies are probed optionally by the framework and are expected to
			// be missing, so they are neither resolved nor logged as failures.
			if (!args.Name.Contains(".XmlSerializers, Version=")) {
				bool bFailed = false;
				string strMessage = null;
				try {
					if (bUseSharedFoldersToResolveModules) {
						// Extract full assembly name, if present.
						string nameOnly = args.Name;
						int comma = args.Name.IndexOf(',');
						// A name with no comma (or starting with one) is left unresolved and not
						// recorded as failed, so the handler returns null silently.
						if (comma > 0) {
							nameOnly = nameOnly.Substring(0, comma);
							// Qualify the assembly if possible.
							if (!asms.Contains(nameOnly)) {
								// Marks the name as attempted before locating it, so a nested
								// resolve request for the same name during LocateAssembly or
								// LoadFrom returns null instead of recursing; if the lookup
								// throws, the null entry stays and later requests for that name
								// also return null without retrying.
								asms[nameOnly] = null;
								string path = LocateAssembly(nameOnly + ".dll");
								asm = Assembly.LoadFrom(path);
								asms[nameOnly] = asm;
								asmMsgs.Add(string.Format("\t{0} >> {1}", args.Name, asm.FullName));
							} else {
								asm = (Assembly) asms[nameOnly];
							}	
						}
					} else {
						// Shared Folder resolution disabled.
						bFailed = true;
					}
				} catch (Exception e) {
					strMessage = e.Message;
					bFailed = true;
				}
				if (bFailed) {
					string strAssembly = string.Format("\t{0}", args.Name);
					if (strMessage != null) {
						strAssembly += string.Format("({0})", strMessage);
					}
					if (GlobalAppStart.bShowFails) {
						ShowMessage("The following assembly could not be resolved:\n" + strAssembly, true);
					}
					listFailed.Add(strAssembly);
				}
			}
			return asm;
		}

		/// <summary>
		/// Gets a verbose exception message.
		/// </summary>
		/// <param name="e">The exception.</param>
		/// <param name="strBreak">The line break delimiter.</param>
		/// <returns>The verbose text.</returns>
		public static string FormatException(Exception e, string strBreak) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Walks the inner exception chain so that the root cause appears last, each message
			// separated by strBreak.
			for (Exception eStep = e; eStep != null; eStep = eStep.InnerException) {
				if (sb.Length > 0) {
					sb.Append(strBreak);
				}
				sb.Append(eStep.Message);
			}
			return sb.ToString();
		}


		private class RegValueId {
			public readonly Microsoft.Win32.RegistryKey RootKey;
			public readonly string SubKey;
			public readonly string ValueName;
			public RegValueId(Microsoft.Win32.RegistryKey rootKey, string subKey, string valueName) {
				this.RootKey = rootKey;
				this.SubKey = subKey;
				this.ValueName = valueName;
			}
		}

		private class RegValue : RegValueId {
			public readonly object DefaultValue;
			public RegValue(Microsoft.Win32.RegistryKey rootKey, string subKey, string valueName, object defaultValue) : base(rootKey, subKey, valueName) {
				this.DefaultValue = defaultValue;
			}
		}

	}
}
