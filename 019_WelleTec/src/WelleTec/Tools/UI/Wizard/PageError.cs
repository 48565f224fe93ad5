/*
 * A wizard page that shows an error message beside a warning image, with a checkbox whose state is
 * read and set through ViewLogChecked. The designer setup disables Next and hides Back. The
 * parameterised constructor replaces the message, title and Back visibility, and replaces the
 * subtitle only when one is given.
 */
using WelleTec.Tools.UI.Wizard;
#region Using directives

using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace WelleTec.Tools.UI.Wizard {
	public class PageError: WizardPage {
		private System.Windows.Forms.Label labelError;
		private System.Windows.Forms.PictureBox pictureWarning;
		private System.Windows.Forms.CheckBox checkboxLog;
		private System.ComponentModel.IContainer components;

		public PageError()
			: base() {
			this.InitializeComponent();
		}

		public PageError(string message, string title, string subtitle, bool showBackButton) : this() {
			this.labelError.Text = message;
			this.Title = title;
			// A null subtitle keeps the designer's default subtitle text.
			if(subtitle != null) {
				this.Subtitle = subtitle;
			}
			this.ShowBack = showBackButton;
		}

		public bool ViewLogChecked {
			get {
				return this.checkboxLog.Checked;
			}
			set {
				this.checkboxLog.Checked = value;
			}
		}

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageError));
			this.labelError = new System.Windows.Forms.Label();
			this.pictureWarning = new System.Windows.Forms.PictureBox();
			this.checkboxLog = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureWarning)).BeginInit();
			this.SuspendLayout();
			//
			// labelError
			//
			this.labelError.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelError.Location = new System.Drawing.Point(40, 0);
			this.labelError.Name = "labelError";
			this.labelError.Size = new System.Drawing.Size(431, 289);
			this.labelError.TabIndex = 0;
			this.labelError.Text = "Error message goes here at runtime.";
			//
			// pictureWarning
			//
			this.pictureWarning.Image = ((System.Drawing.Image)(resources.GetObject("pictureWarning.Image")));
			this.pictureWarning.Location = new System.Drawing.Point(0, 0);
			this.pictureWarning.Name = "pictureWarning";
			this.pictureWarning.Size = new System.Drawing.Size(32, 32);
			this.pictureWarning.TabIndex = 8;
			this.pictureWarning.TabStop = false;
			//
			// checkboxLog
			//
			this.checkboxLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkboxLog.Location = new System.Drawing.Point(43, 292);
			this.checkboxLog.Name = "checkboxLog";
			this.checkboxLog.Size = new System.Drawing.Size(428, 17);
			this.checkboxLog.TabIndex = 2;
			this.checkboxLog.Text = "&View log after wizard closes.";
			//
			// PageError
			//
			this.Controls.Add(this.checkboxLog);
			this.Controls.Add(this.pictureWarning);
			this.Controls.Add(this.labelError);
			this.EnableNext = false;
			this.Name = "PageError";
			this.ShowBack = false;
			this.Size = new System.Drawing.Size(474, 312);
			this.Subtitle = "A problem has occurred that requires the wizard to close.";
			this.Title = "Runtime Error Title Goes Here";
			((System.ComponentModel.ISupportInitialize)(this.pictureWarning)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
