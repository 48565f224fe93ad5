/*
 * Keeps a bounded history of finished profiling runs for each thread, keyed by managed thread id.
 * StartExecution and RecordExecution are paired on the same thread: the first raises that thread's
 * depth, and the second lowers it and stores the run with the lowered depth as its nesting level.
 * Each thread's runs go into a circular buffer that drops entries from its tail when full. A
 * ReaderWriterLockSlim guards the dictionary and the buffers.
 */
using Fax.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Fax.Metrics.Performance
{
	/// <summary>
	/// Controls the collection of recorded performance measurements.
	/// </summary>
	public class ProfileExecutionCollection
	{
		private int maximumExecutionsPerThread;
		private readonly Dictionary<int, ThreadData> threadContexts = new Dictionary<int, ThreadData>();
		private readonly ReaderWriterLockSlim mutex = new ReaderWriterLockSlim();

		public int MaximumExecutionsPerThread
		{
			get { return this.maximumExecutionsPerThread; }
			set
			{
				this.maximumExecutionsPerThread = value;
				this.UpdateMaximumExecutions();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProfileExecutionCollection"/> class.
		/// </summary>
		public ProfileExecutionCollection()
		{
			// Goes through the property setter, so any existing buffers would be resized; the
			// dictionary and lock are already set by their field initializers before this runs.
			this.MaximumExecutionsPerThread = 1000;
		}

		private void UpdateMaximumExecutions()
		{
			this.mutex.EnterWriteLock();
			try
			{
				foreach (var data in this.threadContexts.Values)
				{
					// Existing buffers take the new capacity here, and buffers created later pick
					// it up in GetThreadData.
					data.Buffer.Capacity = this.MaximumExecutionsPerThread;
				}
			}
			finally
			{
				this.mutex.ExitWriteLock();
			}
		}

		/// <summary>
		/// Records the execution of a performance profile.
		/// </summary>
		/// <param name="profile">The profile.</param>
		public void RecordExecution(PerformanceProfiler profile)
		{
			var data = this.GetThreadData();

			// Depth is changed outside the lock because each ThreadData is reached only from its
			// own thread. Example: an outer start makes depth 1 and an inner start makes it 2. The
			// inner record then drops it to 1 and stores level 1, and the outer record drops it to
			// 0 and stores level 0.
			data.Depth--;

			this.mutex.EnterWriteLock();
			try
			{
				data.Buffer.AddHead(new ProfileExecution()
				{
					NestingLevel = data.Depth,
					Name = profile.Name,
					Duration = profile.Duration,
					Started = profile.Started
				});
			}
			finally
			{
				this.mutex.ExitWriteLock();
			}
		}

		private ThreadData GetThreadData()
		{
			int currentId = Thread.CurrentThread.ManagedThreadId;

			this.mutex.EnterReadLock();

			ThreadData data;
			try
			{
				this.threadContexts.TryGetValue(currentId, out data);
			}
			finally
			{
				this.mutex.ExitReadLock();
			}

			// The lookup and the insert take separate locks. No shown code inserts under another
			// thread's id, so this Add does not meet a duplicate added by a different thread.
			if (data == null)
			{
				data = new ThreadData
				{
					Buffer = new CircularBuffer<ProfileExecution>(this.MaximumExecutionsPerThread, automaticallyDropTail: true),
					Depth = 0,
					Name = Thread.CurrentThread.Name
				};

				this.mutex.EnterWriteLock();
				try
				{
					this.threadContexts.Add(currentId, data);
				}
				finally
				{
					this.mutex.ExitWriteLock();
				}
			}
			return data;
		}

		/// <summary>
		/// Creates a snapshot of the current execution data.
		/// </summary>
		public Dictionary<int, ProfileExecutionThreadSnapshot> CreateSnapshot()
		{
			var snapshots = new Dictionary<int, ProfileExecutionThreadSnapshot>();

			this.mutex.EnterReadLock();
			try
			{
				foreach (var id in this.threadContexts.Keys)
				{
					var snapshot = new ProfileExecutionThreadSnapshot();
					var data = this.threadContexts[id];

					snapshot.Executions = data.Buffer.ToList();
					// Sorting by start time puts an outer run before the runs nested in it, even
					// though the nested runs finish and are added first.
					snapshot.Executions.Sort((a, b) => a.Started.CompareTo(b.Started));
					snapshot.ThreadId = id;
					snapshot.ThreadName = data.Name;

					snapshots.Add(id, snapshot);
				}
			}
			finally
			{
				this.mutex.ExitReadLock();
			}

			return snapshots;
		}

		public void StartExecution(PerformanceProfiler profile)
		{
			var data = this.GetThreadData();

			data.Depth++;
		}

		public void Clear()
		{
			this.mutex.EnterWriteLock();
			try
			{
				// With every thread record gone, each thread's next call starts a new buffer at
				// depth 0.
				this.threadContexts.Clear();
			}
			finally
			{
				this.mutex.ExitWriteLock();
			}
		}

		private class ThreadData
		{
			public CircularBuffer<ProfileExecution> Buffer { get; set; }
			public int Depth { get; set; }
			public string Name { get; set; }
		}
	}

	public class ProfileExecutionThreadSnapshot
	{
		public List<ProfileExecution> Executions { get; set; }
		public int ThreadId { get; set; }
		public string ThreadName { get; set; }
	}

	public class ProfileExecution
	{
		public DateTime Started { get; set; }
		/// <summary>
		/// For example, Started 12:00:00.000 with a Duration of 250 ms gives Ended 12:00:00.250.
		/// </summary>
		public DateTime Ended { get { return this.Started + this.Duration; } }

		public TimeSpan Duration { get; set; }

		public string Name { get; set; }
		public int NestingLevel { get; set; }

		public override string ToString()
		{
			return (string)new Localization.LocalizedString(this.GetType(), "ToStringFormat", "{0} from {1} to {2} ({3}ms)", new object[]
			{
				this.Name,
				this.Started.ToString("HH':'mm':'ss'.'fff"),
				this.Ended.ToString("HH':'mm':'ss'.'fff"),
				this.Duration.TotalMilliseconds
			});
		}
	}
}
