using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WelleTec.Tools;
using WelleTec.Tools.ControlPanel;
using WelleTec.Tools.UI;
using WelleTec.Tools.Credentials;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Base class for pages shown in a service control panel.
	/// </summary>
	public class ServiceControlPanelPage : ControlPanelPage
	{	
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Null until the control panel calls SetManager from OnAddPage. Do not use it in the
		/// constructor.
		/// </summary>
		public Manager manager;
        
		public ServiceControlPanelPage()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public virtual void SetManager(Manager manager)
		{
			this.manager = manager;
		}

		public virtual bool OnRequiresStopBeforeSave()
		{
			// By default a page does not force the service to stop before saving.
			return false;
		}

		public virtual bool OnCanStart()
		{
			// By default a page allows a restart. Because the panel ANDs these results, returning
			// false is enough to prevent a start.
			return true;
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            // 
            // ServiceControlPanelPage
            // 
            this.Name = "ServiceControlPanelPage";
            this.Size = new System.Drawing.Size(632, 350);

		}
	}
}
