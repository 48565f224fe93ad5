/*
 * Checks installer rules one at a time: checkbox propagation between features, the upgrade gate
 * set by the installed version, refusal of a license file changed after signing, the Windows
 * version switch, task verdicts, the remote database sequence and cancellation in a passive worker
 * run. Several tests set private fields by reflection to reach state the public members do not
 * offer. The small nested subclasses expose protected members or record what ran, and the UI-bound
 * steps run inside Sta.Run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using CommonInstall;
using CommonInstall.Activation.Tasks;
using CommonInstall.Features;
using CommonInstall.Pages;
using CommonInstall.Tasks.Configuration;
using Lorvidex.Solo.Licensing;
using TaskWizard;
using WelleTec.Install;
using WelleTec.Tools.UI.Wizard;
using Xunit;

namespace Fax.Suite.Tests.Install
{
	/// <summary>
	/// Tests in the same xUnit collection never run in parallel with each other.
	/// </summary>
	[Collection("WinForms")]
	public class InstallerRulesTests
	{
		[Fact]
		public void CheckingASubfeatureAddsItsParentAndRemovingTheLastOneRemovesIt()
		{
			var features = new FeatureCollection(new CommonInstallEnvironment());
			var components = new ServerComponentsFeature(null, features);
			features.Add(components);
			var workServer = features.Find<WorkServerFeature>();

			// Checking the work-server subfeature also checks its parent and marks it to be added.
			// Unchecking it, the only checked child here, unchecks the parent again.
			workServer.Checked = true;
			Assert.True(components.Checked);
			Assert.Equal(FeatureChange.Add, components.RequestedChange);

			workServer.Checked = false;
			Assert.False(components.Checked);
		}

		[Fact]
		public void UpgradeSituationFollowsTheInstalledVersion()
		{
			// The installed version decides: this build can be upgraded, an older release is too
			// old, and a later major version is too new.
			Assert.Equal(UpgradeSituation.Upgradable, InstallVersionInfo.GetUpgradeSituation(new Version("10.6.3.3070")));
			Assert.Equal(UpgradeSituation.TooOld, InstallVersionInfo.GetUpgradeSituation(new Version("10.5.0.0")));
			Assert.Equal(UpgradeSituation.TooNew, InstallVersionInfo.GetUpgradeSituation(new Version("11.0.0.0")));
			// a build of the same release newer than this one is refused too
			Assert.Equal(UpgradeSituation.TooNew, InstallVersionInfo.GetUpgradeSituation(new Version("10.9.0.0")));
		}

		[Fact]
		public void LicensePageRefusesATamperedLicenseFile()
		{
			var document = new XmlDocument();
			document.LoadXml("<ProductLicenses><ProductLicense Type=\"Production\"><ActivationString>000000000000</ActivationString>"
				+ "<Product><Name>WelleTec</Name><Version>1.0</Version></Product><ExpirationDate>2099-12-31T00:00:00</ExpirationDate>"
				+ "</ProductLicense></ProductLicenses>");
			// The license is signed with a freshly generated 1024-bit key using an enveloped
			// signature over the whole document. The expiration value is changed only after
			// signing, so the signature no longer matches the content.
			var signed = new SignedXml(document) { SigningKey = new RSACryptoServiceProvider(1024) };
			var reference = new Reference("");
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			signed.AddReference(reference);
			signed.ComputeSignature();
			document.DocumentElement.AppendChild(document.ImportNode(signed.GetXml(), true));
			document.SelectSingleNode("//ExpirationDate").InnerText = "2199-12-31T00:00:00";
			string file = Path.GetTempFileName();
			document.Save(file);
			try
			{
				// Records whether a license file existed beforehand, so the test can show that the
				// refused install leaves it as it was.
				bool installedBefore = File.Exists(LicenseActivation.LicenseFile);
				var error = Assert.Throws<LicensingException>(() => LicenseActivation.InstallLicense(file));
				Assert.Contains("signature", error.Message);
				Assert.Equal(installedBefore, File.Exists(LicenseActivation.LicenseFile));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void WindowsVersionSwitchAndPropertyTakeTheNamedVersion()
		{
			var environment = new CommonInstallEnvironment();
			// The command-line switch sets the Windows version; assigning a version afterwards
			// also changes the derived product.
			environment.Parse(new[] { "-windowsVersion:xp" });
			Assert.Equal(WindowsVersion.WindowsXP, environment.Windows);
			environment.Windows = WindowsVersion.Windows2012;
			Assert.Equal(WindowsProduct.Windows2012Server, environment.Product);
		}

		class FixedTask : TaskWizard.Task
		{
			public FixedTask(TaskVerdict verdict)
			{
				// Sets the base task's private verdict field by reflection, so the task reports a
				// fixed verdict.
				typeof(TaskWizard.Task).GetField("verdict", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, verdict);
			}
		}

		[Fact]
		public void TasksDoNotRunWhileASubtaskIsBlocked()
		{
			var task = new FixedTask(TaskVerdict.Run);
			task.PreTasks.Add(new FixedTask(TaskVerdict.Unsolvable));
			var tasks = new TaskCollection();
			tasks.Add(task);
			// A single unsolvable pretask makes the whole collection unsolvable, and Run then
			// refuses with InvalidOperationException.
			Assert.Equal(TaskVerdict.Unsolvable, tasks.RecursiveVerdict);
			Assert.Throws<InvalidOperationException>(() => tasks.Run(null, true));
		}

		class RemoteSequence : DbRemoteSequence
		{
			public RemoteSequence(CommonInstallManager manager) : base(manager) { }
			public SqlServerPage Page { get { return ServiceConnectionPage; } }
		}

		[Fact]
		public void RemoteSequenceWithoutAServerLetsTheUserEnterOne()
		{
			var manager = new CommonInstallManager(new string[0]);
			// Fills the manager's private settings field by reflection with a new settings object
			// before the sequence is built.
			typeof(TaskWizardManager).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, new CommonInstallSettings());
			var sequence = new RemoteSequence(manager);
			Sta.Run(() =>
			{
				sequence.Start(null);
				// With no server name preset, the connection page leaves the server name editable.
				Assert.False(sequence.Page.LockServerName);
			});
		}

		class PassiveManager : TaskWizardManager
		{
			/// <summary>
			/// The overrides do nothing or return null, so only DoWorkPassive is exercised;
			/// RunPassive makes it callable from the test.
			/// </summary>
			public PassiveManager() : base(typeof(TaskWizardSettings), new string[0]) { }
			protected override void OnInitialize() { }
			protected override TaskWorker[] OnCreateWorkers() { return null; }
			protected override WizardSequence OnCreateSequence(TaskWorker[] workers) { return null; }
			public bool RunPassive(params TaskWorker[] workers) { return DoWorkPassive(workers); }
		}

		class RecordingWorker : TaskWorker
		{
			public bool Ran, Cancel;
			public RecordingWorker(TaskWizardManager manager) : base(manager) { }
			/// <summary>
			/// Marks the worker as run and cancels the passive run when Cancel is set.
			/// </summary>
			protected override void OnDoWork(DoWorkEventArgs e) { Ran = true; e.Cancel = Cancel; }
		}

		[Fact]
		public void ACancelInAPassiveRunStopsTheWorkersAfterIt()
		{
			var manager = new PassiveManager();
			var cancelled = new RecordingWorker(manager) { Cancel = true };
			var next = new RecordingWorker(manager);
			// The first worker cancels, so the passive run returns false and the second worker
			// never runs.
			Sta.Run(() => Assert.False(manager.RunPassive(cancelled, next)));
			Assert.True(cancelled.Ran);
			Assert.False(next.Ran);
		}
	}
}
