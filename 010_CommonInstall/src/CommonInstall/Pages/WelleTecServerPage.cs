/*
 * Wizard page where the user enters a server name and, depending on the ServerAccessRequirements
 * flags, a queue server and an image folder path. UpdateUI shows the extra fields, the test button
 * and the results box according to those flags, and enables Next only when the required boxes are
 * non-empty. TestAccess runs the validator's checks behind a progress monitor with a 30-second
 * timeout, lists each returned message as a bullet and caches success in testAccessResult.
 * Validation on Next reruns the check unless a cached success exists, and editing the server or
 * image path clears that cache and the results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Text;
using WelleTec.Tools.UI;
using WelleTec.Tools.Validation;
namespace CommonInstall.Pages
{
	public class WelleTecServerPage : WelleTec.Tools.UI.Wizard.WizardPage
	{
		/// <summary>
		/// Read by UpdateUI and TestAccess; a value of zero hides the test button and results box.
		/// </summary>
		private WelleTec.Tools.Validation.ServerAccessRequirements requirements;
		/// <summary>
		/// Cached outcome of the last TestAccess; cleared whenever the server or image path text
		/// changes, so OnValidate tests again.
		/// </summary>
		private bool testAccessResult;
		private IContainer components;

		private Label label1;
		private TextBox textboxServer;
		private Button buttonTest;
		private GroupBox groupResults;
		private TableLayoutPanel tableLayoutPanel1;
		private Label lblDTQueue;
		private Label label3;
		private TextBox textboxImageFolderPath;
		private Label lblImageFolder;
		private TextBox textboxDTQueue;
		private TextBox textboxRFLicenseServer;
		private TextBox results;
		private readonly WelleTec.Tools.Localization.Localizer loc = new Localizer();

		public WelleTecServerPage()
		{
			InitializeComponent();
			results.Text = string.Empty;
		}

		public WelleTecServerPage(string server) : this()
		{
			WelleTecServer = server;
		}

		public string WelleTecServer
		{
			get { return textboxServer.Text; }
			set { textboxServer.Text = value; }
		}

		public string DtQueueServer
		{
			get { return textboxDTQueue.Text; }
			set { textboxDTQueue.Text = value; }
		}

		public string LicensingServer
		{
			get { return textboxRFLicenseServer.Text; }
			set { textboxRFLicenseServer.Text = value; }
		}

		public string ImageFolderPath
		{
			get { return textboxImageFolderPath.Text; }
			set { textboxImageFolderPath.Text = value; }
		}

		public ServerAccessRequirements ServerAccessRequirements
		{
			get { return requirements; }
			set { requirements = value; }
		}

		/// <summary>
		/// Layout is refreshed here rather than in the constructor, so requirements assigned after
		/// construction take effect before the page shows.
		/// </summary>
		protected override void OnPageBegin()
		{
			base.OnPageBegin();
			UpdateUI();
			textboxServer.Focus();
		}

		protected override void OnValidate(WelleTec.Tools.UI.Wizard.WizardCancelableEventArgs e)
		{
			base.OnValidate(e);

			// Only when base validation passed: a cached success skips the check, otherwise
			// TestAccess runs and a failure cancels leaving the page.
			if (!e.Cancel)
				e.Cancel = !testAccessResult && !TestAccess();
		}

		private bool TestAccess()
		{
			var validator = new ServerAccessValidator(textboxServer.Text);
			validator.Requirements = requirements;
			bool specificImageAccess = (requirements & ServerAccessRequirements.SpecificImageAccess) != 0;

			var monitor = new WorkMonitor<int, ServerAccessMessageCollection>
			{
			};

			// The argument 0 reaches the lambda as a and is ignored; the monitor's dialog is owned
			// by the page's top-level form.
			ServerAccessMessageCollection messages = monitor.Run((a) => { return validator.CheckRequirements(); }, 0, TimeSpan.FromSeconds(30), null,
				TopLevelControl as Form, loc.Get("CheckAccessProgress", "Checking Server Access"), string.Empty, string.Empty,
				WorkMonitorFeatures.ProgressBar | WorkMonitorFeatures.ThrowException);

			var resultString = new List<string>();
			// Each message gets a single bullet and a space, so a message "X" is shown as "● X".
			string bullet = new string('●', 1) + " ";

			foreach (ServerAccessMessage message in messages)
			{
				resultString.Add(bullet + message.Message);
			}

			results.Text = Strings.Combine(resultString, Environment.NewLine);

			// Only run this if the user has specified a DTQueue or Image Path server, or else
			// the check will always return true for the local machine.
			if (!messages.ContainsErrors && specificImageAccess)
			{
				// Image-path messages are appended to the same list, so the box shows both checks
				// together.
				foreach (ServerAccessMessage message in monitor.Run((a) => { return validator.CheckRemoteImagePath(ImageFolderPath); }, 0, TimeSpan.FromSeconds(30), null,
					TopLevelControl as Form, loc.Get("CheckAccessProgress", "Checking Image Path Access"), string.Empty, string.Empty,
					WorkMonitorFeatures.ProgressBar | WorkMonitorFeatures.ThrowException))
				{
					resultString.Add(bullet + message.Message);
				}
				results.Text = Strings.Combine(resultString, Environment.NewLine);
			}

			// Success is taken from the requirements check alone; the image-path messages are
			// displayed but not counted.
			return testAccessResult = !messages.ContainsErrors;
		}

		private void UpdateUI()
		{
			bool okay = IsValidName(textboxServer.Text);
			bool imageAccessPathSpecified = IsValidName(textboxImageFolderPath.Text);
			bool require = requirements != 0;
			bool specificImageAccess = (requirements & ServerAccessRequirements.SpecificImageAccess) != 0;

			// The extra fields are only made visible here and are not hidden again.
			if (specificImageAccess)
			{
				lblDTQueue.Visible = true;
				textboxDTQueue.Visible = true;
				lblImageFolder.Visible = true;
				textboxImageFolderPath.Visible = true;
			}

			buttonTest.Visible = require;
			groupResults.Visible = require;

			buttonTest.Enabled = okay;

			// Make sure the user cannon breeze through this page when 
			// they have to specify a valid network path
			if (specificImageAccess)
			{
				// With SpecificImageAccess set, Next needs both server and image path non-empty; a
				// server "srv1" with an empty path keeps Next disabled.
				if (imageAccessPathSpecified && okay)
					EnableNext = true;
				else
					EnableNext = false;
			}
			else
				EnableNext = okay;
		}

		/// <summary>
		/// Only null or empty fails, so whitespace such as " " counts as a valid name.
		/// </summary>
		private static bool IsValidName(string name)
		{
			bool okay = false;
			if (!string.IsNullOrEmpty(name))
				okay = true;
			return okay;
		}

		private void textboxServer_TextChanged(object sender, EventArgs e)
		{
			UpdateUI();
			testAccessResult = false;
			results.Text = string.Empty;
		}

		private void buttonTest_Click(object sender, EventArgs e)
		{
			TestAccess();
		}

		/// <summary>
		/// Copies a non-empty server name into the queue and licensing boxes only where those are
		/// still empty, keeping anything already typed.
		/// </summary>
		private void textboxServer_Leave(object sender, EventArgs e)
		{
			bool okay = IsValidName(textboxServer.Text);

			if (okay)
			{
				if (string.IsNullOrEmpty(textboxDTQueue.Text))
					textboxDTQueue.Text = textboxServer.Text;

				if (string.IsNullOrEmpty(textboxRFLicenseServer.Text))
					textboxRFLicenseServer.Text = textboxServer.Text;
			}
		}

		private void textboxImageFolderPath_TextChanged(object sender, EventArgs e)
		{
			UpdateUI();
			testAccessResult = false;
			results.Text = string.Empty;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Controls sit in a two-column, seven-row table whose first and last rows are thin padding
		/// rows; the queue, image folder and licensing controls start hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.textboxServer = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonTest = new System.Windows.Forms.Button();
			this.groupResults = new System.Windows.Forms.GroupBox();
			this.results = new System.Windows.Forms.TextBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblDTQueue = new System.Windows.Forms.Label();
			this.textboxDTQueue = new System.Windows.Forms.TextBox();
			this.lblImageFolder = new System.Windows.Forms.Label();
			this.textboxRFLicenseServer = new System.Windows.Forms.TextBox();
			this.textboxImageFolderPath = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.groupResults.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textboxServer
			// 
			this.textboxServer.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.textboxServer.Location = new System.Drawing.Point(186, 9);
			this.textboxServer.Name = "textboxServer";
			this.textboxServer.Size = new System.Drawing.Size(290, 20);
			this.textboxServer.TabIndex = 0;
			this.textboxServer.TextChanged += new System.EventHandler(this.textboxServer_TextChanged);
			this.textboxServer.Leave += new System.EventHandler(this.textboxServer_Leave);
			// 
			// label1
			// 
			this.label1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 9);
			this.label1.Margin = new System.Windows.Forms.Padding(3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(172, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "WelleTec Server Name";
			this.label1.TextAlign = ContentAlignment.BottomLeft;
			// 
			// buttonTest
			// 
			this.buttonTest.AutoSize = true;
			this.buttonTest.Location = new System.Drawing.Point(186, 121);
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.Size = new System.Drawing.Size(86, 22);
			this.buttonTest.TabIndex = 4;
			this.buttonTest.Text = "Check Access";
			this.buttonTest.UseVisualStyleBackColor = true;
			this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
			// 
			// groupResults
			// 
			this.groupResults.Controls.Add(this.results);
			this.groupResults.Location = new System.Drawing.Point(0, 167);
			this.groupResults.Name = "groupResults";
			this.groupResults.Size = new System.Drawing.Size(484, 89);
			this.groupResults.TabIndex = 3;
			this.groupResults.TabStop = false;
			this.groupResults.Text = " Results";
			// 
			// results
			// 
			this.results.BackColor = System.Drawing.SystemColors.Menu;
			this.results.Location = new System.Drawing.Point(6, 19);
			this.results.Multiline = true;
			this.results.Name = "results";
			this.results.ReadOnly = true;
			this.results.ScrollBars = ScrollBars.Vertical;
			this.results.Size = new System.Drawing.Size(470, 58);
			this.results.TabIndex = 5;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.textboxServer, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblDTQueue, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.textboxDTQueue, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblImageFolder, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.textboxRFLicenseServer, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.textboxImageFolderPath, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.buttonTest, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this.label3, 0, 4);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.Padding = new Padding(5);
			this.tableLayoutPanel1.RowCount = 7;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 1.02302F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 19.59079F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 19.59079F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 19.59079F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 19.59079F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 19.59079F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 1.02302F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(484, 158);
			this.tableLayoutPanel1.TabIndex = 4;
			// 
			// lblDTQueue
			// 
			this.lblDTQueue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.lblDTQueue.AutoSize = true;
			this.lblDTQueue.Location = new System.Drawing.Point(8, 37);
			this.lblDTQueue.Margin = new System.Windows.Forms.Padding(3);
			this.lblDTQueue.Name = "lblDTQueue";
			this.lblDTQueue.Size = new System.Drawing.Size(172, 13);
			this.lblDTQueue.TabIndex = 3;
			this.lblDTQueue.Text = "DocTransport Queue Server Name";
			this.lblDTQueue.TextAlign = ContentAlignment.BottomLeft;
			this.lblDTQueue.Visible = false;
			// 
			// textboxDTQueue
			// 
			this.textboxDTQueue.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.textboxDTQueue.Location = new System.Drawing.Point(186, 37);
			this.textboxDTQueue.Name = "textboxDTQueue";
			this.textboxDTQueue.Size = new System.Drawing.Size(290, 20);
			this.textboxDTQueue.TabIndex = 1;
			this.textboxDTQueue.Visible = false;
			// 
			// lblImageFolder
			// 
			this.lblImageFolder.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.lblImageFolder.AutoSize = true;
			this.lblImageFolder.Location = new System.Drawing.Point(8, 65);
			this.lblImageFolder.Margin = new System.Windows.Forms.Padding(3);
			this.lblImageFolder.Name = "lblImageFolder";
			this.lblImageFolder.Size = new System.Drawing.Size(172, 13);
			this.lblImageFolder.TabIndex = 5;
			this.lblImageFolder.Text = "Image Folder Path";
			this.lblImageFolder.TextAlign = ContentAlignment.BottomLeft;
			this.lblImageFolder.Visible = false;
			// 
			// textboxRFLicenseServer
			// 
			this.textboxRFLicenseServer.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.textboxRFLicenseServer.Location = new System.Drawing.Point(186, 93);
			this.textboxRFLicenseServer.Name = "textboxRFLicenseServer";
			this.textboxRFLicenseServer.Size = new System.Drawing.Size(290, 20);
			this.textboxRFLicenseServer.TabIndex = 3;
			this.textboxRFLicenseServer.Visible = false;
			// 
			// textboxImageFolderPath
			// 
			this.textboxImageFolderPath.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.textboxImageFolderPath.Location = new System.Drawing.Point(186, 65);
			this.textboxImageFolderPath.Name = "textboxImageFolderPath";
			this.textboxImageFolderPath.Size = new System.Drawing.Size(290, 20);
			this.textboxImageFolderPath.TabIndex = 2;
			this.textboxImageFolderPath.Visible = false;
			this.textboxImageFolderPath.TextChanged += new System.EventHandler(this.textboxImageFolderPath_TextChanged);
			// 
			// label3
			// 
			this.label3.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(8, 93);
			this.label3.Margin = new System.Windows.Forms.Padding(3);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(172, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "WelleTec Licensing Server Name";
			this.label3.TextAlign = ContentAlignment.BottomLeft;
			this.label3.Visible = false;
			// 
			// WelleTecServerPage
			// 
			this.Controls.Add(this.groupResults);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "WelleTecServerPage";
			this.Size = new System.Drawing.Size(487, 279);
			this.Title = "Enter the name of the WelleTec Server";
			this.groupResults.ResumeLayout(false);
			this.groupResults.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}

}
