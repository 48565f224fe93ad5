/*
 * Runs an MSI-based install through the abstract OnRunMsi hook, maps MSI progress onto the task's
 * single progress bar, and turns MSI exceptions into task outcomes. OnRun keeps the feedback
 * object, sets up the shared MsiHelper, subscribes the progress handler and then calls the hook. A
 * reboot-required error only sets a flag, a user cancel becomes UserCancelledException, and any
 * other error is rethrown.
 */
using System;
using WelleTec.Tools.UI;
using WelleTec.Tools.Text;
using Fax.WindowsInstaller;
using TaskWizard;
using WelleTec.Tools;
using WelleTec.Tools.UI.Wizard;
using WelleTec.Tools.Localization;

namespace CommonInstall.Tasks
{
    public abstract class MsiInstallTask : InstallTask
    {
        /// <summary>
        /// These four values split the progress range into three consecutive bands, one for each of
        /// the first three MSI progress phases.
        /// </summary>
        const int pointA = 0;
        const int pointB = 214748368;
        const int pointC = 2040109440;
        const int pointD = 2147483647;
        TaskWizard.ITaskFeedback savedFeedback;

        /// <summary>
        /// Derived tasks must start their MSI operation on the given helper and add the given
        /// property string to its properties.
        /// </summary>
        protected abstract void OnRunMsi(MsiHelper msi, string properties, TaskWizard.ITaskFeedback feedback);

        protected override void OnRun(TaskWizard.ITaskFeedback feedback)
        {
            base.OnRun(feedback);
            // The progress handler has no feedback argument, so it reads this field.
            savedFeedback = feedback;

            // The whole bar spans 0 to int.MaxValue, which matches the last band's end.
            feedback.Progress.ExpectedTicks = pointD;    // set ranges for status bar

            using (MsiHelper msi = MsiHelper.Instance)
            {
                msi.UIOwner = Manager.MainFormHandle;
                msi.UILevel = Manager.Settings.ShowMsiUI ? MsiWrapper.UILevel.Full : MsiWrapper.UILevel.None;
                msi.ProgressStatusChanged += new EventHandler(msi_ProgressStatusChanged);
                msi.EventsEnabled = true;
                try
                {
                    // The leading and trailing spaces let subclasses append further properties
                    // directly.
                    string properties = " REBOOT=ReallySuppress ";
                    OnRunMsi(msi, properties, feedback);
                }
                catch (MsiException ex)
                {
                    // Caught a reboot required error.
                    if (ex.RebootRequired) 
                    {
                        IsRebootRequired = true;
                    }
                    else if (ex.UserCanceled)
                    {
                        throw new UserCancelledException(ex.Message);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        void msi_ProgressStatusChanged(object sender, EventArgs e)
        {
            int[] begins = new int[] { pointA, pointB, pointC };
            int[] ends = new int[] { pointB, pointC, pointD };
            MsiHelper msi = (MsiHelper)sender;
            int index = msi.ProgressStatus.ResetCount - 1;
            if (index >= 0 && index < 3)
            {
                float localProgressPerCent = (float)msi.ProgressStatus.CurrentTick / (float)msi.ProgressStatus.TotalExpectedTicks;
                // Example: in the first phase at 50% of its ticks, the result is 0 + 0.5 *
                // 214748368 = 107374184.
                int twirlerTicks = begins[index] + (int)(localProgressPerCent * (ends[index] - begins[index]));
                savedFeedback.Progress.CurrentTicks = twirlerTicks;
            }
            // The message is updated even when the reset count falls outside the three bands.
            savedFeedback.Progress.Message = msi.ProgressStatus.Message;
        }




    }
}
