/*
 * Keeps one shared Task instance per exact runtime type in a static dictionary. The first Get
 * creates the instance with the given constructor arguments, and later calls return that same
 * object. Clear empties the cache.
 */
using System;
using System.Collections.Generic;
using TaskWizard;

namespace CommonInstall
{
	public class SharedTasks
	{
		private static readonly Dictionary<Type, Task> sharedTasks = new Dictionary<Type, Task>();

		public static void Clear()
		{
			sharedTasks.Clear();
		}

		public static Task Get(Type type, params object[] constructorArgs)
		{
			// Rejects any type that is neither Task nor derived from it.
			if (type != typeof (Task) && !type.IsSubclassOf(typeof (Task)))
			{
				throw new ArgumentException("Type must be Task or be derived from Task.", "type");
			}

			Task task;
			if (!sharedTasks.TryGetValue(type, out task))
			{
				// Constructor arguments are used only on this first creation and are ignored on
				// later calls.
				task = (Task) Activator.CreateInstance(type, constructorArgs);
				sharedTasks.Add(type, task);
			}
			return task;
		}

		public static T Get<T>(params object[] constructorArgs) where T : Task
		{
			return (T) Get(typeof (T), constructorArgs);
		}

		/// <summary>
		/// Calls Get&lt;T&gt; with no arguments, so T needs a parameterless constructor unless it
		/// is already cached. It sets the version on the shared instance and throws if T lacks the
		/// interface.
		/// </summary>
		public static Task GetAccumulatedMinimum<T>(Version minmumVersion) where T : Task
		{
			Task task = Get<T>();
			Tasks.IAccumulatedMinimumVersion taskMinVerions = task as Tasks.IAccumulatedMinimumVersion;
			if (taskMinVerions == null)
			{
				throw new ArgumentException(string.Format("Type must implement {0}", typeof (Tasks.IAccumulatedMinimumVersion).Name));
			}
			taskMinVerions.AccumulatedMinimumVersion = minmumVersion;
			return task;
		}

		public static bool TryGet<T>(out Task task)
		{
			return TryGet(typeof (T), out task);
		}

		public static bool TryGet(Type type, out Task task)
		{
			return sharedTasks.TryGetValue(type, out task);
		}

		public static void Insert(Task task)
		{
			// Keyed by the task's runtime type; Dictionary.Add throws if that type is already
			// present.
			sharedTasks.Add(task.GetType(), task);
		}
	}
}
