using System.Printing;
using System.Threading;
using System.IO;
using System;

namespace Fax.Imaging
{
	/// <summary>Helper methods for manipulating XPS documents.</summary>
	public static class XpsPrint
	{
		/// <summary>
		/// Prints an XPS file to the specified printer.
		/// </summary>
		/// <param name="xpsFile">The XPS file to print.</param>
		/// <param name="printerName">The printer to print on.</param>
		/// <param name="outputFile">
		/// <para>The output file, if specified, and printer is Microsoft's XPS document writer.</para>
		/// <para>Can be null.</para>
		/// </param>
		/// <param name="canContinue">Function to determine whether printing should block, pause, proceed or cancel.</param>
		/// <exception cref="Exception">
		/// Thrown when printing is interrupted, cancelled, or aborted for whatever reason.
		/// Provides a detailed message of the print failure.
		/// </exception>
		public static void Print(
			string xpsFile, 
			string printerName, 
			string outputFile, 
			Func<PrintJobStatus, bool> canContinue = null)
		{
			// Without a callback, the default sleeps 50 ms per poll and never cancels, so waiting
			// lasts until the job reaches a stopping status.
			XpsHelper.WpfInvoker(() => PrintSta(xpsFile, printerName, outputFile, canContinue ?? (state => { Thread.Sleep(50); return true; })));
		}

		/// <summary>
		/// Runs on an STA thread supplied by WpfInvoker; outputFile is not used here.
		/// </summary>
		private static void PrintSta(string xpsFile, string printerName, string outputFile, Func<PrintJobStatus, bool> canContinue)
		{
			using (PrintServer printServer = new LocalPrintServer())
			{
				PrintQueue printQueue = printServer.GetPrintQueue(printerName);
				// The third argument submits the file as an XPS job, named after the file name
				// only so the queue shows no full path.
				PrintSystemJobInfo jobInfo = printQueue.AddJob(string.Format("Render {0}", Path.GetFileName(xpsFile)), xpsFile, true);
				while (true)
				{
					// Status is cached on the job object, so it must be refreshed before each
					// check or the loop would spin on stale state.
					jobInfo.Refresh();
					// Blocked, needing intervention, deleted, error, offline, printed and completed all end
					// the wait without cancelling; only printed and completed are success.
					if ((jobInfo.JobStatus & (PrintJobStatus.Blocked |
						PrintJobStatus.UserIntervention |
						PrintJobStatus.Deleted |
						PrintJobStatus.Error |
						PrintJobStatus.Offline |
						PrintJobStatus.Printed |
						PrintJobStatus.Completed)) != 0)
					{
						if ((jobInfo.JobStatus & (PrintJobStatus.Printed | PrintJobStatus.Completed)) == 0)
							throw new InvalidOperationException(new Localization.LocalizedString(typeof(XpsPrint), "PrintFailed", "Printing {0} on {1} stopped with job status {2}.", xpsFile, printerName, jobInfo.JobStatus));
						break;
					}
					//If told to stop, cancel the job and stop waiting.
					if (!canContinue(jobInfo.JobStatus))
					{
						// Cancel only when the caller declines to continue, after the status
						// check, so a finished job is never cancelled.
						jobInfo.Cancel();
						break;
					}
				}
			}
		}
	}
}
