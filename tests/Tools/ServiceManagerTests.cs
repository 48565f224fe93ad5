/*
 * Drives Manager.Run with a TestManager whose one RecordingProcess shows whether the service's
 * work was started and stopped. RunManager runs Run on an STA thread while a second thread polls
 * Application.OpenForms for the expected window, runs the inspection on that window's thread and
 * closes it so Run can return. The command line picks the mode, and the last test calls Run
 * directly to see a refused argument give -1.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Service;
using WelleTec.Tools.UI;
using Xunit;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// The service exe driver (Manager.Run) with a small service under Xvfb: diagnostics mode runs the
	/// service's processes in-process behind the diagnostics window, control mode opens the standard
	/// control panel, and a bad command line is refused.
	/// </summary>
	[Collection("WinForms")]
	public class ServiceManagerTests
	{
		class RecordingProcess : ServiceProcess
		{
			/// <summary>
			/// Set when the manager calls OnStart and OnStop; OnStart returns true to report a
			/// successful start.
			/// </summary>
			public bool Started, Stopped;
			protected override bool OnStart() { Started = true; return true; }
			protected override void OnStop() { Stopped = true; }
		}

		class TestManager : Manager
		{
			/// <summary>
			/// The only process, registered in SetupProcesses.
			/// </summary>
			public readonly RecordingProcess Process = new RecordingProcess();

			public TestManager() : base("ToolsTestSvc", "Tools Test Service {0}", "Test service", "{0} {1} Control Panel", "cp",
				"{0} {1} Diagnostics", "diag", "{0} {1} Status", "status", null, "ToolsTest", "ToolsTest", new Version(1, 0),
				null, null, null, null, null, ServiceStartMode.Manual, null, null, ServiceInstanceMode.Single, ServiceFeatures.None, "WelleTec") { }

			public override void SetupProcesses() { AddProcess(Process); }
		}

		/// <summary>
		/// Runs the manager on its own STA thread; once the window of type T is up, inspect runs on
		/// it and the window is closed. Manager.Run points the console at its log file, so the
		/// console is restored afterwards.
		/// </summary>
		static int RunManager<T>(TestManager manager, string[] args, Action<T> inspect) where T : Form
		{
			// int.MinValue marks that Run has not returned yet, so the watcher stops polling once
			// the UI thread sets rc.
			int rc = int.MinValue;
			Exception error = null;
			TextWriter console = Console.Out;
			var watcher = new Thread(() =>
			{
				// At most 300 polls of 100 ms, about 30 seconds.
				for (int i = 0; i < 300 && rc == int.MinValue; i++)
				{
					Thread.Sleep(100);
					T form = Application.OpenForms.OfType<T>().FirstOrDefault();
					// A diagnostics window counts only once the process has started, any other
					// window only while it has not, so the control panel must not start the
					// service's work.
					if (form != null && form.IsHandleCreated && manager.Process.Started == (typeof(T) == typeof(ServiceDiag)))
					{
						Thread.Sleep(500);
						// Invoke runs the inspection on the thread that owns the form; its
						// exception is kept for the test thread, and the form is closed either way
						// so Run can finish.
						form.Invoke((Action)(() => { try { inspect(form); } catch (Exception ex) { error = ex; } form.Close(); }));
						return;
					}
				}
			});
			var ui = new Thread(() => { try { rc = manager.Run(args); } finally { Console.SetOut(console); } });
			ui.SetApartmentState(ApartmentState.STA);
			watcher.Start();
			ui.Start();
			// Run must return within 60 seconds or the test fails.
			Assert.True(ui.Join(60000), "Manager.Run did not return");
			if (error != null)
				throw new Exception("inspecting the window failed", error);
			return rc;
		}

		[Fact]
		public void DiagnosticsModeRunsTheServiceProcessesUntilTheWindowCloses()
		{
			var manager = new TestManager();
			int rc = RunManager<ServiceDiag>(manager, new[] { "/diag" }, form => Assert.Contains("Diagnostics", form.Text));
			Assert.Equal(0, rc);
			// Stopped shows that closing the diagnostics window stopped the process.
			Assert.True(manager.Process.Started);
			Assert.True(manager.Process.Stopped);
		}

		[Fact]
		public void ControlModeOpensTheStandardControlPanelWithItsPages()
		{
			string[] tabs = null;
			int rc = RunManager<StandardServiceControlPanel>(new TestManager(), new[] { "/control" },
				form => tabs = ((TabControl)form.Controls.Find("tabs", true).Single()).TabPages.Cast<TabPage>().Select(t => t.Text).ToArray());
			Assert.Equal(0, rc);
			// Exactly these two pages, in this order.
			Assert.Equal(new[] { "Logging", "Office HTML" }, tabs);
		}

		[Fact]
		public void WelleTecAccountChosenInTheControlPanelIsNotSavedWhenItClosesWithoutApply()
		{
			var manager = new TestManager();
			int rc = RunManager<StandardServiceControlPanel>(manager, new[] { "/control" }, form =>
			{
				// PromptForWelleTecAccount blocks in a modal dialog, so a timer on the UI thread
				// finds the dialog, fills in a user account and sets DialogResult OK, which ends
				// it; stopping the timer first keeps it from acting again.
				var timer = new System.Windows.Forms.Timer { Interval = 200 };
				timer.Tick += delegate
				{
					foreach (var dlg in Application.OpenForms.OfType<DlgWelleTecAccount>().ToList())
					{
						timer.Stop();
						dlg.Auth = WelleTecCredentialsAuth.User;
						dlg.Username = "faxuser";
						dlg.DialogResult = DialogResult.OK;
					}
				};
				timer.Start();
				form.PromptForWelleTecAccount();
			});
			Assert.Equal(0, rc);
			// The panel is then closed without Apply, so the manager's settings keep their earlier
			// user name.
			Assert.NotEqual("faxuser", manager.Settings.WelleTecCredentials.Username);
		}

		[Fact]
		public void InstanceNumberForSingleInstanceServiceIsRefused()
		{
			var manager = new TestManager();
			TextWriter console = Console.Out;
			int rc;
			// TestManager runs in ServiceInstanceMode.Single, so asking for instance 1 makes Run
			// return -1 before the process starts; the console is restored because Run redirects
			// it.
			try { rc = manager.Run(new[] { "/diag", "/s", "1", "/q" }); }
			finally { Console.SetOut(console); }
			Assert.Equal(-1, rc);
			Assert.False(manager.Process.Started);
		}
	}
}
