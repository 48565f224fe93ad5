namespace Fax.WinForms {
	partial class ImageViewer {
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
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageViewer));
			this.toolbar = new System.Windows.Forms.ToolStrip();
			this.gotoPageTool = new System.Windows.Forms.ToolStripTextBox();
			this.zoomTool = new System.Windows.Forms.ToolStripComboBox();
			this.scrollPanel = new System.Windows.Forms.Panel();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.previousPageTool = new System.Windows.Forms.ToolStripButton();
			this.nextPageTool = new System.Windows.Forms.ToolStripButton();
			this.rotateLeftTool = new System.Windows.Forms.ToolStripButton();
			this.rotateRightTool = new System.Windows.Forms.ToolStripButton();
			this.imageInfoTool = new System.Windows.Forms.ToolStripButton();
			this.scrollTimer = new System.Windows.Forms.Timer(this.components);
			this.zoomInTool = new System.Windows.Forms.ToolStripButton();
			this.zoomOutTool = new System.Windows.Forms.ToolStripButton();
			this.saveAsTool = new System.Windows.Forms.ToolStripButton();
			this.saveDialog = new System.Windows.Forms.SaveFileDialog();
			this.toolbar.SuspendLayout();
			this.scrollPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// toolbar
			// 
			this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveAsTool,
            this.previousPageTool,
            this.gotoPageTool,
            this.nextPageTool,
            this.rotateLeftTool,
            this.rotateRightTool,
            this.imageInfoTool,
            this.zoomInTool,
            this.zoomTool,
            this.zoomOutTool});
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(518, 25);
			this.toolbar.TabIndex = 1;
			this.toolbar.Text = "toolStrip1";
			// 
			// gotoPageTool
			// 
			this.gotoPageTool.Name = "gotoPageTool";
			this.gotoPageTool.Size = new System.Drawing.Size(100, 25);
			this.gotoPageTool.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GotoPageToolKeyDown);
			// 
			// zoomTool
			// 
			this.zoomTool.Items.AddRange(new object[] {
            "100%",
            "75%",
            "50%",
            "25%",
            "10%",
            "Window"});
			this.zoomTool.Name = "zoomTool";
			this.zoomTool.Size = new System.Drawing.Size(75, 25);
			this.zoomTool.ToolTipText = "Select zoom level";
			this.zoomTool.SelectedIndexChanged += new System.EventHandler(this.ZoomToolSelectedIndexChanged);
			this.zoomTool.KeyDown += new System.Windows.Forms.KeyEventHandler(ZoomToolKeyDown);
			// 
			// scrollPanel
			// 
			this.scrollPanel.AutoScroll = true;
			this.scrollPanel.AutoSize = true;
			this.scrollPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.scrollPanel.Controls.Add(this.pictureBox);
			this.scrollPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.scrollPanel.Location = new System.Drawing.Point(0, 25);
			this.scrollPanel.Name = "scrollPanel";
			this.scrollPanel.Size = new System.Drawing.Size(518, 440);
			this.scrollPanel.TabIndex = 2;
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(0, 0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(515, 440);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PictureBoxMouseMove);
			// 
			// previousPageTool
			// 
			this.previousPageTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.previousPageTool.Image = ((System.Drawing.Image)(resources.GetObject("previousPageTool.Image")));
			this.previousPageTool.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.previousPageTool.Name = "previousPageTool";
			this.previousPageTool.Size = new System.Drawing.Size(23, 22);
			this.previousPageTool.Text = "<";
			this.previousPageTool.Click += new System.EventHandler(this.PreviousPageToolClick);
			// 
			// nextPageTool
			// 
			this.nextPageTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.nextPageTool.Image = ((System.Drawing.Image)(resources.GetObject("nextPageTool.Image")));
			this.nextPageTool.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.nextPageTool.Name = "nextPageTool";
			this.nextPageTool.Size = new System.Drawing.Size(23, 22);
			this.nextPageTool.Text = ">";
			this.nextPageTool.Click += new System.EventHandler(this.NextPageToolClick);
			// 
			// rotateLeftTool
			// 
			this.rotateLeftTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.rotateLeftTool.Image = global::Fax.WinForms.Properties.Resources.RotateLeft;
			this.rotateLeftTool.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.rotateLeftTool.Name = "rotateLeftTool";
			this.rotateLeftTool.Size = new System.Drawing.Size(23, 22);
			this.rotateLeftTool.Text = "&Rotate left";
			this.rotateLeftTool.Click += new System.EventHandler(this.RotateLeftToolClick);
			// 
			// rotateRightTool
			// 
			this.rotateRightTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.rotateRightTool.Image = global::Fax.WinForms.Properties.Resources.RotateRight;
			this.rotateRightTool.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.rotateRightTool.Name = "rotateRightTool";
			this.rotateRightTool.Size = new System.Drawing.Size(23, 22);
			this.rotateRightTool.Text = "&Rotate right";
			this.rotateRightTool.Click += new System.EventHandler(this.RotateRightToolClick);
			// 
			// imageInfoTool
			// 
			this.imageInfoTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.imageInfoTool.Image = global::Fax.WinForms.Properties.Resources.Settings;
			this.imageInfoTool.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.imageInfoTool.Name = "imageInfoTool";
			this.imageInfoTool.Size = new System.Drawing.Size(23, 22);
			this.imageInfoTool.Text = "Image &Info";
			this.imageInfoTool.Click += new System.EventHandler(this.ImageInfoToolClick);
			// 
			// scrollTimer
			// 
			this.scrollTimer.Tick += new System.EventHandler(this.ScrollTimerTick);
			// 
			// zoomInTool
			// 
			this.zoomInTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.zoomInTool.Image = Fax.WinForms.Properties.Resources.ZoomIn;
			this.zoomInTool.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.zoomInTool.Name = "zoomInTool";
			this.zoomInTool.Size = new System.Drawing.Size(23, 22);
			this.zoomInTool.Text = "&Zoom in";
			this.zoomInTool.Click += new System.EventHandler(this.ZoomInToolClick);
			// 
			// zoomOutTool
			// 
			this.zoomOutTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.zoomOutTool.Image = Fax.WinForms.Properties.Resources.ZoomOut;
			this.zoomOutTool.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.zoomOutTool.Name = "zoomOutTool";
			this.zoomOutTool.Size = new System.Drawing.Size(23, 22);
			this.zoomOutTool.Text = "Zoom &out";
			this.zoomOutTool.Click += new System.EventHandler(this.ZoomOutToolClick);
			// 
			// saveAsTool
			// 
			this.saveAsTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.saveAsTool.Image = global::Fax.WinForms.Properties.Resources.Save;
			this.saveAsTool.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveAsTool.Name = "saveAsTool";
			this.saveAsTool.Size = new System.Drawing.Size(23, 22);
			this.saveAsTool.Text = "&Save As";
			this.saveAsTool.Click += new System.EventHandler(this.SaveAsToolClick);
			// 
			// saveDialog
			// 
			this.saveDialog.DefaultExt = "tif";
			this.saveDialog.Filter = "TIFF files|*.tif|BMP files|*.bmp|JPG files|*.jpg|GIF files|*.gif|PNG files|*.png|Icon files|*.ico|EMF files|*.emf|WMF files|*.wmf|All files|*.*";
			// 
			// ImageViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.scrollPanel);
			this.Controls.Add(this.toolbar);
			this.Name = "ImageViewer";
			this.Size = new System.Drawing.Size(518, 465);
			this.toolbar.ResumeLayout(false);
			this.toolbar.PerformLayout();
			this.scrollPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.ToolStrip toolbar;
		private System.Windows.Forms.ToolStripButton previousPageTool;
		private System.Windows.Forms.ToolStripTextBox gotoPageTool;
		private System.Windows.Forms.ToolStripButton nextPageTool;
		private System.Windows.Forms.Panel scrollPanel;
		private System.Windows.Forms.ToolStripButton rotateLeftTool;
		private System.Windows.Forms.ToolStripButton rotateRightTool;
		private System.Windows.Forms.ToolStripButton imageInfoTool;
		private System.Windows.Forms.Timer scrollTimer;
		private System.Windows.Forms.ToolStripComboBox zoomTool;
		private System.Windows.Forms.ToolStripButton zoomInTool;
		private System.Windows.Forms.ToolStripButton zoomOutTool;
		private System.Windows.Forms.ToolStripButton saveAsTool;
		private System.Windows.Forms.SaveFileDialog saveDialog;
	}
}
