using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Runs a BackgroundWorker under a small progress window and returns when it has completed;
	/// Error and Cancelled then hold the outcome. A Hidden dialog shows no window and pumps
	/// messages until the worker is done.
	/// </summary>
	public class BackgroundWorkerProgressDialog : BaseForm
	{
		private readonly BackgroundWorkerProgressBar progressBar = new BackgroundWorkerProgressBar();
		private BackgroundWorker worker;
		private bool completed;

		public BackgroundWorkerProgressDialog()
		{
			progressBar.Dock = DockStyle.Fill;
			progressBar.Completed += progressBar_Completed;
			Controls.Add(progressBar);
			ClientSize = new Size(392, 80);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		public bool Hidden { get; set; }

		public Exception Error
		{
			get { return progressBar.Error; }
		}

		public bool Cancelled
		{
			get { return progressBar.Cancelled; }
		}

		public void Run(IWin32Window owner, BackgroundWorker worker)
		{
			Run(owner, worker, BackgroundWorkerProgressMode.ProgressChangedEvents, TimeSpan.Zero);
		}

		public void Run(IWin32Window owner, BackgroundWorker worker, BackgroundWorkerProgressMode mode, TimeSpan totalDuration)
		{
			this.worker = worker;
			completed = false;
			progressBar.Mode = mode;
			progressBar.TotalDuration = totalDuration;
			if (Hidden)
			{
				progressBar.Start(worker);
				while (!completed)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
			}
			else
			{
				ShowDialog(owner);
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			progressBar.Start(worker);
		}

		private void progressBar_Completed(object sender, EventArgs e)
		{
			completed = true;
			if (Visible)
				Close();
		}
	}
}
