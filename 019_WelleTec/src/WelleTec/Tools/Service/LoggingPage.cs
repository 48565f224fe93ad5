/*
 * Ties a trace-settings grid to the service's application config file. OnLoadSettings reads the
 * trace entries from that file and replaces the grid's contents. OnSaveSettings writes the grid's
 * entries back and then accepts them. The grid's change flag answers both the dirty check and the
 * stop-before-save check.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WelleTec.Tools.Diagnostics;

namespace WelleTec.Tools.Service
{
    // Control panel page that is used to customize the logging levels and 
    // categories of a service
    //
    public class LoggingPage : ServiceControlPanelPage
	{
        private WelleTec.Tools.Diagnostics.EzTraceControl ezTraceControl1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.ComponentModel.IContainer components = null;

        public LoggingPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Load settings from .config file
        //
        public override void OnLoadSettings()
        {
            // Load tracing settings and restore user interface state
            //
            EzTraceProxy[] traces = EzTrace.LoadFromConfig(manager.State.AppConfigFile);
            // Clearing first keeps a reload from appending to entries that are already listed.
            ezTraceControl1.ClearTraces();
            ezTraceControl1.AddTraces(traces);
        }

        // Save settings to .config file
        //
        public override void OnSaveSettings()
        {
            // Save to configuration file
            //
            EzTrace.SaveToConfig(ezTraceControl1.Traces, true, manager.State.AppConfigFile);
            
            // This runs only after SaveToConfig returns, so a save that throws leaves the
            // control's pending changes unaccepted.
            ezTraceControl1.AcceptChanges();
        }

        private bool CheckDirty()
        {
            return ezTraceControl1.TracesChanged;
        }
        public override bool OnIsDirty() { return CheckDirty(); }
        /// <summary>
        /// A page with pending trace changes asks for the service to be stopped before saving. An
        /// unchanged page asks for no stop.
        /// </summary>
        public override bool OnRequiresStopBeforeSave() { return CheckDirty(); }

		/////////////////////////////////////////////////////////////////////////////
		#region Component Designer generated code
		private void InitializeComponent()
		{
            this.ezTraceControl1 = new WelleTec.Tools.Diagnostics.EzTraceControl();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ezTraceControl1
            // 
            this.ezTraceControl1.AutoResizeColumns = true;
            this.ezTraceControl1.DescriptionColumnText = "Description";
            this.ezTraceControl1.DescriptionColumnWidth = 207;
            this.ezTraceControl1.Location = new System.Drawing.Point(40, 64);
            this.ezTraceControl1.Name = "ezTraceControl1";
            this.ezTraceControl1.NameColumnText = "Name";
            this.ezTraceControl1.NameColumnWidth = 84;
            this.ezTraceControl1.Size = new System.Drawing.Size(392, 168);
            this.ezTraceControl1.TabIndex = 23;
            this.ezTraceControl1.ValueColumnText = "Value";
            this.ezTraceControl1.ValueColumnWidth = 81;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 248);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(528, 16);
            this.label1.TabIndex = 22;
            this.label1.Text = "Logging output can be viewed using Windows Event Viewer.";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(584, 16);
            this.label2.TabIndex = 24;
            this.label2.Text = "Choose the types of messages that will be logged by this service. ";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(40, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(296, 16);
            this.label3.TabIndex = 25;
            this.label3.Text = "Select one or more message categories to change.";
            // 
            // LoggingPage
            // 
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ezTraceControl1);
            this.Controls.Add(this.label1);
            this.Name = "LoggingPage";
            this.PageName = "Logging";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
