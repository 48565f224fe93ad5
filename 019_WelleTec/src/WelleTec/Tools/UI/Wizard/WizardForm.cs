/*
 * Hosts a WizardControl in a fixed dialog window, copies its title into the form caption, and
 * adopts its accept and cancel buttons on load. When the wizard ends, the form closes with Cancel
 * if the wizard was cancelled and OK otherwise. Closing the window before the wizard has ended
 * asks the wizard to cancel, and the form stays open if that is refused.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelleTec.Tools.UI.Wizard;

namespace WelleTec.Tools.UI.Wizard
{
	public class WizardForm : BaseForm
	{
		private System.ComponentModel.IContainer components;

		private WizardControl wizard;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.wizard = new WelleTec.Tools.UI.Wizard.WizardControl();
			this.SuspendLayout();
			//
			// wizard
			//
			this.wizard.AutoSize = true;
			this.wizard.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.wizard.BackColor = System.Drawing.SystemColors.Control;
			this.wizard.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wizard.Location = new System.Drawing.Point(0, 0);
			this.wizard.MinimumSize = new System.Drawing.Size(500, 88);
			this.wizard.Name = "wizard";
			this.wizard.Size = new System.Drawing.Size(510, 379);
			this.wizard.TabIndex = 0;
			this.wizard.Title = null;
			this.wizard.TitleChanged += new System.EventHandler(this.wizard_TitleChanged);
			this.wizard.Ended += new System.EventHandler(this.wizard_Ended);
			//
			// WizardForm
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoSize = true;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte) (212)), ((System.Byte) (208)), ((System.Byte) (200)));
			this.ClientSize = new System.Drawing.Size(510, 379);
			this.ControlBox = false;
			this.Controls.Add(this.wizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "WizardForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Wizard";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public WizardForm() {
			this.InitializeComponent();
		}

		public WizardForm(WizardSequence startingSequence) : this() {
			this.wizard.StartingSequence = startingSequence;
		}

		protected override void OnLoad(EventArgs e) {
			if(!this.DesignMode) {
				this.AcceptButton = this.wizard.GetAcceptButton();
				this.CancelButton = this.wizard.GetCancelButton();
			}

			base.OnLoad (e);
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			base.OnFormClosing (e);
			// Consulted only when no earlier handler has cancelled the close; a false return from
			// wizard.Cancel keeps the form open.
			if(!e.Cancel && !this.wizard.IsEnded) {
				e.Cancel = !this.wizard.Cancel(false);
			}
		}

		public WizardControl WizardControl {
			get {
				return this.wizard;
			}
		}

		public IntPtr GetHandle() {
			return this.Handle;
		}

		private void wizard_Ended(object sender, EventArgs e) {
			this.DialogResult = this.wizard.WasCancelled ? System.Windows.Forms.DialogResult.Cancel : System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		private void wizard_TitleChanged(object sender, EventArgs e) {
			this.Text = this.wizard.Title;
		}
	}
}
