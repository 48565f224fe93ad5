namespace Fax.WinForms
{
  partial class FileInfoViewer
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.launch = new System.Windows.Forms.LinkLabel();
      this.navigationPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.view = new System.Windows.Forms.LinkLabel();
      this.properties = new PropertyViewer();
      this.navigationPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // launch
      // 
      this.launch.AutoSize = true;
      this.navigationPanel.SetFlowBreak(this.launch, true);
      this.launch.Location = new System.Drawing.Point(3, 0);
      this.launch.Name = "launch";
      this.launch.Size = new System.Drawing.Size(50, 13);
      this.launch.TabIndex = 0;
      this.launch.TabStop = true;
      this.launch.Text = "&Open {0}";
      this.launch.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.launch.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LaunchLinkClicked);
      // 
      // navigationPanel
      // 
      this.navigationPanel.AutoSize = true;
      this.navigationPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.navigationPanel.Controls.Add(this.launch);
      this.navigationPanel.Controls.Add(this.view);
      this.navigationPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.navigationPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.navigationPanel.Location = new System.Drawing.Point(0, 332);
      this.navigationPanel.Name = "navigationPanel";
      this.navigationPanel.Size = new System.Drawing.Size(357, 26);
      this.navigationPanel.TabIndex = 2;
      this.navigationPanel.WrapContents = false;
      // 
      // view
      // 
      this.view.AutoSize = true;
      this.view.Location = new System.Drawing.Point(3, 13);
      this.view.Name = "view";
      this.view.Size = new System.Drawing.Size(47, 13);
      this.view.TabIndex = 1;
      this.view.TabStop = true;
      this.view.Text = "&View {0}";
      this.view.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.view.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ViewLinkClicked);
      // 
      // properties
      // 
      this.properties.Dock = System.Windows.Forms.DockStyle.Fill;
      this.properties.ItemOfInterest = null;
      this.properties.Location = new System.Drawing.Point(0, 0);
      this.properties.Name = "properties";
      this.properties.Size = new System.Drawing.Size(357, 332);
      this.properties.TabIndex = 0;
      // 
      // FileInfoViewer
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.properties);
      this.Controls.Add(this.navigationPanel);
      this.Name = "FileInfoViewer";
      this.Size = new System.Drawing.Size(357, 358);
      this.navigationPanel.ResumeLayout(false);
      this.navigationPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private PropertyViewer properties;
    private System.Windows.Forms.LinkLabel launch;
    private System.Windows.Forms.FlowLayoutPanel navigationPanel;
    private System.Windows.Forms.LinkLabel view;
  }
}
