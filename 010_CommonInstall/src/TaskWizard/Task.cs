using System;
using System.Collections.Generic;
using System.ServiceProcess;
using WelleTec.Tools.Localization;
using TaskWizard.Properties;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using WelleTec.Tools.UI.Wizard;
using System.Runtime.InteropServices;

namespace TaskWizard
{
	/// <summary>
	/// The base class for implementing a Task.
	/// </summary>
	/// <remarks>
	/// An implementing Task should avoid accessing the UI, incurring excessive resource 
	/// consumption, or being prone to transient errors as any of these can leave the system 
	/// in a partially configured state.
	/// </remarks>
	[DebuggerDisplay("Name = {name}, Needs Input = {requiresUserInput}, Verdict = {verdict}")]
    [ComVisible(false)]
	public abstract class Task : IWizardEnumerator
	{
		/// <summary>
		/// Declared before the Default... fields because static field initializers run in textual
		/// order. The text fields below call loc.Get during type initialization.
		/// </summary>
		private static readonly Localizer loc = new Localizer();

		#region Default Properties
		/// <summary>
		/// The description to show whenever <see cref="Description"/> is not explicility set.
		/// </summary>
		protected static readonly string DefaultDescription = loc.Get("DefaultDescription", "No description");

		/// <summary>
		/// The status text to show whenever <see cref="StatusText"/> is the task requires user input.
		/// </summary>
		protected static readonly string DefaultRequiresInputText = loc.Get("DefaultRequiresInputText", "Requires Info");

		/// <summary>
		/// The status text to show whenever <see cref="StatusText"/> is the task is in the UnKnown state.
		/// </summary>
		protected static readonly string DefaultUnknownText = loc.Get("DefaultUnknownText", "Unknown");

		/// <summary>
		/// The status text to show whenever <see cref="StatusText"/> is the task is in the Complete state.
		/// </summary>
		protected static readonly string DefaultCompleteText = loc.Get("DefaultCompleteText", "OK");

		/// <summary>
		/// The status text to show whenever <see cref="StatusText"/> is the task is in the Run state.
		/// </summary>
		protected static readonly string DefaultRunText = loc.Get("DefaultRunText", "Will Do");

		/// <summary>
		/// The status text to show whenever <see cref="StatusText"/> is the task is in the RequiresUserAction state.
		/// </summary>
		protected static readonly string DefaultUserActionText = loc.Get("DefaultUserActionText", "Requires User Action");

		/// <summary>
		/// The status text to show whenever <see cref="StatusText"/> is the task is in the Unsolvable state.
		/// </summary>
		protected static readonly string DefaultUnsolvableText = loc.Get("DefaultUnsolvableText", "Error");



		/// <summary>
		/// The status icon to show whenever <see cref="StatusIcon"/> is the task is in the RequireInput state.
		/// </summary>
		protected static readonly Image DefaultRequiresInputIcon = Resources.InfoRequired.ToBitmap();

		/// <summary>
		/// The status icon to show whenever <see cref="StatusIcon"/> is the task is in the Unknown state.
		/// </summary>
		protected static readonly Image DefaultUnknownIcon = Resources.Unknown;

		/// <summary>
		/// The status icon to show whenever <see cref="StatusIcon"/> is the task is in the Complete state.
		/// </summary>
		protected static readonly Image DefaultCompleteIcon = Resources.Complete;

		/// <summary>
		/// The status icon to show whenever <see cref="StatusIcon"/> is the task is in the Run state.
		/// </summary>
		protected static readonly Image DefaultRunIcon = Resources.Run;

		/// <summary>
		/// The status icon to show whenever <see cref="StatusIcon"/> is the task is in the RequiresUserAction state.
		/// </summary>
		protected static readonly Image DefaultUserActionIcon = Resources.UserActionRequired;

		/// <summary>
		/// The status icon to show whenever <see cref="StatusIcon"/> is the task is in the Unsolvable state.
		/// </summary>
		protected static readonly Image DefaultUnsolvableIcon = Resources.Unsolvable.ToBitmap();
		#endregion

		#region Task Properties
		/// <summary>
		/// The <see cref="TaskWizardManager"/> that the task is executing in.
		/// </summary>
		private TaskWizardManager manager;

		/// <summary>
		/// The name of the task.
		/// </summary>
		private string name;

		/// <summary>
		/// The description of the task.
		/// </summary>
		private string description = DefaultDescription;

		/// <summary>
		/// Identifier of the task to use when sorting a taskcollection.
		/// </summary>
		private int order;

		/// <summary>
		/// Insertion sequence number of the task within a taskcollection.
		/// </summary>
		private long insertUsn;

		/// <summary>
		/// Indicates whether the task is visible at runtime.
		/// </summary>
		private bool visible = true;

		/// <summary>
		/// Indicates whether the task requires a reboot.
		/// </summary>
		private bool isRebootRequired;

		/// <summary>
		/// The verdict of this task.  See the <see cref="TaskVerdict"/> enumeration.
		/// </summary>
		private TaskVerdict verdict = TaskVerdict.Unknown;

		/// <summary>
		/// Indicates whether user input is required.
		/// </summary>
		private bool requiresUserInput;

		/// <summary>
		/// Message presented to the user 
		/// </summary>
		private string userMessage = "";

		/// <summary>
		/// The collection of pre-tasks for this task.
		/// </summary>
		private readonly TaskCollection preTasks;

		/// <summary>
		/// The collection of post-tasks for this task.
		/// </summary>
		private readonly TaskCollection postTasks;

		/// <summary>
		/// The collection of dynamically added pre-tasks for this task.
		/// </summary>
		private readonly TaskCollection dynamicallyAddedPreTasks;

		/// <summary>
		/// The collection of dynamically added post-tasks for this task.
		/// </summary>
		private readonly TaskCollection dynamicallyAddedPostTasks;

		/// <summary>
		/// Indicates the task's verdict should be set to <see cref="simulatedVerdict"/> instead of calling <see cref="OnEvaluate"/>.
		/// </summary>
		private bool simulateEvaluation;

		/// <summary>
		/// Indicates the verdict to pretend the task evaluated to when <see cref="simulateEvaluation"/> is true.
		/// </summary>
		private TaskVerdict simulatedVerdict = TaskVerdict.Unknown;

		/// <summary>
		/// Indicates the task's <see cref="OnRun"/> method should not be called when <see cref="simulateChanges"/> is true.  
		/// Instead a message indicated to the user what the task would have done had it really been run.  
		/// </summary>
		private bool simulateChanges;

		/// <summary>
		/// Indicates whether the task execution will inidicate a reboot is required.
		/// </summary>
		private bool simulatedRebootRequired;

		/// <summary>
		///  Throws this exception instead of calling <see cref="OnRun"/> when <see cref="simulateChanges"/> is true.
		/// </summary>
		private Exception simulatedException;

		/// <summary>
		/// Indicates how long we expect the Run method to take in terms of duration.  This estimate is used
		/// to predict how rapidly to update a UI status.
		/// </summary>
		private TimeSpan expectedRunDuration = TimeSpan.Zero;

		/// <summary>
		/// Reflects the duration of the Run method.
		/// </summary>
		private TimeSpan actualRunDuration = TimeSpan.Zero;
		#endregion
		#region Task Methods
		/// <summary>
		/// Initializes the internal properties of the task.
		/// </summary>
		protected Task()
		{
			// The full type name is the default name. A derived class can replace it through the
			// protected Name setter.
			name = GetType().FullName;

			// The collections are created in the constructor and never reassigned. Each task
			// therefore always has non-null, initially empty pre-task and post-task lists.
			preTasks = new TaskCollection();
			dynamicallyAddedPreTasks = new TaskCollection();
			dynamicallyAddedPostTasks = new TaskCollection();
			postTasks = new TaskCollection();
		}

		/// <summary>
		/// Preflights the <see cref="Task"/>'s execution.
		/// Called before <see cref="Evaluate"/>.
		/// </summary>
		/// <remarks>
		/// The setting <see cref="RequiresUserInput"/> describes whether the execution of the task and all
		/// sub-tasks require user interaction.  The property can be set during <see cref="OnPreflight"/>
		/// or during <see cref="OnEvaluate"/>,  However, the preferred approach for setting the setting
		/// should be in <see cref="OnPreflight"/>.
		/// </remarks>
		[ComVisible(false)]
		public void Preflight()
		{
			preTasks.Preflight();

			// Cleared first, so only pre-tasks added during this OnPreflight call are captured.
			dynamicallyAddedPreTasks.Clear();
			try
			{
				// The handler is attached only while OnPreflight runs. The finally block detaches
				// it even if OnPreflight throws, so tasks added later are not captured into
				// dynamicallyAddedPreTasks.
				preTasks.Added += PreTaskAdded;
				requiresUserInput = OnPreflight();
			}
			finally
			{
				preTasks.Added -= PreTaskAdded;
			}

			// Manager must be assigned before Preflight, Evaluate or Run is called. Each of them
			// logs through Manager.Log, and the manager field starts out null.
			Manager.Log.Verbose(string.Format("Preflight: {0}: result: {1}", GetType().FullName, (requiresUserInput ? "Needs input" : "Does not need input")));

			// Pre-tasks added during OnPreflight missed the preTasks.Preflight call above, so they
			// are preflighted here. The list is then cleared so the next call starts empty.
			dynamicallyAddedPreTasks.Preflight();

			dynamicallyAddedPreTasks.Clear();

			postTasks.Preflight();
		}

		/// <summary>
		/// Preflights the <see cref="Task"/>'s execution.
		/// Called before <see cref="Evaluate"/>.
		/// </summary>
		/// <returns>The primary return value is false if the task, and all sub-tasks do not require user interaction.
		/// Returns true if the task OR any of its sub-tasks require explicit user interactive to complete.
		/// In the case of the latter, Evaluate() is not called by the wizard.  Instead, the wizard pauses
		/// execution on the appropriate page, returing the user control back from the wizard, and disabling
		/// background processing.  When these interactive pages complete, Configuration resumes at a point
		/// somewhere before Evaluate().  Evaluate is then called once.  Evaluate() evaluates all tasks
		/// that returned false in Preflight(), that being the targets for interactive editing.</returns>
		protected virtual bool OnPreflight()
		{
			// The base task needs no input. Overriding this to return true marks the task for
			// interactive pages instead of background evaluation.
			return false;
		}

		[ComVisible(false)]
		public bool RequiresUserInput
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return requiresUserInput;
			}
		}

		[ComVisible(false)]
		public virtual IEnumerable<IWizardSequencable> Pages(WizardSequence sequence)
		{
			// By default a task contributes no wizard pages.
			yield break;
		}

		/// <summary>
		/// Evaluates the <see cref="Task"/>'s execution. See <see cref="TaskEvaluationFilter"/> for details.
		/// </summary>
		/// <param name="filter">Only pre-tasks or post-tasks meeting this filter will be evaluated.</param>
		[ComVisible(false)]
		public void Evaluate(TaskEvaluationFilter filter)
		{
			bool evaluateTask = false;
			// Each filter bit selects tasks by their RequiresUserInput value. With both bits set,
			// every task is evaluated. With neither bit set, nothing is evaluated, including the
			// sub-tasks.
			if ((filter & TaskEvaluationFilter.TasksNeedingInput) != 0 && RequiresUserInput)
			{
				evaluateTask = true;
			}

			if ((filter & TaskEvaluationFilter.TasksNotNeedingInput) != 0 && !RequiresUserInput)
			{
				evaluateTask = true;
			}

			if (evaluateTask)
			{
				preTasks.Evaluate(filter);

				// Both capture lists are cleared before subscribing. Afterwards they hold only the
				// tasks added by this task's OnEvaluate, not tasks left over from an earlier call.
				dynamicallyAddedPreTasks.Clear();
				dynamicallyAddedPostTasks.Clear();
				try
				{
					// bubble up any tasks containing reboot required to our level
					preTasks.Added += PreTaskAdded;
					postTasks.Added += PostTaskAdded;

					// With simulateEvaluation set, OnEvaluate is never called and the verdict
					// comes straight from simulatedVerdict.
					verdict = simulateEvaluation ? simulatedVerdict : OnEvaluate();
				}
				finally
				{
					preTasks.Added -= PreTaskAdded;
					postTasks.Added -= PostTaskAdded;
				}

				Manager.Log.Verbose(string.Format("Evaluate: {0}: result: {1} {2}", GetType().FullName, verdict, (simulateEvaluation ? "(Simulation)" : string.Empty)));

				// This check also fires in simulation. If SimulateEvaluation is true and
				// SimulatedVerdict is left at its default of Unknown, Evaluate throws.
				if (verdict == TaskVerdict.Unknown)
				{
					throw new InvalidOperationException("Verdict cannot be Unknown after Evaluate has been called.");
				}

				dynamicallyAddedPreTasks.Preflight();
				// Pre-tasks captured during OnEvaluate are always evaluated with
				// TasksNotNeedingInput added to the caller's filter. This means they are evaluated
				// even when the caller asked only for tasks needing input. They were just
				// preflighted at the line above, so RequiresUserInput is already set on them when
				// the filter is checked.
				dynamicallyAddedPreTasks.Evaluate(filter | TaskEvaluationFilter.TasksNotNeedingInput);
				dynamicallyAddedPreTasks.Clear();


				dynamicallyAddedPostTasks.Preflight();
				// Tasks captured here were added to postTasks, because that is where the handler
				// is attached. When the filter already includes TasksNotNeedingInput, the
				// postTasks.Evaluate(filter) call below reaches them. Only when that bit is absent
				// are they evaluated here, using that bit alone.
				if ((filter & TaskEvaluationFilter.TasksNotNeedingInput) == 0)
				{
					dynamicallyAddedPostTasks.Evaluate(TaskEvaluationFilter.TasksNotNeedingInput);
				}
				dynamicallyAddedPostTasks.Clear();

				postTasks.Evaluate(filter);
			}

			// This reset runs on every call, including when the filter selects nothing and no
			// evaluation happens.
			actualRunDuration = TimeSpan.Zero;
		}

		/// <summary>
		/// Event handler to capture tasks added to our pretask collection.
		/// </summary>
		private void PreTaskAdded(Task task)
		{
			this.dynamicallyAddedPreTasks.Add(task);
		}

		/// <summary>
		/// Event handler to capture tasks added to our posttask collection.
		/// </summary>
		private void PostTaskAdded(Task task)
		{
			this.dynamicallyAddedPostTasks.Add(task);
		}

		/// <summary>
		/// Called when the task should evaluate the need to perform work.  When the method returns, 
		/// the task must inidcate a <see cref="TaskVerdict"/> indicating whether there is work to be performed, or nothing (complete).
		/// </summary>
		protected virtual TaskVerdict OnEvaluate()
		{
			// The base task always reports work to do. An override must never return Unknown,
			// because Evaluate throws if it does.
			return TaskVerdict.Run;
		}


		/// <summary>
		/// Runs the <see cref="Task"/>'s installation. Called after <see cref="Evaluate"/>.
		/// </summary>
		/// <param name="feedback">The <see cref="ITaskFeedback"/> used to report progress to the user.</param>
		/// <param name="recurse">Run the sub-tasks (pre and post) of a task (default: true).</param>
		[ComVisible(false)]
		public void Run(ITaskFeedback feedback, bool recurse)
		{
			// A Complete verdict is accepted so that a finished task can still recurse into its
			// sub-tasks. OnRun is skipped for it because only a Run verdict reaches the work
			// branch below. Unknown, RequiresUserAction and Unsolvable all throw, so Evaluate must
			// have produced Run or Complete first.
			if (this.verdict != TaskVerdict.Run && this.verdict != TaskVerdict.Complete)
			{
				throw new InvalidOperationException(string.Format("Cannot run task when the verdict is {0}.", verdict));
			}

			Manager.Log.Verbose(string.Format("Run: Starting: {0} (recurse = {1})", GetType().FullName, recurse));

			if (recurse)
			{
				preTasks.Run(feedback, recurse);
			}

			// run myself
			actualRunDuration = TimeSpan.Zero;
			DateTime start = DateTime.Now;

			// We want to set Verdict.Complete after recursing throught our subtasks, or 
			// setting simulateed changes.
			if (verdict == TaskVerdict.Run)
			{
				try
				{
					if (!simulateChanges)
					{
						OnRun(feedback);
					}
					else
					{
						if (simulatedException != null)
						{
							// The simulated exception is thrown inside the try block, so the
							// finally block below still records the duration. The exception then
							// propagates, so post-tasks do not run and the verdict is not set to
							// Complete.
							throw simulatedException;
						}

						// This message replaces whatever feedback OnRun would have reported. It
						// lets the user see which task would have executed.
						feedback.Message = string.Format("Simulated execution of {0}", Name);

						// In simulation this overwrites any reboot flag set earlier, including one
						// set through the IsRebootRequired setter.
						isRebootRequired = simulatedRebootRequired;
					}
				}
				finally
				{
					// The duration covers only this task's own OnRun or simulation, never its
					// sub-tasks. It is measured with wall-clock DateTime.Now, so a clock change
					// during the run skews the value.
					actualRunDuration = DateTime.Now - start;
				}

				string rebootRequired = isRebootRequired ? ", RebootRequired=true" : "";
				Manager.Log.Info(string.Format("Run: Completed: {0}: Duration={1}{2}", GetType().FullName, actualRunDuration, rebootRequired));
			}
			else
			{
				Manager.Log.Info(string.Format("Run: Nothing To Do: {0}", GetType().FullName));
			}

			if (recurse)
			{
				postTasks.Run(feedback, recurse);
			}

			// Verdict becomes Complete only after the pre-tasks, this task and the post-tasks all
			// return without throwing. If any of them throws, the verdict stays at its earlier
			// value, so a later Run call will attempt OnRun again.
			verdict = TaskVerdict.Complete;
		}

		/// <summary>
		/// Called when the task should perform its work. This method will only be invoked when the task
		/// indicates a Verdict of Run.
		/// </summary>
		protected virtual void OnRun(ITaskFeedback feedback)
		{
		}

		/// <summary>
		/// Perform a recusive depth traversal of the <see cref="Task"/> tree looking for tasks 
		/// that meet a condition specified in a <see cref="Predicate{T}"/> delegate.
		/// </summary>
		/// <param name="predicate">The condition to be met by tasks in the tree.</param>
		[ComVisible(false)]
		public IEnumerable<Task> Traverse(Predicate<Task> predicate)
		{
			// The order is pre-tasks, then this task, then post-tasks, which is the same order Run
			// executes them in. Because this is an iterator, nothing is visited and the predicate
			// is not called until the caller enumerates the result.
			foreach (Task childTask in preTasks.Traverse(predicate))
			{
				yield return childTask;
			}

			if (predicate(this))
			{
				yield return this;
			}

			foreach (Task childTask in postTasks.Traverse(predicate))
			{
				yield return childTask;
			}
		}

		/// <summary>
		/// Find all <see cref="Task"/>'s in the <see cref="Task"/> object's subtask tree
		/// that match the conditions defined by the specified predicate and place them
		/// in a <see cref="TaskCollection"/> object.
		/// </summary>
		/// <param name="predicate">The condition to be met by tasks in the find query.</param>
		/// <param name="recurseSubTasks">When true, the find will be performed recursively.</param>
		/// <returns>A <see cref="TaskCollection"/> instance containing the result.</returns>
		[ComVisible(false)]
		public TaskCollection FindAll(Predicate<Task> predicate, bool recurseSubTasks)
		{
			// A new collection is built on every call, in the order pre-tasks, this task,
			// post-tasks. When recurseSubTasks is false, only this task is tested.
			TaskCollection ret = new TaskCollection();

			if (recurseSubTasks)
			{
				var preFound = this.preTasks.FindAll(predicate, recurseSubTasks);
				ret.AddRange(preFound);
			}

			if (predicate(this))
			{
				ret.Add(this);
			}

			if (recurseSubTasks)
			{
				var postFound = this.postTasks.FindAll(predicate, recurseSubTasks);
				ret.AddRange(postFound);
			}

			return ret;
		}

		/// <summary>
		/// Loads settings from the specified dictionary.
		/// </summary>
		/// <param name="dictionary">The dictionary to load settings from.</param>
		/// <param name="ignoreMissingSettings">Determines whether to ignore missing <see cref="TaskSettings"/> in the dictionary.
		/// If this is false and the specified dictionary does not contain a key for this task's settings an exception is thrown.</param>
		/// <exception cref="InvalidOperationException">The list doesn't contain settings for this task, and ignoreMissingSetting is false.</exception>
		[ComVisible(false)]
		public void LoadSettings(TaskSettingsDictionary dictionary, bool ignoreMissingSettings)
		{
			if (HasSettings)
			{
				TaskSettings settings;
				// The key is read from the settings object the derived class returns before it is
				// replaced. The loaded settings object therefore has to carry the same key.
				if (dictionary.TryGetValue(MySettings.Key, out settings))
				{
					// HasSettings is true only when a derived class overrides the getter to return
					// non-null. That class must also override the setter, because the base setter
					// always throws.
					MySettings = settings;
				}
				else if (!ignoreMissingSettings)
				{
					throw new InvalidOperationException(string.Format("Task settings not found for key '{0}'", MySettings.Key));
				}

				// Command-line arguments are applied in every case: to loaded settings, or to the
				// task's existing settings when the key was missing and ignoreMissingSettings is
				// true. Arguments therefore take precedence over stored values.
				MySettings.Parse(Manager.CommandLineArgs);
			}
		}

		/// <summary>
		/// Saves settings to the specified dictionary.
		/// </summary>
		/// <param name="dictionary">The dictionary to save settings to.</param>
		[ComVisible(false)]
		public void SaveSettings(TaskSettingsDictionary dictionary)
		{
			if (HasSettings)
			{
				// The indexer assignment replaces any existing entry that has the same key.
				dictionary[MySettings.Key] = MySettings;
			}
		}
		#endregion

		/// <summary>
		/// When true the Task subclass has settings.
		/// </summary>
		private bool HasSettings
		{
			[DebuggerStepThrough]
			get
			{
				return MySettings != null;
			}
		}
		#region Task Accessors
		/// <summary>
		/// Accepts a <see cref="TaskSettings"/> instance that is supplied by <see cref="TaskWizardManager"/>s
		/// <see cref="TaskWizardManager.Settings"/> dictionary for the task.
		/// </summary>
		protected virtual TaskSettings MySettings
		{
			[DebuggerStepThrough]
			get
			{
				// The base returns null, meaning "no settings". HasSettings then stays false, so
				// LoadSettings and SaveSettings do nothing.
				return null;
			}
			set
			{
				throw new InvalidOperationException("The derived task class does not have any settings.");
			}
		}


		/// <summary>
		/// Identifies the verdict of this task.  <see cref="RecursiveVerdict"/> combines it with
		/// the verdicts of its sub-tasks.
		/// </summary>
		[ComVisible(false)]
		public TaskVerdict Verdict
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return verdict;
			}
		}

		/// <summary>
		/// Retrieves the verdict of this task plus any sub-tasks, giving a better idea of 
		/// the recusive state of this task.
		/// </summary>
		[ComVisible(false)]
		public TaskVerdict RecursiveVerdict
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				TaskVerdict preVerdict = this.preTasks.RecursiveVerdict;
				TaskVerdict postVerdict = this.postTasks.RecursiveVerdict;
				// Worse is applied pairwise, so the result is the worst of three values: this
				// task's own verdict, the combined pre-task verdict and the combined post-task
				// verdict.
				return verdict.Worse(preVerdict).Worse(postVerdict);
			}
		}

		/// <summary>
		/// The <see cref="TaskWizardManager"/> instance that is handling the <see cref="Task"/>'s execution.
		/// </summary>
		[ComVisible(false)]
		public TaskWizardManager Manager
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return manager;
			}
			[ComVisible(false)]
			set
			{
				// The manager is passed on to the pre-task and post-task collections. The dynamic
				// capture collections are not given it here.
				manager = value;
				preTasks.Manager = value;
				postTasks.Manager = value;
			}
		}

		/// <summary>
		/// The name of the <see cref="Task"/>.
		/// </summary>
		[ComVisible(false)]
		public string Name
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return name;
			}
			[DebuggerStepThrough]
			protected set
			{
				name = value;
			}
		}

		/// <summary>
		/// The description of the <see cref="Task"/>.
		/// </summary>
		[ComVisible(false)]
		public string Description
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return description;
			}
			[DebuggerStepThrough]
			protected set
			{
				description = value;
			}
		}

		/// <summary>
		/// Whether the <see cref="Task"/> is visible at runtime.
		/// </summary>
		[ComVisible(false)]
		public bool Visible
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return visible;
			}
			[DebuggerStepThrough]
			[ComVisible(false)]
			set
			{
				visible = value;
			}
		}

		/// <summary>
		/// Indicates whether this task of any of its sub-task require a restart.
		/// </summary>
		[ComVisible(false)]
		public bool IsRebootRequired
		{
			[ComVisible(false)]
			get
			{
				// Evaluation short-circuits: once a true value is found, the remaining collections
				// are not queried.
				bool ret = isRebootRequired;

				if (!ret)
				{
					ret = preTasks.IsRebootRequired;
				}

				if (!ret)
				{
					ret = postTasks.IsRebootRequired;
				}

				return ret;
			}
			protected set
			{
				isRebootRequired = value;
			}
		}

		/// <summary>
		/// Message intented for display to the user describing the state/outcome of running the task.
		/// </summary>
		[ComVisible(false)]
		public string UserMessage
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return userMessage;
			}
			[DebuggerStepThrough]
			protected set
			{
				userMessage = value;
			}
		}

		/// <summary>
		/// The collection of pre-tasks.
		/// </summary>
		[ComVisible(false)]
		public TaskCollection PreTasks
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return preTasks;
			}
		}

		/// <summary>
		/// The collection of post-tasks.
		/// </summary>
		[ComVisible(false)]
		public TaskCollection PostTasks
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return postTasks;
			}
		}

		/// <summary>
		/// A string representation of the task's state.  When the task determines what is needed next, 
		/// and requires user input, the output should read "Requires Info".  When the task is verdict is
		/// unknown, the output should read "Unknown".  <see cref="DefaultUnknownText"/>. When the verdict is
		/// complete, the output should read "OK".  When the verdict is Run, the output should read "Will Do".  
		/// When the verdict is RequireUserAction the output should read "Requires User Action".  When the verdicts
		/// is Unsolvable, the output should read "Error".
		/// </summary>
		[ComVisible(false)]
		public virtual string StatusText
		{
			[ComVisible(false)]
			get
			{
				string ret;

				// RequiresUserInput is checked before the verdict. A task that needs input
				// therefore shows "Requires Info" whatever its verdict is.
				if (requiresUserInput)
				{
					ret = DefaultRequiresInputText;
				}
				else if (verdict == TaskVerdict.Unknown)
				{
					ret = DefaultUnknownText;
				}
				else if (verdict == TaskVerdict.Complete)
				{
					ret = DefaultCompleteText;
				}
				else if (verdict == TaskVerdict.Run)
				{
					ret = DefaultRunText;
				}
				else if (verdict == TaskVerdict.RequiresUserAction)
				{
					ret = DefaultUserActionText;
				}
				else if (verdict == TaskVerdict.Unsolvable)
				{
					ret = DefaultUnsolvableText;
				}
				else
				{
					// Reached only for a TaskVerdict value outside the five handled above. A
					// derived class that introduces such a value must override this property.
					throw new InvalidOperationException(string.Format("Unsupported TaskVerdict value '{0}'.", verdict));
				}

				return ret;
			}
		}

		/// <summary>
		/// An image representation of the task's state.  When the task requires user input the
		/// "InfoRequired" image is returned; when the verdict is unknown the "Unknown" image is returned.
		/// When the task is complete, the result should be a green check mark.  For running tasks then the image
		/// should indicate that yes, it will run when the install continues.  When the verdict is
		/// Require User Action, the result should be an orange flag, so that the user clicks on it.  Unsolvable
		/// resolves to a red X for directly identifying what could be a problem.
		/// </summary>
		[ComVisible(false)]
		public virtual Image StatusIcon
		{
			[ComVisible(false)]
			get
			{
				Image ret;

				// The same precedence applies as in StatusText: needing input wins over any
				// verdict.
				if (requiresUserInput)
				{
					ret = DefaultRequiresInputIcon;
				}
				else if (verdict == TaskVerdict.Unknown)
				{
					ret = DefaultUnknownIcon;
				}
				else if (verdict == TaskVerdict.Complete)
				{
					ret = DefaultCompleteIcon;
				}
				else if (verdict == TaskVerdict.Run)
				{
					ret = DefaultRunIcon;
				}
				else if (verdict == TaskVerdict.RequiresUserAction)
				{
					ret = DefaultUserActionIcon;
				}
				else if (verdict == TaskVerdict.Unsolvable)
				{
					ret = DefaultUnsolvableIcon;
				}
				else
				{
					// Reached only for a TaskVerdict value that none of the branches above
					// handles.
					throw new InvalidOperationException(string.Format("Unsupported TaskVerdict value '{0}'.", verdict));
				}

				return ret;
			}
		}

		/// <summary>
		/// This identifies the numeric order of this task within a TaskCollection, used when sorting.
		/// </summary>
		internal int Order
		{
			[DebuggerStepThrough]
			get
			{
				return order;
			}
			[DebuggerStepThrough]
			set
			{
				order = value;
			}
		}

		/// <summary>
		/// This is paired with Order in a TaskCollection. It records the task's insertion sequence
		/// within that collection.
		/// </summary>
		internal Int64 InsertUsn
		{
			[DebuggerStepThrough]
			get
			{
				return insertUsn;
			}
			[DebuggerStepThrough]
			set
			{
				insertUsn = value;
			}
		}
		#endregion
		#region Task Internal Settings/Accessors
		/// <summary>
		/// Controls whether the evaluation of <see cref="Evaluate"/> will result in a call
		/// to  <see cref="OnEvaluate"/> taking place.  This is used when simulating the verdict of a task
		/// when debugging the wizard execution manager.
		/// </summary>
		[ComVisible(false)]
		public bool SimulateEvaluation
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return simulateEvaluation;
			}
			[DebuggerStepThrough]
			[ComVisible(false)]
			set
			{
				simulateEvaluation = value;
			}
		}

		/// <summary>
		/// When <see cref="SimulateEvaluation"/> is true, this setting is the verdict
		/// assigned to the task automatically, allowing it to complete.  This is used when 
		/// evaluating the taskwizard logic in debug mode.
		/// </summary>
		[ComVisible(false)]
		public TaskVerdict SimulatedVerdict
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return simulatedVerdict;
			}
			[DebuggerStepThrough]
			[ComVisible(false)]
			set
			{
				simulatedVerdict = value;
			}
		}

		/// <summary>
		/// Indicates whether the method <see cref="OnRun"/> should be called.
		/// </summary>
		[ComVisible(false)]
		public bool SimulateChanges
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return simulateChanges;
			}
			[DebuggerStepThrough]
			[ComVisible(false)]
			set
			{
				simulateChanges = value;
			}
		}

		/// <summary>
		/// Indicates whether the execution of OnRun(), when SimulateChanges is true, should 
		/// indicate that a reboot is signalled.
		/// </summary>
		[ComVisible(false)]
		public bool SimulatedRebootRequired
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return simulatedRebootRequired;
			}
			[DebuggerStepThrough]
			[ComVisible(false)]
			set
			{
				simulatedRebootRequired = value;
			}
		}

		/// <summary>
		/// Indicates whether the task should throw the specified exception instead of
		/// calling OnRun() directly, when SimulateChanges is true.
		/// </summary>
		[ComVisible(false)]
		public Exception SimulatedException
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return simulatedException;
			}
			[DebuggerStepThrough]
			[ComVisible(false)]
			set
			{
				simulatedException = value;
			}
		}


		/// <summary>
		/// Indicates the duration the Run method is expected to run, used in UI updates.
		/// </summary>
		[ComVisible(false)]
		public TimeSpan ExpectedRunDuration
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return this.expectedRunDuration;
			}
			[DebuggerStepThrough]
			protected set
			{
				this.expectedRunDuration = value;
			}
		}

		/// <summary>
		/// Indicates the actual duration of the Run method for this task only.
		/// </summary>
		[ComVisible(false)]
		public TimeSpan ActualRunDuration
		{
			[DebuggerStepThrough]
			[ComVisible(false)]
			get
			{
				return this.actualRunDuration;
			}
		}

		#endregion

	}
}
