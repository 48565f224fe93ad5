using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace TaskWizard
{
	[ComVisible(false)]
	[DebuggerDisplay("Count = {Count}")]
	public class TaskCollection : ICollection<Task>
	{
		#region Members

		private List<Task> items = new List<Task>();
		private long insertUsn = 0;
		private int defaultItemOrder = 0;
		private bool containsRepeatedItems = false;

		private TaskWizardManager manager;
		#endregion

		#region Constructors.

		public TaskCollection()
		{

		}

		public TaskCollection(int defaultItemOrder)
		{
			this.defaultItemOrder = defaultItemOrder;
		}

		public TaskCollection(TaskWizardManager manager)
		{
			this.Manager = manager;
		}
		#endregion

		public Task this[int index]
		{
			get
			{
				return items[index];
			}
		}

		/// <summary>
		/// Gets a value indicating whether any member of the collection have been identified as having to restart.
		/// </summary>
		public bool IsRebootRequired
		{
			get
			{
				bool result = false;

				foreach (Task task in this)
				{
					// The loop uses |= without breaking early, so every task's IsRebootRequired is
					// read.
					result |= task.IsRebootRequired;
				}

				return result;
			}
		}

		public void LoadSettings( TaskSettingsDictionary dictionary, bool ignoreMissingSettings)
		{
			foreach (Task task in this)
			{
				task.LoadSettings(dictionary, ignoreMissingSettings);
			}
		}

		public void SaveSettings(TaskSettingsDictionary dictionary)
		{
			foreach (Task task in this)
			{
				task.SaveSettings(dictionary);
			}
		}

		/// <summary>
		/// Gets the worst verdict of the tasks in the collection.
		/// </summary>
		public TaskVerdict RecursiveVerdict
		{
			get
			{
				// An empty collection reports Complete.
				TaskVerdict verdict = TaskVerdict.Complete;

				// Default to Complete, then go through the list
				// seeing if we find anything worse.

				foreach (Task task in this)
				{
					if (task.RecursiveVerdict.IsWorse(verdict))
					{
						verdict = task.RecursiveVerdict;
					}
				}

				return verdict;
			}
		}


		public TaskCollection FindAll(Predicate<Task> predicate, bool recurseSubTasks)
		{
			TaskCollection results = new TaskCollection();
			foreach (Task node in items)
			{
				results.AddRange(node.FindAll(predicate, recurseSubTasks));
			}
			return results;
		}

		public Task FindFirst(Predicate<Task> predicate, bool recurseSubTasks)
		{
			Task result = null;
			// The full result list is built even though only the first match is used.
			TaskCollection results = FindAll(predicate, recurseSubTasks);
			if (results.Count > 0)
			{
				result = results[0];
			}
			return result;
		}

		/// <summary>
		/// Removes duplicate instances of the same item from the collection, leaving just one.
		/// </summary>
		public void RemoveDuplicateInstances()
		{
			List<Task> toClear = new List<Task>();

			foreach (Task task in items)
			{
				// The first occurrence is kept and the original relative order is preserved.
				if (!toClear.Contains(task))
				{
					toClear.Add(task);
				}
			}

			items = toClear;
		}

		public void SortByVerdict(bool worseToBetter)
		{
			Comparison<Task> comparison;
			
			if (worseToBetter)
			{
				comparison = CompareByVerdictWorseToBetter;
			}
			else
			{
				comparison = CompareByVerdictBetterToWorse;
			}

			items.Sort(comparison);
		}

		static private int CompareByVerdictWorseToBetter(Task x, Task y)
		{
			// Check legality
			if (x == null) { throw new ArgumentNullException("x"); }
			if (y == null) { throw new ArgumentNullException("y"); }

			// Deal with the user input case
			int result = CompareByRequiringUserInput(x, y);

			// If both have the user input case setting, or neither do, check by verdict.
			if (result == 0)
			{
				if (x.Verdict.Equals(y.Verdict))
				{
					result = 0;
				}
				else if (x.Verdict.IsWorse(y.Verdict))
				{
					return -1;
				}
				else 
				{
					return 1;
				}
			}

			return result;
		}

		static private int CompareByRequiringUserInput(Task x, Task y)
		{
			int result;
			if (x.RequiresUserInput == y.RequiresUserInput)
			{
				result = 0;
			}
			else if (x.RequiresUserInput)
			{
				result = -1;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		static private int CompareByVerdictBetterToWorse(Task x, Task y)
		{
			// Negating the whole result also flips the user-input grouping, so here tasks needing
			// input sort last, not first.
			return -1 * CompareByVerdictWorseToBetter(x, y);
		}

		public void SortByOrder()
		{
			if (containsRepeatedItems)
			{
				// Repeated copies are one object with a single Order and InsertUsn, so the sort
				// has no way to give each copy its own position.
				throw new Exception("Cannot sort by order when the collection contains repeats of " +
					"one or more tasks.");
			}

			items.Sort(CompareByOrder);
		}

		static private int CompareByOrder(Task x, Task y)
		{
			if (x == null)
			{
				throw new ArgumentNullException("x");
			}

			if (y == null)
			{
				throw new ArgumentNullException("y");
			}

			// List.Sort may compare an element with itself. Without this early return, that
			// comparison would fall through to the duplicate InsertUsn exception.
			if (x == y)
			{
				return 0;
			}

			if (x.Order < y.Order)
			{
				return -1;
			}

			if (x.Order > y.Order)
			{
				return 1;
			}

			// If we're still here then then both tasks have the same
			// order.  In order to get deterministic sorting, we also
			// make use of the Add sequence number, so that every task have
			// a unique order/value pair.

			if (x.InsertUsn < y.InsertUsn)
			{
				return -1;
			}

			if (x.InsertUsn > y.InsertUsn)
			{
				return 1;
			}

			// If we're still here, then something is really screwy.

			throw new Exception("InsertUsn values should never be the same for two tasks in a collection.");			
		}

		/// <summary>
		/// Runs preflight on each task in the collection.
		/// </summary>
		public void Preflight()
		{
			foreach (Task task in items)
			{
				task.Preflight();
			}
		}

		public void Evaluate(TaskEvaluationFilter filter)
		{
			foreach (Task task in items)
			{
				task.Evaluate(filter);
			}
		}

		public void Run(ITaskFeedback feedback, bool recurse)
		{
			// The whole run is refused up front, so no task starts while another is blocked.
			if (RecursiveVerdict.IsWorse(TaskVerdict.Run))
			{
				throw new InvalidOperationException("Cannot run these tasks because one or more have verdicts " +
					"worse than TaskVerdict.Run.");
			}

			foreach (Task task in Traverse(tn => tn.RecursiveVerdict == TaskVerdict.Run))
			{
				task.Run(feedback, recurse);
			}
		}

		public IEnumerable<Task> Traverse(Predicate<Task> predicate)
		{
			foreach (var node in items)
			{
				foreach (var child in node.Traverse(predicate))
				{
					yield return child;
				}
			}
		}


		public void RemoveComplete()
		{
			// FindAll builds a separate collection, so removing from items during this loop
			// doesn't disturb the enumerator. Matches that are subtasks rather than direct items
			// make Remove return false and change nothing.
			foreach (Task task in FindAll(tn => tn.RecursiveVerdict == TaskVerdict.Complete, true))
			{
				Remove(task);
			}
		}
		/// <summary>
		/// Returns an estimate of how long the tasks in this collection that are to be run will take.
		/// </summary>
		/// <returns>A time span representing a rough estimate about how long it will take to run tasks in this collection.</returns>
		public TimeSpan GetExpectedRunDuration( TimeSpan defaultDuration )
		{
			TimeSpan estimatedTimeSpan = TimeSpan.Zero;

			TaskCollection toBeRun = this.FindAll(tn => tn.Verdict == TaskVerdict.Run, true);

			// A subtask reached through two parents must count once. For example, with task
			// durations 2 min, zero and zero and a default of 1 min, the total is 2 + 1 + 1 = 4
			// min.
			toBeRun.RemoveDuplicateInstances();

			foreach (Task task in toBeRun)
			{
				estimatedTimeSpan += (task.ExpectedRunDuration == TimeSpan.Zero ? defaultDuration : task.ExpectedRunDuration);
			}

			return estimatedTimeSpan;
		}

		/// <summary>
		/// Returns how long the completed tasks of this collection actually took.
		/// </summary>
		/// <returns>A <see cref="TimeSpan"/> representing how long the collection actually took.</returns>
		/// <remarks>
		/// The collection's tasks are checked to see if their <see cref="Task.Verdict"/> is 
		/// <see cref="TaskVerdict.Complete"/>.
		/// Of those that are, a sum of the <see cref="Task.ActualRunDuration"/> is aggregated and returned.
		/// </remarks>
		public TimeSpan GetActualRunDuration()
		{
			TimeSpan actualDuration = TimeSpan.Zero;

			TaskCollection completed = this.FindAll(tn => tn.Verdict == TaskVerdict.Complete, true);

			// Deduplicated for the same reason as the estimate, so a shared completed task is
			// summed once.
			completed.RemoveDuplicateInstances();

			foreach (Task task in completed)
			{
				actualDuration += task.ActualRunDuration;
			}

			return actualDuration;
		}

		/// <summary>
		/// Adds a list of tasks to this collection.
		/// </summary>
		/// <param name="collection">The list of tasks to add to this collection.</param>
		public void AddRange(IEnumerable<Task> collection)
		{
			foreach (Task task in collection)
			{
				this.Add(task);
			}
		}

		public void AddOnceRange(IEnumerable<Task> collection)
		{
			foreach (Task task in collection)
			{
				this.AddOnce(task);
			}
		}
		/// <summary>
		/// Adds to the collection, but will not add an item to the collection if it already exists
		/// in the collection.
		/// </summary> 
		/// <param name="item">The task to add to the collection only if it is not already present.</param>
		public void AddOnce(Task item)
		{
			if (!items.Contains(item))
			{
				// A new item gets the default order, so AddOnce never trips the repeated-item
				// check in Add.
				this.Add(item, this.defaultItemOrder);
			}
		}

		public TaskWizardManager Manager
		{
			get
			{
				return manager;
			}
			set
			{
				manager = value;

				foreach (Task task in this)
				{
					task.Manager = this.manager;
				}
			}
		}

		/// <summary>
		/// Gets/sets a default order value to use when subsequently adding items to this collection.
		/// </summary>
		/// <remarks>
		/// Note that if the collection contains repeated items (such as in the case where a task is 
		/// a subtask of two different parent tasks), attempting to change the default order will 
		/// result in an exception.
		/// </remarks>
		public int DefaultItemOrder 
		{
			get
			{
				return defaultItemOrder;
			}
			set
			{
				if ( this.containsRepeatedItems && value != 0)
				{
					throw new Exception("Cannot change default item order for a collection that contains more than one copy of the same item.");
				}
				defaultItemOrder = value;
			}
		}

		public void Add(Task item, int order)
		{
			// Check whether we need to set a manager.
			if (Manager != null || item.Manager != null)
			{
				if ( Manager == null)
				{
					this.Manager = item.Manager;
				}
				else if ( item.Manager == null)
				{
					item.Manager = Manager;
				}
				else if (Manager != item.Manager)
				{
					throw new InvalidOperationException("Items added to the collection must have the same manager as other items in the collection.");
				}
			}

			bool alreadyExists = items.Contains(item);

			// The flag is sticky. Only Clear, or a Remove that empties the collection, resets it.
			containsRepeatedItems |= alreadyExists;

			// If we're currently adding an item we're already added before we need
			// to make sure the order/position we're trying to set for it is the same (or default).
			if (alreadyExists)
			{
				// A task may appear twice only if both its stored order and the order being
				// requested equal the default. This is why the DefaultItemOrder setter refuses
				// changes once repeats exist.
				if (order != this.defaultItemOrder || item.Order != this.defaultItemOrder)
				{
					throw new Exception("Cannot add the same task to a collection when the newly or previously specified " +
						"order are not the default order.");
				}
			}

			// Set the order.  (For unique items this is fine, for repeated items it is a no-op.)
			item.Order = order;

			// We force each item to store a sequenced usn in the case that the order values
			// later change (or the sort operation wants to consider more things).  This ensures
			// absolute stability in the sorting operation, even if it is not using an optimised
			// sorter/comparer really to achieve this result.
			item.InsertUsn = this.insertUsn++;
			// The counter wraps round to zero only after every long value has been handed out
			// once. Past that point, InsertUsn values could repeat, and CompareByOrder throws when
			// two tasks share one.
			if ( insertUsn == 0 )
			{
				throw new Exception("The maximum number of supported 'add' operations has been exceeded for this collection.");
			}
		
			// Perform the addition of the item to our internal collection.
			items.Add(item);

			// Let event subscribers know that we added something.
			OnAdded(item);
		}



		public event TaskCollectionEventHandler Added;

		protected void OnAdded(Task task)
		{
			// The handler is copied to a local first so an unsubscribe between the null check and
			// the call can't cause a null invocation.
			TaskCollectionEventHandler temp = Added;
			if (temp != null)
			{
				temp(task);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collection contains more than one 
		/// copy of a given task.
		/// </summary>
		public bool ContainsRepeatedItems
		{
			get
			{
				return this.containsRepeatedItems;
			}
		}

		#region ICollection<Task> Members

		public void Add(Task item)
		{
			this.Add(item, this.defaultItemOrder);
		}

		public void Clear()
		{
			// insertUsn is deliberately kept, so InsertUsn values stay unique across clears.
			items.Clear();
			containsRepeatedItems = false;
		}

		public bool Contains(Task item)
		{
			return items.Contains(item);
		}

		public void CopyTo(Task[] array, int arrayIndex)
		{
			items.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return items.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(Task item)
		{
			bool result = items.Remove(item);

			// If we removed the last element, then get rid of the collision
			// flag, because the collection doesn't contain collisions anymore.

			if (items.Count == 0)
			{
				containsRepeatedItems = false;
			}

			return result;
		}

		#endregion

		#region IEnumerable<Task> Members

		public IEnumerator<Task> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		public string GetTreeString(string prepend)
		{
			string result = String.Empty;

			foreach (Task node in items)
			{
				result += prepend + "-> TASK: " + node.Name + Environment.NewLine;
				// Each nesting level adds three spaces, so a pre-task of a top-level task prints
				// as prepend + "   -> TASK: " + name.
				result += node.PreTasks.GetTreeString(prepend + "   ");
			}

			return result;
		}
		#endregion
	}
}
