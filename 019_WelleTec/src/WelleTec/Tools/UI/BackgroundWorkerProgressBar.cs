using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
    /// <summary>
    /// Control that provides clean tracking of a BackgroundWorker's progress, knowledge
    /// of when the worker has completed, and presentation of exceptions the worker raised (if any)
    /// </summary>
    public class BackgroundWorkerProgressBar : System.Windows.Forms.UserControl
    {
        #region Member Data

        // Defaults
        private const bool   DefaultForceToMaxWhenComplete = true;
        private const bool   DefaultAutoProgressMessageExtraction = true;
        private const BackgroundWorkerProgressMode DefaultMode = BackgroundWorkerProgressMode.ProgressChangedEvents;

        /// <summary>
        /// Mode is read only in Start, so changing it while a worker runs takes effect on the next
        /// Start.
        /// </summary>
        private BackgroundWorkerProgressMode mode    = DefaultMode;
        /// <summary>
        /// Reset by each Start; elapsed-time progress is measured from this moment.
        /// </summary>
        private DateTime startingTime = DateTime.Now;
        /// <summary>
        /// Zero by default, and with zero the elapsed-time progress stays at the minimum.
        /// </summary>
        private TimeSpan totalDuration;

        private bool forceToMaxWhenComplete = DefaultForceToMaxWhenComplete;
        /// <summary>
        /// Wait between a worker finishing without error and Completed being raised. A failed
        /// worker ignores it and is reported after 1 ms.
        /// </summary>
        private TimeSpan completionDelay    = TimeSpan.FromMilliseconds(250);
        private bool autoProgressMessageExtraction = DefaultAutoProgressMessageExtraction;

        private Exception           error;
        private bool                cancelled;
        private ProgressTracker     tracker;

        /// <summary>
        /// Guards tracker, which both ProgressChanged and the tracker timer tick read and replace.
        /// </summary>
        private readonly object     progressLock      = new object();
        /// <summary>
        /// Windows Forms timers tick on the UI thread, so their handlers may update the controls
        /// directly.
        /// </summary>
        private readonly Timer      progressTimer;
        private readonly Timer      completionTimer;
        private readonly Timer      progressTrackerTimer;

        #endregion

        #region Construction

        public BackgroundWorkerProgressBar()
        {
            InitializeComponent();

            // Setup progress timer.  If we're running without events, this will update the progress bar
            // based on estimated progress.  If we're running with events, it will also continue updating the
            // progress bar until the first ProgressChanged event arrives.
            progressTimer = new Timer();
            progressTimer.Tick += new EventHandler(progressTimer_Tick);
            // A 250 ms poll: with a TotalDuration of 10 s, each tick moves the bar about
            // 0.25/10*1000 = 25 of its 1000 units.
            progressTimer.Interval = 250;
            progressTimer.Enabled  = false;

            progressTrackerTimer = new Timer();
            progressTrackerTimer.Tick += new EventHandler(progressTrackerTrimer_Tick);
            progressTrackerTimer.Interval = 250;
            progressTrackerTimer.Enabled  = false;

            // Setup timer to delay reporting of actual completion of work.  When the work ends,
            // this timer will be configured to wait a small time period (e.g. ¼ second) and then
            // raise the completed event; that way, it appears to the user that work ended just-after
            // the-moment-it-really-will... but not until we've updated the progress and status one 
            // last time.
            completionTimer = new Timer();
            completionTimer.Tick += new EventHandler(completionTimer_Tick);

            // BackgroundWorkerProgressBar progress is configured as an integral 0-1000, to provide
            // sufficient resolution for the time-based progress mode.  This drives the progress bar a
            // bit more smoothly, anyway.
            progressBar1.Minimum =    0;
            // Every percentage is multiplied by 10 to fit this range, so 37% becomes 370.
            progressBar1.Maximum = 1000;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Placeholder text only in the designer, so the auto-sized labels stay visible while
            // laying out a form. At run time they keep whatever text the host sets.
            if (this.DesignMode)
            {
                labelAbove.Text = "Progress label";
                labelBelow.Text = "Optional progress details appear here";
            }
        }

        #endregion
        #region Monitoring

        /// <summary>
        /// Resets the previous outcome, subscribes to the worker and then starts it. Subscribing
        /// before RunWorkerAsync means RunWorkerCompleted cannot fire unobserved.
        /// </summary>
        public void Start(BackgroundWorker worker)
        {
            // Validate arguments
            if (worker == null)
                throw new ArgumentNullException("worker");

            // Note: not strictly necessary.  But this represents a race condition for us, and if 
            // it happens, consumers have almost certainly wired it up incorrectly.
            if (worker.IsBusy)
                throw new InvalidOperationException("Attempting to monitor a worker that is already running represents a race condition; the completed event could be missed and the control would hang.");

            // Defaults
            this.error     = null;
            this.cancelled = false;
            this.tracker = null;

            // Subscribe
            this.startingTime = DateTime.Now;
            // The bar starts at 0 before any timer can tick.
            this.SetProgress(this.progressBar1.Minimum);
            // Every mode except MessagesOnly runs the elapsed-time timer. In ProgressChangedEvents
            // mode it stops at the first progress report, otherwise when the worker completes.
            this.progressTimer.Enabled = (this.mode != BackgroundWorkerProgressMode.MessagesOnly);
            // The tracker timer is only turned on once a report brings a time-based tracker.
            this.progressTrackerTimer.Enabled = false;
            // Both handlers are removed in RunWorkerCompleted, so a worker passed to Start again
            // does not collect duplicate handlers.
            worker.ProgressChanged     += new ProgressChangedEventHandler    (this.ProgressChanged);
            worker.RunWorkerCompleted  += new RunWorkerCompletedEventHandler (this.RunWorkerCompleted);

            // Start'er up
            worker.RunWorkerAsync();
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// A ProgressTracker in UserState takes precedence over ProgressPercentage. Its percentage
        /// is scaled by 10 and truncated, so 42.57 becomes 425.
        /// </summary>
        private void ProgressChanged(object sender, ProgressChangedEventArgs e) 
        {
            lock (this.progressLock)
            {
                // Reported progress replaces the elapsed-time estimate from here on
                if (this.mode == BackgroundWorkerProgressMode.ProgressChangedEvents)
                    this.progressTimer.Enabled = false;

                // Handle progress tracker by disabling its timer and using its updates
                this.tracker = e.UserState as ProgressTracker;
                if (this.tracker != null)
                {
                    // Handle progress directly
                    this.SetProgress((int)(this.tracker.CurrentPercentage * 10));

                    // If we're tracking a (potentially) nested tracker and it has a message,
                    // that will win.  Otherwise, just try it as a string.
                    string message = this.tracker.GetSubTrackerMessage();
                    // A non-empty message from a sub-tracker takes precedence over the tracker's
                    // own Message.
                    ProgressMessage = !String.IsNullOrEmpty(message)
                       ? message : this.tracker.Message;
                }
                else
                {
                    // Handle progress normally
                    this.SetProgress(e.ProgressPercentage*10);

                    // Handle the enhanced user state
                    if (this.autoProgressMessageExtraction && (e.UserState != null))
                        ProgressMessage = e.UserState.ToString();
                }                

                // If the tracker is time-based, keep its timer running so progress advances
                // between reports.
                this.progressTrackerTimer.Enabled = ((this.tracker != null) && this.tracker.IsTimeBased);
            }
        }

        /// <summary>
        /// Re-reads the tracker's percentage so a time-based tracker keeps advancing between
        /// reports.
        /// </summary>
        private void progressTrackerTrimer_Tick(object sender, EventArgs e)
        {
            lock (this.progressLock)
            {
                if (this.tracker != null)
                    this.SetProgress((int)(this.tracker.CurrentPercentage*10));
            }
        }

        /// <summary>
        /// The sender must be the worker that was passed to Start, because the handlers are removed
        /// from it here.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) 
        {
            // Unsubscribe
            ((BackgroundWorker)sender).ProgressChanged    -= new ProgressChangedEventHandler    (this.ProgressChanged);
            ((BackgroundWorker)sender).RunWorkerCompleted -= new RunWorkerCompletedEventHandler (this.RunWorkerCompleted);

            // No progress when we've started stopping!
            this.progressTimer.Enabled = false;
            this.progressTrackerTimer.Enabled = false;

            // Record Results
            this.error     = e.Error;
            // Cancelled is recorded only when there is no error, and otherwise stays false from
            // Start. ForceToMaxWhenComplete also fills the bar for a cancelled worker.
            if (this.error == null)
            {
                this.cancelled = e.Cancelled;

                if (this.ForceToMaxWhenComplete)
                    this.SetProgress(progressBar1.Maximum);

                // For synchronous notification, set 1ms to ensure prompt notification
                int ms = (int)this.completionDelay.TotalMilliseconds;
                // A zero or negative delay gives an interval below 1, which Timer.Interval
                // rejects, so it is raised to 1 ms.
                if (ms < 1) ms = 1;
                this.completionTimer.Interval = ms;
            }
            else
            {
                // For synchronous notification, set 1ms to ensure prompt notification
                this.completionTimer.Interval = 1;
            }

            // Wait just a quick second, will you...?
            this.completionTimer.Start();
        }

        /// <summary>
        /// Fires once: the timer is stopped on the first tick and Completed is then raised.
        /// </summary>
        private void completionTimer_Tick(object sender, EventArgs e)
        {
            this.completionTimer.Stop();
            this.OnCompleted();
        }

        #endregion
        #region Completed

        [Browsable(true), 
         Category("Action"),
         Description("Occurs when the worker has completed.")]
        public event EventHandler Completed;

        /// <summary>
        /// Error and Cancelled already hold the worker's outcome when this is raised.
        /// </summary>
        protected virtual void OnCompleted() 
        {
            if (this.Completed != null)
                this.Completed(this, EventArgs.Empty);
        }
        #endregion
        #region Time-based Progress

        /// <summary>
        /// Example: with a TotalDuration of 20 s and 5 s elapsed, 5/20*1000 = 250, a quarter of the
        /// bar. Once the duration has passed, the value exceeds 1000 and is clamped.
        /// </summary>
        private void progressTimer_Tick(object sender, EventArgs e)
        {
            // Determine completion percentage
            double percentComplete = 0;

            // Progress based purely on elapsed time
            TimeSpan duration   = this.TotalDuration;
            double totalSeconds = duration.TotalSeconds;
            duration = DateTime.Now - startingTime;
            double elapsedSeconds = duration.TotalSeconds;
            // A TotalDuration of zero leaves the bar at 0.
            percentComplete = (totalSeconds > 0) ? elapsedSeconds/totalSeconds*1000 : 0;

            this.SetProgress((int)Math.Round(percentComplete));
        }

        /// <summary>
        /// Takes 0–1000 units and clamps them to the bar's range, because ProgressBar.Value throws
        /// on values outside Minimum..Maximum.
        /// </summary>
        private void SetProgress(int valueTimes10)
        {
            if (valueTimes10 < this.progressBar1.Minimum)
                valueTimes10 = this.progressBar1.Minimum;

            if (valueTimes10 > this.progressBar1.Maximum)
                valueTimes10 = this.progressBar1.Maximum;

            progressBar1.Value = valueTimes10;
        }

        #endregion

        #region Properties

        [Browsable(true), 
         Category("Appearance"),
         Description("Text summarizing what the progress represents."), 
         DefaultValue(true)]
        public string ProgressLabel
        {
            get
            {
                return this.labelAbove.Text;
            }
            set
            {
                this.labelAbove.Text = value;
            }
        }

        [Browsable(true), 
         Category("Appearance"),
         Description("Text providing details about what is happening right now."), 
         DefaultValue(true)]
        public string ProgressMessage
        {
            get
            {
                return this.labelBelow.Text;
            }
            set
            {
                this.labelBelow.Text = value;
            }
        }

        [Browsable(true), 
         Category("Appearance"),
         Description("Whether to perform a ToString on the object passed to ReportProgress."), 
         DefaultValue(true)]
        public bool AutoProgressMessageExtraction
        {
            get
            {
                return this.autoProgressMessageExtraction;
            }
            set
            {
                this.autoProgressMessageExtraction = value;
            }
        }

        [Browsable(true), 
         Category("Behavior"),
         Description("Mode by which progress will be updated."), 
         DefaultValue(BackgroundWorkerProgressMode.ProgressChangedEvents)]
        public BackgroundWorkerProgressMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        [Browsable(true), 
         Category("Behavior"),
         Description("Total duration for time-base modes."), 
         DefaultValue(BackgroundWorkerProgressMode.ProgressChangedEvents)]
        public TimeSpan TotalDuration
        {
            get { return totalDuration; }
            set { totalDuration = value; }
        }
        
        [Browsable(true), 
         Category("Appearance"),
         Description("True to force progress bar to 100% when the worker indicates successfull completion."), 
         DefaultValue(BackgroundWorkerProgressBar.DefaultForceToMaxWhenComplete)]
        public bool ForceToMaxWhenComplete
        {
            get { return forceToMaxWhenComplete; }
            set { forceToMaxWhenComplete = value; }
        }

        /// <summary>
        /// Only applies to completion without an error.
        /// </summary>
        [Browsable(false)]
        public TimeSpan CompletionDelay
        {
            get { return this.completionDelay; }
            set { this.completionDelay = value; }
        }

        /// <summary>
        /// Null until the worker completes, and reset by each Start.
        /// </summary>
        public Exception Error
        { 
            get { return this.error; }
        }

        /// <summary>
        /// Always false when Error is set.
        /// </summary>
        public bool Cancelled
        { 
            get { return this.cancelled; }
        }


        #endregion
        #region Designer Generated Code
		
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose( disposing );
        }


        private System.Windows.Forms.Label labelAbove;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label   labelBelow;
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;

        #endregion
        #region Windows Form Designer generated code
		
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelAbove = new System.Windows.Forms.Label();
            this.labelBelow = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.progressBar1.Location = new System.Drawing.Point(0, 18);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(0);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(355, 15);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 0;
            // 
            // labelAbove
            // 
            this.labelAbove.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAbove.AutoEllipsis = true;
            this.labelAbove.AutoSize = true;
            this.labelAbove.Location = new System.Drawing.Point(0, 0);
            this.labelAbove.Margin = new System.Windows.Forms.Padding(0, 0, 3, 5);
            this.labelAbove.Name = "labelAbove";
            this.labelAbove.Size = new System.Drawing.Size(352, 13);
            this.labelAbove.TabIndex = 1;
            // 
            // labelBelow
            // 
            this.labelBelow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelBelow.AutoEllipsis = true;
            this.labelBelow.AutoSize = true;
            this.labelBelow.Location = new System.Drawing.Point(0, 38);
            this.labelBelow.Margin = new System.Windows.Forms.Padding(0, 5, 3, 0);
            this.labelBelow.Name = "labelBelow";
            this.labelBelow.Size = new System.Drawing.Size(352, 13);
            this.labelBelow.TabIndex = 2;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelAbove, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelBelow, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.progressBar1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(355, 51);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // BackgroundWorkerProgressBar
            // 
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "BackgroundWorkerProgressBar";
            this.Size = new System.Drawing.Size(355, 51);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
}
}
