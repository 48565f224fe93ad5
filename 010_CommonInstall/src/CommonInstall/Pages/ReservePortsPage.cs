/*
 * Wizard page that lists port ranges and lets the user choose whether setup reserves them. The
 * ranges and mode come in through the constructor or the Ranges and Mode properties. The ranges
 * live in a private list, while the mode lives only in the two radio buttons. Opening the page
 * writes the list into a read-only text box, replacing the designer's sample text. On Next, an
 * Automatic choice is checked against ReservedPorts.GetStatus(), and an Error status switches the
 * page to Manual and keeps the wizard on it.
 */
#region
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WelleTec.Install;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI;
using WelleTec.Tools.UI.Wizard;
using CommonInstall.Tasks;

#endregion

namespace CommonInstall.Pages
{
    /// <summary>
    /// Summary description for ReservePortsPage.
    /// </summary>
    public class ReservePortsPage : WizardPage
    {
        #region Ctor

        public ReservePortsPage()
        {
            // Required designer support 
            InitializeComponent();
        }

        /// <summary>
        /// Runs InitializeComponent first through this(), because the Mode setter writes to radio
        /// buttons that exist only afterwards.
        /// </summary>
        public ReservePortsPage(IEnumerable<PortRange> ranges, PortReservationMode mode) :
            this()
        {
            Ranges = ranges;
            Mode = mode;
        }

        #endregion

        #region API

        /// <summary>
        /// Gets or sets the port reservation mode.
        /// </summary>
        public PortReservationMode Mode
        {
            get
            {
                // The mode has no backing field and is read from the buttons, so any state other
                // than radioAutomatic being checked reads as Manual.
                return radioAutomatic.Checked ?
                    PortReservationMode.Automatic :
                    PortReservationMode.Manual;
            }
            set
            {
                // Any value other than Automatic checks radioManual. Both buttons share the page
                // as their container, so checking one clears the other.
                if (value == PortReservationMode.Automatic)
                    radioAutomatic.Checked = true;
                else
                    radioManual.Checked = true;
            }
        }

        /// <summary>
        /// Gets or sets the ranges of reserved ports on this page.
        /// </summary>
        public IEnumerable<PortRange> Ranges
        {
            get
            {
                // Each call returns a new list, so changing the result leaves the page's ranges
                // untouched; only the setter changes them.
                var safecopy = new List<PortRange>();
                safecopy.AddRange(ranges);
                return safecopy;
            }
            set
            {
                // Replaces the ranges rather than appending to them. A null value makes AddRange
                // throw after the list has already been emptied.
                ranges.Clear();
                ranges.AddRange(value);
            }
        }

        #endregion

        #region Protected

        protected override void OnPageBegin()
        {
            base.OnPageBegin();
            // This local string shadows the field, and the loop reads the field through
            // this.ranges. A newline goes only between entries, so two ranges give two lines with
            // no trailing newline, and an empty list leaves the box empty.
            var ranges = "";
            foreach (var range in this.ranges)
            {
                if (ranges.Length > 0)
                    ranges += Environment.NewLine;
                ranges += range;
            }
            textboxRanges.Text = ranges;
        }

        protected override void OnNext(WizardCancelableEventArgs e)
        {
            base.OnNext(e);
            if (!e.Cancel)
            {
                // Automatic reservation needs the current reservations; when their status is
                // Error the page switches to Manual and stays put so the administrator sees the
                // change before moving on.
                if (Mode == PortReservationMode.Automatic && ReservedPorts.GetStatus() == ReservedPortsStatus.Error)
                {
                    var title = loc.Get("ReservedPortsErrorTitle", 
                        "Unable To Determine Reserved Ports");
                    var message = loc.Get("ReservedPortsErrorMessage", 
                        "Setup was unable to determine which ports are currently reserved. " +
                        "This is typically due to invalid entries in the registry value used " +
                        "to reserve these ports.\n\n" +
                        "Due to this pre-existing condition, you will need to manually reserve the necessary ports. ");
                    MessageBoxPlus.Show(this, message, title,
                        MessageBoxButtons.OK, MessageBoxIcon.None);
                    Mode = PortReservationMode.Manual;
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region Components

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer

        /// <summary>
        /// Shared by all instances, and each Get call passes a key together with the English text
        /// written in the call.
        /// </summary>
        private static readonly Localizer loc = new Localizer();
        private readonly List<PortRange> ranges = new List<PortRange>();
        private TextBox textboxRanges;
        private Label label1;
        private RadioButton radioAutomatic;
        private RadioButton radioManual;
        private Label label4;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            textboxRanges = new System.Windows.Forms.TextBox();
            radioAutomatic = new System.Windows.Forms.RadioButton();
            radioManual = new System.Windows.Forms.RadioButton();
            label4 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(8, 9);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(243, 13);
            label1.TabIndex = 0;
            label1.Text = "WelleTec services use the following network ports:";
            // 
            // textboxRanges
            // 
            textboxRanges.Location = new System.Drawing.Point(28, 33);
            textboxRanges.Multiline = true;
            textboxRanges.Name = "textboxRanges";
            textboxRanges.ReadOnly = true;
            textboxRanges.Size = new System.Drawing.Size(104, 70);
            textboxRanges.TabIndex = 1;
            textboxRanges.Text = "10000-10001\r\n20000-20001\r\n30000-30001";
            // 
            // radioAutomatic
            // 
            radioAutomatic.AutoSize = true;
            radioAutomatic.Checked = true;
            radioAutomatic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            radioAutomatic.Location = new System.Drawing.Point(11, 159);
            radioAutomatic.Name = "radioAutomatic";
            radioAutomatic.Size = new System.Drawing.Size(104, 17);
            radioAutomatic.TabIndex = 3;
            radioAutomatic.TabStop = true;
            radioAutomatic.Text = "Reserve ports";
            radioAutomatic.UseVisualStyleBackColor = true;
            // 
            // radioManual
            // 
            radioManual.AutoSize = true;
            radioManual.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            radioManual.Location = new System.Drawing.Point(11, 182);
            radioManual.Name = "radioManual";
            radioManual.Size = new System.Drawing.Size(141, 17);
            radioManual.TabIndex = 4;
            radioManual.Text = "Do not reserve ports";
            radioManual.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(8, 113);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(480, 33);
            label4.TabIndex = 2;
            label4.Text = "Setup can reserve these ports to prevent conflicts with other applications. ";
            // 
            // ReservePortsPage
            // 
            Controls.Add(label4);
            Controls.Add(radioManual);
            Controls.Add(radioAutomatic);
            Controls.Add(textboxRanges);
            Controls.Add(label1);
            DefaultControl = radioManual;
            Name = "ReservePortsPage";
            Title = "Reserve TCP/IP Ports";
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion
    }
}
