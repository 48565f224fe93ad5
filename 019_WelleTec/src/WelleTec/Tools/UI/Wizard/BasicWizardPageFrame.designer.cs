namespace WelleTec.Tools.UI.Wizard
{
	partial class BasicWizardPageFrame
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicWizardPageFrame));
			this.panelHeader = new System.Windows.Forms.TableLayoutPanel();
			this.labelSubtitle = new System.Windows.Forms.Label();
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.labelTitle = new System.Windows.Forms.Label();
			this.panelHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// panelPage
			// 
			this.panelPage.Location = new System.Drawing.Point(0, 64);
			this.panelPage.Padding = new System.Windows.Forms.Padding(10, 10, 10, 4);
			this.panelPage.Size = new System.Drawing.Size(510, 253);
			// 
			// panelHeader
			// 
			this.panelHeader.AutoSize = true;
			this.panelHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panelHeader.BackColor = System.Drawing.Color.White;
			this.panelHeader.ColumnCount = 2;
			this.panelHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.panelHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.panelHeader.Controls.Add(this.labelSubtitle, 0, 1);
			this.panelHeader.Controls.Add(this.picLogo, 1, 0);
			this.panelHeader.Controls.Add(this.labelTitle, 0, 0);
			this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelHeader.Location = new System.Drawing.Point(0, 0);
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.RowCount = 3;
			this.panelHeader.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelHeader.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelHeader.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelHeader.Size = new System.Drawing.Size(510, 64);
			this.panelHeader.TabIndex = 4;
			// 
			// labelSubtitle
			// 
			this.labelSubtitle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelSubtitle.AutoSize = true;
			this.labelSubtitle.BackColor = System.Drawing.Color.Transparent;
			this.labelSubtitle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelSubtitle.Location = new System.Drawing.Point(3, 23);
			this.labelSubtitle.MaximumSize = new System.Drawing.Size(400, 0);
			this.labelSubtitle.Name = "labelSubtitle";
			this.labelSubtitle.Padding = new System.Windows.Forms.Padding(20, 8, 0, 3);
			this.panelHeader.SetRowSpan(this.labelSubtitle, 2);
			this.labelSubtitle.Size = new System.Drawing.Size(400, 41);
			this.labelSubtitle.TabIndex = 1;
			this.labelSubtitle.Text = "Page subtitle goes here and it will wrap around if it is really, really long and " +
				"doesn\'t fit in the available width.";
			// 
			// picLogo
			// 
			this.picLogo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.picLogo.BackColor = System.Drawing.Color.White;
			this.picLogo.Image = ((System.Drawing.Image)(resources.GetObject("picLogo.Image")));
			this.picLogo.Location = new System.Drawing.Point(435, 3);
			this.picLogo.Name = "picLogo";
			this.panelHeader.SetRowSpan(this.picLogo, 2);
			this.picLogo.Size = new System.Drawing.Size(72, 58);
			this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picLogo.TabIndex = 2;
			this.picLogo.TabStop = false;
			// 
			// labelTitle
			// 
			this.labelTitle.AutoSize = true;
			this.labelTitle.BackColor = System.Drawing.Color.Transparent;
			this.labelTitle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelTitle.Location = new System.Drawing.Point(3, 0);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Padding = new System.Windows.Forms.Padding(10, 10, 0, 0);
			this.labelTitle.Size = new System.Drawing.Size(134, 23);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.Text = "Page Title Goes Here";
			// 
			// BasicWizardPageFrame
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.panelHeader);
			this.Name = "BasicWizardPageFrame";
			this.Size = new System.Drawing.Size(510, 317);
			this.Controls.SetChildIndex(this.panelHeader, 0);
			this.Controls.SetChildIndex(this.panelPage, 0);
			this.panelHeader.ResumeLayout(false);
			this.panelHeader.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
        #endregion
    }
}
