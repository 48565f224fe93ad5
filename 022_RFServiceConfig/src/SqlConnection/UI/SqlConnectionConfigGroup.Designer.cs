using RFServiceConfig.UI;

namespace RFServiceConfig.SqlConnection.UI {
	partial class SqlConnectionConfigGroup {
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
			this.layout = new System.Windows.Forms.TableLayoutPanel();
			this.remotingConfigItem = new RFServiceConfig.UI.ConfigItemControl();
			this.docTransportConfigItem = new RFServiceConfig.UI.ConfigItemControl();
			this.serverConfigItem = new RFServiceConfig.UI.ConfigItemControl();
			this.productionConfigItem = new RFServiceConfig.UI.ConfigItemControl();
			this.globalOdbcConfigItem = new RFServiceConfig.UI.ConfigItemControl();
			this.layout.SuspendLayout();
			this.SuspendLayout();
			// 
			// layout
			// 
			this.layout.AutoSize = true;
			this.layout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.layout.ColumnCount = 1;
			this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.layout.Controls.Add(this.remotingConfigItem, 0, 3);
			this.layout.Controls.Add(this.docTransportConfigItem, 0, 2);
			this.layout.Controls.Add(this.serverConfigItem, 0, 0);
			this.layout.Controls.Add(this.productionConfigItem, 0, 4);
			this.layout.Controls.Add(this.globalOdbcConfigItem, 0, 1);
			this.layout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layout.Location = new System.Drawing.Point(0, 0);
			this.layout.Name = "layout";
			this.layout.RowCount = 5;
			this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.layout.Size = new System.Drawing.Size(344, 240);
			this.layout.TabIndex = 0;
			// 
			// remotingConfigItem
			// 
			this.remotingConfigItem.AutoSize = true;
			this.remotingConfigItem.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.remotingConfigItem.Dock = System.Windows.Forms.DockStyle.Fill;
			this.remotingConfigItem.Location = new System.Drawing.Point(3, 147);
			this.remotingConfigItem.LogicType = typeof(RFServiceConfig.SqlConnection.RemotingSqlConnectionConfigLogic);
			this.remotingConfigItem.MaximumSize = new System.Drawing.Size(0, 42);
			this.remotingConfigItem.MinimumSize = new System.Drawing.Size(150, 42);
			this.remotingConfigItem.Name = "remotingConfigItem";
			this.remotingConfigItem.Size = new System.Drawing.Size(338, 42);
			this.remotingConfigItem.TabIndex = 2;
			// 
			// docTransportConfigItem
			// 
			this.docTransportConfigItem.AutoSize = true;
			this.docTransportConfigItem.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.docTransportConfigItem.Dock = System.Windows.Forms.DockStyle.Fill;
			this.docTransportConfigItem.Location = new System.Drawing.Point(3, 99);
			this.docTransportConfigItem.LogicType = typeof(RFServiceConfig.SqlConnection.DocTransportSqlConnectionConfigLogic);
			this.docTransportConfigItem.MaximumSize = new System.Drawing.Size(0, 42);
			this.docTransportConfigItem.MinimumSize = new System.Drawing.Size(150, 42);
			this.docTransportConfigItem.Name = "docTransportConfigItem";
			this.docTransportConfigItem.Size = new System.Drawing.Size(338, 42);
			this.docTransportConfigItem.TabIndex = 1;
			// 
			// serverConfigItem
			// 
			this.serverConfigItem.AutoSize = true;
			this.serverConfigItem.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.serverConfigItem.Dock = System.Windows.Forms.DockStyle.Fill;
			this.serverConfigItem.Location = new System.Drawing.Point(3, 3);
			this.serverConfigItem.LogicType = typeof(RFServiceConfig.SqlConnection.ServerSqlConnectionConfigLogic);
			this.serverConfigItem.MaximumSize = new System.Drawing.Size(0, 42);
			this.serverConfigItem.MinimumSize = new System.Drawing.Size(150, 42);
			this.serverConfigItem.Name = "serverConfigItem";
			this.serverConfigItem.Size = new System.Drawing.Size(338, 42);
			this.serverConfigItem.TabIndex = 0;
			// 
			// productionConfigItem
			// 
			this.productionConfigItem.AutoSize = true;
			this.productionConfigItem.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.productionConfigItem.Dock = System.Windows.Forms.DockStyle.Fill;
			this.productionConfigItem.Location = new System.Drawing.Point(3, 195);
			this.productionConfigItem.LogicType = typeof(RFServiceConfig.SqlConnection.ProductionSqlConnectionConfigLogic);
			this.productionConfigItem.MinimumSize = new System.Drawing.Size(150, 0);
			this.productionConfigItem.Name = "productionConfigItem";
			this.productionConfigItem.Size = new System.Drawing.Size(338, 42);
			this.productionConfigItem.TabIndex = 3;
			// 
			// globalOdbcConfigItem
			// 
			this.globalOdbcConfigItem.AutoSize = true;
			this.globalOdbcConfigItem.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.globalOdbcConfigItem.Dock = System.Windows.Forms.DockStyle.Fill;
			this.globalOdbcConfigItem.Location = new System.Drawing.Point(3, 51);
			this.globalOdbcConfigItem.LogicType = typeof(RFServiceConfig.SqlConnection.GlobalOdbcSqlConnectionConfigLogic);
			this.globalOdbcConfigItem.MinimumSize = new System.Drawing.Size(150, 0);
			this.globalOdbcConfigItem.Name = "globalOdbcConfigItem";
			this.globalOdbcConfigItem.Size = new System.Drawing.Size(338, 42);
			this.globalOdbcConfigItem.TabIndex = 5;
			// 
			// SqlConnectionConfigGroup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.layout);
			this.Name = "SqlConnectionConfigGroup";
			this.Size = new System.Drawing.Size(344, 240);
			this.layout.ResumeLayout(false);
			this.layout.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private ConfigItemControl docTransportConfigItem;
		private ConfigItemControl serverConfigItem;
		private ConfigItemControl remotingConfigItem;
		private ConfigItemControl productionConfigItem;
		private System.Windows.Forms.TableLayoutPanel layout;
		private ConfigItemControl globalOdbcConfigItem;
	}
}
