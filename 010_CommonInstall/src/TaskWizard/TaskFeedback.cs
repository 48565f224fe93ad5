using System;
using System.Runtime.InteropServices;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.UI;

namespace TaskWizard
{
	/// <summary>
	/// Passes a running task's message and progress to its progress tracker, which the worker
	/// reports to the progress page; messages are logged too.
	/// </summary>
	[ComVisible(false)]
	internal sealed class TaskFeedback : ITaskFeedback, ITaskFeedbackProgress
	{
		private readonly ProgressTracker overallTracker;
		private readonly ProgressTracker taskTracker;
		private readonly EzTrace log;

		public TaskFeedback(ProgressTracker overallTracker, ProgressTracker taskTracker, EzTrace log)
		{
			this.overallTracker = overallTracker;
			this.taskTracker = taskTracker;
			this.log = log;
		}

		public string Message
		{
			get { return taskTracker.Message; }
			set
			{
				log.Info(value);
				taskTracker.Message = value;
			}
		}

		public ITaskFeedbackProgress Progress
		{
			get { return this; }
		}

		public int ExpectedTicks
		{
			get { return taskTracker.ExpectedTicks; }
			set { taskTracker.ExpectedTicks = value; }
		}

		public int CurrentTicks
		{
			get { return taskTracker.CurrentTicks; }
			set { taskTracker.CurrentTicks = value; }
		}

		public TimeSpan ExpectedDuration
		{
			get { return taskTracker.ExpectedDuration; }
			set { taskTracker.ExpectedDuration = value; }
		}
	}

	/// <summary>
	/// Thrown by a task or worker when Windows must restart before the wizard can go on.
	/// </summary>
	[ComVisible(false)]
	public class TaskWizardRebootException : Exception
	{
		public TaskWizardRebootException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Added by a worker when the settings ask to simulate an unsolvable task, a task needing
	/// user action, or a critical error.
	/// </summary>
	[ComVisible(false)]
	internal sealed class SimulationTask : Task
	{
		public SimulationTask()
		{
			Description = "Simulated task";
		}

		protected override TaskVerdict OnEvaluate()
		{
			TaskWizardSettings settings = Manager.Settings;
			if (settings.SimulateUnsolvableTask)
			{
				UserMessage = "Simulated unsolvable task.";
				return TaskVerdict.Unsolvable;
			}
			if (settings.SimulateUserActionRequiredTask)
			{
				UserMessage = "Simulated task that requires user action.";
				return TaskVerdict.RequiresUserAction;
			}
			return TaskVerdict.Run;
		}

		protected override void OnRun(ITaskFeedback feedback)
		{
			if (Manager.Settings.SimulateCriticalError)
				throw new Exception("Simulated critical error.");
		}
	}
}
