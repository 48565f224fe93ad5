/*
 * Configures IIS through the appcmd command-line tool. Each override turns its site, directory and
 * option values into one or more appcmd argument strings and hands them to RunAppCmd, which runs
 * the tool, optionally scans its output and turns the exit code into a result or an exception. The
 * existence checks work by scanning for an expected line prefix: a zero exit with no matching line
 * becomes ExpectedOutputNotFound, which those callers accept and report as false. Create and
 * delete calls accept AlreadyExists or NotFound, so repeating them does not throw. Anonymous-user
 * lookup for non-default sites is handed to an Iis5Helper.
 */
namespace Fax.Configuration
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using Fax.Localization;
	using Fax.Machine;

	/// <summary>
	/// Implements the Iis6Helper hooks with appcmd calls instead of a direct configuration API;
	/// Iis75Helper builds on these overrides and adds FTP handling.
	/// </summary>
	public class Iis7Helper : Iis6Helper
	{
		#region Constants

		/// <summary>
		/// Returned as the anonymous account for the default site without asking IIS.
		/// </summary>
		public const string AnonymousUser = "IUSR";

		public const string ClassicDotNetAppPool = "ASP.NET v4.0 Classic";

		#endregion Constants

		/// <summary>
		/// The default site gets the constant straight away; any other site is looked up through a
		/// fresh Iis5Helper, which builds its result by its own means.
		/// </summary>
		protected override string OnGetAnonymousUser(string siteName, string subName)
		{
			if (siteName == DefaultSite)
			{
				return AnonymousUser;
			}
			else
			{
				var iis5 = new Iis5Helper();
				return iis5.GetAnonymousUser(siteName, subName);
			}
		}

		/// <summary>
		/// Creates nothing: the default site is taken as already present and the call returns,
		/// while any other name throws NotImplementedException.
		/// </summary>
		protected override void OnCreateSite(string siteName, string address, int port, bool isFtp)
		{
			if (siteName != DefaultSite)
			{
				throw new NotImplementedException((string)new LocalizedString(GetType(), "CreateNonDefaultSiteIsNotSupported", "The use of sites other than the default site is not yet implemented."));
			}
		}

		protected override bool OnDoesSiteExist(string siteName)
		{
			var args = string.Format("list site \"{0}\"", siteName);
			var expected = "SITE \"" + siteName + "\"";
			// Two outcomes are accepted and both give false: exit 1, or exit 0 without a line
			// starting with SITE "name"; any other nonzero exit throws.
			var rc = RunAppCmd(args, expected, (int) AppCmdExitCodes.ExpectedOutputNotFound, 1);
			return rc == 0;
		}

		protected override void OnCreateApplication(string siteName, string applicationName, string physicalPath)
		{
			// The application path gets a leading slash, so applicationName "fax" becomes /fax
			// under the named site.
			var args = string.Format("add app /site.name:\"{0}\" /path:\"/{1}\" /physicalPath:\"{2}\"", siteName, applicationName, physicalPath);
			// AlreadyExists is accepted, so creating an application that is already there is not
			// an error.
			RunAppCmd(args, null, (int) AppCmdExitCodes.Success, (int) AppCmdExitCodes.AlreadyExists);
		}

		protected override bool OnDoesApplicationExist(string siteName, string applicationName)
		{
			var name = GetFullName(siteName, applicationName);
			var args = string.Format("list app {0}", name);
			var expected = "app " + name;
			// Only ExpectedOutputNotFound is accepted, so a nonzero appcmd exit throws instead of
			// returning false; the prefix check ignores case.
			var rc = RunAppCmd(args, expected, (int) AppCmdExitCodes.ExpectedOutputNotFound);
			return rc == 0;
		}

		protected override bool OnDeleteApplication(string siteName, string applicationName)
		{
			var args = string.Format("delete app \"{0}/{1}\"", siteName, applicationName);
			// Returns true when appcmd deleted the application and false when it reported
			// NotFound; other codes throw.
			var rc = RunAppCmd(args, null, (int) AppCmdExitCodes.Success, (int) AppCmdExitCodes.NotFound);
			return rc == 0;
		}

		protected override void OnCreateVirtualDirectory(string path, string directoryName, string physicalPath)
		{
			// The trailing slash in app.name targets the root application of path, e.g. "Default
			// Web Site" becomes "Default Web Site/".
			var args = string.Format("add vdir /app.name:\"{0}/\" /path:\"/{1}\" /physicalPath:\"{2}\"", path, directoryName, physicalPath);
			RunAppCmd(args, null, (int) AppCmdExitCodes.Success, (int) AppCmdExitCodes.AlreadyExists);
		}

		protected override bool OnDoesVirtualDirectoryExist(string path, string directoryName)
		{
			var name = GetFullName(path, directoryName);
			var args = string.Format("list vdir {0}", name);
			var expected = "vdir " + name;
			// Same prefix technique as OnDoesApplicationExist, looking for a line that begins with
			// vdir and the quoted full name.
			var rc = RunAppCmd(args, expected, (int) AppCmdExitCodes.ExpectedOutputNotFound);
			return rc == 0;
		}

		protected override bool OnDeleteVirtualDirectory(string path, string directoryName)
		{
			var args = string.Format("delete vdir \"{0}/{1}\"", path, directoryName);
			// NotFound gives false instead of an exception, so deleting a missing directory is
			// harmless.
			var rc = RunAppCmd(args, null, (int) AppCmdExitCodes.Success, (int) AppCmdExitCodes.NotFound);
			return rc == 0;
		}

		/// <summary>
		/// The bool is formatted as True or False, and /commit:apphost writes the setting to
		/// applicationHost.config instead of a web.config.
		/// </summary>
		protected override void OnSetParentPaths(string siteName, string directoryName, bool enable)
		{
			// The path is built from siteName and directoryName.
			var args = string.Format("set config \"{0}/{1}\" -section:system.webServer/asp /enableParentPaths:\"{2}\" /commit:apphost", siteName, directoryName, enable);
			RunAppCmd(args, null);
		}

		protected override void OnSetDefaultDocument(string siteName, string directoryName, string documentName)
		{
			var args = string.Format("set config \"{0}/{1}\" /section:defaultDocument /enabled:true", siteName, directoryName);
			RunAppCmd(args, null);

			args = string.Format("set config \"{0}/{1}\" /section:defaultDocument /-files.[value='{2}']", siteName, directoryName, documentName);
			RunAppCmd(args, null);

			args = string.Format("set config \"{0}/{1}\" /section:defaultDocument /+files.[@start,value='{2}']", siteName, directoryName, documentName);
			RunAppCmd(args, null);
		}

		protected override void OnSetAccess(string siteName, string directoryName, IisDirectoryAccess access)
		{
			// The access flags become a comma list such as Read,Script, or None when no flag is
			// set.
			var param = BuildAccessPolicyParams(access);
			var args = string.Format("set config \"{0}/{1}\" /section:handlers /accessPolicy:{2}", siteName, directoryName, param);
			RunAppCmd(args, null);
		}

		/// <summary>
		/// Appends the name of each known flag in a fixed order and trims the last comma; e.g.
		/// Read|Script (513) gives "Read,Script," and then "Read,Script". A value of 0 gives
		/// "None", and a value holding only bits outside the five names gives an empty string.
		/// </summary>
		protected string BuildAccessPolicyParams(IisDirectoryAccess access)
		{
			var param = string.Empty;
			if (access == 0)
			{
				param = "None";
			}
			else
			{
				if ((access & IisDirectoryAccess.Read) != 0)
				{
					param = "Read,";
				}

				if ((access & IisDirectoryAccess.Write) != 0)
				{
					param += "Write,";
				}

				if ((access & IisDirectoryAccess.Execute) != 0)
				{
					param += "Execute,";
				}

				if ((access & IisDirectoryAccess.Source) != 0)
				{
					param += "Source,";
				}

				if ((access & IisDirectoryAccess.Script) != 0)
				{
					param += "Script,";
				}

				param = param.TrimEnd(',');
			}

			return param;
		}

		/// <summary>
		/// Runs one appcmd call per mapping, so an empty sequence changes nothing. Extension
		/// supplies both the handler name and its path pattern, and Path supplies the script
		/// processor.
		/// </summary>
		protected override void OnSetScriptMaps(string siteName, string directoryName, IEnumerable<IisScriptMapping> mappings)
		{
			foreach (var map in mappings)
			{
				// No site path is given, so the handler goes to the server level. The verbs are
				// joined into a comma list; Flags is formatted straight into the string.
				var args = string.Format("set config /section:handlers /+[name='{0}',path='{1}',verb='{2}',scriptProcessor='{3}',preCondition='{4}']", map.Extension, map.Extension, string.Join(",", map.Verbs), map.Path, map.Flags);
				RunAppCmd(args, null);
			}
		}

		/// <summary>
		/// Runs one command per mapping. The returned list holds every input mapping in input
		/// order, whatever exit code each command gave.
		/// </summary>
		protected override IList<IisMimeMapping> OnRegisterMimeMaps(string siteName, string directoryName, IEnumerable<IisMimeMapping> mappings)
		{
			var unregistered = new List<IisMimeMapping>();
			foreach (var map in mappings)
			{
				var args = string.Format("set config \"{0}/{1}\" /section:staticContent /+\"[fileExtension='{2}',mimeType='{3}']\"", siteName, directoryName, map.Extension, map.MimeType);
				// AlreadyExists is the only nonzero code accepted, so an extension that is already
				// mapped does not stop the loop.
				RunAppCmd(args, null, (int) AppCmdExitCodes.AlreadyExists);

				unregistered.Add(map);
			}

			return unregistered;
		}

		/// <summary>
		/// The switch matches whole values, so a combined value such as Basic|Ntlm matches no case
		/// and nothing is changed.
		/// </summary>
		protected override void OnSetAuthentication(string siteName, string directoryName, IisAuthenticationAccess access, bool isEnable)
		{
			// Authentication settings are under a locked section, which means you cannot set them in Web.config files unless they are unlocked (see Unlock commands).
			switch (access)
			{
				// Each case first unlocks its authentication section at server level, then sets
				// enabled for the site and directory path; the unlock must come first, or the
				// per-path setting would be refused.
				case IisAuthenticationAccess.Anonymous:
					var unlockAnonymous = "unlock config -section:anonymousAuthentication";
					RunAppCmd(unlockAnonymous, null);
					var anonymousArgs = string.Format("set config \"{0}/{1}\" -section:system.webServer/security/authentication/anonymousAuthentication /enabled:\"{2}\"", siteName, directoryName, isEnable);
					RunAppCmd(anonymousArgs, null);
					break;

				case IisAuthenticationAccess.Basic:
					var unlockBasic = "unlock config -section:basicAuthentication";
					RunAppCmd(unlockBasic, null);
					var basicArgs = string.Format("set config \"{0}/{1}\" -section:system.webServer/security/authentication/basicAuthentication /enabled:\"{2}\"", siteName, directoryName, isEnable);
					RunAppCmd(basicArgs, null);
					break;

				case IisAuthenticationAccess.Ntlm:
					var unlockWindows = "unlock config -section:windowsAuthentication";
					RunAppCmd(unlockWindows, null);
					var ntlmArgs = string.Format("set config \"{0}/{1}\" -section:system.webServer/security/authentication/windowsAuthentication /enabled:\"{2}\"", siteName, directoryName, isEnable);
					RunAppCmd(ntlmArgs, null);
					break;

				case IisAuthenticationAccess.Digest:
					var unlockDigest = "unlock config -section:digestAuthentication";
					RunAppCmd(unlockDigest, null);
					var digestArgs = string.Format("set config \"{0}/{1}\" -section:system.webServer/security/authentication/digestAuthentication /enabled:\"{2}\"", siteName, directoryName, isEnable);
					RunAppCmd(digestArgs, null);
					break;
			}
		}

		/// <summary>
		/// Sets userName and password on the root virtual directory (path '/') of the application
		/// /directoryName in the named site, both in one command committed to
		/// applicationHost.config.
		/// </summary>
		protected override void OnSetCredential(string siteName, string directoryName, string userName, string password)
		{
			var args = string.Format("set config  -section:system.applicationHost/sites \"/[name='{0}'].[path='/{1}'].[path='/'].userName\":\"{2}\" \"/[name='{0}'].[path='/{1}'].[path='/'].password\":\"{3}\"  /commit:apphost",
				siteName, directoryName, userName, password);
			RunAppCmd(args, null);
		}

		protected override void OnSetDefaultApplication(string directoryName)
		{
			// The trailing slash addresses the site root vdir. directoryName is used as its
			// physical path.
			var args = string.Format("set vdir \"{0}/\" -physicalPath:\"{1}\"", DefaultSite, directoryName);
			RunAppCmd(args, null);
		}

		protected override void OnSetIe7Emulation(string siteName, string directoryName, bool enable)
		{
			// enable chooses + to add the X-UA-Compatible header or - to remove it.
			var args = string.Format("set config \"{0}/{1}\" /section:httpProtocol /{2}customHeaders.[name='X-UA-Compatible',value='IE=EmulateIE7']", siteName, directoryName, enable ? "+" : "-");
			RunAppCmd(args, null);
		}

		protected override void OnSetCustomHeader(string siteName, string directoryName, string customHeader)
		{
			// Splits at the first colon only, so "X-Frame-Options: DENY" gives the name
			// "X-Frame-Options" and the value " DENY" with its leading space; text with no colon
			// leaves one part, and reading parts[1] then throws IndexOutOfRangeException.
			var parts = customHeader.Split(new[] { ':' }, 2);
			var args = string.Format("set config \"{0}/{1}\" /section:httpProtocol /{2}customHeaders.[name='{3}',value='{4}']", siteName, directoryName, "+", parts[0], parts[1]);
			RunAppCmd(args, null);
		}

		protected override void OnSetApplicationPool(string siteName, string applicationName, string pool)
		{
			// Moves the application under site/applicationName to the named pool; a nonzero exit
			// throws.
			var args = string.Format("set app \"{0}/{1}\" /applicationPool:\"{2}\"", siteName, applicationName, pool);
			RunAppCmd(args, null);
		}

		/// <summary>
		/// Wraps "site/sub" in double quotes; the same string serves as the command argument and as
		/// part of the expected output prefix.
		/// </summary>
		private static string GetFullName(string siteName, string subName)
		{
			return string.Format("\"{0}/{1}\"", siteName, subName);
		}

		/// <summary>
		/// Exit codes that the methods above accept or compare against.
		/// </summary>
		public enum AppCmdExitCodes
		{
			Success = 0,
			NotFound = 50,
			AlreadyExists = 183,
			/// <summary>
			/// Not produced by appcmd itself: RunAppCmd substitutes it when the tool exits 0 but no
			/// line begins with the expected output.
			/// </summary>
			ExpectedOutputNotFound = -1
		}

		/// <summary>
		/// Runs appcmd with args and waits for it to exit. Output is read only when expectedOutput
		/// is non-empty. Success is always returned, and so is any code listed in
		/// acceptableExitCodes; any other code throws. For example, if the tool exits 0 but no line
		/// matches, -1 is returned when -1 is listed and an exception is thrown when it is not.
		/// </summary>
		public static int RunAppCmd(string args, string expectedOutput, params int[] acceptableExitCodes)
		{
			// Resolves to APPCMD under inetsrv in the system directory, for example
			// C:\Windows\system32\inetsrv\APPCMD.
			var fullAppCmdPath = Path.Combine(Environment.SystemDirectory, "inetsrv\\APPCMD");
			var saveExpectedOutput = !string.IsNullOrEmpty(expectedOutput);
			// Set by the output handler, which the lambda captures; once true it is never reset,
			// because the handler checks it before testing again.
			var foundExpectedOutput = false;
			int exitCode;

			Process process = null;
			try
			{
				process = new Process
				{
					StartInfo =
					{
						FileName = fullAppCmdPath,
						Arguments = args,
						UseShellExecute = false,
						CreateNoWindow = true,
						RedirectStandardOutput = true
					}
				};

				// The handler is attached before Start and BeginOutputReadLine, so no output line
				// arrives before it can be seen.
				if (saveExpectedOutput)
				{
					process.OutputDataReceived += (sender, e) =>
					{
						if (!foundExpectedOutput && !string.IsNullOrEmpty(e.Data))
						{
							foundExpectedOutput = e.Data.StartsWith(expectedOutput, StringComparison.InvariantCultureIgnoreCase);
						}
					};
				}

				process.Start();

				if (saveExpectedOutput)
				{
					process.BeginOutputReadLine();
				}

				// The parameterless WaitForExit also waits for the asynchronous output reading to
				// finish, so foundExpectedOutput is final before it is read below.
				process.WaitForExit();

				if (saveExpectedOutput)
				{
					process.CancelOutputRead();
				}

				exitCode = process.ExitCode;
			}
			catch (Exception e)
			{
				// Any failure to start or wait for the process is rethrown as
				// InvalidOperationException with the original as the inner exception; the finally
				// block disposes the process either way.
				throw new InvalidOperationException((string)new LocalizedString(typeof(Iis7Helper), "AppCmd.Error", "Error executing AppCmd.exe."), e);
			}
			finally
			{
				if (process != null)
				{
					process.Dispose();
				}
			}

			// Only a success code is replaced: a nonzero exit keeps its own value even when the
			// expected line appeared.
			if (exitCode == (int) AppCmdExitCodes.Success)
			{
				if (saveExpectedOutput && !foundExpectedOutput)
				{
					exitCode = (int) AppCmdExitCodes.ExpectedOutputNotFound;
				}
			}

			if (exitCode != (int) AppCmdExitCodes.Success)
			{
				// With an empty acceptable list, every nonzero code throws.
				if (!acceptableExitCodes.Any(code => exitCode == code))
				{
					throw new InvalidOperationException((string)new LocalizedString(typeof(Iis7Helper), "AppCmd.ExitCode", "AppCmd.exe returned exit code {0}.", exitCode));
				}
			}

			return exitCode;
		}

		/// <summary>
		/// First passes aspnet_regiis.exe from the .NET 4 folder with -ir to the inherited Run,
		/// then sets the pool's managed runtime version to v4.0; the pool update throws on any
		/// nonzero exit.
		/// </summary>
		public void SetAppPoolFramework40(string pool)
		{
			var aspnetregiis = Path.Combine(DotNetHelper.GetExeFolder(DotNetVersion.V40), "aspnet_regiis.exe");
			Run(aspnetregiis, "-ir");

			var args = string.Format("set apppool /apppool.name: \"{0}\" /managedRuntimeVersion:v4.0", pool);
			RunAppCmd(args, null);
		}

		public void SetAppPool32BitEnabled(string pool, bool enable)
		{
			// The flag is written as lowercase true or false for appcmd.
			var args = string.Format("set apppool /apppool.name: \"{0}\" /enable32BitAppOnWin64:{1}", pool, enable ? "true" : "false");
			RunAppCmd(args, null);
		}
	}
}
