using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonInstall.Tasks;
using Lorvidex.Solo.Licensing;
using TaskWizard;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Activation.Tasks
{
	/// <summary>
	/// Activates the server's license: the license file must carry a valid signature, must not
	/// have expired and must be activated for this computer. Without such a license the user is
	/// asked for a license file, which is installed only when it passes these checks.
	/// </summary>
	public class LicenseActivation : CommonInstallTask
	{
		private static readonly Localizer loc = new Localizer();
		internal const string Product = "WelleTec";
		private LicensePage page;

		public LicenseActivation()
		{
			Name = loc.Get("Name", "Activate License");
			ShortName = loc.Get("ShortName", "License");
			Description = loc.Get("Description", "Installs and activates the license of the server.");
		}

		/// <summary>
		/// The file the licensing library reads the product's license from.
		/// </summary>
		public static string LicenseFile
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lorvidex", "Licenses",
					Product.ToUpperInvariant() + ".xml");
			}
		}

		/// <summary>
		/// True when the installed license passes the signature, expiry and activation checks;
		/// otherwise the reason is given.
		/// </summary>
		public static bool IsLicenseValid(out string reason)
		{
			reason = null;
			try
			{
				LicenseUtilities.GetInstance(Product).GetExpirationDate();
				return true;
			}
			catch (LicensingException e)
			{
				reason = e.InnerException == null ? e.Message : e.Message + " " + e.InnerException.Message;
				return false;
			}
		}

		/// <summary>
		/// Installs the given license file if it passes the checks; otherwise the license installed
		/// before is put back and the reason is thrown.
		/// </summary>
		public static void InstallLicense(string file)
		{
			string target = LicenseFile;
			byte[] previous = File.Exists(target) ? File.ReadAllBytes(target) : null;
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target, true);
			string reason;
			if (IsLicenseValid(out reason))
				return;
			if (previous != null)
				File.WriteAllBytes(target, previous);
			else
				File.Delete(target);
			throw new LicensingException(reason);
		}

		protected override bool OnPreflight()
		{
			string reason;
			return !IsLicenseValid(out reason);
		}

		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			if (page == null)
				page = new LicensePage(Manager);
			yield return page;
		}

		protected override TaskVerdict OnEvaluate()
		{
			string reason;
			if (IsLicenseValid(out reason))
				return TaskVerdict.Run;
			UserMessage = reason;
			return TaskVerdict.RequiresUserAction;
		}

		protected override void OnRun(ITaskFeedback feedback)
		{
			feedback.Message = loc.Get("ProgressMessage", "Registering the license.");
			LicenseUtilities.RegisterProduct(Product, InstallVersionInfo.ThisVersion.ToString());
		}
	}

	/// <summary>
	/// Removes the server's license from this computer when the server is deconfigured.
	/// </summary>
	public class LicenseDeactivation : CommonInstallTask
	{
		private static readonly Localizer loc = new Localizer();

		public LicenseDeactivation()
		{
			Name = loc.Get("Name", "Deactivate License");
			ShortName = loc.Get("ShortName", "License");
			Description = loc.Get("Description", "Removes the license of the server from this computer.");
		}

		protected override TaskVerdict OnEvaluate()
		{
			return File.Exists(LicenseActivation.LicenseFile) ? TaskVerdict.Run : TaskVerdict.Complete;
		}

		protected override void OnRun(ITaskFeedback feedback)
		{
			feedback.Message = loc.Get("ProgressMessage", "Removing the license.");
			File.Delete(LicenseActivation.LicenseFile);
		}
	}

	/// <summary>
	/// Asks for the license file; Next installs it only if it can be verified.
	/// </summary>
	public class LicensePage : WizardPage
	{
		private static readonly Localizer loc = new Localizer();
		private readonly CommonInstallManager manager;
		private readonly TextBox textFile = new TextBox();

		public LicensePage(CommonInstallManager manager)
		{
			Name = GetType().Name;
			this.manager = manager;
			Title = loc.Get("Title", "License");
			Subtitle = loc.Get("Subtitle", "The server needs a license activated for this computer.");
			Controls.Add(new Label { Text = loc.Get("File", "License &file:"), AutoSize = true, Location = new Point(10, 10) });
			textFile.SetBounds(10, 30, 360, 20);
			Controls.Add(textFile);
			Button browse = new Button { Text = loc.Get("Browse", "&Browse...") };
			browse.SetBounds(380, 28, 80, 24);
			browse.Click += (sender, e) =>
			{
				OpenFileDialog dialog = new OpenFileDialog { Filter = loc.Get("Filter", "License files (*.xml)|*.xml|All files (*.*)|*.*") };
				if (manager.ShowCommonDialog(dialog) == DialogResult.OK)
					textFile.Text = dialog.FileName;
			};
			Controls.Add(browse);
		}

		public string LicenseFile
		{
			get { return textFile.Text.Trim(); }
			set { textFile.Text = value; }
		}

		protected override void OnValidate(WizardCancelableEventArgs e)
		{
			try
			{
				if (!File.Exists(LicenseFile))
					throw new FileNotFoundException(string.Format(loc.Get("NotFound", "The file '{0}' does not exist."), LicenseFile));
				LicenseActivation.InstallLicense(LicenseFile);
				manager.Log.Info(string.Format("License '{0}' installed.", LicenseFile));
			}
			catch (Exception ex)
			{
				manager.Log.Warning(string.Format("License '{0}' refused: {1}", LicenseFile, ex.Message));
				manager.ShowMessageBox(string.Format(loc.Get("Refused", "The license cannot be used:\n\n{0}"), ex.Message), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			}
		}
	}
}
