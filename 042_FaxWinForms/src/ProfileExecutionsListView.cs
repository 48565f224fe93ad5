/*
 * Shows recorded profiler executions as one timeline row per thread, with a toolbar to refresh,
 * clear and zoom. RefreshView tears down and rebuilds the whole table. It snapshots the
 * ProfilerProvider's executions, adds a label and a ProfileExecutionsView for each thread in
 * ascending thread-id order, then gives every view the same start and end time so their axes line
 * up. The designer-made sample label and view are removed on the first rebuild and serve only as
 * templates whose settings each new row copies. Zooming halves or doubles the shared resolution
 * and triggers a full rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Fax.Applications;
using Fax.Localization;
using Fax.Metrics.Performance;
using Fax.Storage;
using Fax.Text;
using Fax.WinForms.Properties;

namespace Fax.WinForms
{
    public class ProfileExecutionsListView : UserControl
    {
        #region Static Members

        /// <summary>
        /// Each zoom step divides or multiplies the resolution by this factor. MinimumResolution is
        /// the smallest value the Resolution setter accepts.
        /// </summary>
        private const int ZoomFactor = 2;
        private static readonly TimeSpan MinimumResolution = TimeSpan.FromMilliseconds(1);

        #endregion

        #region Controls

        private IContainer components;
        private TableLayoutPanel layout;
        private ProfileExecutionsView sampleExecutionsView;
        private Label sampleLabel;
        private ToolStrip toolbar;
        private ToolStripButton refreshTool;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton zoomInTool;
        private ToolStripButton zoomOutTool;
        private ToolStripLabel zoomLevelLabel;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton clearTool;

        #endregion

        #region Data

        /// <summary>
        /// Views built by the latest RefreshView. The list is cleared on each rebuild and then used
        /// to give every view the shared time range.
        /// </summary>
        private readonly List<ProfileExecutionsView> viewers = new List<ProfileExecutionsView>();
        private TimeSpan resolution = TimeSpan.FromMilliseconds(100);

        #endregion

        #region Constructors

        public ProfileExecutionsListView()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods / Overrides

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RefreshView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Public Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProfilerProvider ProfilerProvider { get; set; }

        #endregion

        #region Private Methods

        private void RefreshView()
        {
            // The controls are copied to a list before clearing so they can be disposed
            // afterwards. The two sample controls are spared because AddView and AddText keep
            // reading their settings.
            var oldControls = layout.Controls.Cast<Control>().ToList();
            layout.Controls.Clear();
            foreach (var oldControl in oldControls)
            {
                if (oldControl != sampleLabel && oldControl != sampleExecutionsView)
                {
                    oldControl.Dispose();
                }
            }
            layout.RowStyles.Clear();
            layout.AutoScroll = false;
            layout.AutoScroll = true;
            viewers.Clear();
            layout.SuspendLayout();

            zoomLevelLabel.Text = TimeSpanFormatter.FormatMinimal(resolution, TimeComponents.Days |
                                                                              TimeComponents.Hours |
                                                                              TimeComponents.Minutes |
                                                                              TimeComponents.Seconds |
                                                                              TimeComponents.Milliseconds |
                                                                              TimeComponents.Microseconds);
            // Zooming in halves the resolution, so it is allowed only while the result would stay
            // at or above the minimum. At 2 ms the button is enabled because the next step is 1
            // ms; at 1 ms it is disabled.
            zoomInTool.Enabled = resolution >= TimeSpan.FromTicks(MinimumResolution.Ticks * ZoomFactor);

            try
            {
                // When no provider was assigned, the application-wide one is fetched and kept for
                // later refreshes and for Clear.
                if (ProfilerProvider == null)
                {
                    ProfilerProvider = ApplicationServices.Get<ProfilerProvider>();
                }

                // Outside design mode the user is asked whether to turn recording on. Declining
                // leaves it off, and the rebuild continues either way.
                if (!ProfilerProvider.RecordExecutions && !DesignMode)
                {
                    var title = new LocalizedString(GetType(), "RecordExecutionsDisabled.Title",
                                                        "Execution Recording Disabled");
                    var message = new LocalizedString(GetType(), "RecordExecutionsDisabled.Message",
                                                          "Recording of profile executions is currently disabled for this performance set.\n\nRecording executions requires more memory than result tracking.\n\nWould you like to enable recording of profile executions now?");

                    if (DialogResult.Yes == MessageBox.Show(this, message, title, MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Question))
                    {
                        ProfilerProvider.RecordExecutions = true;
                    }
                }

                // These are sentinels. The loop below lowers startTime and raises endTime over
                // every execution of every thread, so if endTime is still MinValue afterwards, no
                // executions were found.
                DateTime startTime = DateTime.MaxValue;
                DateTime endTime = DateTime.MinValue;

                var executions = ProfilerProvider.Executions.CreateSnapshot();
                var sortedThreadIds = executions.Keys.ToList();
                // The snapshot's keys are sorted so rows appear in ascending thread-id order.
                sortedThreadIds.Sort((a, b) => a - b);
                foreach (var threadId in sortedThreadIds)
                {
                    var snapshot = executions[threadId];
                    string text;
                    // Unnamed threads show only the id, such as "Thread 7"; named threads show the
                    // name followed by the id in parentheses.
                    if (snapshot.ThreadName == null)
                    {
                        text = new LocalizedString(GetType(), "ThreadIdFormat", "Thread {0}", threadId);
                    }
                    else
                    {
                        text = new LocalizedString(GetType(), "ThreadNameFormat", "{0}({1})", snapshot.ThreadName, threadId);
                    }

                    // In the two-column table the label fills the first cell and the view the
                    // second, giving one row per thread.
                    AddText(text);
                    AddView(snapshot.Executions);

                    foreach (var execution in snapshot.Executions)
                    {
                        if (execution.Started < startTime)
                        {
                            startTime = execution.Started;
                        }

                        var stopped = execution.Started + execution.Duration;
                        if (stopped > endTime)
                        {
                            endTime = stopped;
                        }
                    }
                }

                if (endTime != DateTime.MinValue)
                {
                    // A zero-length span, such as a single execution with zero duration, is
                    // widened to start one second before endTime so the views get a non-empty
                    // range.
                    if ((endTime - startTime) == TimeSpan.Zero)
                    {
                        startTime = endTime - TimeSpan.FromSeconds(1);
                    }

                    // The range is assigned only after every thread has been scanned, so all views
                    // share one time axis; each view then redraws.
                    foreach (var viewer in viewers)
                    {
                        viewer.StartTime = startTime;
                        viewer.EndTime = endTime;
                        viewer.RefreshView();
                    }

                }

                // This runs even when there are no threads, so the table always ends with a
                // stretching row.
                AddPadPanel();
            }
            catch (Exception exc)
            {
                // Any failure while building is shown to the user instead of propagating, and rows
                // added before the failure stay in the table.
                var caption = new LocalizedString(GetType(), "RefreshError.Title", "Executions Viewer");
                var message = new LocalizedString(GetType(), "RefreshError.Message", "Error creating views:\n{0}",
                                                  ExceptionFormatter.FormatUser(exc));
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                layout.ResumeLayout();
            }
        }

        /// <summary>
        /// The empty label takes the first cell of the last row and the panel takes the second. The
        /// panel's 100% row absorbs leftover height so the AutoSize rows above keep their natural
        /// size.
        /// </summary>
        private void AddPadPanel()
        {
            AddText("");
            var padPanel = new Panel {Dock = DockStyle.Fill, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink};
            layout.Controls.Add(padPanel);
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        }

        /// <summary>
        /// Copies layout settings from the designer sample so every row matches it, and records the
        /// view for the time-range pass in RefreshView.
        /// </summary>
        private void AddView(List<ProfileExecution> executions)
        {
            var view = new ProfileExecutionsView();
            view.Resolution = Resolution;
            view.Executions = executions;
            view.Dock = sampleExecutionsView.Dock;
            view.BorderStyle = sampleExecutionsView.BorderStyle;
            view.AutoSizeMode = sampleExecutionsView.AutoSizeMode;
            view.AutoSize = sampleExecutionsView.AutoSize;
            layout.Controls.Add(view);
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            viewers.Add(view);
        }

        private void AddText(string text)
        {
            var label = new Label();
            label.Text = text;
            label.AutoSize = sampleLabel.AutoSize;
            label.Dock = sampleLabel.Dock;
            label.TextAlign = sampleLabel.TextAlign;
            layout.Controls.Add(label);
        }

        private void RefreshToolClick(object sender, EventArgs e)
        {
            RefreshView();
        }

        /// <summary>
        /// Halves the resolution, for example from 100 ms to 50 ms; the setter then rebuilds the
        /// view.
        /// </summary>
        private void ZoomInToolClick(object sender, EventArgs e)
        {
            Resolution = TimeSpan.FromTicks(Resolution.Ticks / ZoomFactor);
        }

        /// <summary>
        /// Doubles the resolution, for example from 100 ms to 200 ms; no upper limit is checked.
        /// </summary>
        private void ZoomOutToolClick(object sender, EventArgs e)
        {
            Resolution = TimeSpan.FromTicks(Resolution.Ticks * ZoomFactor);
        }

        protected TimeSpan Resolution
        {
            get { return resolution; }
            // Values below 1 ms are ignored without notice, and each accepted value rebuilds every
            // row.
            set
            {
                if (value >= MinimumResolution)
                {
                    resolution = value;
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Empties the provider's recorded executions, then rebuilds the table from a fresh
        /// snapshot.
        /// </summary>
        private void ClearToolClick(object sender, EventArgs e)
        {
            ProfilerProvider.Executions.Clear();
            RefreshView();
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The sample label and view set up here act only as templates for AddText and AddView, and
        /// RefreshView removes them from the table.
        /// </summary>
        private void InitializeComponent()
        {
            layout = new TableLayoutPanel();
            sampleExecutionsView = new ProfileExecutionsView();
            sampleLabel = new Label();
            toolbar = new ToolStrip();
            refreshTool = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            zoomInTool = new ToolStripButton();
            zoomOutTool = new ToolStripButton();
            zoomLevelLabel = new ToolStripLabel();
            toolStripSeparator2 = new ToolStripSeparator();
            clearTool = new ToolStripButton();
            layout.SuspendLayout();
            toolbar.SuspendLayout();
            SuspendLayout();
            // 
            // layout
            // 
            layout.AutoScroll = true;
            layout.AutoSize = true;
            layout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            layout.BackColor = SystemColors.Window;
            layout.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            layout.ColumnCount = 2;
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.Controls.Add(sampleExecutionsView, 0, 0);
            layout.Controls.Add(sampleLabel, 0, 0);
            layout.Dock = DockStyle.Fill;
            layout.Location = new Point(0, 25);
            layout.Name = "layout";
            layout.RowCount = 2;
            layout.RowStyles.Add(new RowStyle());
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layout.Size = new Size(711, 125);
            layout.TabIndex = 0;
            // 
            // sampleExecutionsView
            // 
            sampleExecutionsView.AutoSize = true;
            sampleExecutionsView.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            sampleExecutionsView.BackColor = SystemColors.Window;
            sampleExecutionsView.Cursor = Cursors.Cross;
            sampleExecutionsView.Dock = DockStyle.Fill;
            sampleExecutionsView.EndTime = new DateTime(2009, 5, 24, 22, 46, 58, 816);
            sampleExecutionsView.Location = new Point(61, 4);
            sampleExecutionsView.MinimumOverlappedExecutions = 5;
            sampleExecutionsView.Name = "sampleExecutionsView";
            sampleExecutionsView.Padding = new Padding(1);
            sampleExecutionsView.Resolution = TimeSpan.Parse("00:00:00.1000000");
            sampleExecutionsView.Size = new Size(646, 26);
            sampleExecutionsView.StartTime = new DateTime(2009, 5, 24, 22, 45, 58, 816);
            sampleExecutionsView.TabIndex = 0;
            // 
            // sampleLabel
            // 
            sampleLabel.AutoSize = true;
            sampleLabel.Dock = DockStyle.Fill;
            sampleLabel.Location = new Point(4, 1);
            sampleLabel.Name = "sampleLabel";
            sampleLabel.Size = new Size(50, 32);
            sampleLabel.TabIndex = 1;
            sampleLabel.Text = "Thread 2";
            sampleLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // toolbar
            // 
            toolbar.Items.AddRange(new ToolStripItem[]
                                       {
                                           refreshTool,
                                           toolStripSeparator2,
                                           clearTool,
                                           toolStripSeparator1,
                                           zoomInTool,
                                           zoomOutTool,
                                           zoomLevelLabel
                                       });
            toolbar.Location = new Point(0, 0);
            toolbar.Name = "toolbar";
            toolbar.Size = new Size(711, 25);
            toolbar.TabIndex = 2;
            toolbar.Text = "Tools";
            // 
            // refreshTool
            // 
            refreshTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
            refreshTool.Image = Resources.Refresh;
            refreshTool.ImageTransparentColor = Color.Magenta;
            refreshTool.Name = "refreshTool";
            refreshTool.Size = new Size(23, 22);
            refreshTool.Text = "Refresh";
            refreshTool.Click += RefreshToolClick;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 25);
            // 
            // zoomInTool
            // 
            zoomInTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
            zoomInTool.Image = Resources.ZoomIn;
            zoomInTool.ImageTransparentColor = Color.Magenta;
            zoomInTool.Name = "zoomInTool";
            zoomInTool.Size = new Size(23, 22);
            zoomInTool.Text = "Zoom in";
            zoomInTool.Click += ZoomInToolClick;
            // 
            // zoomOutTool
            // 
            zoomOutTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
            zoomOutTool.Image = Resources.ZoomOut;
            zoomOutTool.ImageTransparentColor = Color.Magenta;
            zoomOutTool.Name = "zoomOutTool";
            zoomOutTool.Size = new Size(23, 22);
            zoomOutTool.Text = "Zoom out";
            zoomOutTool.Click += ZoomOutToolClick;
            // 
            // zoomLevelLabel
            // 
            zoomLevelLabel.Name = "zoomLevelLabel";
            zoomLevelLabel.Size = new Size(66, 22);
            zoomLevelLabel.Text = "Resolution:";
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(6, 25);
            // 
            // clearTool
            // 
            clearTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
            clearTool.Image = Resources.Clear;
            clearTool.ImageTransparentColor = Color.Magenta;
            clearTool.Name = "clearTool";
            clearTool.Size = new Size(23, 22);
            clearTool.Text = "Clear";
            clearTool.Click += ClearToolClick;
            // 
            // ProfileExecutionsListView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(layout);
            Controls.Add(toolbar);
            Name = "ProfileExecutionsListView";
            Size = new Size(711, 150);
            layout.ResumeLayout(false);
            layout.PerformLayout();
            toolbar.ResumeLayout(false);
            toolbar.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
