using System;
using System.Data.OleDb;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using WelleTec.Tools.Database;
using WelleTec.Tools.Service.ProbeService;
using WelleTec.Tools.Validation;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Test the WelleTec Probe Service
	/// </summary>
	public class ServiceTest
	{
		/// <summary>
		/// Format of the test service name.
		/// </summary>
		public const string DefaultServiceNameFormat = "RfProbe{0}";

		/// <summary>
		/// Format of the test service name.
		/// </summary>
		public const string DefaultDisplayNameFormat = "WelleTec Probe Service{0}";

		/// <summary>
		/// Name of the exe to use for the probe service.
		/// </summary>
		public const string DefaultExeName = @"ProbeService.exe";

		/// <summary>
		/// Upper bound on numbered names tried by FindUnusedService: "" then 1 through 999.
		/// </summary>
		private const int MaxRetries = 1000;

		/// <summary>
		/// Expected location of the service exe.
		/// </summary>
		private readonly string serviceExe;

		/// <summary>
		/// Format of the test service name.
		/// </summary>
		private readonly string serviceNameFormat;

		/// <summary>
		/// Format of the test service name.
		/// </summary>
		private readonly string displayNameFormat;

		/// <summary>
		/// Unique service name to use for probes.
		/// </summary>
		private string serviceName;

		/// <summary>
		/// Unique display name to use for probes.
		/// </summary>
		private string displayName;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="serviceExeDirectory">Directory where exe is expected to exist.</param>
		public ServiceTest(string serviceExeDirectory) : this(Path.Combine(serviceExeDirectory, DefaultExeName), DefaultServiceNameFormat, DefaultDisplayNameFormat)
		{
		}

	    /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="serviceExe">Path to the service exe to use for service validation.</param>
		/// <param name="serviceNameFormat">Format string with {0}, unique service name format.</param>
		/// <param name="displayNameFormat">Format string with {0}, unique display name format.</param>
		private ServiceTest(string serviceExe, string serviceNameFormat, string displayNameFormat)
		{
			if (serviceExe == null) throw new ArgumentNullException("serviceExe");
			if (serviceNameFormat == null) throw new ArgumentNullException("serviceNameFormat");
			// The service name must vary with the number or every candidate would be the same
			// name; the display name format is not checked this way.
			if (!serviceNameFormat.Contains("{0}")) throw new ArgumentException(@"Format string must contain ""{0}""", "serviceNameFormat");
			if (displayNameFormat == null) throw new ArgumentNullException("displayNameFormat");
			this.serviceExe = serviceExe;
			this.serviceNameFormat = serviceNameFormat;
			this.displayNameFormat = displayNameFormat;
		}

		/// <summary>
		/// How long we wait for install or start or stop before giving up.
		/// </summary>
		private TimeSpan serviceOperationTimeOut = TimeSpan.FromSeconds(15);

		/// <summary>
		/// How long we wait for install or start or stop before giving up.
		/// </summary>
		public TimeSpan ServiceOperationTimeOut
		{
			get { return serviceOperationTimeOut; }
			set { serviceOperationTimeOut = value; }
		}

		/// <summary>
		/// Generic test of ability to install, start, stop, and uninstall a service as a particular user.
		/// </summary>
		/// <param name="serviceAccount">Service Account type to test.</param>
		/// <param name="username">Service user account being used.</param>
		/// <param name="password">Service user account password.</param>
		public void RunAsTest(ServiceAccount serviceAccount, string username, string password)
		{
			RunServiceTest<ProbeServiceResult>(serviceAccount, username, password, new ServiceArgumentsBuilder());
		}

	    /// <summary>
		/// Test the user account to see if it can pass the given server access  requirements
		/// </summary>
		/// <param name="serviceAccount">Service Account type to test.</param>
		/// <param name="username">Service user account being used.</param>
		/// <param name="password">Service user account password.</param>
		/// <param name="requirements">Set of requirements to test the user access to the server for.</param>
		/// <returns>Object detailing the result of the tests.</returns>
		public ProbeServiceResult ValidationTest(ServiceAccount serviceAccount, string username, string password, ServerAccessRequirements requirements)
		{
			ProbeServiceArgumentsBuilder serviceArgs = new ProbeServiceArgumentsBuilder();
			serviceArgs.AddServerAccessRequirements(requirements);
			return RunServiceTest<ProbeServiceResult>(serviceAccount, username, password, serviceArgs);
		}

		/// <summary>
		/// Test the sql connection.
		/// </summary>
		/// <param name="serviceAccount">Service Account type to test.</param>
		/// <param name="username">Service user account being used.</param>
		/// <param name="password">Service user account password.</param>
		/// <param name="sqlConnectionString">Connection string to test.</param>
		/// <param name="sqlStatement">Statement to use for permission tests.</param>
		/// <param name="getStatementPermissions">True to attempt getting statement permissions.</param>
		/// <param name="permissions">Permission tests to perform.</param>
		/// <returns>Service result, including SQL permission results.</returns>
		[CLSCompliant(false)]
		public ProbeServiceResult SqlTest(ServiceAccount serviceAccount, string username, string password, string sqlConnectionString, string sqlStatement, bool getStatementPermissions, SqlStatementPermissions permissions)
		{
			if (string.IsNullOrEmpty(sqlConnectionString))
			{
				throw new ArgumentException(@"A sql connection string must be specified when performing SQL tests", "sqlConnectionString");
			}

			ProbeServiceArgumentsBuilder serviceArgs = new ProbeServiceArgumentsBuilder();
			serviceArgs.AddSqlConnection(sqlConnectionString);
			if (!string.IsNullOrEmpty(sqlStatement))
			{
				serviceArgs.AddSqlStatement(sqlStatement);
			}
			if (getStatementPermissions)
			{
				serviceArgs.AddGetSqlStatementPermissions();
			}
			serviceArgs.AddCheckSqlStatementPermissions(permissions);

			return RunServiceTest<ProbeServiceResult>(serviceAccount, username, password, serviceArgs);
		}

		/// <summary>
		/// Run test to a service
		/// </summary>
		/// <param name="serviceAccount">Service Account type to test.</param>
		/// <param name="username">Service user account being used.</param>
		/// <param name="password">Service user account password.</param>
		/// <param name="serviceArgs">Command line arguments accumulated so far for the service.</param>
		public Result RunServiceTest<Result>(ServiceAccount serviceAccount, string username, string password, ServiceArgumentsBuilder serviceArgs) where Result : ServiceResult
		{
			// Sets serviceName and displayName used by the rest of this method, so it must run
			// first.
			FindUnusedService();
			// This result file belongs to the probe service run and is separate from the
			// launcher's own result file for the install step.
			using (ServiceResultFile serviceResultFile = ServiceResultFile.CreateTempResultFile())
			{
				ServiceLauncher launcher;
				try
				{
					launcher = new ServiceLauncher(displayName, serviceExe);
					// Expect the requested result type in the result file.
					launcher.ServiceResultType = typeof(Result);
				}
				catch (Exception e)
				{
					throw new Exception(string.Format("Problem setting up test environment for WelleTec probe service: {0}", e.Message));
				}

				try
				{
					// The installation and uninstall process of the probe service uses the ServiceLauncher.
					try
					{
						ProbeServiceArgumentsBuilder probeServiceArgsBuilder = new ProbeServiceArgumentsBuilder();
						probeServiceArgsBuilder.AddServiceName(serviceName);
						probeServiceArgsBuilder.AddDisplayName(displayName);
						// The probe writes its test results to this file while it runs; the file
						// is read after the stop.
						serviceArgs.AddResultFile(serviceResultFile);
						// The probe's name switches go in as custom arguments, and the test
						// switches are nested inside -serviceArgs for the installed service.
						launcher.InstallService(serviceAccount, username, password, probeServiceArgsBuilder.GetArguments(), serviceArgs.GetArguments());
					}
					catch (Exception e)
					{
						throw new Exception("Unable to create the service.", e);
					}

					// Start the service
					Controller c = new Controller();
					// An empty machine name means the local machine; the timeout is whole seconds,
					// so fractions are dropped.
					c.SetService(string.Empty, serviceName, displayName, (int) ServiceOperationTimeOut.TotalSeconds);
					string error = "";
					if (!c.SetServiceState(ServiceControllerStatus.Running, null, ref error))
					{
						throw new Exception(String.Format("Problem starting service: {0}", error));
					}
					// Stop the service
					if (!c.SetServiceState(ServiceControllerStatus.Stopped, null, ref error))
					{
						throw new Exception(String.Format("Problem stopping service: {0}", error));
					}

					// Read only after a clean start and stop, so the probe has finished writing
					// its results.
					return serviceResultFile.GetServiceResult<Result>(true);
				}
				finally
				{
					// Uninstall the service
					try
					{
						// Uninstall runs whether the test passed or failed, and its errors are
						// ignored so they never hide the test's own exception.
						ProbeServiceArgumentsBuilder probeServiceArgsBuilder = new ProbeServiceArgumentsBuilder();
						probeServiceArgsBuilder.AddServiceName(serviceName);
						probeServiceArgsBuilder.AddDisplayName(displayName);
						launcher.UninstallService(probeServiceArgsBuilder.GetArguments());
					}
					catch
					{
						DoAbsolutelyNothingToAppeaseResharper();
					}
				}
			}
		}

		/// <summary>
		/// Attempt to find an unused service name and display name.
		/// </summary>
		private void FindUnusedService()
		{
			bool foundUnusedName = false;
			try
			{
				for (int count = 0; count < MaxRetries; count++)
				{
					// The first candidate has no number, e.g. RfProbe, then RfProbe1, RfProbe2.
					string number = count == 0 ? "" : count.ToString();

					this.serviceName = string.Format(serviceNameFormat, number);
					this.displayName = string.Format(displayNameFormat, number);

					// Only the local machine's services are checked; drivers are left out.
					bool mayExist = Controller.ServiceExists(string.Empty, serviceName, false);
					if (!mayExist)
					{
						foundUnusedName = true;
						break;
					}
				}
			}
			catch (Exception e)
			{
				string message = string.Format("Problem trying to generate unique name for WelleTec probe service: {0}", e.Message);
				throw new Exception(message);
			}
			// Reached only when all MaxRetries names were taken.
			if (!foundUnusedName)
			{
				string message = string.Format("Unable to generate unique name for WelleTec probe service because over {0} instances of the service already exist.", MaxRetries);
				throw new Exception(message);
			}
		}

		/// <summary>
		/// Appease FlexeLint.
		/// </summary>
		private static void DoAbsolutelyNothingToAppeaseResharper()
		{
		}
	}
}
