namespace WelleTec.Tools.UI.Wizard
{
	partial class WizardListPage
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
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
			this.message = new System.Windows.Forms.Label();
			this.list = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// message
			// 
			this.message.Dock = System.Windows.Forms.DockStyle.Top;
			this.message.Location = new System.Drawing.Point(0, 0);
			this.message.Name = "message";
			this.message.Size = new System.Drawing.Size(500, 30);
			this.message.TabIndex = 1;
			this.message.Text = "Set your PageMessage text in the designer.";
			// 
			// list
			// 
			this.list.CheckBoxes = true;
			this.list.Dock = System.Windows.Forms.DockStyle.Fill;
			this.list.Location = new System.Drawing.Point(0, 30);
			this.list.MultiSelect = false;
			this.list.Name = "list";
			this.list.Size = new System.Drawing.Size(500, 282);
			this.list.TabIndex = 5;
			this.list.UseCompatibleStateImageBehavior = false;
			this.list.View = System.Windows.Forms.View.Details;
			this.list.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.list_ItemChecked);
			this.list.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.list_ItemCheck);
			this.list.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.list_ItemSelectionChanged);
			// 
			// WizardListPage
			// 
			this.Controls.Add(this.list);
			this.Controls.Add(this.message);
			this.EnableNext = false;
			this.Name = "WizardListPage";
			this.ShowBack = false;
			this.Subtitle = "Set your Subtitle text in the designer.";
			this.Title = "Set your Title text in the designer.";
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Label message;
		private System.Windows.Forms.ListView list;
	}
}
