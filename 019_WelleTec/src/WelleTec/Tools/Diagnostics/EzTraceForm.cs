/*
 * Trace settings dialog built on DialogOkCancel that hosts an EzTraceControl, forwards trace list
 * calls to it and adds a viewer line buffer size field. OnOK rejects a size below
 * MinimumViewerLines and keeps the dialog open. UpdateTracesWithUserSelections copies the edited
 * levels into the real EzTrace objects when called.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

namespace WelleTec.Tools.Diagnostics
{
    public class EzTraceForm : WelleTec.Tools.UI.DialogOkCancel
    {
        // Exported constants

        public const int MinimumViewerLines = 100;

        // Controls

        private System.Windows.Forms.Label label1;
        private EzTraceControl ezTraceControl1;
        private System.Windows.Forms.Label labelViewLines;
        private System.Windows.Forms.TextBox textboxViewerLines;

		private System.ComponentModel.Container components = null;

		// Constructors

        public EzTraceForm() : base()
        {
            InitializeComponent();
        }
        public EzTraceForm(ICollection collection) : this()
        {
            // Clears first so only the given collection appears; elements must be EzTrace or
            // EzTraceProxy.
            ClearTraces();
            AddTraces(collection);
        }

		#region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void ClearTraces()
        {
            ezTraceControl1.ClearTraces();
        }
        public void AddTrace(EzTraceProxy trace)
        {
            ezTraceControl1.AddTrace(trace);
        }
        public void AddTraces(ICollection collection)
        {
            ezTraceControl1.AddTraces(collection);
        }
        public ICollection Traces
        {
            get { return ezTraceControl1.Traces; }
        }

        public void UpdateTracesWithUserSelections()
        {
            // Traces builds fresh proxies from the displayed rows, so each one carries the level
            // the user chose; proxies with no Real are skipped.
            foreach (EzTraceProxy trace in Traces)
            {
                if (trace.Real != null)
                {
                    trace.Real.Level = trace.Level;
                }
            }
        }

        public bool ViewerLinesControlsVisible
        {
            get
            {
                return textboxViewerLines.Visible;
            }
            set
            {
                textboxViewerLines.Visible = value;
                labelViewLines.Visible = value;
            }
        }

        public int ViewerLineCapacity
        {
            get 
            {
                int nLines;
                // Text that does not parse or is below 100, such as "50" or "abc", yields -1,
                // which OnOK treats as invalid.
                if (!int.TryParse(textboxViewerLines.Text, out nLines) || nLines < EzTraceForm.MinimumViewerLines)
                {
                    nLines = -1; // Force error to be displayed
                }
                return nLines;
            }
            set 
            {
                // Values under MinimumViewerLines throw ArgumentException, so text set through
                // this setter always passes OnOK's check.
                if (value < EzTraceForm.MinimumViewerLines)
                    throw new System.ArgumentException(String.Format("ViewerLineCapacity must be greater than or equal to {0}.", EzTraceForm.MinimumViewerLines));
                textboxViewerLines.Text = value.ToString();
            }
        }

        protected override bool OnOK()
        {
            bool bClose = base.OnOK();
            // Validation runs only when the base allows closing and the field is visible, so a
            // hidden field is never checked.
            if (bClose && ViewerLinesControlsVisible)
            {
                int viewerLines = ViewerLineCapacity;
                if (viewerLines < EzTraceForm.MinimumViewerLines)
                {
                    WelleTec.Tools.UI.MessageBoxPlus.Show(this, String.Format("Number of lines must be {0} or greater.",
                        EzTraceForm.MinimumViewerLines), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    bClose = false;
                }
            }
            return bClose;
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.ezTraceControl1 = new WelleTec.Tools.Diagnostics.EzTraceControl();
            this.labelViewLines = new System.Windows.Forms.Label();
            this.textboxViewerLines = new System.Windows.Forms.TextBox();
            this.acceptancePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(297, 9);
            this.buttonCancel.TabIndex = 5;
            this.tooltipForm.SetToolTip(this.buttonCancel, "Closes the dialog box without saving any changes you have made.");
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(216, 9);
            this.buttonOk.TabIndex = 4;
            this.tooltipForm.SetToolTip(this.buttonOk, "Closes the dialog box and saves any changes you have made.");
            // 
            // acceptancePanel
            // 
            this.acceptancePanel.Location = new System.Drawing.Point(0, 211);
            this.acceptancePanel.Size = new System.Drawing.Size(384, 44);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(196, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Select one or more traces to change";
            // 
            // ezTraceControl1
            // 
            this.ezTraceControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ezTraceControl1.AutoResizeColumns = true;
            this.ezTraceControl1.DescriptionColumnText = "Description";
            this.ezTraceControl1.DescriptionColumnWidth = 177;
            this.ezTraceControl1.Location = new System.Drawing.Point(12, 28);
            this.ezTraceControl1.Name = "ezTraceControl1";
            this.ezTraceControl1.NameColumnText = "Name";
            this.ezTraceControl1.NameColumnWidth = 78;
            this.ezTraceControl1.Size = new System.Drawing.Size(361, 157);
            this.ezTraceControl1.TabIndex = 1;
            this.tooltipForm.SetToolTip(this.ezTraceControl1, "List of available trace sources that can be selected to change their levels of ou" +
        "tput.");
            this.ezTraceControl1.ValueColumnText = "Value";
            this.ezTraceControl1.ValueColumnWidth = 75;
            // 
            // labelViewLines
            // 
            this.labelViewLines.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelViewLines.AutoSize = true;
            this.labelViewLines.Location = new System.Drawing.Point(12, 194);
            this.labelViewLines.Name = "labelViewLines";
            this.labelViewLines.Size = new System.Drawing.Size(112, 13);
            this.labelViewLines.TabIndex = 2;
            this.labelViewLines.Text = "Viewer line buffer size:";
            // 
            // textboxViewerLines
            // 
            this.textboxViewerLines.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textboxViewerLines.Location = new System.Drawing.Point(130, 191);
            this.textboxViewerLines.Name = "textboxViewerLines";
            this.textboxViewerLines.Size = new System.Drawing.Size(74, 20);
            this.textboxViewerLines.TabIndex = 3;
            // 
            // EzTraceForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(384, 255);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textboxViewerLines);
            this.Controls.Add(this.ezTraceControl1);
            this.Controls.Add(this.labelViewLines);
            this.Name = "EzTraceForm";
            this.Text = "Trace Settings";
            this.Controls.SetChildIndex(this.acceptancePanel, 0);
            this.Controls.SetChildIndex(this.labelViewLines, 0);
            this.Controls.SetChildIndex(this.ezTraceControl1, 0);
            this.Controls.SetChildIndex(this.textboxViewerLines, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.acceptancePanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
