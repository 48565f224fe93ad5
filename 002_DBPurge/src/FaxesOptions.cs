/*
 * Offers start-date, end-date and user-list filters for a fax purge, and turns the current state
 * of the controls into a DBPurger.PurgeConfigFaxes each time that property is read. Each check box
 * enables its own inputs through the shared CheckedChanged handler. The user list is filled from
 * an add-users dialog that is handed the CurCI connection from the base Options class, and shrinks
 * by removing selected entries.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DBPurge
{
	/// <summary>
	/// Summary description for FaxesOptions.
	/// </summary>
	public class FaxesOptions : Options
	{
		#region Public Properties
		/// <summary>
		/// Builds a new object on every read, so the caller gets a snapshot that later edits to the
		/// controls do not change. Each filter's flag comes from its check box, and each date is
		/// null when its box is unchecked.
		/// </summary>
		public DBPurger.PurgeConfigFaxes PurgeConfigFaxes
		{
			get
			{
				DBPurger.PurgeConfigFaxes pcf = new DBPurger.PurgeConfigFaxes();

				// Start Date
				pcf.UseStartDate = (this.cbStartDate.Checked);
				// Taking .Date drops the time part, so a picker value of 14:30 becomes midnight of
				// the same day.
				if (pcf.UseStartDate)
					pcf.StartDate = this.udtStartDate.Value.Date;
				else
					pcf.StartDate = null;

				// End Date
				pcf.UseEndDate = (this.cbEndDate.Checked);
				if (pcf.UseEndDate)
					pcf.EndDate = this.udtEndDate.Value.Date;
				else
					pcf.EndDate = null;

				// Users
				pcf.PurgeForUsers = (this.cbUsers.Checked);
				// When the box is unchecked, Users is not assigned here and keeps whatever the new
				// object starts with.
				if (pcf.PurgeForUsers)
				{
					pcf.Users = new string[this.lbUserNames.Items.Count];
					// The copy follows list order, which is alphabetical because the list box is
					// sorted. Every item is a string added by buttonAdd_Click.
					this.lbUserNames.Items.CopyTo(pcf.Users, 0);
				}

				return pcf;
			}
		}
		#endregion

		#region Constructors
		public FaxesOptions(string strTitle) : base(strTitle)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#endregion

		#region Cleanup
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

		#endregion

		#region Controls

		private System.Windows.Forms.DateTimePicker udtStartDate;
		private System.Windows.Forms.DateTimePicker udtEndDate;
		private System.Windows.Forms.ListBox lbUserNames;
		private System.Windows.Forms.CheckBox cbStartDate;
		private System.Windows.Forms.CheckBox cbEndDate;
		private System.Windows.Forms.CheckBox cbUsers;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonRemove;
		#endregion

		#region Windows Designer

		private System.ComponentModel.Container components = null;
		#endregion

		#region Control Events
		#region InitializeComponent());
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.udtStartDate = new System.Windows.Forms.DateTimePicker();
			this.udtEndDate = new System.Windows.Forms.DateTimePicker();
			this.lbUserNames = new System.Windows.Forms.ListBox();
			this.cbStartDate = new System.Windows.Forms.CheckBox();
			this.cbEndDate = new System.Windows.Forms.CheckBox();
			this.cbUsers = new System.Windows.Forms.CheckBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// udtStartDate
			// 
			this.udtStartDate.Enabled = false;
			this.udtStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.udtStartDate.Location = new System.Drawing.Point(96, 8);
			this.udtStartDate.Name = "udtStartDate";
			this.udtStartDate.Size = new System.Drawing.Size(160, 20);
			this.udtStartDate.TabIndex = 0;
			this.udtStartDate.Tag = "StartDate";
			// 
			// udtEndDate
			// 
			this.udtEndDate.Enabled = false;
			this.udtEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.udtEndDate.Location = new System.Drawing.Point(96, 40);
			this.udtEndDate.Name = "udtEndDate";
			this.udtEndDate.Size = new System.Drawing.Size(160, 20);
			this.udtEndDate.TabIndex = 2;
			this.udtEndDate.Tag = "EndDate";
			// 
			// lbUserNames
			// 
			this.lbUserNames.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbUserNames.Enabled = false;
			this.lbUserNames.Location = new System.Drawing.Point(96, 72);
			this.lbUserNames.Name = "lbUserNames";
			this.lbUserNames.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lbUserNames.Size = new System.Drawing.Size(160, 236);
			this.lbUserNames.Sorted = true;
			this.lbUserNames.TabIndex = 5;
			// 
			// cbStartDate
			// 
			this.cbStartDate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbStartDate.Location = new System.Drawing.Point(8, 8);
			this.cbStartDate.Name = "cbStartDate";
			this.cbStartDate.Size = new System.Drawing.Size(88, 24);
			this.cbStartDate.TabIndex = 6;
			this.cbStartDate.Text = "&Start Date:";
			this.cbStartDate.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// cbEndDate
			// 
			this.cbEndDate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbEndDate.Location = new System.Drawing.Point(8, 40);
			this.cbEndDate.Name = "cbEndDate";
			this.cbEndDate.Size = new System.Drawing.Size(88, 24);
			this.cbEndDate.TabIndex = 7;
			this.cbEndDate.Text = "&End Date:";
			this.cbEndDate.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// cbUsers
			// 
			this.cbUsers.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbUsers.Location = new System.Drawing.Point(8, 72);
			this.cbUsers.Name = "cbUsers";
			this.cbUsers.Size = new System.Drawing.Size(88, 24);
			this.cbUsers.TabIndex = 8;
			this.cbUsers.Text = "&Users:";
			this.cbUsers.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// buttonAdd
			// 
			this.buttonAdd.Enabled = false;
			this.buttonAdd.Location = new System.Drawing.Point(16, 104);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(75, 23);
			this.buttonAdd.TabIndex = 9;
			this.buttonAdd.Text = "&Add...";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.Enabled = false;
			this.buttonRemove.Location = new System.Drawing.Point(16, 136);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(75, 23);
			this.buttonRemove.TabIndex = 10;
			this.buttonRemove.Text = "&Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// FaxesOptions
			// 
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.cbUsers);
			this.Controls.Add(this.cbEndDate);
			this.Controls.Add(this.cbStartDate);
			this.Controls.Add(this.lbUserNames);
			this.Controls.Add(this.udtEndDate);
			this.Controls.Add(this.udtStartDate);
			this.Name = "FaxesOptions";
			this.Size = new System.Drawing.Size(264, 328);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// One handler serves all three check boxes, and each box enables only its own inputs. The
		/// designer starts those inputs disabled to match the unchecked boxes.
		/// </summary>
		private void CheckedChanged(object sender, System.EventArgs e)
		{
			if (sender == this.cbStartDate)
				this.udtStartDate.Enabled = ((CheckBox)sender).Checked;

			if (sender == this.cbEndDate)
				this.udtEndDate.Enabled = ((CheckBox)sender).Checked;

			if (sender == this.cbUsers)
			{
				this.lbUserNames.Enabled = ((CheckBox)sender).Checked;
				this.buttonAdd.Enabled = ((CheckBox)sender).Checked;
				this.buttonRemove.Enabled = ((CheckBox)sender).Checked;
			}
		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			// Show the Add Users form
			frmAddUsers f = new frmAddUsers();
			f.CurCI = this.CurCI;
			if (f.ShowDialog(this) == DialogResult.OK)
			{
				// Add any of the selected entries that aren't already present
				foreach (string strUser in f.Users)
				{
					// Contains blocks duplicates, so each name appears once and removing by value
					// deletes exactly that entry.
					if (!this.lbUserNames.Items.Contains(strUser))
						this.lbUserNames.Items.Add(strUser);
				}
			}
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			// The selected items are copied to an array first, because removing from Items changes
			// SelectedItems while it would still be enumerated.
			string [] astrSelectedUsers = new string[this.lbUserNames.SelectedItems.Count];
			this.lbUserNames.SelectedItems.CopyTo(astrSelectedUsers, 0);
			foreach (string strSelected in astrSelectedUsers)
				this.lbUserNames.Items.Remove(strSelected);
		}
		#endregion
	}
}
