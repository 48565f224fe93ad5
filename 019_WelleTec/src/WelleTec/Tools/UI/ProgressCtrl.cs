/*
 * Wraps a ProgressBar that can either be stepped by callers or advanced by a Windows Forms timer.
 * In timed mode ResetProgress maps the bar's range to milliseconds of TotalTime and its step to
 * milliseconds of TimePerStep. Each timer tick calls TimerTick, which in HalfLife mode halves the
 * step every time the value passes the next halfway mark, so the bar slows as it nears the end.
 * Timing must be configured and ResetProgress called (OnLoad does this) before StartTimer.
 */
using System;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Progress bar control that can advance on its own timer.
	/// </summary>
	public class ProgressCtrl : System.Windows.Forms.UserControl
	{
		private ProgressBar bar = null;
		private System.Windows.Forms.Timer timer;
		private const bool DefTimed = true;

		private const ProgressTimeMode DefTimeMode = ProgressTimeMode.HalfLife;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// This is the value at which the next HalfLife slowdown happens, in the same millisecond
		/// units as the bar.
		/// </summary>
		int msNextHalf;
		bool timed = DefTimed;
		TimeSpan totalTime = TimeSpan.FromSeconds(10);
		TimeSpan timePerStep = TimeSpan.FromSeconds(1);
		ProgressTimeMode timeMode = DefTimeMode;


		public ProgressCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The control starts untimed; callers opt in through Timed, which ResetProgress and
			// StartTimer both check.
			Timed = false;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			ResetProgress();
		}


		//---------------------------------------------------------------------
		public void ResetProgress()
		{
			if (timed)
			{
				if (timeMode == ProgressTimeMode.HalfLife)
				{
					// Example: a 10 s TotalTime and a 1 s TimePerStep give Maximum 10000, Step
					// 1000 and a first halfway mark at 5000.
					msNextHalf = Convert.ToInt32(totalTime.TotalMilliseconds) / 2;
				}

				bar.Minimum = 0;
				bar.Maximum = Convert.ToInt32(totalTime.TotalMilliseconds);
				bar.Step = Convert.ToInt32(timePerStep.TotalMilliseconds);

				// A new timer is created here with the current TimePerStep as its interval;
				// StartTimer, StopTimer and the TimePerStep setter act on whichever timer the
				// field holds.
				timer = new System.Windows.Forms.Timer();
				timer.Tick += new EventHandler(TimerEvent);
				timer.Interval = Convert.ToInt32(timePerStep.TotalMilliseconds);
			}
		}

		//---------------------------------------------------------------------
		protected void TimerEvent(object sender, EventArgs e)
		{
			TimerTick();
			if (bar.Value >= bar.Maximum)
			{
				// The timer stops once the bar reaches Maximum, which Value never exceeds because
				// its setter clamps.
				timer.Stop();
			}
		}


		//---------------------------------------------------------------------
		public void TimerTick()
		{
			bar.PerformStep();

			// Continuing the example: at 5000 the next mark becomes 5000 + (10000 - 5000) / 2 =
			// 7500 and Step drops to 500; at 7500 the mark becomes 8750 and Step drops to 250.
			// Step stops halving at 1, so the bar keeps moving.
			if ((TimeMode == ProgressTimeMode.HalfLife) && (bar.Value >= msNextHalf))
			{
				msNextHalf = msNextHalf + (bar.Maximum - bar.Value) / 2;
				if (Step >= 2)
				{
					Step = Step / 2;
				}
			}
		}


		//---------------------------------------------------------------------
		public void StartTimer()
		{
			if (timed)
			{
				timer.Start();
			}
			else
			{
				throw new InvalidOperationException("The progress control is not configured for timed operation.");
			}
		}



		/// <summary>
		/// A timer that is not running is left alone.
		/// </summary>
		public void StopTimer()
		{
			if (timer.Enabled)
			{
				timer.Stop();
			}
		}


		//---------------------------------------------------------------------
		public void PerformStep()
		{
			// This goes through the Value setter, so an overshoot is clamped rather than passed to
			// the ProgressBar, which rejects out-of-range values.
			Value = Value + Step;
		}


		//---------------------------------------------------------------------
		public void Increment(int iAmount)
		{
			Value = Value + iAmount;
		}


		//------------------------------------------------------------------
		[Category("Progress")]
		[Description("Minimum value represented by progress bar")]
		[DefaultValue(0)]
		public int Minimum
		{
			get { return bar.Minimum; }
			set { bar.Minimum = value; }
		}

		//------------------------------------------------------------------
		[Category("Progress")]
		[Description("Maximum value represented by progress bar")]
		[DefaultValue(100)]
		public int Maximum
		{
			get { return bar.Maximum; }
			set { bar.Maximum = value; }
		}


		//------------------------------------------------------------------
		[Category("Progress")]
		[Description("Amount PerformStep method will add to current Value")]
		[DefaultValue(10)]
		public int Step
		{
			get { return bar.Step; }
			set { bar.Step = value; }
		}

		//------------------------------------------------------------------
		[Category("Progress")]
		[Description("Current value represented by the progress bar")]
		[DefaultValue(0)]
		public int Value
		{
			get { return bar.Value; }
			// The value is clamped into [Minimum, Maximum], e.g. 12000 with Maximum 10000 becomes
			// 10000.
			set { bar.Value = Math.Max(Math.Min(value, bar.Maximum), bar.Minimum); }
		}

		//------------------------------------------------------------------
		[Category("Progress")]
		[Description("Indicates whether to used timed progress when true or standard progress when false.")]
		[DefaultValue(DefTimed)]
		public bool Timed
		{
			get { return timed; }
			set { timed = value; }
		}


		//------------------------------------------------------------------
		[Category("Progress")]
		[Description("Total time for progress when in a timed mode")]
		public TimeSpan TotalTime
		{
			get { return totalTime; }
			set { totalTime= value; }
		}


		//------------------------------------------------------------------
		[Category("Progress")]
		[Description("Time for each step of progress when in timed mode")]
		public TimeSpan TimePerStep
		{
			get { return timePerStep; }
			set 
			{ 
				timePerStep = value; 
				// The interval on the current timer changes right away, but the bar's Step keeps
				// its old value until ResetProgress runs; Convert.ToInt32 rounds to whole
				// milliseconds.
				timer.Interval = Convert.ToInt32(value.TotalMilliseconds);
			}
		}

		//------------------------------------------------------------------
		[Category("Progress")]
		[Description("The mode used for timed progress.  This value is only used when Timed is true.")]
		[DefaultValue(DefTimeMode)]
		public ProgressTimeMode TimeMode
		{
			get { return timeMode; }
			set { timeMode = value; }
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


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.bar = new System.Windows.Forms.ProgressBar();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// bar
			// 
			this.bar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.bar.Location = new System.Drawing.Point(0, 0);
			this.bar.Name = "bar";
			this.bar.Size = new System.Drawing.Size(272, 24);
			this.bar.TabIndex = 0;
			// 
			// timer
			// 
			this.timer.Tick += new System.EventHandler(this.TimerEvent);
			// 
			// ProgressCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.bar);
			this.Name = "ProgressCtrl";
			this.Size = new System.Drawing.Size(272, 24);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
