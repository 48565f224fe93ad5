/*
 * Installs a runtime MSI unless its uninstall registry entry already reports version 13.0 or
 * later. The evaluate step reads DisplayVersion from that entry and compares it with the fixed
 * version. The run step sets the progress text, locates the bundled MSI among the source files and
 * installs it through the supplied MsiHelper, passing the caller's property string through.
 */
using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace CommonInstall.Tasks
{
	public class InstallCrystalReports : MsiInstallTask
	{
		private static readonly Localizer loc = new Localizer();
		private const string regKeyName = @"\HKLM\Software\Microsoft\Windows\CurrentVersion\Uninstall\{083988D7-BDA9-4244-983B-409A634BBC09}";
		private const string regValueName = "DisplayVersion";
		/// <summary>
		/// This value sets both the displayed name and the install threshold. For example,
		/// DisplayVersion "13.0.1" is at least 13.0, so the task is Complete, while "12.5" gives
		/// Run.
		/// </summary>
		private readonly System.Version currentVersion = new System.Version(13, 0);

		public InstallCrystalReports()
		{
			var name = loc.Get("Name", "Crystal Reports {0}");
			Name = string.Format(name, currentVersion);

			var description = loc.Get("Description", "Install Crystal Reports {0}.");
			Description = string.Format(description, currentVersion);
		}

		#region Methods

		protected override TaskWizard.TaskVerdict OnEvaluate()
		{
			// The empty default means a missing entry or value takes the Run path.
			var productVersion = RegistryUtil.GetValue(regKeyName, regValueName, string.Empty);

			if (!string.IsNullOrEmpty(productVersion))
			{
				if (new System.Version(productVersion) >= currentVersion)
					return TaskWizard.TaskVerdict.Complete;

				return TaskWizard.TaskVerdict.Run;
			}
			return TaskWizard.TaskVerdict.Run;
		}

		protected override void OnRunMsi(Fax.WindowsInstaller.MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback)
		{
			feedback.Message = loc.Get("ProgressMessage", "Installing Crystal Reports");

			var msiPath = Manager.LocateSourceFile("CRRuntime_32bit_13_0_1.msi");

			msi.InstallProduct("Crystal Reports", msiPath, properties);
		}

		#endregion

	}
}
