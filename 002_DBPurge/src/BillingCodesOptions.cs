/*
 * Provides a settings panel titled "Billing Codes" with three optional filters, each a checkbox
 * paired with a text box. A single handler enables each text box only while its checkbox is
 * checked. The PurgeConfigBillCodes property reads the checked filters into a purge configuration.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DBPurge
{
	public class BillingCodesOptions : Options
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Each checkbox decides whether the text box beside it takes part in the configuration.
		/// </summary>
		private System.Windows.Forms.CheckBox cbDescriptionFilter;
		private System.Windows.Forms.CheckBox cbBillCode2Filter;
		private System.Windows.Forms.CheckBox cbBillCode1Filter;
		private System.Windows.Forms.TextBox editBillCode1Filter;
		private System.Windows.Forms.TextBox editBillCode2Filter;
		private System.Windows.Forms.TextBox editDescriptionFilter;
		private System.ComponentModel.Container components = null;
		#endregion
	
		#region properties
		public BillingCodesOptions() : base("Billing Codes")
		{
			InitializeComponent();
		}
		/// <summary>
		/// Builds a new object on every read and assigns only the checked filters, so text left in
		/// an unchecked box is ignored.
		/// </summary>
		public DBPurger.PurgeConfigBillCodes PurgeConfigBillCodes
		{
			get
			{
				DBPurger.PurgeConfigBillCodes pc = new DBPurger.PurgeConfigBillCodes();
				
				if (cbBillCode1Filter.Checked)
				{
					pc.BillCode1Filter = editBillCode1Filter.Text;
				}
				if (cbBillCode2Filter.Checked)
				{
					pc.BillCode2Filter = editBillCode2Filter.Text;
				}
				if (cbDescriptionFilter.Checked)
				{
					pc.DescriptionFilter = editDescriptionFilter.Text;
				}
				return pc;
			}
		}
		#endregion

		#region overrides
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
		#endregion

		#region InitializeComponent method
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbDescriptionFilter = new System.Windows.Forms.CheckBox();
			this.cbBillCode2Filter = new System.Windows.Forms.CheckBox();
			this.cbBillCode1Filter = new System.Windows.Forms.CheckBox();
			this.editBillCode1Filter = new System.Windows.Forms.TextBox();
			this.editBillCode2Filter = new System.Windows.Forms.TextBox();
			this.editDescriptionFilter = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// cbDescriptionFilter
			// 
			this.cbDescriptionFilter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbDescriptionFilter.Location = new System.Drawing.Point(8, 120);
			this.cbDescriptionFilter.Name = "cbDescriptionFilter";
			this.cbDescriptionFilter.Size = new System.Drawing.Size(120, 24);
			this.cbDescriptionFilter.TabIndex = 11;
			this.cbDescriptionFilter.Text = "&Description Filter:";
			this.cbDescriptionFilter.CheckedChanged += new System.EventHandler(this.cbFilter_CheckedChanged);
			// 
			// cbBillCode2Filter
			// 
			this.cbBillCode2Filter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbBillCode2Filter.Location = new System.Drawing.Point(8, 64);
			this.cbBillCode2Filter.Name = "cbBillCode2Filter";
			this.cbBillCode2Filter.Size = new System.Drawing.Size(144, 24);
			this.cbBillCode2Filter.TabIndex = 10;
			this.cbBillCode2Filter.Text = "Billing Code &2 Filter:";
			this.cbBillCode2Filter.CheckedChanged += new System.EventHandler(this.cbFilter_CheckedChanged);
			// 
			// cbBillCode1Filter
			// 
			this.cbBillCode1Filter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbBillCode1Filter.Location = new System.Drawing.Point(8, 8);
			this.cbBillCode1Filter.Name = "cbBillCode1Filter";
			this.cbBillCode1Filter.Size = new System.Drawing.Size(136, 24);
			this.cbBillCode1Filter.TabIndex = 9;
			this.cbBillCode1Filter.Text = "Billing Code &1 Filter:";
			this.cbBillCode1Filter.CheckedChanged += new System.EventHandler(this.cbFilter_CheckedChanged);
			// 
			// editBillCode1Filter
			// 
			this.editBillCode1Filter.Enabled = false;
			this.editBillCode1Filter.Location = new System.Drawing.Point(24, 32);
			this.editBillCode1Filter.Name = "editBillCode1Filter";
			this.editBillCode1Filter.Size = new System.Drawing.Size(224, 21);
			this.editBillCode1Filter.TabIndex = 12;
			// 
			// editBillCode2Filter
			// 
			this.editBillCode2Filter.Enabled = false;
			this.editBillCode2Filter.Location = new System.Drawing.Point(24, 88);
			this.editBillCode2Filter.Name = "editBillCode2Filter";
			this.editBillCode2Filter.Size = new System.Drawing.Size(224, 21);
			this.editBillCode2Filter.TabIndex = 13;
			// 
			// editDescriptionFilter
			// 
			this.editDescriptionFilter.Enabled = false;
			this.editDescriptionFilter.Location = new System.Drawing.Point(24, 144);
			this.editDescriptionFilter.Name = "editDescriptionFilter";
			this.editDescriptionFilter.Size = new System.Drawing.Size(224, 21);
			this.editDescriptionFilter.TabIndex = 14;
			// 
			// BillingCodesOptions
			// 
			this.Controls.Add(this.editDescriptionFilter);
			this.Controls.Add(this.editBillCode2Filter);
			this.Controls.Add(this.editBillCode1Filter);
			this.Controls.Add(this.cbDescriptionFilter);
			this.Controls.Add(this.cbBillCode2Filter);
			this.Controls.Add(this.cbBillCode1Filter);
			this.Name = "BillingCodesOptions";
			this.Size = new System.Drawing.Size(264, 328);
			this.ResumeLayout(false);

		}
		#endregion

		#region event handlers
		/// <summary>
		/// The text boxes start disabled; this handler serves all three checkboxes and compares the
		/// sender to choose which text box to toggle.
		/// </summary>
		private void cbFilter_CheckedChanged(object sender, System.EventArgs e)
		{
			if (sender == cbBillCode1Filter)
			{
				editBillCode1Filter.Enabled = ((CheckBox)sender).Checked;
			}
			else if (sender == cbBillCode2Filter)
			{
				editBillCode2Filter.Enabled = ((CheckBox)sender).Checked;
			}
			else if (sender == cbDescriptionFilter)
			{
				editDescriptionFilter.Enabled = ((CheckBox)sender).Checked;
			}
		}
		#endregion

	}
}
