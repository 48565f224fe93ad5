namespace Fax.WinForms
{
  partial class ImageInfoViewer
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
      this.infoPanel = new System.Windows.Forms.TableLayoutPanel();
      this.SuspendLayout();
      // 
      // infoPanel
      // 
      this.infoPanel.AutoSize = true;
      this.infoPanel.BackColor = System.Drawing.SystemColors.Control;
      this.infoPanel.ColumnCount = 2;
      this.infoPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.infoPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.infoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.infoPanel.Location = new System.Drawing.Point(0, 0);
      this.infoPanel.Name = "infoPanel";
      this.infoPanel.RowCount = 2;
      this.infoPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.infoPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.infoPanel.Size = new System.Drawing.Size(100, 100);
      this.infoPanel.TabIndex = 0;
      // 
      // ImageInfoViewer
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.Controls.Add(this.infoPanel);
      this.Name = "ImageInfoViewer";
      this.Size = new System.Drawing.Size(100, 100);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.TableLayoutPanel infoPanel;
  }
}
