/*
 * Base control panel page for service settings: it stores a Manager passed to SetManager and
 * offers overridable hooks that, by default, need no stop before saving and allow starting.
 */
using System.Windows.Forms;
using WelleTec.Tools.ControlPanel;

namespace WelleTec.Tools.Service
{
    public class ServiceControlPanelPage : ControlPanelPage
    {
        public Manager manager;
        private System.ComponentModel.IContainer components;

        public ServiceControlPanelPage()
        {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent here never assigns components, so it stays null unless a derived
            // page sets it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public virtual void SetManager(Manager manager)
        {
            this.manager = manager;
        }

        public virtual bool OnRequiresStopBeforeSave()
        {
            return false;
        }

        public virtual bool OnCanStart()
        {
            return true;
        }

        private void InitializeComponent()
        {
            this.Name = "ServiceControlPanelPage";
            this.Size = new System.Drawing.Size(632, 350);
        }
    }
}
