using TaskWizard;

namespace CommonInstall
{
	/// <summary>
	/// All worker capable of installing or removing the WelleTec server and client-only components.
	/// </summary>
	public abstract class CommonInstallWorker : TaskWorker
	{
		#region Constructors

		protected CommonInstallWorker(CommonInstallManager manager)
			: base(manager)
		{ }

		#endregion // Constructors

		public new CommonInstallManager Manager
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return (CommonInstallManager)base.Manager; }
		}

		/// <summary>
		/// Determines the tasks this worker runs.
		/// </summary>
		protected override void OnDeterminingTasks()
		{
			// The shutdown task is created once per manager and shared, so every worker stops and
			// restarts the same one.
			SharedTasks.Clear();
			if (Manager.WelletecShutdown == null)
			{
				Manager.WelletecShutdown = new CommonInstall.Tasks.WelleTecShutdown();
			}
			Tasks.AddOnce(Manager.WelletecShutdown);
			SharedTasks.Insert(Manager.WelletecShutdown);

			AddSpecificTasks();

			base.OnDeterminingTasks();

			// The shutdown runs only if something besides itself was queued. Count must be read
			// after all tasks are added.
			Manager.WelletecShutdown.Enabled = Tasks.Count > 1;

			// The configuration worker restarts what WelleTecShutdown stopped.
			if (this is ConfigurationWorker)
			{
				// The startup is added after the shutdown's Enabled is set, so it does not count
				// toward that decision.
				Tasks.Add(new CommonInstall.Tasks.WelleTecStartup(Manager.WelletecShutdown));
			}
		}

		protected abstract void AddSpecificTasks();

		/// <summary>
		/// Helper function to log all of tasks to the log file.
		/// </summary>
		/// <param name="typesOfTasks">Kind of tasks being added.</param>
		/// <param name="tasks">Tasks being added.</param>
		protected void LogTasks(string typesOfTasks, System.Collections.Generic.IEnumerable<Task> tasks)
		{
			foreach (Task task in tasks)
			{
				Manager.Log.Info(string.Format("Adding {0} task: {1} ('{2}')", typesOfTasks, task.GetType().FullName, task.Name));
			}
		}
	}
}
