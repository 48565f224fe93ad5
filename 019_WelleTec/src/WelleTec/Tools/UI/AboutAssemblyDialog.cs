/*
 * Shows an AboutAssembly control filling an OK-only dialog, and keeps the window caption in step
 * with that control's title through a localized format. The Assembly property passes straight
 * through to the embedded control. A logging button in the bottom panel raises LoggingClicked, and
 * on load it is hidden when nothing is subscribed.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI;

namespace WelleTec.Tools.UI
{
	public class AboutAssemblyDialog : DialogOk
	{
		private System.ComponentModel.IContainer components;

		public AboutAssemblyDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to this() so the controls exist before Assembly is forwarded to aboutAssembly.
		/// </summary>
		public AboutAssemblyDialog(Assembly assembly) : this()
		{
			Assembly = assembly;
		}

		public Assembly Assembly
		{
			get { return aboutAssembly.Assembly; }
			set { aboutAssembly.Assembly = value; }
		}

		public AboutAssembly Control
		{
			get { return aboutAssembly; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			RefreshTitle();
			// Handlers must be attached before the dialog loads; once hidden here, the button
			// stays hidden.
			LoggingButtonVisible = LoggingButtonVisible && (LoggingClicked != null);
		}

		private void aboutAssembly_TitleChanged(object sender, System.EventArgs e)
		{
			RefreshTitle();
		}

		private void RefreshTitle()
		{
			// With the format "About {0}", a title of Tools gives the caption "About Tools".
			Text = string.Format(loc.Get("TitleFormat", "About {0}"), aboutAssembly.Title);
		}

		public bool LoggingButtonVisible
		{
			get { return buttonLogging.Visible; }
			set { buttonLogging.Visible = value; }
		}

		protected virtual void OnLoggingClicked(EventArgs args)
		{
			if (LoggingClicked != null)
				LoggingClicked(this, args);
		}

		public event EventHandler LoggingClicked;

		private void buttonLogging_Click(object sender, EventArgs e)
		{
			OnLoggingClicked(EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutAssemblyDialog));
			this.aboutAssembly = new AboutAssembly();
			this.buttonLogging = new System.Windows.Forms.Button();
			this.acceptancePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Location = new System.Drawing.Point(391, 9);
			this.tooltipForm.SetToolTip(this.buttonOk, "Closes the dialog box and saves any changes you have made.");
			// 
			// acceptancePanel
			// 
			this.acceptancePanel.Controls.Add(this.buttonLogging);
			this.acceptancePanel.Location = new System.Drawing.Point(0, 330);
			this.acceptancePanel.Size = new System.Drawing.Size(478, 41);
			this.acceptancePanel.Controls.SetChildIndex(this.buttonOk, 0);
			this.acceptancePanel.Controls.SetChildIndex(this.buttonLogging, 0);
			// 
			// aboutAssembly
			// 
			this.aboutAssembly.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.aboutAssembly.BackColor = System.Drawing.SystemColors.Window;
			this.aboutAssembly.Dock = System.Windows.Forms.DockStyle.Fill;
			this.aboutAssembly.Image = ((System.Drawing.Image)(resources.GetObject("aboutAssembly.Image")));
			this.aboutAssembly.Location = new System.Drawing.Point(0, 0);
			this.aboutAssembly.Margin = new System.Windows.Forms.Padding(0);
			this.aboutAssembly.Name = "aboutAssembly";
			this.aboutAssembly.Padding = new System.Windows.Forms.Padding(8);
			this.aboutAssembly.Size = new System.Drawing.Size(478, 330);
			this.aboutAssembly.TabIndex = 5;
			this.aboutAssembly.TitleChanged += new System.EventHandler(this.aboutAssembly_TitleChanged);
			// 
			// buttonLogging
			// 
			this.buttonLogging.Location = new System.Drawing.Point(12, 9);
			this.buttonLogging.Name = "buttonLogging";
			this.buttonLogging.Size = new System.Drawing.Size(75, 23);
			this.buttonLogging.TabIndex = 4;
			this.buttonLogging.Text = "Logging...";
			this.buttonLogging.UseVisualStyleBackColor = true;
			this.buttonLogging.Click += new System.EventHandler(this.buttonLogging_Click);
			// 
			// AboutAssemblyDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(478, 371);
			this.Controls.Add(this.aboutAssembly);
			this.HelpButton = false;
			this.Name = "AboutAssemblyDialog";
			this.Text = "AboutAssemblyDialog";
			this.Controls.SetChildIndex(this.acceptancePanel, 0);
			this.Controls.SetChildIndex(this.aboutAssembly, 0);
			this.acceptancePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private AboutAssembly aboutAssembly;
		private readonly Localizer loc=new Localizer();
		private System.Windows.Forms.Button buttonLogging;
	}
}
