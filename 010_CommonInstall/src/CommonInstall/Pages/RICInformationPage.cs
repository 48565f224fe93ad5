/*
 * Wizard page holding the receiver TCP port and the choice to generate the port automatically.
 * Both start from the manager's settings. The port box is editable only while the receiver feature
 * is checked and auto-generate is off. Callers read the values back through TcpPort and
 * AutoGeneratePort.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonInstall.Features;
using WelleTec.Tools;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI.Wizard;
using WelleTec.Tools.Processes;

namespace CommonInstall.Pages
{
    public class RICInformationPage : WizardPage
    {
        static readonly Localizer loc = new Localizer();
        readonly CommonInstallManager _manager;

        private IContainer components;
        private Label lblHTTPPort;
        private TextBox tbTCPPort;
        private CheckBox cbAutoGeneratePort;

        /// <summary>
        /// Sets "8088" as the port; the manager constructor then replaces it with the stored
        /// setting.
        /// </summary>
        public RICInformationPage()
        {
            InitializeComponent();
            tbTCPPort.Text = "8088";
        }

        public RICInformationPage(CommonInstallManager manager) : this()
        {
            _manager = manager;
            tbTCPPort.Text = _manager.Settings.RicTcpPort;
            cbAutoGeneratePort.Checked = _manager.Settings.RicAutoGeneratePort;

            // Both controls start disabled and are enabled only when the receiver feature is
            // checked.
            cbAutoGeneratePort.Enabled = false;
            tbTCPPort.Enabled = false;

            if (_manager.Features.Find<P2P_TCPReceiverFeature>().Checked)
            {
                cbAutoGeneratePort.Enabled = true;
                tbTCPPort.Enabled = true;

                // A ticked auto-generate keeps the port box locked even when the feature is on.
                if (cbAutoGeneratePort.Checked)
                {
                    tbTCPPort.Enabled = false;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateUI();
        }

        public string TcpPort
        {
            // Returns the raw text; the port is not validated here.
            get { return tbTCPPort.Text; }
        }
        public bool AutoGeneratePort
        {
            get { return cbAutoGeneratePort.Checked; }
        }


        void UpdateUI() {
        }

        private void cbAutoGeneratePort_CheckedChanged(object sender, EventArgs e)
        {
            // Only the port box follows the checkbox. The handler is wired in InitializeComponent,
            // so it also runs when the constructor sets Checked to true.
            tbTCPPort.Enabled = !cbAutoGeneratePort.Checked;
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
            this.lblHTTPPort = new Label();
            this.tbTCPPort = new TextBox();
            this.cbAutoGeneratePort = new CheckBox();
            this.SuspendLayout();
            // 
            // lblHTTPPort
            // 
            this.lblHTTPPort.AutoSize = true;
            this.lblHTTPPort.Location = new Point(48, 31);
            this.lblHTTPPort.Name = "lblHTTPPort";
            this.lblHTTPPort.Size = new Size(120, 13);
            this.lblHTTPPort.TabIndex = 0;
            this.lblHTTPPort.Text = "RIC Receiver TCP Port:";
            // 
            // tbTCPPort
            // 
            this.tbTCPPort.Location = new Point(48, 48);
            this.tbTCPPort.Name = "tbTCPPort";
            this.tbTCPPort.Size = new Size(137, 20);
            this.tbTCPPort.TabIndex = 1;
            // 
            // cbAutoGeneratePort
            // 
            this.cbAutoGeneratePort.AutoSize = true;
            this.cbAutoGeneratePort.Location = new Point(226, 50);
            this.cbAutoGeneratePort.Name = "cbAutoGeneratePort";
            this.cbAutoGeneratePort.Size = new Size(112, 17);
            this.cbAutoGeneratePort.TabIndex = 4;
            this.cbAutoGeneratePort.Text = "Autogenerate Port";
            this.cbAutoGeneratePort.UseVisualStyleBackColor = true;
            this.cbAutoGeneratePort.CheckedChanged += new EventHandler(this.cbAutoGeneratePort_CheckedChanged);
            // 
            // RICInformationPage
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.cbAutoGeneratePort);
            this.Controls.Add(this.tbTCPPort);
            this.Controls.Add(this.lblHTTPPort);
            this.Name = "RICInformationPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
