namespace Fax.WinForms
{
    partial class ProfileResultViewer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileResultViewer));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.resultsView = new System.Windows.Forms.TreeView();
            this.resultsImages = new System.Windows.Forms.ImageList(this.components);
            this.groupingTools = new System.Windows.Forms.ToolStrip();
            this.refreshTool = new System.Windows.Forms.ToolStripButton();
            this.groupBy = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.clearTool = new System.Windows.Forms.ToolStripButton();
            this.settingsTool = new System.Windows.Forms.ToolStripButton();
            this.listPanel = new System.Windows.Forms.Panel();
            this.resultsList = new System.Windows.Forms.ListView();
            this.listTools = new System.Windows.Forms.ToolStrip();
            this.refreshListTool = new System.Windows.Forms.ToolStripButton();
            this.colorByTool = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.listClearTool = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.showExecutionsTool = new System.Windows.Forms.ToolStripButton();
            this.propertiesPanel = new System.Windows.Forms.Panel();
            this.properties = new System.Windows.Forms.PropertyGrid();
            this.propertiesTools = new System.Windows.Forms.ToolStrip();
            this.refreshGrid = new System.Windows.Forms.ToolStripButton();
            this.accelerators = new System.Windows.Forms.MenuStrip();
            this.acceleratorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.groupingTools.SuspendLayout();
            this.listPanel.SuspendLayout();
            this.listTools.SuspendLayout();
            this.propertiesPanel.SuspendLayout();
            this.propertiesTools.SuspendLayout();
            this.accelerators.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.resultsView);
            this.splitContainer.Panel1.Controls.Add(this.groupingTools);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.listPanel);
            this.splitContainer.Panel2.Controls.Add(this.propertiesPanel);
            this.splitContainer.Size = new System.Drawing.Size(797, 390);
            this.splitContainer.SplitterDistance = 216;
            this.splitContainer.TabIndex = 0;
            // 
            // resultsView
            // 
            this.resultsView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resultsView.HideSelection = false;
            this.resultsView.ImageIndex = 0;
            this.resultsView.ImageList = this.resultsImages;
            this.resultsView.Location = new System.Drawing.Point(0, 25);
            this.resultsView.Name = "resultsView";
            this.resultsView.SelectedImageIndex = 0;
            this.resultsView.Size = new System.Drawing.Size(214, 363);
            this.resultsView.TabIndex = 0;
            this.resultsView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ResultsViewAfterSelect);
            // 
            // resultsImages
            // 
            this.resultsImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("resultsImages.ImageStream")));
            this.resultsImages.TransparentColor = System.Drawing.Color.Magenta;
            this.resultsImages.Images.SetKeyName(0, "Module.bmp");
            this.resultsImages.Images.SetKeyName(1, "Namespace.bmp");
            this.resultsImages.Images.SetKeyName(2, "Class.bmp");
            this.resultsImages.Images.SetKeyName(3, "Method.bmp");
            this.resultsImages.Images.SetKeyName(4, "performance.ico");
            // 
            // groupingTools
            // 
            this.groupingTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshTool,
            this.groupBy,
            this.toolStripSeparator1,
            this.clearTool,
            this.settingsTool});
            this.groupingTools.Location = new System.Drawing.Point(0, 0);
            this.groupingTools.Name = "groupingTools";
            this.groupingTools.Size = new System.Drawing.Size(214, 25);
            this.groupingTools.TabIndex = 1;
            this.groupingTools.Text = "Grouping Tools";
            // 
            // refreshTool
            // 
            this.refreshTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.refreshTool.Image =global::Fax.WinForms.Properties.Resources.Refresh;
            this.refreshTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshTool.Name = "refreshTool";
            this.refreshTool.Size = new System.Drawing.Size(23, 22);
            this.refreshTool.Text = "Refresh";
            this.refreshTool.ToolTipText = "Update performance results";
            this.refreshTool.Click += new System.EventHandler(this.RefreshToolClick);
            // 
            // groupBy
            // 
            this.groupBy.Name = "groupBy";
            this.groupBy.Size = new System.Drawing.Size(69, 22);
            this.groupBy.Text = "Group by";
            this.groupBy.ToolTipText = "Choose how to arrange results";
            this.groupBy.DropDownOpening += new System.EventHandler(this.GroupByDropDownOpening);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // clearTool
            // 
            this.clearTool.Image =global::Fax.WinForms.Properties.Resources.Delete;
            this.clearTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.clearTool.Name = "clearTool";
            this.clearTool.Size = new System.Drawing.Size(54, 22);
            this.clearTool.Text = "Clear";
            this.clearTool.ToolTipText = "Clear the selected results";
            this.clearTool.Click += new System.EventHandler(this.ClearToolClick);
            // 
            // settingsTool
            // 
            this.settingsTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.settingsTool.Image =global::Fax.WinForms.Properties.Resources.Settings;
            this.settingsTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.settingsTool.Name = "settingsTool";
            this.settingsTool.Size = new System.Drawing.Size(23, 22);
            this.settingsTool.Text = "Settings";
            this.settingsTool.ToolTipText = "Performance measurement settings";
            this.settingsTool.Click += new System.EventHandler(this.SettingsToolClick);
            // 
            // listPanel
            // 
            this.listPanel.Controls.Add(this.resultsList);
            this.listPanel.Controls.Add(this.listTools);
            this.listPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listPanel.Location = new System.Drawing.Point(0, 0);
            this.listPanel.Name = "listPanel";
            this.listPanel.Size = new System.Drawing.Size(575, 388);
            this.listPanel.TabIndex = 4;
            // 
            // resultsList
            // 
            this.resultsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resultsList.FullRowSelect = true;
            this.resultsList.HideSelection = false;
            this.resultsList.Location = new System.Drawing.Point(0, 25);
            this.resultsList.Name = "resultsList";
            this.resultsList.Size = new System.Drawing.Size(575, 363);
            this.resultsList.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.resultsList.TabIndex = 2;
            this.resultsList.UseCompatibleStateImageBehavior = false;
            this.resultsList.View = System.Windows.Forms.View.Details;
            this.resultsList.ItemActivate += new System.EventHandler(this.ResultsListItemActivate);
            // 
            // listTools
            // 
            this.listTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshListTool,
            this.colorByTool,
            this.toolStripSeparator2,
            this.listClearTool,
            this.toolStripSeparator3,
            this.showExecutionsTool});
            this.listTools.Location = new System.Drawing.Point(0, 0);
            this.listTools.Name = "listTools";
            this.listTools.Size = new System.Drawing.Size(575, 25);
            this.listTools.TabIndex = 3;
            this.listTools.Text = "List Tools";
            // 
            // refreshListTool
            // 
            this.refreshListTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.refreshListTool.Image =global::Fax.WinForms.Properties.Resources.Refresh;
            this.refreshListTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshListTool.Name = "refreshListTool";
            this.refreshListTool.Size = new System.Drawing.Size(23, 22);
            this.refreshListTool.Text = "Refresh List";
            this.refreshListTool.ToolTipText = "Update list";
            this.refreshListTool.Click += new System.EventHandler(this.RefreshListToolClick);
            // 
            // colorByTool
            // 
            this.colorByTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.colorByTool.Image =global::Fax.WinForms.Properties.Resources.Color;
            this.colorByTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.colorByTool.Name = "colorByTool";
            this.colorByTool.Size = new System.Drawing.Size(29, 22);
            this.colorByTool.Text = "Color by cost (shows hot spots)";
            this.colorByTool.DropDownOpening += new System.EventHandler(this.ColorToolDropDownOpening);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // listClearTool
            // 
            this.listClearTool.Image =global::Fax.WinForms.Properties.Resources.Clear;
            this.listClearTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.listClearTool.Name = "listClearTool";
            this.listClearTool.Size = new System.Drawing.Size(52, 22);
            this.listClearTool.Text = "Hide";
            this.listClearTool.ToolTipText = "Hide the selected results (does not clear)";
            this.listClearTool.Click += new System.EventHandler(this.ListClearToolClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // showExecutionsTool
            // 
            this.showExecutionsTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showExecutionsTool.Image =global::Fax.WinForms.Properties.Resources.GraphWindow;
            this.showExecutionsTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showExecutionsTool.Name = "showExecutionsTool";
            this.showExecutionsTool.Size = new System.Drawing.Size(23, 22);
            this.showExecutionsTool.Text = "Executions";
            this.showExecutionsTool.ToolTipText = "Show executions";
            this.showExecutionsTool.Click += new System.EventHandler(this.ShowExecutionsToolClick);
            // 
            // propertiesPanel
            // 
            this.propertiesPanel.Controls.Add(this.properties);
            this.propertiesPanel.Controls.Add(this.propertiesTools);
            this.propertiesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertiesPanel.Location = new System.Drawing.Point(0, 0);
            this.propertiesPanel.Name = "propertiesPanel";
            this.propertiesPanel.Size = new System.Drawing.Size(575, 388);
            this.propertiesPanel.TabIndex = 5;
            // 
            // properties
            // 
            this.properties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.properties.Location = new System.Drawing.Point(0, 25);
            this.properties.Name = "properties";
            this.properties.Size = new System.Drawing.Size(575, 363);
            this.properties.TabIndex = 0;
            // 
            // propertiesTools
            // 
            this.propertiesTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshGrid});
            this.propertiesTools.Location = new System.Drawing.Point(0, 0);
            this.propertiesTools.Name = "propertiesTools";
            this.propertiesTools.Size = new System.Drawing.Size(575, 25);
            this.propertiesTools.TabIndex = 4;
            this.propertiesTools.Text = "toolStrip1";
            // 
            // refreshGrid
            // 
            this.refreshGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.refreshGrid.Image =global::Fax.WinForms.Properties.Resources.Refresh;
            this.refreshGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshGrid.Name = "refreshGrid";
            this.refreshGrid.Size = new System.Drawing.Size(23, 22);
            this.refreshGrid.Text = "Refresh Properties";
            this.refreshGrid.ToolTipText = "Update details";
            this.refreshGrid.Click += new System.EventHandler(this.RefreshGridClick);
            // 
            // accelerators
            // 
            this.accelerators.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.acceleratorsToolStripMenuItem});
            this.accelerators.Location = new System.Drawing.Point(0, 0);
            this.accelerators.Name = "accelerators";
            this.accelerators.Size = new System.Drawing.Size(797, 24);
            this.accelerators.TabIndex = 4;
            this.accelerators.Text = "menuStrip1";
            this.accelerators.Visible = false;
            // 
            // acceleratorsToolStripMenuItem
            // 
            this.acceleratorsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshToolStripMenuItem,
            this.clearToolStripMenuItem});
            this.acceleratorsToolStripMenuItem.Name = "acceleratorsToolStripMenuItem";
            this.acceleratorsToolStripMenuItem.Size = new System.Drawing.Size(84, 20);
            this.acceleratorsToolStripMenuItem.Text = "Accelerators";
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.RefreshToolStripMenuItemClick);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.clearToolStripMenuItem.Text = "Clear";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.ClearToolStripMenuItemClick);
            // 
            // ProfileResultViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.accelerators);
            this.Name = "ProfileResultViewer";
            this.Size = new System.Drawing.Size(797, 390);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.groupingTools.ResumeLayout(false);
            this.groupingTools.PerformLayout();
            this.listPanel.ResumeLayout(false);
            this.listPanel.PerformLayout();
            this.listTools.ResumeLayout(false);
            this.listTools.PerformLayout();
            this.propertiesPanel.ResumeLayout(false);
            this.propertiesPanel.PerformLayout();
            this.propertiesTools.ResumeLayout(false);
            this.propertiesTools.PerformLayout();
            this.accelerators.ResumeLayout(false);
            this.accelerators.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TreeView resultsView;
        private System.Windows.Forms.ToolStrip groupingTools;
        private System.Windows.Forms.ToolStripDropDownButton groupBy;
        private System.Windows.Forms.ImageList resultsImages;
        private System.Windows.Forms.PropertyGrid properties;
        private System.Windows.Forms.ToolStripButton refreshTool;
        private System.Windows.Forms.ListView resultsList;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton clearTool;
        private System.Windows.Forms.Panel listPanel;
        private System.Windows.Forms.Panel propertiesPanel;
        private System.Windows.Forms.ToolStrip listTools;
        private System.Windows.Forms.ToolStrip propertiesTools;
        private System.Windows.Forms.ToolStripButton refreshListTool;
        private System.Windows.Forms.ToolStripDropDownButton colorByTool;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton listClearTool;
        private System.Windows.Forms.ToolStripButton refreshGrid;
        private System.Windows.Forms.MenuStrip accelerators;
        private System.Windows.Forms.ToolStripMenuItem acceleratorsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton settingsTool;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton showExecutionsTool;
    }
}
