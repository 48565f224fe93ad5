/*
 * Offers a fixed, hand-written list of work request kinds and reports the checked ones as a single
 * RFApi32.REQUESTS value built with bitwise OR. Each list item is a WorkRequestType that pairs
 * display text with one REQUESTS value. The constructor adds the items after InitializeComponent
 * has created the list. Their order of addition is the display order, because the designer leaves
 * the list unsorted. BaseRequestType is recomputed from the current checks on each read, and two
 * buttons check or uncheck every item.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DBPurge
{
	/// <summary>
	/// Summary description for WorkRequestsOptions.
	/// </summary>
	public class WorkRequestsOptions : Options
	{
		#region Member variables
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.CheckedListBox lbType;
		private System.Windows.Forms.Button buttonCheckAll;
		private System.Windows.Forms.Button buttonUncheckAll;
	
		#endregion

		#region Public Properties
		/// <summary>
		/// Starts from NONE, so with nothing checked the result is NONE. For example, checking two
		/// items whose values are 2 and 8 gives 10. The foreach casts each checked item to
		/// WorkRequestType, so the list must hold only that type.
		/// </summary>
		public WelleTec.Api.Common.RFApi32.REQUESTS BaseRequestType
		{
			get
			{
				WelleTec.Api.Common.RFApi32.REQUESTS eReqs = WelleTec.Api.Common.RFApi32.REQUESTS.NONE;
				foreach (WorkRequestType wr in this.lbType.CheckedItems)
					eReqs |= wr.Request;

				return eReqs;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// InitializeComponent must run before the Add calls, because lbType does not exist until
		/// it runs. A new request kind needs only one more Add call here, since BaseRequestType
		/// reads whatever is checked.
		/// </summary>
		public WorkRequestsOptions() : base("Work Requests")
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Add the items
			this.lbType.Items.Add(new WorkRequestType("Converting PCL5", WelleTec.Api.Common.RFApi32.REQUESTS.CONVERTPCL5));
			this.lbType.Items.Add(new WorkRequestType("Deleting Files", WelleTec.Api.Common.RFApi32.REQUESTS.DELETEFILE));
			this.lbType.Items.Add(new WorkRequestType("Printing Fax", WelleTec.Api.Common.RFApi32.REQUESTS.PRINT));
			this.lbType.Items.Add(new WorkRequestType("Overlaying Form", WelleTec.Api.Common.RFApi32.REQUESTS.OVERLAY));
			this.lbType.Items.Add(new WorkRequestType("Converting PostScript", WelleTec.Api.Common.RFApi32.REQUESTS.CONVERTPS));
			this.lbType.Items.Add(new WorkRequestType("Archiving Fax", WelleTec.Api.Common.RFApi32.REQUESTS.ARCHIVE));
			this.lbType.Items.Add(new WorkRequestType("FILE Routing", WelleTec.Api.Common.RFApi32.REQUESTS.FILE_ROUTING));
			this.lbType.Items.Add(new WorkRequestType("Making Coversheet", WelleTec.Api.Common.RFApi32.REQUESTS.MAKE_COVERSHEET));
			this.lbType.Items.Add(new WorkRequestType("Building FOD Catalogs", WelleTec.Api.Common.RFApi32.REQUESTS.BUILD_FOD_CATALOGS));
			this.lbType.Items.Add(new WorkRequestType("OCRing Fax", WelleTec.Api.Common.RFApi32.REQUESTS.DO_OCR));
			this.lbType.Items.Add(new WorkRequestType("OCR Routing Fax", WelleTec.Api.Common.RFApi32.REQUESTS.OCR_ROUTING));
			this.lbType.Items.Add(new WorkRequestType("Converting List", WelleTec.Api.Common.RFApi32.REQUESTS.CONVERTLIST));
			this.lbType.Items.Add(new WorkRequestType("Groupwise Mail Route", WelleTec.Api.Common.RFApi32.REQUESTS.GROUPWISEMAILROUTE));
			this.lbType.Items.Add(new WorkRequestType("Groupwise Mail Message", WelleTec.Api.Common.RFApi32.REQUESTS.GROUPWISEMAILMSG));
			this.lbType.Items.Add(new WorkRequestType("Sending Network Message", WelleTec.Api.Common.RFApi32.REQUESTS.NETWORK_MESSAGE));
			// The display text is free text and need not match the enum name, as in this item and
			// the Shutdown item mapped to EXIT.
			this.lbType.Items.Add(new WorkRequestType("Interconnect", WelleTec.Api.Common.RFApi32.REQUESTS.INTERCONNECTED));
			this.lbType.Items.Add(new WorkRequestType("Telephony Server Reply", WelleTec.Api.Common.RFApi32.REQUESTS.TELSVR_REPLY));
			this.lbType.Items.Add(new WorkRequestType("Generic Mail Routing", WelleTec.Api.Common.RFApi32.REQUESTS.GENERICMAILROUTE));
			this.lbType.Items.Add(new WorkRequestType("Synchronize External Systems", WelleTec.Api.Common.RFApi32.REQUESTS.SYNCHRONISE));
			this.lbType.Items.Add(new WorkRequestType("XDC ProcessingFax", WelleTec.Api.Common.RFApi32.REQUESTS.XDC));
			this.lbType.Items.Add(new WorkRequestType("Generic Mail Messages", WelleTec.Api.Common.RFApi32.REQUESTS.GENERICMAILMSG));
			this.lbType.Items.Add(new WorkRequestType("Validate", WelleTec.Api.Common.RFApi32.REQUESTS.VALIDATE));
			this.lbType.Items.Add(new WorkRequestType("Complete Event", WelleTec.Api.Common.RFApi32.REQUESTS.COMPLETE));
			this.lbType.Items.Add(new WorkRequestType("Email Preview", WelleTec.Api.Common.RFApi32.REQUESTS.EMAIL_PREVIEW));
			this.lbType.Items.Add(new WorkRequestType("Shutdown", WelleTec.Api.Common.RFApi32.REQUESTS.EXIT));
			this.lbType.Items.Add(new WorkRequestType("Lotus:ccMail Route", WelleTec.Api.Common.RFApi32.REQUESTS.LOTUS_ROUTE));
			// This is the last item, and the constructor's closing brace sits on the same line.
			this.lbType.Items.Add(new WorkRequestType("Lotus:ccMail Message", WelleTec.Api.Common.RFApi32.REQUESTS.LOTUS_MESSAGE));	}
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
		/// SuspendLayout and ResumeLayout(false) hold back layout until every control is
		/// configured. The Uncheck All button sits left of Check All, but Check All comes first in
		/// tab order.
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
			this.labelType.Text = "Work Request Type";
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
			// WorkRequestsOptions
			// 
			this.Controls.Add(this.buttonUncheckAll);
			this.Controls.Add(this.buttonCheckAll);
			this.Controls.Add(this.lbType);
			this.Controls.Add(this.labelType);
			this.Name = "WorkRequestsOptions";
			this.Size = new System.Drawing.Size(264, 328);
			this.ResumeLayout(false);

		}
		#endregion
	
		/// <summary>
		/// Each call to SetItemChecked updates one item by index, so the loop visits every item
		/// whether or not it is already checked.
		/// </summary>
		private void buttonCheckAll_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < this.lbType.Items.Count; ++i)
				this.lbType.SetItemChecked(i, true);
		}

		/// <summary>
		/// Mirrors buttonCheckAll_Click, clearing every item.
		/// </summary>
		private void buttonUncheckAll_Click(object sender, System.EventArgs e)
		{
			for (int i = 0; i < this.lbType.Items.Count; ++i)
				this.lbType.SetItemChecked(i, false);
		}
		#endregion
	}

	/// <summary>
	/// Holds one list entry. ToString gives the text the checked list shows, and the Request
	/// property is OR-ed into BaseRequestType when the entry is checked.
	/// </summary>
	public class WorkRequestType
	{
		#region Public Properties
		public string Description
		{
			get { return this.m_strDescription; }
			set { this.m_strDescription = value; }
		}

		public WelleTec.Api.Common.RFApi32.REQUESTS Request
		{
			get { return this.m_eRequest; }
			set { this.m_eRequest = value; }
		}
		#endregion

		#region Member variables
		private WelleTec.Api.Common.RFApi32.REQUESTS m_eRequest;
		private string m_strDescription = String.Empty;
		#endregion

		#region Constructors
		public WorkRequestType(string strDesc, WelleTec.Api.Common.RFApi32.REQUESTS eRequest)
		{
			// Initialize member variables
			this.Description = strDesc;
			this.Request = eRequest;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The checked list displays an item through its ToString, so this is the text the user
		/// sees.
		/// </summary>
		public override string ToString()
		{
			return this.Description;
		}
		#endregion
	}
}
