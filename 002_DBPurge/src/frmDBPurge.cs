/*
 * Main window of the purge tool: it connects to a server, shows one settings page for each purge
 * kind, and runs a preview or a real purge. On Load, Connect keeps asking for server details until
 * a test connection works, and the window closes if the user gives up. The Options fields are then
 * found by type, handed the shared CurCI, and listed as checkable tree nodes; selecting a node
 * shows its page. Preview and Purge both build a PurgeConfig from the checked nodes and run
 * DBPurger with its output sent to the Log tab. In preview mode they also add a grid tab for each
 * non-empty result table.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using WelleTec.Api.Common;
using WelleTec.Api.Client;
using WelleTec.Tools.Types;
using WelleTec.Tools.Registry;

using DBPurger;

namespace DBPurge
{
	/// <summary>
	/// Main window for the DBPurge tool.
	/// </summary>
	public class frmDBPurge : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Button buttonPurge;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.TabPage utpcLog;
		/// <summary>
		/// Starts empty with the current UI culture; Connect fills in its fields in place once a
		/// test connection succeeds.
		/// </summary>
		private ConnectionInfo m_CurCI = new ConnectionInfo(System.Globalization.CultureInfo.CurrentUICulture);
		/// <summary>
		/// ConnectionInfo
		/// </summary>
		public ConnectionInfo CurCI
		{
			get {return m_CurCI;}
			set {m_CurCI = value;}
		}

		private System.Windows.Forms.Panel panelTopRight;
		private System.Windows.Forms.GroupBox gbPurgeItems;
		private System.Windows.Forms.TextBox editOutput;
		private System.Windows.Forms.TreeView utPurge;
		/// <summary>
		/// Option pages picked up by type in Load; their Titles become the tree node keys that
		/// buttonPurge_Click looks up.
		/// </summary>
		public FaxesOptions optionsFaxes = new FaxesOptions("Faxes");
		public FaxesOptions optionsDeletedFaxes = new FaxesOptions("Deleted Faxes");
		public BillingCodesOptions optionsBillingCodes = new BillingCodesOptions();
		public WorkRequestsOptions optionsWorkRequests = new WorkRequestsOptions();
		public OrphansOptions optionsOrphans = new OrphansOptions();

		private System.Windows.Forms.Button buttonPreview;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemOpenServer;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.TabControl utcPreview;
		/// <summary>
		/// Option pages in the order Load found them, used to switch which page is visible.
		/// </summary>
		private ArrayList m_alOptions = new ArrayList();

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Default constructor for the form.
		/// </summary>
		public frmDBPurge()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDBPurge));
			this.utpcLog = new System.Windows.Forms.TabPage();
			this.editOutput = new System.Windows.Forms.TextBox();
			this.panelTop = new System.Windows.Forms.Panel();
			this.utPurge = new System.Windows.Forms.TreeView();
			this.panelTopRight = new System.Windows.Forms.Panel();
			this.buttonPreview = new System.Windows.Forms.Button();
			this.gbPurgeItems = new System.Windows.Forms.GroupBox();
			this.buttonPurge = new System.Windows.Forms.Button();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.utcPreview = new System.Windows.Forms.TabControl();
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemOpenServer = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.utpcLog.SuspendLayout();
			this.panelTop.SuspendLayout();
			this.panelTopRight.SuspendLayout();
			this.panelBottom.SuspendLayout();
			this.utcPreview.SuspendLayout();
			this.SuspendLayout();
			// 
			// utpcLog
			// 
			this.utpcLog.Controls.Add(this.editOutput);
			this.utpcLog.Location = new System.Drawing.Point(4, 22);
			this.utpcLog.Name = "utpcLog";
			this.utpcLog.Size = new System.Drawing.Size(680, 166);
			this.utpcLog.TabIndex = 0;
			this.utpcLog.Text = "Log";
			// 
			// editOutput
			// 
			this.editOutput.Location = new System.Drawing.Point(0, 0);
			this.editOutput.Multiline = true;
			this.editOutput.Name = "editOutput";
			this.editOutput.ReadOnly = true;
			this.editOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.editOutput.Size = new System.Drawing.Size(684, 166);
			this.editOutput.TabIndex = 1;
			// 
			// panelTop
			// 
			this.panelTop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelTop.Controls.Add(this.utPurge);
			this.panelTop.Controls.Add(this.panelTopRight);
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Location = new System.Drawing.Point(0, 0);
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(688, 400);
			this.panelTop.TabIndex = 2;
			// 
			// utPurge
			// 
			this.utPurge.CheckBoxes = true;
			this.utPurge.Dock = System.Windows.Forms.DockStyle.Fill;
			this.utPurge.HideSelection = false;
			this.utPurge.Location = new System.Drawing.Point(0, 0);
			this.utPurge.Name = "utPurge";
			this.utPurge.ShowRootLines = false;
			this.utPurge.Size = new System.Drawing.Size(390, 398);
			this.utPurge.TabIndex = 4;
			this.utPurge.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.utPurge_AfterSelect);
			// 
			// panelTopRight
			// 
			this.panelTopRight.Controls.Add(this.buttonPreview);
			this.panelTopRight.Controls.Add(this.gbPurgeItems);
			this.panelTopRight.Controls.Add(this.buttonPurge);
			this.panelTopRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelTopRight.Location = new System.Drawing.Point(390, 0);
			this.panelTopRight.Name = "panelTopRight";
			this.panelTopRight.Size = new System.Drawing.Size(296, 398);
			this.panelTopRight.TabIndex = 2;
			// 
			// buttonPreview
			// 
			this.buttonPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.buttonPreview.Location = new System.Drawing.Point(128, 368);
			this.buttonPreview.Name = "buttonPreview";
			this.buttonPreview.Size = new System.Drawing.Size(75, 23);
			this.buttonPreview.TabIndex = 3;
			this.buttonPreview.Text = "Pre&view";
			this.buttonPreview.Click += new System.EventHandler(this.buttonPurge_Click);
			// 
			// gbPurgeItems
			// 
			this.gbPurgeItems.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.gbPurgeItems.Location = new System.Drawing.Point(8, 8);
			this.gbPurgeItems.Name = "gbPurgeItems";
			this.gbPurgeItems.Size = new System.Drawing.Size(280, 352);
			this.gbPurgeItems.TabIndex = 2;
			this.gbPurgeItems.TabStop = false;
			this.gbPurgeItems.Text = "Purge Item Options";
			// 
			// buttonPurge
			// 
			this.buttonPurge.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.buttonPurge.Location = new System.Drawing.Point(216, 368);
			this.buttonPurge.Name = "buttonPurge";
			this.buttonPurge.Size = new System.Drawing.Size(75, 23);
			this.buttonPurge.TabIndex = 1;
			this.buttonPurge.Text = "&Purge";
			this.buttonPurge.Click += new System.EventHandler(this.buttonPurge_Click);
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.utcPreview);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBottom.Location = new System.Drawing.Point(0, 400);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(688, 189);
			this.panelBottom.TabIndex = 5;
			// 
			// utcPreview
			// 
			this.utcPreview.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.utcPreview.Controls.Add(this.utpcLog);
			this.utcPreview.Location = new System.Drawing.Point(0, 0);
			this.utcPreview.Name = "utcPreview";
			this.utcPreview.SelectedIndex = 0;
			this.utcPreview.Size = new System.Drawing.Size(688, 192);
			this.utcPreview.TabIndex = 2;
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItemFile});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemOpenServer,
																						 this.menuItemExit});
			this.menuItemFile.Text = "&File";
			// 
			// menuItemOpenServer
			// 
			this.menuItemOpenServer.Index = 0;
			this.menuItemOpenServer.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuItemOpenServer.Text = "&Open Server...";
			this.menuItemOpenServer.Click += new System.EventHandler(this.menuItemOpenServer_Click);
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 1;
			this.menuItemExit.Shortcut = System.Windows.Forms.Shortcut.AltF4;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// frmDBPurge
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(688, 589);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.panelTop);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "frmDBPurge";
			this.Text = "DBPurge";
			this.Load += new System.EventHandler(this.DBPurge_Load);
			this.utpcLog.ResumeLayout(false);
			this.utpcLog.PerformLayout();
			this.panelTop.ResumeLayout(false);
			this.panelTopRight.ResumeLayout(false);
			this.panelBottom.ResumeLayout(false);
			this.utcPreview.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until the main window closes.
			Application.Run(new frmDBPurge());
		}

		/// <summary>
		/// Connect to an WelleTec Server via an open server dialog.
		/// </summary>
		/// <returns>True on successful connection.</returns>
		private bool Connect()
		{
			frmOpenServer dlgOpenServer = new frmOpenServer();

			// Loops until a test connection succeeds or the dialog is cancelled; each failure
			// shows the exception and reopens the dialog.
			bool bConnected = false;
			while (!bConnected)
			{
				// Prefills the server from the last stored successful connection, or leaves it
				// empty when none was stored.
				dlgOpenServer.ServerName = RegistryUtil.GetValue<string>("\\HKLM\\SOFTWARE\\WelleTec Client\\DBPurge", "LastServer", "");
				if (dlgOpenServer.ShowDialog(this) != DialogResult.OK) 
					break;

				try
				{
					// The candidate settings go into a separate ConnectionInfo, so CurCI changes
					// only after OpenConnection returns without throwing.
					ConnectionInfo tryCI = new ConnectionInfo(System.Globalization.CultureInfo.CurrentUICulture);
					tryCI.ServerName = dlgOpenServer.ServerName;
					tryCI.LoginUserID = dlgOpenServer.UserID;
					tryCI.UseNTAuthorization = dlgOpenServer.UseNTAuth;
					tryCI.LoginPassword = dlgOpenServer.Password;
					Server cServer = new Server(tryCI);
					cServer.OpenConnection();
					CurCI.ServerName = dlgOpenServer.ServerName;
					CurCI.LoginUserID = dlgOpenServer.UserID;
					CurCI.UseNTAuthorization = dlgOpenServer.UseNTAuth;
					CurCI.LoginPassword = dlgOpenServer.Password;
					bConnected = true;
					// An empty server name is not remembered.
					if (dlgOpenServer.ServerName != string.Empty)
						RegistryUtil.SetValue("\\HKLM\\SOFTWARE\\WelleTec Client\\DBPurge", "LastServer", dlgOpenServer.ServerName);
				}
				catch (System.Exception e)
				{
					MessageBox.Show(this, "Reason: " + e, "Failed to connect to server.", MessageBoxButtons.OK);
					bConnected = false;
				}
			}
			return bConnected;
		}

		private void DBPurge_Load(object sender, System.EventArgs e)
		{
			// make the window visible
			Show();
			// connect to a server
			if (!Connect())
			{
				// Without a connection the option pages are never loaded, so the window closes
				// (once Load has returned: Mono cannot close a form inside its Load).
				BeginInvoke(new MethodInvoker(Close));
				return;
			}
			// Requests Options fields of this form by increasing index until null comes back. Each
			// page gets CurCI, starts hidden, fills the group box, and gets a tree node whose Name
			// is its Title so that Nodes[Title] can find it later.
			int iTag = 0;
			Options iOption;
			while ((iOption = (Options)Reflections.GetFieldByType(typeof(Options), this, iTag++)) != null)
			{
				iOption.CurCI = CurCI;
				iOption.Visible = false;
				iOption.Dock = DockStyle.Fill;
				gbPurgeItems.Controls.Add(iOption);
				TreeNode utNode = new TreeNode(iOption.Title);
				utNode.Name = iOption.Title;
				utPurge.Nodes.Add(utNode);
				m_alOptions.Add(iOption);
			}
		}

		private void utPurge_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Shows only the page whose Title matches the selected node's text and hides all the
			// others.
			if (e.Node != null )
			{
				foreach (Options optionsPage in m_alOptions)
					optionsPage.Visible = (e.Node.Text == optionsPage.Title);
			}
		}

		private void menuItemOpenServer_Click(object sender, System.EventArgs e)
		{
			// The result is ignored: on cancel or failure CurCI keeps its previous settings.
			Connect();
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Handles both Preview and Purge; the sender decides whether PreviewOnly is set.
		/// </summary>
		private void buttonPurge_Click(object sender, System.EventArgs e)
		{
			// clean up the pages
			int iTabPageCount = utcPreview.TabPages.Count;
			// Tab 0 is the Log page, and removing index 1 count-1 times drops every earlier
			// preview tab: with 4 tabs, three removals leave only Log.
			for (int i=1; i<iTabPageCount; i++)
				utcPreview.TabPages.RemoveAt(1);
		
			// initialize the purger
			PurgeConfig purgeConfig = new PurgeConfig();
			purgeConfig.CurCI = CurCI;

			// check sender
			if (sender == buttonPreview)
				purgeConfig.PurgeTypes |= PurgeTypes.PreviewOnly;

			// fill in the purge configuration
			if (utPurge.Nodes[optionsFaxes.Title].Checked)
			{
				// Each checked node adds its flag and copies that page's settings; unchecked kinds
				// leave both the flag and the settings unset.
				purgeConfig.PurgeTypes |= PurgeTypes.Faxes;
				purgeConfig.FaxesConfig = optionsFaxes.PurgeConfigFaxes;
			}
			if (utPurge.Nodes[optionsDeletedFaxes.Title].Checked)
			{
				purgeConfig.PurgeTypes |= PurgeTypes.DeletedFaxes;
				purgeConfig.DeletedFaxesConfig = optionsDeletedFaxes.PurgeConfigFaxes;
			}
			if (utPurge.Nodes[optionsBillingCodes.Title].Checked)
			{
				purgeConfig.PurgeTypes |= PurgeTypes.BillingCodes;
				purgeConfig.BillCodesConfig = optionsBillingCodes.PurgeConfigBillCodes;
			}
			if (utPurge.Nodes[optionsWorkRequests.Title].Checked)
			{
				purgeConfig.PurgeTypes |= PurgeTypes.WorkRequests;
				purgeConfig.BaseRequestType = optionsWorkRequests.BaseRequestType;
			}
			if (utPurge.Nodes[optionsOrphans.Title].Checked)
			{
				purgeConfig.PurgeTypes |= PurgeTypes.Orphans;
				purgeConfig.OrphansConfig = optionsOrphans.PurgeConfigOrphans;
			}
			// Both buttons stay disabled while the purge runs and are re-enabled after it finishes
			// or after any exception caught below.
			buttonPurge.Enabled = false;
			buttonPreview.Enabled = false;
			try
			{
				// create the purger and tell it where to send its output to
				DBPurger.DBPurger dbPurge = new DBPurger.DBPurger(purgeConfig);
				// Progress text from the purger goes into the Log tab's text box.
				dbPurge.Output = editOutput;
				// start the purge operation
				dbPurge.Purge();

				// prepare the preview if there was one
				if ((purgeConfig.PurgeTypes & PurgeTypes.PreviewOnly) > 0)
				{
					// Only non-empty result tables get a tab, titled with the table name and shown
					// in a grid. A Faxes table whose first row has bit 8 of FAX_STATUS set is
					// relabelled "Deleted Faxes": a status of 9 gives 9 & 8 = 8, so the label
					// changes, while a status of 1 gives 0 and keeps "Faxes".
					foreach (ApiBaseTable rPurge in dbPurge.PreviewTables)
						if (rPurge.Rows.Count > 0)
						{
							// for the faxes table set a modified tab label to know which faxes
							// are visible and which are the deleted items
							if (rPurge.Table.TableName == SqlTable.Faxes.ToString())
								if ((ulong.Parse(rPurge.Table.Rows[0][SqlColumn.FAX_STATUS.ToString()].ToString()) & 8ul) > 0)
									rPurge.Table.TableName = "Deleted " + SqlTable.Faxes;

							TabPage tabPagePreview = new TabPage();
							tabPagePreview.Name = rPurge.Table.TableName;
							tabPagePreview.Text = rPurge.Table.TableName;
							DataGrid dgPreview  = new DataGrid();
							dgPreview.DataSource= rPurge.Table;
							dgPreview.Dock			= DockStyle.Fill;
							
							tabPagePreview.Controls.Add(dgPreview);
							utcPreview.TabPages.Add(tabPagePreview);	
						}
				}
			}
			catch (System.OutOfMemoryException)
			{
				// Logs a message and forces a garbage collection after the failed preview.
				editOutput.AppendText("There are too many selected entries to preview");
				System.GC.Collect();
			}
			catch (System.Exception ex)
			{
				// Any other failure is written in full to the log rather than shown in a dialog.
				editOutput.AppendText(ex.ToString());
			}
			buttonPreview.Enabled = true;
			buttonPurge.Enabled	 = true;
		}
	}
}
