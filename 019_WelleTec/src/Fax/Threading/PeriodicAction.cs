using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Fax.Threading
{
	/// <summary>
	/// This class implements a scheduled action that runs periodically.
	/// </summary>
	public class PeriodicAction : IDisposable
	{
		private readonly AutoResetEvent updateAsap = new AutoResetEvent(false);
		private readonly AutoResetEvent intervalChanged = new AutoResetEvent(false);
		private readonly Action<CancellationToken> action;
		private CancellationTokenSource ownCancellationSource;
		private CancellationTokenSource cancellationSource;
		private Task task;
		private TimeSpan interval;

		/// <summary>
		/// Initializes a new instance of <see cref="PeriodicAction"/> with the delegate wrapped into a <see cref="Task"/> instance
		/// in order to cancel the delegate execution.
		/// </summary>
		/// <param name="action">The delegate to execute.</param>
		/// <param name="cancellationTokenSource">Optional token used to cancel the execution of the delegate and the scheduled task.</param>
		public PeriodicAction(Action<CancellationToken> action, CancellationTokenSource cancellationTokenSource = null)
		{
			this.action = action;

			ownCancellationSource = new CancellationTokenSource();
			cancellationSource = cancellationTokenSource;
			// The 1-minute interval is assigned before Run starts, so the first wait reads it.
			interval = TimeSpan.FromMinutes(1.0);

			task = Task.Factory.StartNew(Run, ownCancellationSource.Token);
		}

		/// <summary>
		/// Releases the resources owned by the <see cref="PeriodicAction"/> instance.
		/// </summary>
		public void Dispose()
		{
			if (task == null)
				return;

			if (ownCancellationSource != null)
				ownCancellationSource.Cancel();

			try
			{
				// Waits for Run to finish after cancellation. A single TaskCanceledException is
				// expected and swallowed.
				task.Wait();
			}
			catch (AggregateException aggregateException)
			{
				if (aggregateException.InnerExceptions.Count > 1)
					throw;
				if (!(aggregateException.InnerException is TaskCanceledException))
					throw;
			}
			finally
			{
				task = null;
				if (ownCancellationSource != null)
				{
					ownCancellationSource.Dispose();
					ownCancellationSource = null;
				}
				cancellationSource = null;
			}
		}

		/// <summary>
		/// Gets or sets the time interval between each execution of the delegate.
		/// </summary>
		public TimeSpan Interval
		{
			get { return interval; }
			set
			{
				if (interval != value)
				{
					interval = value;
					intervalChanged.Set();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the delegate is currently enabled. It can be enabled and disabled at any time.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Indicates that the delegate shall be called as soon as possible.
		/// </summary>
		public void PerformAsap()
		{
			updateAsap.Set();
		}

		private void Run()
		{
			try
			{
				// Index 0 must be the own-cancel handle, because signalled == 0 stops the loop.
				// The external token's handle is last, at index 3. When it is signalled, the loop stops.
				var wait = new[] { ownCancellationSource.Token.WaitHandle, intervalChanged, updateAsap };
				if (cancellationSource != null)
					wait = wait.Concat(new[] { cancellationSource.Token.WaitHandle }).ToArray();

				for (;;)
				{
					// Interval is read again each pass. A change sets intervalChanged, which
					// restarts the wait with the new value without running the action.
					var signalled = WaitHandle.WaitAny(wait, Interval);
					if (signalled == 0 || signalled == 3)
						return;
					// The action runs on timeout or on PerformAsap, only while IsEnabled is true.
					// The external token is passed when one was given.
					if (signalled == WaitHandle.WaitTimeout || wait[signalled] != intervalChanged)
						if (IsEnabled)
						{
							try
							{
								action((cancellationSource ?? ownCancellationSource).Token);
							}
							catch (Exception exception)
							{
								System.Diagnostics.Trace.TraceError(exception.ToString());
							}
						}
				}
			}
			catch
			{
			}
		}
	}
}
