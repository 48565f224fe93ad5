/*
 * Shows each value of DBPurger.PurgeConfigOrphans.Tables other than None as a checkable item, and
 * folds the checked items back into one combined Tables value. The constructor builds the list
 * from the enum itself, so a value added to the enum appears without any change here. Tables
 * combines the checked items with bitwise OR, and PurgeConfigOrphans wraps that result in a fresh
 * configuration object on each read. The check-all and uncheck-all buttons set the state of every
 * item.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DBPurge
{
	/// <summary>
	/// Summary description for OrphansOptions.
	/// </summary>
	public class OrphansOptions : Options
	{
		#region Member variables
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.CheckedListBox lbType;
		private System.Windows.Forms.Button buttonCheckAll;
		private System.Windows.Forms.Button buttonUncheckAll;

		/// <summary>
		/// Passed to the base constructor and exposed through Options.Title.
		/// </summary>
		private const string strOrphanCheckBoxTitle = "SQL Table Orphans";

		#endregion

		#region Public Properties
		/// <summary>
		/// Starts from None, so with nothing checked the result is None. For example, checking
		/// items whose values are 1 and 4 gives 5. The foreach casts each item to OrphanType, so
		/// the list must hold only OrphanType items.
		/// </summary>
		public DBPurger.PurgeConfigOrphans.Tables Tables
		{
			get
			{
				DBPurger.PurgeConfigOrphans.Tables eTables = DBPurger.PurgeConfigOrphans.Tables.None;
				foreach (OrphanType ot in this.lbType.CheckedItems)
					eTables |= ot.Table;

				return eTables;
			}
		}

		public DBPurger.PurgeConfigOrphans PurgeConfigOrphans
		{
			get
			{
				DBPurger.PurgeConfigOrphans pco = new DBPurger.PurgeConfigOrphans();
				pco.PurgeTables = this.Tables;
				return pco;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// InitializeComponent must run first because lbType is null until it creates the list.
		/// Each item's text is the enum value's own name. None is skipped because OR-ing it into
		/// the result would add nothing.
		/// </summary>
		public OrphansOptions() : base(strOrphanCheckBoxTitle)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Add the OrphanTypes to the Listbox
			foreach (Enum ePurgeTables in Enum.GetValues(typeof(DBPurger.PurgeConfigOrphans.Tables)))
			{
				// Skip the zero value
				if (ePurgeTables.Equals(DBPurger.PurgeConfigOrphans.Tables.None))
					continue;

				// Use the name of the enum value as its description
				this.lbType.Items.Add(new OrphanType(Enum.GetName(ePurgeTables.GetType(), ePurgeTables), (DBPurger.PurgeConfigOrphans.Tables)ePurgeTables));
			}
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
		#endregion

		#region Windows Designer
		/// <summary>
		/// Required designer variable.
		/// </summary>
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
			this.labelType = new System.Windows.Forms.Label();
			this.lbType = new System.Windows.Forms.CheckedListBox();
			this.buttonCheckAll = new System.Windows.Forms.Button();
			this.buttonUncheckAll = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelType
			// 
			this.labelType.Location = new System.Drawing.Point(8, 8);
			this.labelType.Name = "labelType";
			this.labelType.Size = new System.Drawing.Size(128, 23);
			this.labelType.TabIndex = 0;
			this.labelType.Text = "Record Type";
			// 
			// lbType
			// 
			this.lbType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbType.Location = new System.Drawing.Point(8, 32);
			this.lbType.Name = "lbType";
			this.lbType.Size = new System.Drawing.Size(248, 257);
			this.lbType.TabIndex = 2;
			// 
			// buttonCheckAll
			// 
			this.buttonCheckAll.Location = new System.Drawing.Point(184, 296);
			this.buttonCheckAll.Name = "buttonCheckAll";
			this.buttonCheckAll.TabIndex = 3;
			this.buttonCheckAll.Text = "Check &All";
			this.buttonCheckAll.Click += new System.EventHandler(this.buttonCheckAll_Click);
			// 
			// buttonUncheckAll
			// 
			this.buttonUncheckAll.Location = new System.Drawing.Point(104, 296);
			this.buttonUncheckAll.Name = "buttonUncheckAll";
			this.buttonUncheckAll.TabIndex = 4;
			this.buttonUncheckAll.Text = "&Uncheck All";
			this.buttonUncheckAll.Click += new System.EventHandler(this.buttonUncheckAll_Click);
			// 
			// OrphansOptions
			// 
			this.Controls.Add(this.buttonUncheckAll);
			this.Controls.Add(this.buttonCheckAll);
			this.Controls.Add(this.lbType);
			this.Controls.Add(this.labelType);
			this.Name = "OrphansOptions";
			this.Size = new System.Drawing.Size(264, 328);
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonCheckAll_Click(object sender, System.EventArgs e)
		{
			// SetItemChecked works by index, so the loop covers every item whatever its current
			// state.
			for (int i = 0; i < this.lbType.Items.Count; ++i)
				this.lbType.SetItemChecked(i, true);
		}

		private void buttonUncheckAll_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < this.lbType.Items.Count; ++i)
				this.lbType.SetItemChecked(i, false);
		}
		#endregion
	}

	/// <summary>
	/// Pairs display text with a Tables value. ToString supplies the text the checked list shows,
	/// and the Tables property reads Table back when it combines the checked items.
	/// </summary>
	public class OrphanType
	{
		#region Public Properties
		public string Description
		{
			get { return this.m_strDescription; }
			set { this.m_strDescription = value; }
		}

		public DBPurger.PurgeConfigOrphans.Tables Table
		{
			get { return this.m_table; }
			set { this.m_table = value; }
		}
		#endregion

		#region Member variables
		private DBPurger.PurgeConfigOrphans.Tables m_table;
		private string m_strDescription = String.Empty;
		#endregion

		#region Constructors
		public OrphanType(string strDesc, DBPurger.PurgeConfigOrphans.Tables table)
		{
			// Initialize member variables
			this.Description = strDesc;
			this.Table = table;
		}
		#endregion

		#region Public Methods
		public override string ToString()
		{
			return this.Description;
		}
		#endregion
	}
}
