/*
 * A wizard page that runs a BackgroundWorker through a BackgroundWorkerProgressBar and chooses
 * where to go next once the work ends. OnPageBegin needs a worker that is set and idle; it locks
 * Next and Back, saves the Cancel state, and hands the worker to the progress bar. While the
 * worker runs, OnCancel turns Cancel clicks into CancelAsync. When the progress bar raises
 * Completed, progressBar_Completed restores Cancel and, from the Error and Cancelled values,
 * either clicks Next or sets up the Next and Back buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.UI.Wizard
{
	public class WizardWorkerPage : WizardPage
	{
		private BackgroundWorker worker;
		private Label cancelMessage;
		private Label labelPageMessage;
		private TableLayoutPanel tableLayoutPanel1;
		private IContainer components;
		/// <summary>
		/// Every auto-advance and back-enable default is true, so with untouched settings the page
		/// moves on after success, error and cancel alike.
		/// </summary>
		private const bool defaultAutoAdvanceOnSuccess = true;
		private const bool defaultAutoAdvanceOnError = true;
		private const bool defaultAutoAdvanceOnCancel = true;
		private const bool defaultEnableBackOnError = true;
		private const bool defaultEnableBackOnCancel = true;
		private bool autoAdvanceOnError = defaultAutoAdvanceOnError;
		private bool autoAdvanceOnSuccess = defaultAutoAdvanceOnSuccess;
		private bool autoAdvanceOnCancel = defaultAutoAdvanceOnCancel;
		private bool enableBackOnError = defaultEnableBackOnError;
		private bool enableBackOnCancel = defaultEnableBackOnCancel;
		/// <summary>
		/// Holds the Cancel button's enabled state from before the work started;
		/// progressBar_Completed puts it back.
		/// </summary>
		private bool savedEnableCancel;
		private BackgroundWorkerProgressBar progressBar;

		/// <summary>
		/// InitializeComponent fills the message, title and subtitle with placeholder text, which
		/// is blanked here so nothing shows until callers set it.
		/// </summary>
		public WizardWorkerPage()
		{
			this.InitializeComponent();
			this.labelPageMessage.Text = "";
			this.Title = "";
			this.Subtitle = "";
		}

		public WizardWorkerPage(BackgroundWorker worker)
			: this()
		{
			this.Worker = worker;
		}

		protected override void OnPageBegin()
		{
			// Both checks run before base.OnPageBegin, so a missing or busy worker throws before
			// the buttons are locked or the worker is handed over.
			if (this.Worker == null)
				throw new Exception("Valid worker must be set prior to OnPageBegin.");
			if (this.Worker.IsBusy)
				throw new InvalidOperationException("A worker that is already running represents a race condition; the completed event could be missed and the page would get stuck.");

			base.OnPageBegin();

			// Next and Back stay off for the whole run; Cancel is enabled only if the worker
			// supports cancellation, and the hint label follows the same rule.
			this.EnableNext = false;
			this.EnableBack = false;

			this.savedEnableCancel = this.EnableCancel;
			this.EnableCancel = this.Worker.WorkerSupportsCancellation;
			this.cancelMessage.Visible = this.Worker.WorkerSupportsCancellation;

			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			// The progress bar's Completed event, wired in InitializeComponent, is what later
			// calls progressBar_Completed.
			this.progressBar.Start(this.Worker);
		}

		/// <summary>
		/// While the worker runs, only asks it to stop; setting e.Cancel keeps the wizard open until the progress
		/// bar reports completion.
		/// </summary>
		protected override void OnCancel(WizardCancelableEventArgs e)
		{
			if (this.Worker != null && this.Worker.IsBusy)
			{
				if (this.Worker.WorkerSupportsCancellation)
					this.Worker.CancelAsync();
				// The close request is refused while the worker is busy even when it cannot be
				// cancelled, so the wizard cannot close in the middle of a run.
				e.Cancel = true;
			}
			else
			{
				base.OnCancel(e);
			}
		}

		private void progressBar_Completed(object sender, EventArgs e)
		{
			// work is finished...

			// restore previous cancel (and associated) button settings
			this.EnableCancel = this.savedEnableCancel;
			this.cancelMessage.Visible = false;
			this.Cursor = System.Windows.Forms.Cursors.Default;

			// Continue after error? Continue after cancel? Continue

			bool completed = this.Error == null && !this.Cancelled;

			// Example: Error set, AutoAdvanceOnError false and EnableBackOnError true leave Next
			// off and show an enabled Back; a success with AutoAdvanceOnSuccess false enables Next
			// while Back is disabled and hidden.
			if ((this.AutoAdvanceOnError && this.Error != null)
				|| (this.AutoAdvanceOnCancel && this.Cancelled)
				|| (this.AutoAdvanceOnSuccess && completed))
			{
				this.PerformClickNext();
			}
			else
			{
				this.EnableNext = completed;
				this.EnableBack = (this.EnableBackOnError && this.Error != null)
					|| (this.EnableBackOnCancel && this.Cancelled);
				// Back is shown only when it is enabled, so after a success that does not
				// auto-advance it stays hidden.
				this.ShowBack = this.EnableBack;
			}
		}

		[Category("Behavior")]
		[Browsable(true)]
		[Description("Background worker being managed by this page.")]
		public BackgroundWorker Worker
		{
			get { return this.worker; }
			set { this.worker = value; }
		}

		/// <summary>
		/// Error and Cancelled are read straight from the progress bar; progressBar_Completed
		/// checks these two values to choose between advancing and setting the buttons.
		/// </summary>
		public Exception Error
		{
			get { return this.progressBar.Error; }
		}

		public bool Cancelled
		{
			get { return this.progressBar.Cancelled; }
		}

		[Category("Appearance")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Text displayed at top of page above progress.")]
		public string PageMessage
		{
			get { return this.labelPageMessage.Text; }
			set { this.labelPageMessage.Text = value; }
		}

		[Category("Appearance")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Text displayed at top of page above progress.")]
		public string ProgressLabel
		{
			get { return this.progressBar.ProgressLabel; }
			set { this.progressBar.ProgressLabel = value; }
		}

		[Category("Behavior")]
		[DefaultValue(defaultAutoAdvanceOnError)]
		[Browsable(true)]
		[Description("True to automatically go to the next page when an error occurs, false otherwise.")]
		public bool AutoAdvanceOnError
		{
			get { return this.autoAdvanceOnError; }
			set { this.autoAdvanceOnError = value; }
		}

		[Category("Behavior")]
		[DefaultValue(defaultAutoAdvanceOnSuccess)]
		[Browsable(true)]
		[Description("True to automatically go to the next page when work completes successfully, false otherwise.")]
		public bool AutoAdvanceOnSuccess
		{
			get { return this.autoAdvanceOnSuccess; }
			set { this.autoAdvanceOnSuccess = value; }
		}

		[Category("Behavior")]
		[DefaultValue(defaultAutoAdvanceOnCancel)]
		[Browsable(true)]
		[Description("True to automatically go to the next page when work is cancelled, false otherwise.")]
		public bool AutoAdvanceOnCancel
		{
			get { return this.autoAdvanceOnCancel; }
			set { this.autoAdvanceOnCancel = value; }
		}

		[Category("Behavior")]
		[DefaultValue(defaultEnableBackOnError)]
		[Browsable(true)]
		[Description("True to enable back button when an error occurs, false otherwise.")]
		public bool EnableBackOnError
		{
			get { return this.enableBackOnError; }
			set { this.enableBackOnError = value; }
		}

		[Category("Behavior")]
		[DefaultValue(defaultEnableBackOnCancel)]
		[Browsable(true)]
		[Description("True to enable back button when work is cancelled, false otherwise.")]
		public bool EnableBackOnCancel
		{
			get { return this.enableBackOnCancel; }
			set { this.enableBackOnCancel = value; }
		}

		/// <summary>
		/// Lets derived and same-assembly code reach the progress bar control directly.
		/// </summary>
		protected internal BackgroundWorkerProgressBar ProgressBar
		{
			get { return progressBar; }
		}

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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cancelMessage = new System.Windows.Forms.Label();
			this.labelPageMessage = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.progressBar = new WelleTec.Tools.UI.BackgroundWorkerProgressBar();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelMessage
			// 
			this.cancelMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.cancelMessage.Location = new System.Drawing.Point(0, 296);
			this.cancelMessage.Name = "cancelMessage";
			this.cancelMessage.Size = new System.Drawing.Size(500, 16);
			this.cancelMessage.TabIndex = 4;
			this.cancelMessage.Text = "Click Cancel to stop.";
			// 
			// labelPageMessage
			// 
			this.labelPageMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.labelPageMessage.AutoSize = true;
			this.labelPageMessage.Location = new System.Drawing.Point(8, 5);
			this.labelPageMessage.Name = "labelPageMessage";
			this.labelPageMessage.Size = new System.Drawing.Size(484, 13);
			this.labelPageMessage.TabIndex = 6;
			this.labelPageMessage.Text = "Text assigned to the PageMessage property goes here at runtime.";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.labelPageMessage, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.progressBar, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 22.22222F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 77.77778F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(500, 296);
			this.tableLayoutPanel1.TabIndex = 7;
			// 
			// progressBar
			// 
			this.progressBar.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.progressBar.AutoSize = true;
			this.progressBar.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.progressBar.CompletionDelay = System.TimeSpan.Parse("00:00:00.2500000");
			this.progressBar.Location = new System.Drawing.Point(72, 68);
			this.progressBar.Name = "progressBar";
			this.progressBar.ProgressLabel = "Progress label";
			this.progressBar.ProgressMessage = "Optional progress details appear here";
			this.progressBar.Size = new System.Drawing.Size(355, 51);
			this.progressBar.TabIndex = 7;
			this.progressBar.TotalDuration = System.TimeSpan.Parse("00:00:00");
			this.progressBar.Completed += new System.EventHandler(this.progressBar_Completed);
			// 
			// WizardWorkerPage
			// 
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.cancelMessage);
			this.EnableNext = false;
			this.Name = "WizardWorkerPage";
			this.ShowBack = false;
			this.Subtitle = "Set your Subtitle text in the designer.";
			this.Title = "Set your Title text in the designer.";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
