using System;
using TaskWizard;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks.Configuration
{
	/// <summary>
	/// Base of the tasks that configure or deconfigure a web application in IIS. Each runs after
	/// the web applications' configuration mode has been chosen; a failure to configure one web
	/// application is reported as a non-critical error.
	/// </summary>
	public abstract class WebAppConfigTask : CommonInstallTask
	{
		private static readonly Localizer loc = new Localizer();

		protected override void OnRun(ITaskFeedback feedback)
		{
			Manager.Log.Info(string.Format("{0}: web application configuration mode is {1}.", GetType().FullName, Manager.Settings.WebAppConfigurationMode));
		}

		public static Exception GenerateNonCriticalError(Exception error, string ownerName)
		{
			return new Exception(string.Format(loc.Get("NonCriticalError", "The web application of '{0}' could not be configured. Configure it in IIS after setup has finished."), ownerName), error);
		}
	}
}
