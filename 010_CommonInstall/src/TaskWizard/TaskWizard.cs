using System;
using System.Runtime.InteropServices;

namespace TaskWizard
{
    /// <summary>
    /// Feedback channel through which a task reports its message and progress.
    /// </summary>
    [ComVisible(false)]
    public interface ITaskFeedback
    {
        /// <summary>
        /// ComVisible(false) on the interface already hides its members from COM; the member
        /// attributes repeat that.
        /// </summary>
        [ComVisible(false)]
        string Message { [ComVisible(false)] get; [ComVisible(false)] set; }

        [ComVisible(false)]
        ITaskFeedbackProgress Progress { [ComVisible(false)] get; }
    }

    /// <summary>
    /// Progress information reported by a task.
    /// </summary>
    [ComVisible(false)]
    public interface ITaskFeedbackProgress
    {
        /// <summary>
        /// Progress is read as CurrentTicks out of ExpectedTicks, e.g. 25 of 200 is 12.5%. With
        /// ExpectedTicks at 0 there is no ratio to compute.
        /// </summary>
        [ComVisible(false)]
        int ExpectedTicks { [ComVisible(false)] get; [ComVisible(false)] set; }

        [ComVisible(false)]
        int CurrentTicks { [ComVisible(false)] get; [ComVisible(false)] set; }

        [ComVisible(false)]
        TimeSpan ExpectedDuration { [ComVisible(false)] get; [ComVisible(false)] set; }

        [ComVisible(false)]
        string Message { [ComVisible(false)] get; [ComVisible(false)] set; }
    }

    [ComVisible(false)]
    public delegate void TaskCollectionEventHandler(Task task);

    /// <summary>
    /// Selects which tasks are evaluated.
    /// </summary>
    [Flags()]
    [ComVisible(false)]
    public enum TaskEvaluationFilter
    {
        [ComVisible(false)]
        None                    = 0x00,
        [ComVisible(false)]
        TasksNeedingInput       = 0x01,
        [ComVisible(false)]
        TasksNotNeedingInput    = 0x02,
        /// <summary>
        /// 0x01 | 0x02 selects both input kinds; None selects no tasks.
        /// </summary>
        [ComVisible(false)]
        All                     = 0x03,
    }

    [ComVisible(false)]
    public delegate void TaskProgressReport(Task task);

    /// <summary>
    /// Exit codes returned by the task wizard.
    /// </summary>
    [ComVisible(false)]
    public enum TaskWizardExitCode
    {
        /// <summary>
        /// As a process exit code, -1 appears to Windows as 0xFFFFFFFF (4294967295).
        /// </summary>
        [ComVisible(false)]
        Error                           = -1,
        [ComVisible(false)]
        Success                         = 0,
        [ComVisible(false)]
        RequiresReboot                  = 1,
        /// <summary>
        /// This base sits well above Error, Success and RequiresReboot, so added codes such as
        /// 10001 cannot collide with them.
        /// </summary>
        [ComVisible(false)]
        ApplicationSpecificExitCodes    = 10000,
    }

    /// <summary>
    /// Whether a reboot is needed after the tasks ran.
    /// </summary>
    [ComVisible(false)]
    public enum TaskWizardRebootStatus
    {
        [ComVisible(false)]
        NotRequired,
        [ComVisible(false)]
        Required,
        [ComVisible(false)]
        Requested,
    }

    /// <summary>
    /// Conditions the task wizard sequence handles itself.
    /// </summary>
    [Flags()]
    [ComVisible(false)]
    public enum TaskWizardSequenceHandling
    {
        [ComVisible(false)]
        None        = 0x00,
        [ComVisible(false)]
        Exceptions  = 0x01,
        [ComVisible(false)]
        Cancel      = 0x02,
    }
}
