namespace RFServiceConfig.SqlConnection.UI {
	partial class SqlConnectionConfig {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.sqlConnectionConfigGroup1 = new RFServiceConfig.SqlConnection.UI.SqlConnectionConfigGroup();
			this.description = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// sqlConnectionConfigGroup1
			// 
			this.sqlConnectionConfigGroup1.AutoSize = true;
			this.sqlConnectionConfigGroup1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.sqlConnectionConfigGroup1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sqlConnectionConfigGroup1.Location = new System.Drawing.Point(0, 32);
			this.sqlConnectionConfigGroup1.Name = "sqlConnectionConfigGroup1";
			this.sqlConnectionConfigGroup1.Size = new System.Drawing.Size(440, 96);
			this.sqlConnectionConfigGroup1.TabIndex = 1;
			// 
			// description
			// 
			this.description.Dock = System.Windows.Forms.DockStyle.Top;
			this.description.Location = new System.Drawing.Point(0, 0);
			this.description.Name = "description";
			this.description.Size = new System.Drawing.Size(440, 32);
			this.description.TabIndex = 2;
			this.description.Text = "You can use a separate connection for each service that connects to SQL or a singl" +
				"e connection for multiple services.";
			// 
			// SqlConnectionConfig
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.sqlConnectionConfigGroup1);
			this.Controls.Add(this.description);
			this.MinimumSize = new System.Drawing.Size(440, 0);
			this.Name = "SqlConnectionConfig";
			this.Size = new System.Drawing.Size(440, 128);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private RFServiceConfig.SqlConnection.UI.SqlConnectionConfigGroup sqlConnectionConfigGroup1;
		private System.Windows.Forms.Label description;
	}
}
