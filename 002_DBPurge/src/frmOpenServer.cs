/*
 * A modal dialog collects a server name, an NT-authentication choice, a user ID and a password,
 * exposing each through a property that reads or writes its control directly. Callers set
 * ServerNames before showing it and read the other properties afterwards. OK and Cancel set
 * DialogResult, and Enter and Escape map to them. Ticking NT authentication disables the user ID
 * and password inputs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DBPurge
{
	public class frmOpenServer : System.Windows.Forms.Form
	{
        private System.Windows.Forms.ComboBox comboServerName;
        private System.Windows.Forms.TextBox editUserID;
        private System.Windows.Forms.TextBox editPassword;
        private System.Windows.Forms.CheckBox cbUseNTAuth;
        private System.Windows.Forms.Label labelServerName;
        private System.Windows.Forms.Label labelUserID;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// The getter casts the combo's DataSource back to an array, so it returns the array last
        /// assigned here, or null if none was.
        /// </summary>
        public string[] ServerNames
        {
            get
            {
                return ((String[]) this.comboServerName.DataSource);
            }
            set
            {
                this.comboServerName.DataSource = value;
            }
        }
		
        /// <summary>
        /// Reads the combo's Text, so a name typed by hand and absent from ServerNames is returned
        /// as typed.
        /// </summary>
        public string ServerName
        {
            get
            {
                return (this.comboServerName.Text);
            }
            set
            {
                this.comboServerName.Text = value;
            }
        }

        /// <summary>
        /// Setting this fires CheckedChanged only when the value actually changes, which is what
        /// enables or disables the credential fields.
        /// </summary>
        public bool UseNTAuth
        {
            get
            {
                return (this.cbUseNTAuth.Checked);
            }
            set
            {
                this.cbUseNTAuth.Checked = value;
            }
        }

        /// <summary>
        /// The box starts as "ADMINISTRATOR" and upper-cases typed characters.
        /// </summary>
        public string UserID
        {
            get
            {
                return (this.editUserID.Text);
            }
            set
            {
                this.editUserID.Text = value;
            }
        }

        public string Password
        {
            get
            {
                return (this.editPassword.Text);
            }
            set
            {
                this.editPassword.Text = value;
            }
        }

        public frmOpenServer()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( this.components != null )
                    this.components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboServerName = new System.Windows.Forms.ComboBox();
            this.labelServerName = new System.Windows.Forms.Label();
            this.labelUserID = new System.Windows.Forms.Label();
            this.editUserID = new System.Windows.Forms.TextBox();
            this.editPassword = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.cbUseNTAuth = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboServerName
            // 
            this.comboServerName.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboServerName.DisplayMember = "";
            this.comboServerName.Location = new System.Drawing.Point(104, 8);
            this.comboServerName.Name = "comboServerName";
            this.comboServerName.Size = new System.Drawing.Size(176, 21);
            this.comboServerName.TabIndex = 1;
            this.comboServerName.ValueMember = "";
            // 
            // labelServerName
            // 
            this.labelServerName.Location = new System.Drawing.Point(8, 8);
            this.labelServerName.Name = "labelServerName";
            this.labelServerName.Size = new System.Drawing.Size(88, 23);
            this.labelServerName.TabIndex = 0;
            this.labelServerName.Text = "&Server Name:";
            // 
            // labelUserID
            // 
            this.labelUserID.Location = new System.Drawing.Point(8, 64);
            this.labelUserID.Name = "labelUserID";
            this.labelUserID.Size = new System.Drawing.Size(88, 16);
            this.labelUserID.TabIndex = 3;
            this.labelUserID.Text = "&User ID:";
            // 
            // editUserID
            // 
            this.editUserID.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.editUserID.Location = new System.Drawing.Point(104, 64);
            this.editUserID.Name = "editUserID";
            this.editUserID.Size = new System.Drawing.Size(176, 21);
            this.editUserID.TabIndex = 4;
            this.editUserID.Text = "ADMINISTRATOR";
            // 
            // editPassword
            // 
            this.editPassword.Location = new System.Drawing.Point(104, 96);
            this.editPassword.Name = "editPassword";
            this.editPassword.PasswordChar = '*';
            this.editPassword.Size = new System.Drawing.Size(176, 21);
            this.editPassword.TabIndex = 6;
            // 
            // labelPassword
            // 
            this.labelPassword.Location = new System.Drawing.Point(8, 96);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(88, 16);
            this.labelPassword.TabIndex = 5;
            this.labelPassword.Text = "&Password:";
            // 
            // cbUseNTAuth
            // 
            this.cbUseNTAuth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbUseNTAuth.Location = new System.Drawing.Point(104, 40);
            this.cbUseNTAuth.Name = "cbUseNTAuth";
            this.cbUseNTAuth.Size = new System.Drawing.Size(144, 24);
            this.cbUseNTAuth.TabIndex = 2;
            this.cbUseNTAuth.Text = "Use &NT Authentication";
            this.cbUseNTAuth.CheckedChanged += new System.EventHandler(this.cbUseNTAuth_CheckedChanged);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(120, 128);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(208, 128);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            // 
            // frmOpenServer
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(288, 157);
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.cbUseNTAuth);
            this.Controls.Add(this.editPassword);
            this.Controls.Add(this.editUserID);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelUserID);
            this.Controls.Add(this.labelServerName);
            this.Controls.Add(this.comboServerName);
            this.Name = "frmOpenServer";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "OpenServer";
            this.ResumeLayout(false);

        }
		#endregion

        private void cbUseNTAuth_CheckedChanged(object sender, System.EventArgs e)
        {
            // Disabled fields keep their text, so UserID and Password still return it while NT
            // authentication is ticked.
            this.labelPassword.Enabled = !this.cbUseNTAuth.Checked;
            this.labelUserID.Enabled = !this.cbUseNTAuth.Checked;
            this.editPassword.Enabled = !this.cbUseNTAuth.Checked;
            this.editUserID.Enabled = !this.cbUseNTAuth.Checked;
        }
    }
}
