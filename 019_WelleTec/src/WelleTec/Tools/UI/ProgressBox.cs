/*
 * A small tool-window form that shows a details label above a ProgressCtrl and forwards range,
 * step and value calls to it. It runs either as a plain bar that the caller steps itself, or as a
 * timed bar set up by SetupTimer, whose timer starts when the form loads. ShowUntil blocks the
 * calling thread and ticks the bar until an event is signalled, then hides the form and releases
 * its owner. The form reactivates itself whenever it loses focus.
 */
using System;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	public class ProgressBox : System.Windows.Forms.Form
	{
		public enum TimeMode {Absolute, HalfLife}

		private System.Windows.Forms.Label labelDetails;

		private System.ComponentModel.Container components;
		private WelleTec.Tools.UI.ProgressCtrl bar;

		public ProgressBox()
		{
			InitializeComponent();
			labelDetails.Text = "";
		}

		//***********************************************************
		public ProgressBox(int iMinimum, int iMaximum, int iStep)
			: this()
		{
			// This is plain-mode setup: the bar's Timed stays false, so OnLoad does not start a
			// timer.
			Minimum = iMinimum;
			Maximum = iMaximum;
			Step = iStep;
		}

		//***********************************************************
		public ProgressBox(TimeSpan total, TimeSpan step, TimeMode mode): this()
		{
			SetupTimer(total, step, mode);
		}


		//***********************************************************
		public void SetupTimer(TimeSpan total, TimeSpan step, TimeMode mode)
		{
			// Timed is set before ResetProgress because ResetProgress rebuilds the range and timer
			// only in timed mode; the enum is translated into the bar's own ProgressTimeMode.
			bar.Timed = true;
			bar.TotalTime = total;
			bar.TimePerStep = step;
			bar.TimeMode = 
				(mode == TimeMode.HalfLife) ? ProgressTimeMode.HalfLife:
				ProgressTimeMode.Absolute;
			bar.ResetProgress();
		}

		//---------------------------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		//***********************************************************
		public void ShowUntil(Form owner, AutoResetEvent eventClose, bool bForceToMaxBeforeReturn, int msDisplayMaxTime)
		{
			Show(owner);
			// Each wait times out after one TimePerStep, and every timeout advances the bar by
			// hand; a signal on eventClose ends the loop. For example, with a 1 s step and the
			// event set after 3.5 s, the bar gets three ticks.
			while (!eventClose.WaitOne(bar.TimePerStep, false))
			{
				bar.TimerTick();
			}
			Hide(bForceToMaxBeforeReturn, msDisplayMaxTime);
		}

		//---------------------------------------------------------------------
		public void Show(Form owner)
		{
			if (owner != null)
			{
				// The owner link is made before CenterToParent so there is a parent to center on;
				// Refresh paints the form immediately instead of waiting for the message loop.
				owner.AddOwnedForm(this);
				CenterToParent();
			}
			base.Show();
			Refresh();
			Activate();
		}

		//***********************************************************
		public void Hide(bool bForceToMax, int msDelay)
		{
			if (bForceToMax)
			{
				ForceToMax();
			}
			// The steps run in order: fill the bar, hold the finished display for msDelay
			// milliseconds on the calling thread, hide, then detach from the owner.
			DoDelayBeforeEnd(msDelay);
			base.Hide();
			UnhookOwner();
		}

		//---------------------------------------------------------------------
		private void UnhookOwner()
		{
			if (Owner != null)
			{
				// The owner is activated before the link is removed, so focus goes back to it once
				// the box is hidden.
				Owner.Activate();
				Owner.RemoveOwnedForm(this);
			}
		}

		//***********************************************************
		public void DoDelayBeforeEnd(int msDelay)
		{
			if (msDelay > 0)
			{
				System.Threading.Thread.Sleep(msDelay);
			}
		}

		//***********************************************************
		public void ForceToMax()
		{
			bar.Value = bar.Maximum;
			Update();
		}


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			if (!DesignMode)
			{
				// This is skipped in the designer. StartTimer checks Timed itself, so untimed
				// boxes load without the exception that ProgressCtrl.StartTimer would throw.
				StartTimer();
			}
		}

		//***********************************************************
		public void Close(bool bForceToMax, int msDelay)
		{
			// These are the same steps as Hide, but the method ends with Close instead of hiding
			// and unhooking the owner.
			if (bForceToMax)
			{
				bar.Value = bar.Maximum;
			}
			if (msDelay > 0)
			{
				System.Threading.Thread.Sleep(msDelay);
			}
			Close();
		}

		//------------------------------------------------------------------
		public string Details
		{
			get { return labelDetails.Text; }
			set { labelDetails.Text = value; }
		}

		//---------------------------------------------------------------------
		public void StartTimer()
		{
			if (bar.Timed)
			{
				bar.StartTimer();
			}
		}

		//---------------------------------------------------------------------
		public void StopTimer()
		{
			bar.StopTimer();
		}

		//***********************************************************
		public void PerformStep()
		{
			bar.PerformStep();
		}

		//***********************************************************
		public void Increment(int iAmount)
		{
			bar.Increment(iAmount);
		}


		//***********************************************************
		public void TimerTick()
		{
			bar.TimerTick();
		}



		//***********************************************************
		public int Minimum
		{
			get { return bar.Minimum; }
			set { bar.Minimum = value; }
		}

		//***********************************************************
		public int Maximum
		{
			get { return bar.Maximum; }
			set { bar.Maximum = value; }
		}

		//***********************************************************
		public int Step
		{
			get { return bar.Step; }
			set { bar.Step = value; }
		}

		//***********************************************************
		public int Value
		{
			get { return bar.Value; }
			// The value is clamped to the bar's range, e.g. 150 with Maximum 100 becomes 100, and
			// -5 with Minimum 0 becomes 0.
			set { bar.Value = Math.Max(Math.Min(value, bar.Maximum), bar.Minimum); }
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelDetails = new System.Windows.Forms.Label();
			this.bar = new WelleTec.Tools.UI.ProgressCtrl();
			this.SuspendLayout();
			// 
			// labelDetails
			// 
			this.labelDetails.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.labelDetails.Location = new System.Drawing.Point(16, 12);
			this.labelDetails.Name = "labelDetails";
			this.labelDetails.Size = new System.Drawing.Size(272, 28);
			this.labelDetails.TabIndex = 1;
			this.labelDetails.Text = "This text is replaced at runtime by whatever text is specified.  This text is jus" +
				"t to get an idea of spacing.";
			this.labelDetails.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bar
			// 
			this.bar.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.bar.Location = new System.Drawing.Point(16, 52);
			this.bar.Maximum = 100;
			this.bar.Minimum = 0;
			this.bar.Name = "bar";
			this.bar.Size = new System.Drawing.Size(272, 24);
			this.bar.Step = 10;
			this.bar.TabIndex = 2;
			this.bar.Value = 0;
			// 
			// ProgressBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(302, 90);
			this.ControlBox = false;
			this.Controls.Add(this.labelDetails);
			this.Controls.Add(this.bar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = " ";
			this.Deactivate += new System.EventHandler(this.ProgressBox_Deactivate);
			this.ResumeLayout(false);

		}
		#endregion

		private void ProgressBox_Deactivate(object sender, System.EventArgs e)
		{
			// Pulling activation back whenever the box is deactivated keeps it in the foreground
			// while it is shown.
			Activate();
		}
	}
}
