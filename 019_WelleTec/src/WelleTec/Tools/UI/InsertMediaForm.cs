/*
 * Prompts the user to insert a named disc into a given drive, and ends the dialog once the right
 * disc arrives. The prompt is the designer label text used as a format string, with the disc label
 * as {0} and the drive as {1}. `OnMediaArrived` reacts only to media on the expected drive. If a
 * volume label was given, it reads the drive's actual label through `DriveInfo`; on a mismatch it
 * shows an error and keeps waiting. Otherwise it sets `DialogResult` to OK, and Cancel sets
 * `DialogResult` to Cancel.
 */
namespace WelleTec.Tools.UI
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.IO;
    using System.Globalization;
using WelleTec.Tools.Localization;

    /// <summary>
    /// Asks the user to insert a disc and closes once the expected disc arrives.
    /// </summary>
    public class InsertMediaForm : WelleTec.Tools.UI.Dialog
    {
        static readonly Localizer loc = new Localizer();

        private char drive;
        private string discLabel;
        private string volumeLabel;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Button buttonCancel;
        private Label labelInsert;
        private readonly string insertFormat;

        /// <summary>
        /// Default constructor
        /// </summary>
        public InsertMediaForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The format is captured once, before any substitution, so later calls to
            // `UpdateLabel` still find the {0} and {1} placeholders.
            this.insertFormat = this.labelInsert.Text;
        }

        /// <summary>
        /// Constructor that sets key properties
        /// </summary>
        public InsertMediaForm(char drive, string discLabel, string volumeLabel)
            : this()
        {
            // Fields are set directly without refreshing the label; `OnLoad` applies them.
            this.drive = drive;
            this.discLabel = discLabel;
            this.volumeLabel = volumeLabel;
        }

        public char Drive
        {
            get
            {
                return drive;
            }
            set
            {
                drive = value;

                this.UpdateLabel();
            }
        }

        public string DiscLabel
        {
            get
            {
                return discLabel;
            }
            set
            {
                discLabel = value;

                UpdateLabel();
            }
        }

        public string VolumeLabel
        {
            get { return volumeLabel; }
            // The volume label is not part of the prompt, so no refresh is needed; it is read only
            // when media arrives.
            set
            {
                volumeLabel = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            UpdateLabel();
        }

        private void UpdateLabel()
        {
            // For example, "Setup 1" and 'D' give "Please insert the disc labeled 'Setup 1' into
            // drive D.".
            this.labelInsert.Text = String.Format(this.insertFormat, this.discLabel, this.drive);
        }

        protected override void OnMediaArrived(MediaChangeEventArgs e)
        {
            base.OnMediaArrived(e);

            if (e.Drive == drive)
            {
                bool correct = true;

                // A null or empty volume label accepts any disc that arrives on the drive.
                if (!String.IsNullOrEmpty(this.volumeLabel))
                {
                    DriveInfo d = new DriveInfo(drive.ToString());

                    // The comparison ignores case and uses the invariant culture, so "SETUP1"
                    // matches "setup1".
                    correct = String.Compare(d.VolumeLabel, this.volumeLabel, true, CultureInfo.InvariantCulture) == 0;

                    // `DialogResult` stays unset here, so the dialog stays open waiting for
                    // another disc.
                    if (!correct)
                    {
                        // The localized text takes {0} as the expected label and {1} as the label
                        // actually found.
                        string message = loc.Get("WrongDiscInsertedText", "The incorrect disc was inserted.\n\nThe expected disc's volume label is '{0}' but this disc's volume label is '{1}'.");
                        message = String.Format(message, this.volumeLabel, d.VolumeLabel);

                        string caption = loc.Get("WrongDiscInsertedTitle", "Incorrect Disc Inserted");

                        MessageBoxPlus.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                if (correct)
                {
                    // Setting `DialogResult` on a modal form closes it and returns OK from
                    // `ShowDialog`.
                    DialogResult = DialogResult.OK;
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelInsert = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(276, 63);
			this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelInsert
            // 
            this.labelInsert.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInsert.Location = new System.Drawing.Point(13, 13);
            this.labelInsert.Name = "labelInsert";
            this.labelInsert.Size = new System.Drawing.Size(338, 45);
            this.labelInsert.TabIndex = 1;
            this.labelInsert.Text = "Please insert the disc labeled \'{0}\' into drive {1}.";
            // 
            // InsertMediaForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(363, 98);
            this.Controls.Add(this.labelInsert);
            this.Controls.Add(this.buttonCancel);
            this.HelpButton = false;
            this.Name = "InsertMediaForm";
            this.Text = "Insert Disc";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
