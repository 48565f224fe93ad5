using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TaskWizard.Pages;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI.Wizard;

namespace TaskWizard
{
	/// <summary>
	/// Runs one <see cref="TaskWorker"/> inside the wizard: determines and evaluates its tasks,
	/// shows the pages of the tasks that need input, lists the tasks, then runs them on a
	/// progress page.
	/// </summary>
	[ComVisible(false)]
	public class TaskWorkSequence : WizardSequence
	{
		private static readonly Localizer loc = new Localizer();
		private readonly TaskWorker worker;
		private bool completedWork;
		private bool ranTasks;
		private bool displayedTaskPages;

		public TaskWorkSequence(TaskWorker worker)
		{
			this.worker = worker;
		}

		public bool CompletedWork { get { return completedWork; } }

		public bool RanTasks { get { return ranTasks; } }

		public bool DisplayedTaskPages { get { return displayedTaskPages; } }

		public override IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			worker.DetermineTasks();
			worker.PreflightTasks();
			worker.EvaluateTasks(TaskEvaluationFilter.TasksNotNeedingInput);

			// The pages of the tasks needing input, task by task; Back before a task's first page
			// goes to the previous task, and Back from the first one leaves the sequence.
			TaskCollection inputTasks = worker.GetTasksRequiringUserInput();
			WizardResult direction = WizardResult.Next;
			int i = 0;
			while (i >= 0 && i < inputTasks.Count)
			{
				foreach (IWizardSequencable page in inputTasks[i].Pages(this))
				{
					displayedTaskPages = true;
					yield return page;
					direction = MostRecentResult;
				}
				i += direction == WizardResult.Back ? -1 : 1;
			}
			if (i < 0)
				yield break;
			worker.EvaluateTasks(TaskEvaluationFilter.TasksNeedingInput);

			TaskCollection problems = worker.GetUnsolvableTasks();
			problems.AddRange(worker.GetUserTasks());
			TaskCollection preview = worker.GetPreviewTasks().FindAll(task => task.Visible, false);
			if (problems.Count > 0 || preview.Count > 0)
			{
				displayedTaskPages = true;
				yield return new TaskListPage(preview, problems.Count == 0);
				if (MostRecentResult == WizardResult.Back)
					yield break;
			}
			if (worker.HasTasksToRun())
			{
				WizardWorkerPage workerPage = new WizardWorkerPage(worker);
				workerPage.Title = worker.WorkDescription;
				workerPage.PageMessage = loc.Get("WorkerMessage", "Please wait while the changes are applied.");
				workerPage.AutoAdvanceOnCancel = false;
				yield return workerPage;
				if (MostRecentResult == WizardResult.Back)
					yield break;
				if (worker.Error != null)
					throw new Exception(worker.Error.Message, worker.Error);
				ranTasks = worker.RanOneOrMoreTasks;
				completedWork = !workerPage.Cancelled;
			}
			else
			{
				completedWork = true;
			}
		}
	}
}
