using System.Drawing;
using System.Web;
using System.ComponentModel;
using System.Windows.Forms;

using WelleTec.Tools.Text;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.UI;
using WelleTec.Tools.ControlPanel;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Service status window.
	/// </summary>
	public class ServiceStatus : WelleTec.Tools.UI.AppForm
	{
		#region Members

		/// <summary>
		/// Null until SetManager is called.
		/// </summary>
		protected Manager manager;
		private System.ComponentModel.Container components = null;
        protected internal System.Windows.Forms.Panel panel1;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new <see cref="ServiceStatus"/> instance.
		/// </summary>
		public ServiceStatus()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}	

		#endregion

		/// <summary>
		/// Sets the <see cref="Manager"/> object for this status window.
		/// </summary>
		/// <param name="manager"><see cref="Manager"/> to set this window's manager to.</param>
        public void SetManager(Manager manager)
        {
            this.manager = manager;
            // Replaces the designer placeholder title and icon; a null manager throws here.
            this.Text = manager.StatusTitle;
            this.Icon = manager.ServiceIcon;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			// The designer code never assigns components, so the null check keeps disposal from
			// dereferencing it.
			if(disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(514, 440);
            this.panel1.TabIndex = 1;
            // 
            // ServiceStatus
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(514, 440);
            this.Controls.Add(this.panel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServiceStatus";
            this.Text = "Service Name Goes Here";
            this.ResumeLayout(false);

		}

		#endregion
	}
}
