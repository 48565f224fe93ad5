/*
 * Confirmation page that keeps Next disabled until the user ticks the box saying remote services
 * are shut down. Accepted reads and writes that checkbox, so a caller can pre-tick it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using WelleTec.Tools;
using WelleTec.Tools.UI.Wizard;
using WelleTec.Tools.Localization;

namespace CommonInstall.Pages
{
    public class ShutdownRemotePage : WizardPage
    {
        private Label label2;
        private PictureBox pictureWarning;
        private Label label3;
        private CheckBox checkBox1;
        private IContainer components;

        public ShutdownRemotePage()
        {
            InitializeComponent();

            // The CheckedChanged handler is the only code that enables Next again.
            this.EnableNext = false;
        }

        public ShutdownRemotePage(bool accepted) : this()
        {
            // Passing true fires CheckedChanged and enables Next. Passing false leaves the box
            // unchanged, so no event fires and Next stays disabled.
            Accepted = accepted;
        }

        public bool Accepted
        {
            get
            { 
                return checkBox1.Checked;
            }
            set
            {
                checkBox1.Checked = value;
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.EnableNext = checkBox1.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ShutdownRemotePage));
            this.label2 = new Label();
            this.pictureWarning = new PictureBox();
            this.label3 = new Label();
            this.checkBox1 = new CheckBox();
            ((ISupportInitialize)(this.pictureWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Location = new Point(6, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(478, 56);
            this.label2.TabIndex = 1;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // pictureWarning
            // 
            this.pictureWarning.Image = ((Image)(resources.GetObject("pictureWarning.Image")));
            this.pictureWarning.Location = new Point(9, 78);
            this.pictureWarning.Name = "pictureWarning";
            this.pictureWarning.Size = new Size(32, 33);
            this.pictureWarning.TabIndex = 9;
            this.pictureWarning.TabStop = false;
            // 
            // label3
            // 
            this.label3.Location = new Point(47, 78);
            this.label3.Name = "label3";
            this.label3.Size = new Size(303, 33);
            this.label3.TabIndex = 2;
            this.label3.Text = "Data loss can occur if remote services are not shutdown!";
            // 
            // checkBox1
            // 
            this.checkBox1.CheckAlign = ContentAlignment.TopLeft;
            this.checkBox1.ImageAlign = ContentAlignment.TopLeft;
            this.checkBox1.Location = new Point(9, 159);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(435, 21);
            this.checkBox1.TabIndex = 4;
            this.checkBox1.Text = "I have shutdown all remote WelleTec services.";
            this.checkBox1.TextAlign = ContentAlignment.TopLeft;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            // 
            // ShutdownRemotePage
            // 
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.pictureWarning);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Name = "ShutdownRemotePage";
            this.Size = new Size(500, 262);
            this.Title = "Remote WelleTec services must be shut down";
            ((ISupportInitialize)(this.pictureWarning)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
