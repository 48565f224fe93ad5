using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using WelleTec.Tools.UI;
using WelleTec.Tools.Localization;

namespace TaskWizard
{
    /// <summary>
    /// Uses a background worker to run tasks while providing debugging and logging tools.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TaskWorker : BackgroundWorker
    {
        /// <summary>
        /// Shared by all workers and created once in the static constructor, so localized text is
        /// looked up a single time.
        /// </summary>
        private static readonly Localizer loc;
        private static readonly string defaultWorkDescription;

        readonly TaskCollection tasks;
        string workDescription;
        /// <summary>
        /// Used when a task reports a zero expected duration, and as the per-task estimate for
        /// progress totals.
        /// </summary>
        TimeSpan defaultTaskDuration;
        readonly TaskWizardManager manager;
        Exception error;
        bool didDetermineTasks;
        bool didPreflightTasks;
        /// <summary>
        /// Bit flags. Each EvaluateTasks call ORs its filter in, so OnDoWork can tell which
        /// evaluation passes are still missing.
        /// </summary>
        TaskEvaluationFilter didEvaluateTasks;
        bool ranOneOrMoreTask;
        bool isRebootRequired;

        // Static constructor
        static TaskWorker()
        {
            loc = new Localizer();
            // The second argument is the fallback text used by the localizer for this key.
            defaultWorkDescription = loc.Get("DefaultWorkDescription", "Applying changes");
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="manager">A reference to the controlling wizard manager.</param>
        public TaskWorker(TaskWizardManager manager)
        {
            this.tasks = new TaskCollection();
            this.workDescription = defaultWorkDescription;
            // Default estimate of 500 ms per task. A task whose ExpectedRunDuration is zero is
            // counted as 500 ticks of overall progress.
            this.defaultTaskDuration = TimeSpan.FromMilliseconds(500);
            this.manager = manager;

            // our DoWork method reports progress
            WorkerReportsProgress = true;
        }

        /// <summary>
        /// Resets the worker so that it can be used again later.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void Reset()
        {
            // Clearing the flags makes the next OnDoWork run determine, preflight and evaluate the
            // tasks again. isRebootRequired is left unchanged, so IsRebootRequired still returns
            // the value from the previous run.
            tasks.Clear();
            error = null;
            didDetermineTasks = false;
            didPreflightTasks = false;
            didEvaluateTasks = TaskEvaluationFilter.None;
            ranOneOrMoreTask = false;
        }

        /// <summary>
        /// Determines which tasks are relevant.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void DetermineTasks()
        {
            Manager.Log.Verbose(string.Format("{0} is determining tasks", GetType().FullName));

            // always reset our internal task collection to make sure we have a fresh set of init options
            tasks.Clear();

            // allow subclasses to perform their custom work
            OnDeterminingTasks();

            // create the simulation task if it applies
            if ((manager.Settings.SimulateUnsolvableTask)
                || (manager.Settings.SimulateUserActionRequiredTask)
                || (manager.Settings.SimulateCriticalError))
            {
                // Added after the derived-class tasks and before the manager link and
                // LoadSettings, so the simulation task also gets the manager and its settings.
                tasks.Add(new SimulationTask());
            }

            // link the tasks to the manager
            this.tasks.Manager = manager;

            // load the task settings
            this.tasks.LoadSettings(manager.Settings.TaskSettings, manager.IgnoreMissingTaskSettings);

            // we determined tasks
            didDetermineTasks = true;

            // we're no longer preflighted
            didPreflightTasks = false;

            // we're no longer evaluated
            didEvaluateTasks = TaskEvaluationFilter.None;

            // logging
            Manager.Log.Verbose(string.Format("{0} determined the following tasks are relevant:",
                GetType().FullName));
            foreach (Task task in Tasks)
            {
                Manager.Log.Verbose(task.GetType().FullName);
            }
        }

        /// <summary>
        /// Allows derived classes to perform their own custom work determining which tasks are relevant and adding
        /// tasks to the task collection of the worker as appropriate.
        /// </summary>
        protected virtual void OnDeterminingTasks()
        {
            EventHandler handler = DeterminingTasks;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the tasks are being determined
        /// </summary>
        [method: System.Runtime.InteropServices.ComVisible(false)]
        public event EventHandler DeterminingTasks;

        /// <summary>
        /// Does what's necessary to determine if tasks are feasible.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void PreflightTasks()
        {
            // Required order is DetermineTasks, then PreflightTasks, then EvaluateTasks.
            // Preflighting again after any evaluation pass is rejected; calling DetermineTasks
            // again clears the flags and allows it.
            if (!didDetermineTasks || didEvaluateTasks != TaskEvaluationFilter.None)
            {
                throw new InvalidOperationException("TaskWorker.PreflightTasks must be called after TaskWorker.Determinetasks and before TaskWorker.EvaluateTasks.");
            }

            Manager.Log.Verbose(string.Format("{0} is preflighting tasks", GetType().FullName));
            Tasks.Preflight();

            didPreflightTasks = true;
        }

        /// <summary>
        /// Determines which tasks are feasible and which aren't.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void EvaluateTasks(TaskEvaluationFilter filter)
        {
            // Only preflighting is checked here. DetermineTasks clears didPreflightTasks, so
            // evaluating after tasks are determined again also needs a new preflight.
            if (!didPreflightTasks)
            {
                throw new InvalidOperationException("TaskWorker.EvaluateTasks must be called after TaskWorker.PreflightTasks.");
            }
            
            Manager.Log.Verbose(string.Format("{0} is evaluating tasks", GetType().FullName));
            Tasks.Evaluate(filter);
            // OR rather than assign, so evaluating with one filter does not cancel a pass already
            // done with the other.
            didEvaluateTasks |= filter;
        }

        /// <summary>
        /// Calls BackgroundWorker.OnDoWork and performs the necessary work.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // Runs on the worker thread. Any exception is rethrown so that BackgroundWorker
            // delivers it in RunWorkerCompletedEventArgs.Error, which OnRunWorkerCompleted stores.
            try
            {
                // don't continue if we already have an error
                if (Error != null)
                {
                    // Error is only set from a completed run, so after a failed run Reset must be
                    // called before the worker can run again.
                    throw new InvalidOperationException("Cannot do work when an error occurred in previous work.");
                }

                Manager.Log.Verbose(string.Format("{0} is doing work",
                    GetType().FullName));

                // determine tasks if necessary
                if (!didDetermineTasks)
                {
                    DetermineTasks();
                }

                // preflight tasks if necessary
                if (!didPreflightTasks)
                {
                    PreflightTasks();
                }

                // maybe evaluate tasks not needing input
                if ((didEvaluateTasks & TaskEvaluationFilter.TasksNotNeedingInput) == 0)
                {
                    EvaluateTasks(TaskEvaluationFilter.TasksNotNeedingInput);
                }

                // maybe evaluate tasks needing input
                if ((didEvaluateTasks & TaskEvaluationFilter.TasksNeedingInput) == 0)
                {
                    EvaluateTasks(TaskEvaluationFilter.TasksNeedingInput);
                }

                // unsolvable tasks in unattended mode throw
                if (manager.Settings.Unattended)
                {
                    // In unattended mode nobody can answer prompts. Unsolvable tasks and tasks
                    // needing user action therefore stop the run before any task executes, and the
                    // message lists every such task.
                    TaskCollection unattendedProblems = new TaskCollection();
                    unattendedProblems.AddRange(GetUnsolvableTasks());
                    unattendedProblems.AddRange(GetUserTasks());

                    // render them
                    if (unattendedProblems.Count > 0)
                    {
                        throw new Exception(string.Format(loc.Get("CantContinue", "Unable to continue due to the following issue(s):\n{0}"),
                            CreateBulletedList(unattendedProblems)));
                    }
                }

                // do the work
                RunTasks();

                // Handlers attached to the DoWork event run only after all tasks have run.
                base.OnDoWork(e);

                // query tasks about reboot requirement
                this.isRebootRequired = this.tasks.IsRebootRequired;

                // log
                Manager.Log.Verbose(string.Format("{0} has finished doing work",
                    GetType().FullName));
            }
            catch (Exception ex)
            {
                // a reboot request is logged as information rather than as an error
                if (ex is TaskWizardRebootException)
                {
                    // set flag
                    this.isRebootRequired = true;

                    // log
                    manager.Log.Info(ex.Message);
                }
                else
                {
                    // errors are logged
                    manager.Log.Error("Unexpected problem occurred in task worker", ex);

                    // show the reason in debug modes
                    manager.DebugOnlyMessageBox(ex);
                }
                                                                      
                // rethrow
                throw;
            }
        }

        /// <summary>
        /// Called when the background worker has completed its run.
        /// </summary>
        /// <param name="e">Worker completion event args.</param>
        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            // Keeps the failure, including a reboot exception, so later OnDoWork calls refuse to
            // run until Reset.
            error = e.Error;

            base.OnRunWorkerCompleted(e);
        }

        /// <summary>
        /// Runs the tasks.
        /// </summary>
        protected virtual void RunTasks()
        {
            // Declared outside the try so the finally block can unhook and end it even if
            // construction or setup fails.
            ProgressTracker overallTracker = null;

            try
            {
                // create overall tracker
                overallTracker = new ProgressTracker(ProgressTrackerStartMode.Manual, 0, 100, defaultTaskDuration);
                // Unhooked in the finally block so that a later run does not report through a
                // tracker that has ended.
                overallTracker.Updated += tracker_Updated;

                // find all tasks needing to be run
                TaskCollection tasksToRun = tasks.FindAll(delegate(Task task) { return task.Verdict == TaskVerdict.Run; }, true);

                // remove duplicates
                tasksToRun.RemoveDuplicateInstances();

                // setup overall tracker
                overallTracker.ExpectedTicks = (int)tasksToRun.GetExpectedRunDuration(defaultTaskDuration).TotalMilliseconds;
                // Ticks are milliseconds of expected run time. For example, three tasks at the 500
                // ms default give 1500 ticks. The int cast drops fractions of a millisecond.
                overallTracker.CurrentTicks = 0;
                overallTracker.Start();
                
                // run each task
                foreach (Task task in tasksToRun)
                {
                    // compute expected duration
                    TimeSpan expectedDuration = task.ExpectedRunDuration == TimeSpan.Zero
                        ? defaultTaskDuration
                        : task.ExpectedRunDuration;

                    // create sub-tracker
                    ProgressTracker taskTracker = new ProgressTracker(ProgressTrackerStartMode.Automatic, 0, 100, expectedDuration);
                    // The sub-tracker fills the slice of overall ticks equal to this task's
                    // expected milliseconds. For a 2 s task that is 2000 ticks.
                    overallTracker.SetSubTracker(taskTracker, (int)expectedDuration.TotalMilliseconds, expectedDuration);

                    // give feedback to the task
                    try
                    {
                        TaskFeedback feedback = new TaskFeedback(overallTracker, taskTracker, manager.Log);

                        // run the task
                        task.Run(feedback, false);

                        // make note that we ran a task
                        ranOneOrMoreTask = true;
                    }
                    finally
                    {
                        // clean up the task tracker
                        taskTracker.End();
                        // Advanced in finally by the expected duration, not the actual one, so the
                        // overall total still matches ExpectedTicks when a task throws or
                        // overruns.
                        overallTracker.CurrentTicks += (int)expectedDuration.TotalMilliseconds;
                        overallTracker.ClearSubTracker();
                    }
                }
            }
            finally
            {
                // clean up overall tracker
                if (overallTracker != null)
                {
                    overallTracker.Updated -= tracker_Updated;
                    overallTracker.End();
                }
            }
        }

        /// <summary>
        /// Raised from the worker thread. ReportProgress passes the tracker as UserState so
        /// listeners can read more than the percentage.
        /// </summary>
        private void tracker_Updated(ProgressTracker tracker)
        {
            // report progress
            base.ReportProgress(tracker.CurrentPercentage, tracker);
        }

        /// <summary>
        /// Gets the collection of tasks that still need user input to run.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public TaskCollection GetTasksRequiringUserInput()
        {
            // get the tasks and be sure to remove any duplicates
            TaskCollection foundTasks = tasks.FindAll(delegate(Task task) { return task.RequiresUserInput; }, true);
            // The same instance can be found more than once, so duplicates are removed before the
            // caller sees the collection.
            foundTasks.RemoveDuplicateInstances();
            return foundTasks;
        }

        /// <summary>
        /// Gets the collection of unsolvable tasks.
        /// </summary>
        /// <returns>The tasks.</returns>
        [System.Runtime.InteropServices.ComVisible(false)]
        public TaskCollection GetUnsolvableTasks()
        {
            // get the tasks and be sure to remove any duplicates
            TaskCollection foundTasks = tasks.FindAll(delegate(Task task) { return task.Verdict == TaskVerdict.Unsolvable; }, true);
            foundTasks.RemoveDuplicateInstances();
            return foundTasks;
        }

        /// <summary>
        /// Gets the collection of user action required problem tasks.
        /// </summary>
        /// <returns>The tasks.</returns>
        [System.Runtime.InteropServices.ComVisible(false)]
        public TaskCollection GetUserTasks()
        {
            // get the tasks and be sure to remove any duplicates
            TaskCollection foundTasks = tasks.FindAll(delegate(Task task) { return task.Verdict == TaskVerdict.RequiresUserAction; }, true);
            foundTasks.RemoveDuplicateInstances();
            return foundTasks;
        }

        /// <summary>
        /// Gets the collection of relevant tasks to preview.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public virtual TaskCollection GetPreviewTasks()
        {
            // begin with all tasks
            TaskCollection previews = tasks.FindAll(match => true, true);

            // remove duplicate tasks
            previews.RemoveDuplicateInstances();

            // sort by verdict
            previews.SortByVerdict(true);

            // we no longer show previews if all of the tasks are complete
            bool allTasksComplete = true;
            foreach (Task task in previews)
            {
                if (task.Verdict != TaskVerdict.Complete)
                {
                    allTasksComplete = false;
                    break;
                }
            }
            // An empty task set also counts as all complete and gives an empty preview.
            if (allTasksComplete)
            {
                // show nothing
                previews = new TaskCollection();
            }

            return previews;
        }

        /// <summary>
        /// Gets the number of tasks recursively including sub-tasks.
        /// </summary>
        private int RecursiveTaskCount()
        {
            // get the tasks that will be run
            TaskCollection foundTasks = tasks.FindAll(delegate(Task task) { return task.Verdict == TaskVerdict.Run; }, true);
            // Duplicates are not removed here. That does not change HasTasksToRun, which only
            // checks for a count above zero.
            return foundTasks.Count;
        }

        /// <summary>
        /// Indicates whether there are any tasks that will be run.
        /// </summary>
        /// <returns>Whether there are tasks to run.</returns>
        [System.Runtime.InteropServices.ComVisible(false)]
        public bool HasTasksToRun()
        {
            return RecursiveTaskCount() > 0;
        }

        /// <summary>
        /// Gets whether one or more tasks were run.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public bool RanOneOrMoreTasks
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return ranOneOrMoreTask; }
        }

        /// <summary>
        /// Gets whether we completed determining our tasks.
        /// </summary>
        protected bool DidDetermineTasks
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return didDetermineTasks; }
        }

        /// <summary>
        /// Gets a reference to the controlling wizard manager.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public TaskWizardManager Manager
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return manager; }
        }

        /// <summary>
        /// Gets a reference to the error that occured in this task worker's DoWork method.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public Exception Error
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return error; }
        }

        /// <summary>
        /// Gets a collection of tasks to perform.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public TaskCollection Tasks
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return tasks; }
        }

        /// <summary>
        /// Gets or sets a general description of what work this worker is doing
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string WorkDescription
        {
            get { return workDescription; }
            protected set { workDescription = value; }
        }

        /// <summary>
        /// Gets or sets an estimate of how long each task we perform generally takes.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public TimeSpan DefaultTaskDuration
        {
            get { return defaultTaskDuration; }
            set { defaultTaskDuration = value; }
        }

        /// <summary>
        /// Indicates whether a reboot is required after the tasks are performed.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public bool IsRebootRequired
        {
            get { return this.isRebootRequired; }
        }

        /// <summary>
        /// Runs the specified worker silently.
        /// </summary>
        /// <param name="worker">The worker.</param>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static void RunSilently(TaskWorker worker)
        {
            // create the progress reporter
            BackgroundWorkerProgressDialog dialog = new BackgroundWorkerProgressDialog();
            // With the dialog hidden, the worker runs with no visible progress; the owner argument
            // passed to Run is null.
            dialog.Hidden = true;

            // run the worker
            dialog.Run(null, worker);
        }

        /// <summary>
        /// Creates a bulleted list from the specified task collection
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <returns></returns>
        static string CreateBulletedList(TaskCollection collection)
        {
            StringBuilder result = new StringBuilder();
            foreach (Task task in collection)
            {
                // Each task contributes a bullet, a space and its UserMessage, in collection
                // order.
                result.Append('●');
                result.Append(' ');
                result.Append(task.UserMessage);
            }
            return result.ToString();
        }
    }
}
