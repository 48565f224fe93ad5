/*
 * Runs a work delegate either behind a progress dialog on a SimpleWorker or directly on the
 * calling thread, depending on the feature flags. Afterwards it can report a failure as a message
 * box, a thrown exception, or both.
 */
using System;
using System.Windows.Forms;

using WelleTec.Tools.Text;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.UI
{
    /// <summary>
    /// Utility class to simplify UI code by optionally monitoring the execution
    /// of certain time-consuming functions.
    /// </summary>
    public class WorkMonitor<TArgument, TResult>
    {
        public TResult Run(SimpleWorker<TArgument, TResult>.WorkDelegate work, TArgument argument, TimeSpan totalTime, WorkMonitorMessageBox showMessageBox,
            Form owner, string progressTitle, string errorTitle, string errorMessage, WorkMonitorFeatures features)
        {
            Exception error = null;
            TResult ret;
            // Only the ProgressBar flag moves the work off the calling thread.
            if ((features & WorkMonitorFeatures.ProgressBar) == WorkMonitorFeatures.ProgressBar)
            {
                SimpleWorker<TArgument, TResult> worker = 
                    new SimpleWorker<TArgument, TResult>(work, argument);
                BackgroundWorkerProgressDialog dlg = new BackgroundWorkerProgressDialog();
                dlg.Text = progressTitle;
                dlg.Run(owner, worker, BackgroundWorkerProgressMode.RealTime, totalTime);
                error = dlg.Error;
                ret = worker.Result;
            }
            else
            {
                try
                {
                    ret = work(argument);
                }
                catch (Exception ex)
                {
                    error = ex;
                    // A failed direct call yields the default value of TResult.
                    ret = default(TResult);
                }
            }
            // When neither error flag is set, the error is ignored silently and ret is returned as
            // is.
            if (error != null && (features & (WorkMonitorFeatures.ErrorMessage | WorkMonitorFeatures.ThrowException)) != 0)
            {
                // errorMessage serves as a format string, and its {0} receives the formatted
                // exception text.
                string msg = string.Format(
                    errorMessage,
                    Strings.FormatException(error)
                    );
                if ((features & WorkMonitorFeatures.ErrorMessage) != 0)
                    showMessageBox(owner, msg, errorTitle, MessageBoxButtons.OK, MessageBoxIcon.None);
                // When both flags are set, the message box is shown first and the exception is
                // thrown after the user closes it.
                if ((features & WorkMonitorFeatures.ThrowException) != 0)
                    throw new Exception(msg, error);
            }
            return ret;
        }
    }
}
