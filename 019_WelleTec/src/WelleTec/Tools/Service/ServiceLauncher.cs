using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using WelleTec.Tools.Credentials;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Class to execute hosted .NET services as processes.
	/// </summary>
	public class ServiceLauncher
	{
		/// <summary>
		/// The description used to identify this service
		/// </summary>
		private readonly string description;

		/// <summary>
		/// Service service exe.
		/// </summary>
		private readonly string serviceExe;

		/// <summary>
		/// Instance of the service launcher.
		/// </summary>
		/// <param name="description">Display to name of the service to launch.</param>
		/// <param name="serviceExe">The path to the service exe.</param>
		public ServiceLauncher(string description, string serviceExe)
		{
			this.description = description;
			this.serviceExe = serviceExe;
		}

		/// <summary>
		/// The Service Result for the launch process.
		/// </summary>
		private ServiceResult serviceResult;

		/// <summary>
		/// The Service Result for the launch process.
		/// </summary>
		public ServiceResult ServiceResult
		{
			get { return serviceResult; }
		}

		/// <summary>
		/// The Service Result type indicates the ServiceResult to expect in the Service Result file.
		/// </summary>
		private Type serviceResultType = typeof(ServiceResult);

		/// <summary>
		/// The Service Result type indicates the ServiceResult to expect in the Service Result file.
		/// </summary>
		public Type ServiceResultType
		{
			get { return serviceResultType; }
			set { serviceResultType = value; }
		}

		/// <summary>
		/// Launch the service installer process.
		/// </summary>
		/// <param name="registryAccountName">Registry value of WelleTec account.</param>
		/// <param name="customArgs">Command line argument given by service developer.</param>
		public void InstallService(string registryAccountName, string customArgs)
		{
			// These tokens are passed through unresolved, to be expanded from the registry by the
			// launched executable rather than by this code.
			string welletec_username_token = String.Format(@"$(Reg.HKCR\WelleTec\Server\{0} Account)", registryAccountName);
			string welletec_password_token = string.Format(@"{{DEC:$(Reg.HKCR\WelleTec\Server\{0} Password)}}", registryAccountName);
			InstallService(welletec_username_token, welletec_password_token, customArgs);
		}

		/// <summary>
		/// Install the service process
		/// </summary>
		/// <param name="userName">Service user account being used</param>
		/// <param name="password">Service user account password.</param>
		/// <param name="customArgs">Command line argument given by service developer.</param>
		public void InstallService(string userName, string password, string customArgs)
		{
			InstallService(ServiceAccount.User, userName, password, customArgs, string.Empty);
		}

		/// <summary>
		/// Install the service process
		/// </summary>
		/// <param name="serviceAccount">Service account to use.</param>
		/// <param name="username">Service user account being used.</param>
		/// <param name="password">Service user account password.</param>
		/// <param name="customArgs">Command line arguments given by service developer.</param>
		/// <param name="serviceArgs">Extra command line as install param for service install.</param>
		public void InstallService(ServiceAccount serviceAccount, string username, string password, string customArgs, string serviceArgs)
		{
			ServiceArgumentsBuilder args = new ServiceArgumentsBuilder();
			args.AddInstall();
			// The result depends on ServiceArgumentsBuilder.AddCredentials, which only adds a user
			// name and password for ServiceAccount.User.
			args.AddCredentials(new ServiceCredentials(username, password, serviceAccount));
			// The -serviceArgs switch is left out entirely when there are no service arguments.
			if (!string.IsNullOrEmpty(serviceArgs))
			{
				args.AddServiceArguments(serviceArgs);
			}

			this.Launch(args, customArgs);
		}

		/// <summary>
		/// Upgrade the service.
		/// </summary>
		/// <param name="serviceAccount">Service account to use.</param>
		/// <param name="username">Service user account being used.</param>
		/// <param name="password">Service user account password.</param>
		public void UpgradeService(ServiceAccount serviceAccount, string username, string password)
		{
			ServiceArgumentsBuilder args = new ServiceArgumentsBuilder();
			args.AddUpgrade();
			args.AddCredentials(new ServiceCredentials(username, password, serviceAccount));

			// No custom arguments are passed on upgrade.
			this.Launch(args, null);
		}

		/// <summary>
		/// Upgrade the service.
		/// </summary>
		public void UpgradeService()
		{
			ServiceArgumentsBuilder args = new ServiceArgumentsBuilder();
			args.AddUpgrade();

			this.Launch(args, null);
		}

		/// <summary>
		/// Launch the service uninstall process.
		/// </summary>
		/// <param name="customArgs">Command line argument given by service developer.</param>
		public void UninstallService(string customArgs)
		{
			ServiceArgumentsBuilder args = new ServiceArgumentsBuilder();
			args.AddUninstall();
			this.Launch(args, customArgs);
		}

		/// <summary>
		/// Launch the service process to open the Windows Service Control Panel
		/// </summary>
		/// <param name="customArgs">Command line argument given by service developer.</param>
		public void CreateControlPanel(string customArgs)
		{
			ServiceArgumentsBuilder args = new ServiceArgumentsBuilder();
			args.AddInstallControlPanel();
			this.Launch(args, customArgs);
		}

		/// <summary>
		/// Launch the service process by starting the exe.
		/// </summary>
		/// <param name="args">Command line arguments are built using this object.</param>
		/// <param name="customArgs">Extra commands to add to the build object's existing commands</param>
		private void Launch(ServiceArgumentsBuilder args, string customArgs)
		{
			// The check uses the full path, but the process is started by file name from its
			// working directory.
			if (!File.Exists(serviceExe))
			{
				throw new Exception(string.Format("Service executable file '{0}' not found.", serviceExe));
			}

			// Custom arguments are parsed and appended after the operation and credential
			// switches.
			if (!string.IsNullOrEmpty(customArgs))
			{
				args.AddArguments(customArgs);
			}

			// quiet and the result file are always added last, so every launch reports through a
			// result file.
			args.AddQuiet();
			using (ServiceResultFile serviceResultFile = ServiceResultFile.CreateTempResultFile())
			{
				args.AddResultFile(serviceResultFile);

				try
				{
					Process p = new Process();
					// With UseShellExecute the bare file name is resolved against
					// WorkingDirectory, which is set to the executable's folder below.
					p.StartInfo.FileName = Path.GetFileName(serviceExe);
					p.StartInfo.Arguments = args.GetArguments();
					p.StartInfo.UseShellExecute = true;
					p.StartInfo.ErrorDialog = false;
					p.StartInfo.ErrorDialogParentHandle = IntPtr.Zero;
					p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
					p.StartInfo.WorkingDirectory = Path.GetDirectoryName(serviceExe);
					Diagnostics.EzTrace.ServiceTrace.Verbose(string.Format("Launching .NET service exe: \"{0}\" {1}", serviceExe, p.StartInfo.Arguments));
					p.Start();
					// Blocks with no timeout until the executable exits.
					p.WaitForExit();
				}
				catch (System.ComponentModel.Win32Exception e)
				{
					// Only start failures from Win32 are rewrapped here; the inner exception is
					// not kept, only its message.
					throw new Exception(string.Format("Unable to launch {0}: {1}", description, e.Message));
				}

				// Read after the process exits and before the using block deletes the file; a
				// non-zero exit code throws.
				this.serviceResult = serviceResultFile.GetServiceResult(this.ServiceResultType, true);
			}
		}
	}
}
