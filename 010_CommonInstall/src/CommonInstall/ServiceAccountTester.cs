/*
 * Checks whether given service credentials can run a probe service. The check runs on a work
 * monitor with a 30-second limit and reports problems through the manager's message box.
 * TryServiceAccount does the actual test on the monitor's behalf and receives its inputs bundled
 * in TryServiceArgs.
 */
using System;
using System.ServiceProcess;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Service;
using WelleTec.Tools.UI;

namespace CommonInstall
{
	internal class ServiceAccountTester
	{
		// ReSharper disable NotAccessedField.Local
		private static readonly Localizer loc = new Localizer();
		// ReSharper restore NotAccessedField.Local
		private readonly CommonInstallManager manager;

		public ServiceAccountTester(CommonInstallManager manager)
		{
			this.manager = manager;
		}

		public bool TestServiceAccount(ServiceCredentials credentials, WorkMonitorFeatures workFeatures)
		{
			// The manager may adjust the requested monitor features before use.
			workFeatures = manager.FixWorkMonitorFeatures(workFeatures);

			string title = loc.Get("TestServiceCredentials.Title", "Validating service credentials");
			string errorTitle = loc.Get("TestServiceCredentials.Error.Title", "Problem Detected");
			string errorBody = loc.Get("TestServiceCredentials.Error.Message",
			                           "Account '{0}' is not suitable for use by WelleTec services:\n\n{1}");
			// The username fills {0}, and {1} is replaced with a literal "{0}", so the result
			// still carries one placeholder.
			errorBody = string.Format(errorBody, credentials.UsernameResolved, "{0}");

			return
				new WorkMonitor<TryServiceArgs, bool>().Run(TryServiceAccount,
				                                            new TryServiceArgs(credentials, manager.GetProbeServiceLocation()),
				                                            TimeSpan.FromSeconds(30.0), manager.ShowMessageBox, manager.MainForm, title,
				                                            errorTitle, errorBody, workFeatures);
		}

		private static bool TryServiceAccount(TryServiceArgs args)
		{
			// This returns true once RunAsTest returns; a failure there leaves this method as an
			// exception instead of a false result.
			ServiceTest serviceTest = new ServiceTest(args.probeServiceLocation);
			serviceTest.RunAsTest(args.credentials.Auth, args.credentials.UsernameResolved, args.credentials.PasswordResolved);
			return true;
		}

		/// <summary>
		/// Bundles both inputs, because the monitor passes a single argument object.
		/// </summary>
		private class TryServiceArgs
		{
			public readonly ServiceCredentials credentials;
			public readonly string probeServiceLocation;

			public TryServiceArgs(ServiceCredentials credentials, string probeServiceLocation)
			{
				this.credentials = credentials;
				this.probeServiceLocation = probeServiceLocation;
			}
		}
	}
}
