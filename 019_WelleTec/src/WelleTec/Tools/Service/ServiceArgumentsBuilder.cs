using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Text;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Text;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Class to make it easier to create command line arguments for Service Processes.
	/// </summary>
	public class ServiceArgumentsBuilder
	{
		/// <summary>
		/// The set of arguments and values we have so far
		/// </summary>
		private readonly List<string> arguments = new List<string>();

		/// <summary>
		/// Default Constructor
		/// </summary>
		public ServiceArgumentsBuilder()
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="existingArguments">Argument set that this instance should start out with.</param>
		public ServiceArgumentsBuilder(IEnumerable<string> existingArguments)
		{
			// The sequence is copied into the list as given, so items are expected to be already
			// split and quoted; a null sequence is not accepted.
			AddArguments(existingArguments);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="existingArguments">Arguments that this instance should start out with</param>
		/// <remarks>This constructor will automatically separate the arguments into a collection after 
		/// interpreting quotation marks.  If you need to add args using quotations but aren't comfortable
		/// with the rules of command line parsing, use the IEnumerable constructor.</remarks>
		public ServiceArgumentsBuilder(string existingArguments) : this(CommandLine.ConvertToArgsArray(existingArguments))
		{
		}


		/// <summary>
		/// Add a named argument
		/// </summary>
		/// <param name="argument">Name of the argument</param>
		/// <param name="value">Value of the argument</param>
		/// <remarks>This function encloses the value in quotations automatically, so don't include quotes in
		/// your value.  Any quotes you include are simply removed.</remarks>
		public void AddArgument(string argument, string value)
		{
			//our string when its final must be ("{switchargument}=\"{value}\"")
			value = value.Replace("\"", string.Empty);
			argument = argument.Replace("\"", string.Empty);

			// Both switch name and value lose any quote characters first, so the value is always
			// wrapped in exactly one pair of quotes, e.g. ("FaxServer", "my \"srv\"") becomes
			// -FaxServer="my srv".
			arguments.Add(string.Format("-{0}=\"{1}\"", argument, value));
		}

		/// <summary>
		/// Adds a switch 
		/// </summary>
		/// <param name="switchArg">Name of the argument switch to add.</param>
		public void AddArgument(string switchArg)
		{
			// Quotes are stripped so the switch never carries quote characters of its own.
			switchArg = switchArg.Replace("\"", string.Empty);
			arguments.Add(string.Format("-{0}", switchArg));
		}

		/// <summary>
		/// Return all of the arguments in single string format
		/// </summary>
		public string GetArguments()
		{
			StringBuilder argument = new StringBuilder();
			foreach (string value in arguments)
			{
				if (argument.Length > 0)
				{
					argument.Append(" ");
				}
				// An item with a space but no quote is wrapped whole in quotes so it stays one
				// argument; items already holding quotes, such as those from AddArgument, are
				// passed through unchanged.
				if (value.IndexOf(' ') >= 0 && value.IndexOf('"') == -1)
				{
					argument.AppendFormat("\"{0}\"", value);
				}
				else
				{
					argument.Append(value);
				}
			}
			return argument.ToString();
		}

		/// <summary>
		/// Add a set of arguments.
		/// </summary>
		/// <param name="existingArguments">Collection of arguments</param>
		public void AddArguments(IEnumerable<string> existingArguments)
		{
			arguments.AddRange(existingArguments);
		}

		/// <summary>
		/// Add a set of arguments.
		/// </summary>
		/// <param name="existingArguments">String of arguments</param>
		/// <remarks>Usually these are entered on a command line, and have switches inside in the format: "-switch." 
		/// As a general rule, only use this function when passing a complete command arg set between two ServiceArgumentsBuilder instances.</remarks>
		public void AddArguments(string existingArguments)
		{
			AddArguments(CommandLine.ConvertToArgsArray(existingArguments));
		}

		/// <summary>
		/// Add a set of arguments.
		/// </summary>
		/// <param name="existingArguments">Other ServiceArgumentsBuilder instance</param>
		/// <remarks>Usually these are entered on a command line. As a general rule, only use this function when passing a complete command arg set between two ServiceArgumentsBuilder instances.</remarks>
		public void AddArguments(ServiceArgumentsBuilder existingArguments)
		{
			// Reads the other instance's private list directly, so its items are copied without
			// being re-parsed.
			AddArguments(existingArguments.arguments);
		}

		/// <summary>
		/// Render this as command line parameters.
		/// </summary>
		/// <returns>Rendered command.</returns>
		public override string ToString()
		{
			return GetArguments();
		}


		#region Predefined stuff
		/// <summary>
		/// Add the server name with appropriate switch.
		/// </summary>
		/// <param name="serverName">Name of the server.</param>
		public void AddWelleTecServerName(string serverName)
		{
			AddArgument("FaxServer", serverName);
		}

		/// <summary>
		/// Add install switch.
		/// </summary>
		public void AddInstall()
		{
			AddArgument("install");
		}

		/// <summary>
		/// Add upgrade switch.
		/// </summary>
		public void AddUpgrade()
		{
			AddArgument("upgrade");
		}

		/// <summary>
		/// Add uninstall switch.
		/// </summary>
		public void AddUninstall()
		{
			AddArgument("uninstall");
		}

		/// <summary>
		/// Add all arguments necessary to set service credentials.
		/// </summary>
		/// <param name="credentials">Service credentials to add.</param>
		public void AddCredentials(ServiceCredentials credentials)
		{
			// Any Auth value other than these four adds no credential switch at all.
			if (credentials.Auth == ServiceAccount.LocalSystem)
			{
				AddArgument("localsystem");
			}
			else if (credentials.Auth == ServiceAccount.LocalService)
			{
				AddArgument("localservice");
			}
			else if (credentials.Auth == ServiceAccount.NetworkService)
			{
				AddArgument("networkservice");
			}
			else if (credentials.Auth == ServiceAccount.User)
			{
				// Only the User account type sends a user name and password; the built-in accounts
				// send just their switch.
				AddCredentials(credentials.UsernameResolved, credentials.PasswordResolved);
			}
		}

		/// <summary>
		/// Adds WelleTec user name and password.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="password">Password.</param>
		public void AddCredentials(string userName, string password)
		{
			AddUserName(userName);
			AddPassword(password);
		}

		/// <summary>
		/// Adds WelleTec user name.
		/// </summary>
		/// <param name="userName">User name.</param>
		public void AddUserName(string userName)
		{
			AddArgument("username", userName);
		}

		/// <summary>
		/// Add the encrypted password, or the nopassword switch if there is none.
		/// </summary>
		public void AddPassword(string password)
		{
			// Null and empty both map to the nopassword switch, so an empty password is never sent
			// as a value.
			if (string.IsNullOrEmpty(password))
			{
				AddArgument("nopassword");
			}
			else
			{
				AddArgument("password", Crypto.WelleTecCrypto.Password.EncryptCommandLinePassword(password, null));
			}
		}

		/// <summary>
		/// Add the serviceArgs switch
		/// </summary>
		/// <param name="serviceArguments">Service Arguments</param>
		public void AddServiceArguments(string serviceArguments)
		{
			// Quotes inside the nested service arguments become &quot; here, because AddArgument
			// would otherwise strip them and the nested argument boundaries would be lost.
			AddArgument("serviceArgs", serviceArguments.Replace("\"", "&quot;"));
		}

		/// <summary>
		/// Add the ControlPanel switch.
		/// </summary>
		public void AddInstallControlPanel()
		{
			AddArgument("addcpl");
		}

		/// <summary>
		/// Add the quiet switch.
		/// </summary>
		public void AddQuiet()
		{
			AddArgument("quiet");
		}

		/// <summary>
		/// Add the name of the result file.
		/// </summary>
		/// <param name="resultFile">Result file name.</param>
		public void AddResultFile(string resultFile)
		{
			AddArgument("result", resultFile);
		}

		/// <summary>
		/// Add a Service Result file.
		/// </summary>
		public void AddResultFile(ServiceResultFile resultFile)
		{
			AddResultFile(resultFile.FileName);
		}
		#endregion
	}
}
