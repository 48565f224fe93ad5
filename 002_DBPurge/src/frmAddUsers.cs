/*
 * Dialog that lets the user pick user IDs from a server, one page at a time. On Load and on every
 * page or filter change, UpdateUserList fetches one page through Server.LoadUsers using CurCI, the
 * current filter and the page number. UpdatePageCount then resizes the page spin box from the
 * total the server reports. The >> and << buttons move IDs between the server list and the picked
 * list, and the caller reads the picked IDs through Users once the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WelleTec.Api.Common;
using WelleTec.Api.Client;

namespace DBPurge
{
	/// <summary>
	/// Summary description for frmAddUsers.
	/// </summary>
	public class frmAddUsers : System.Windows.Forms.Form
	{
		/// <summary>
		/// Must be set before the dialog is shown, because Load queries the server with it straight
		/// away.
		/// </summary>
		private ConnectionInfo m_CurCI = null;
		/// <summary>
		/// ConnectionInfo
		/// </summary>
		public ConnectionInfo CurCI
		{
			get { return m_CurCI; }
			set { m_CurCI = value; }
		}
		private System.Windows.Forms.ListBox lbUsers;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.ListBox lbGrabbedUsers;
		/// <summary>
		/// User(s) returned by the dialog
		/// </summary>
		public string[] Users
		{
			// Builds a new array holding the picked user IDs in list order; it is empty when
			// nothing was picked.
			get
			{
				string[] strResult = new string[lbGrabbedUsers.Items.Count];
				lbGrabbedUsers.Items.CopyTo(strResult, 0);
				return strResult;
			}
		}
		/// <summary>
		/// Last applied filter, passed as the first LoadUsers argument; it changes only when Apply
		/// Filter finds text that differs from it.
		/// </summary>
		private string m_strFilter = string.Empty;
		private System.Windows.Forms.TextBox editFilter;
		private System.Windows.Forms.Label labelFilter;
		private System.Windows.Forms.Button buttonApplyFilter;

		/// <summary>
		/// Page size, used as the fetch count and to work out both the row offset and the page
		/// total.
		/// </summary>
		private int m_iUsersPerPage = 20;

		public int UsersPerPage
		{
			get {return m_iUsersPerPage;}
			set {m_iUsersPerPage = value;}
		}

		private System.Windows.Forms.NumericUpDown pageNum;
		private System.Windows.Forms.Label pageMax;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Standard dialog constructor
		/// </summary>
		public frmAddUsers()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			this.lbUsers = new System.Windows.Forms.ListBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.lbGrabbedUsers = new System.Windows.Forms.ListBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.editFilter = new System.Windows.Forms.TextBox();
			this.labelFilter = new System.Windows.Forms.Label();
			this.buttonApplyFilter = new System.Windows.Forms.Button();
			this.pageNum = new System.Windows.Forms.NumericUpDown();
			this.pageMax = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pageNum)).BeginInit();
			this.SuspendLayout();
			// 
			// lbUsers
			// 
			this.lbUsers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbUsers.Location = new System.Drawing.Point(8, 16);
			this.lbUsers.Name = "lbUsers";
			this.lbUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lbUsers.Size = new System.Drawing.Size(160, 353);
			this.lbUsers.TabIndex = 0;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(256, 384);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(344, 384);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// lbGrabbedUsers
			// 
			this.lbGrabbedUsers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbGrabbedUsers.Location = new System.Drawing.Point(256, 16);
			this.lbGrabbedUsers.Name = "lbGrabbedUsers";
			this.lbGrabbedUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lbGrabbedUsers.Size = new System.Drawing.Size(160, 353);
			this.lbGrabbedUsers.TabIndex = 4;
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(192, 32);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(40, 23);
			this.buttonAdd.TabIndex = 5;
			this.buttonAdd.Text = ">>";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.Location = new System.Drawing.Point(192, 64);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(40, 23);
			this.buttonRemove.TabIndex = 6;
			this.buttonRemove.Text = "<<";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// editFilter
			// 
			this.editFilter.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.editFilter.Location = new System.Drawing.Point(48, 408);
			this.editFilter.Name = "editFilter";
			this.editFilter.Size = new System.Drawing.Size(120, 20);
			this.editFilter.TabIndex = 13;
			// 
			// labelFilter
			// 
			this.labelFilter.Location = new System.Drawing.Point(8, 408);
			this.labelFilter.Name = "labelFilter";
			this.labelFilter.Size = new System.Drawing.Size(40, 16);
			this.labelFilter.TabIndex = 14;
			this.labelFilter.Text = "Filter:";
			// 
			// buttonApplyFilter
			// 
			this.buttonApplyFilter.Location = new System.Drawing.Point(176, 408);
			this.buttonApplyFilter.Name = "buttonApplyFilter";
			this.buttonApplyFilter.Size = new System.Drawing.Size(75, 23);
			this.buttonApplyFilter.TabIndex = 15;
			this.buttonApplyFilter.Text = "Apply Filter";
			this.buttonApplyFilter.Click += new System.EventHandler(this.buttonApplyFilter_Click);
			// 
			// pageNum
			// 
			this.pageNum.Location = new System.Drawing.Point(50, 382);
			this.pageNum.Minimum = new decimal(new int[] {
															 1,
															 0,
															 0,
															 0});
			this.pageNum.Name = "pageNum";
			this.pageNum.ReadOnly = true;
			this.pageNum.Size = new System.Drawing.Size(56, 20);
			this.pageNum.TabIndex = 17;
			this.pageNum.Value = new decimal(new int[] {
														   1,
														   0,
														   0,
														   0});
			this.pageNum.ValueChanged += new System.EventHandler(this.pageNum_ValueChanged);
			// 
			// pageMax
			// 
			this.pageMax.AutoSize = true;
			this.pageMax.Location = new System.Drawing.Point(112, 384);
			this.pageMax.Name = "pageMax";
			this.pageMax.Size = new System.Drawing.Size(25, 13);
			this.pageMax.TabIndex = 18;
			this.pageMax.Text = "of 1";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 384);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 13);
			this.label1.TabIndex = 19;
			this.label1.Text = "Page";
			// 
			// frmAddUsers
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(424, 437);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pageMax);
			this.Controls.Add(this.pageNum);
			this.Controls.Add(this.buttonApplyFilter);
			this.Controls.Add(this.labelFilter);
			this.Controls.Add(this.editFilter);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.lbGrabbedUsers);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.lbUsers);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "frmAddUsers";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Add Users";
			this.Load += new System.EventHandler(this.frmAddUsers_Load);
			((System.ComponentModel.ISupportInitialize)(this.pageNum)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmAddUsers_Load(object sender, System.EventArgs e)
		{
			UpdateUserList();
		}

		/// <summary>
		/// Rounds the division up and never goes below 1: with 45 users and 20 per page, 45/20 is
		/// 2, plus 1 for the remainder of 5, giving 3. With 0 to 20 users it stays 1, which matches
		/// the spin box minimum.
		/// </summary>
		private void UpdatePageCount(int iTotalCount)
		{
			// determine how many pages to divide up the users into
			int iMaxPageCount = 1;
			if (iTotalCount > UsersPerPage)
			{
				iMaxPageCount = iTotalCount/UsersPerPage;

				if ((iTotalCount % UsersPerPage) > 0)
					iMaxPageCount++;
			}
			
			pageNum.Maximum = iMaxPageCount;
			pageMax.Text = String.Format("of {0}", iMaxPageCount);
		}

		private void UpdateUserList()
		{
			// clear the list box
			lbUsers.Items.Clear();
			// load user items in chunks
			Server cRFApi  = new Server(CurCI); 
			// Fetches one page sorted by UserID: on page 3 with 20 per page the offset is (3-1)*20
			// = 40, and at most 20 rows come back.
			Users rUsers = cRFApi.LoadUsers(m_strFilter, string.Empty, string.Empty, 
				string.Empty, string.Empty, string.Empty, "UserID", 
				(GetPageNumber()-1)*UsersPerPage, UsersPerPage, 0);
			
			for( int i=0; i<rUsers.Table.Rows.Count; i++ )
				lbUsers.Items.Add(rUsers[i].UserID);

			// TotalCount covers every matching user, not just this page, so the page maximum
			// reflects the whole filtered set.
			UpdatePageCount(rUsers.TotalCount);
		}

		private void buttonApplyFilter_Click(object sender, System.EventArgs e)
		{
			// Unchanged filter text does nothing, so the list is not reloaded.
			if (m_strFilter != editFilter.Text)
			{
				// Setting the page to 1 fires ValueChanged, which reloads the list. When the page
				// is already 1 no event fires, so the list is reloaded directly, and either way
				// one reload happens.
				m_strFilter = editFilter.Text;
				// check is the page is really the first page
				if (pageNum.Value != 1)
				{
					// then make it so
					pageNum.Value = 1;
				}
				else
					// else just update the list
					UpdateUserList();
			}		
		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			// Duplicates are skipped, so each ID appears at most once in the picked list.
			foreach (string strUser in lbUsers.SelectedItems)
				if (!lbGrabbedUsers.Items.Contains(strUser))
					lbGrabbedUsers.Items.Add(strUser);
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			// The selection is copied first because removing items changes SelectedItems, which
			// would otherwise be enumerated during the removals.
			string[] strUsers = new string[lbGrabbedUsers.SelectedItems.Count];
			lbGrabbedUsers.SelectedItems.CopyTo(strUsers, 0);
			foreach (string strUser in strUsers)
				lbGrabbedUsers.Items.Remove(strUser);
		}

		private int GetPageNumber()
		{
			return (int)pageNum.Value;
		}

		/// <summary>
		/// Any page change, whether made by the user or by Apply Filter, reloads the list.
		/// </summary>
		private void pageNum_ValueChanged(object sender, System.EventArgs e)
		{
			UpdateUserList();
		}

	}
}
