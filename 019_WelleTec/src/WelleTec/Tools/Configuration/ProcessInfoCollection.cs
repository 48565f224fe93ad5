/*
 * Keeps a lock-guarded list of ProcessInfo entries and runs refresh, stop or start over them,
 * either through a BackgroundWorkerProgressDialog or on a background worker. PrepareOperation
 * builds a ProgressTracker and a Worker whose work delegate calls the four-argument
 * PerformOperation. That method sorts the entries, picks the per-entry action and passes it to the
 * looping PerformOperation. The loop reports progress for each entry, lets an error callback
 * choose to throw, retry or move on, and counts the running and stopped entries. Only one
 * operation may be in flight per collection, and the filter methods return new collections that
 * share the same entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using WelleTec.Tools.Text;
using WelleTec.Tools.UI;
using WelleTec.Tools.Localization;


namespace WelleTec.Tools.Configuration {
	public class ProcessInfoCollection: IEnumerable<ProcessInfo> {
		readonly List<ProcessInfo> list;
		bool restore;
		/// <summary>
		/// These hold -1 from the start of each loop and get real counts only when the loop
		/// finishes without throwing; volatile lets CountRunning and CountStopped on other threads
		/// see the writes.
		/// </summary>
		volatile int numRunning;
		volatile int numStopped;
		/// <summary>
		/// Replaced by each PrepareOperation call; IsBusy and the single-operation check read it.
		/// </summary>
		Worker asyncWorker;

		static readonly Localizer loc = new Localizer();

		#region Constructors

		public ProcessInfoCollection() {
			this.list = new List<ProcessInfo>();
		}
		/// <summary>
		/// Wraps the given list without copying it, so the new collection and its source share one
		/// list and one lock object.
		/// </summary>
		ProcessInfoCollection(List<ProcessInfo> processInfos) {
			this.list = processInfos;
		}
		#endregion


		#region Collection manipulation
		public void Add(ProcessInfo pi) {
			lock(this.list){
				this.list.Add(pi);
			}
		}
		public void Add(object pi){
			this.Add((ProcessInfo)pi);
		}
		public void Add(ProcessInfoCollection pic) {
			lock(this.list){
				foreach (ProcessInfo pi in pic.list) {
					this.list.Add(pi);
				}
			}
		}
		public void Add(IEnumerable<ProcessInfo> collection){
			lock(this.list){
				foreach (ProcessInfo pi in collection) {
					this.list.Add(pi);
				}
			}
		}
		public void Remove(ProcessInfo pi) {
			lock(this.list){
				this.list.Remove(pi);
			}
		}
		public void RemoveNonExistantServices() {
			RemoveNonExistantServices(false);
		}
		public void RemoveNonExistantServices(bool keepApps) {
			lock(this.list){
				// Victims are gathered first because removing from list inside its own foreach
				// would invalidate the enumerator.
				ProcessInfoCollection victims = new ProcessInfoCollection();		
				foreach (ProcessInfo info in list) {
					// An application entry counts as existing only while it is running, so stopped
					// applications are dropped too unless keepApps is set.
					if (!keepApps && info.Type == ProcessInfoType.Application && !IsAppRunning(info)) {
						victims.Add(info);
					}

					// An entry typed Service that is not a ServiceInfo fails DoesServiceExist and
					// is removed as well.
					if (info.Type == ProcessInfoType.Service && !DoesServiceExist(info)) {
						victims.Add(info);
					}
				}

				foreach (ProcessInfo victim in victims) {
					this.list.Remove(victim);
				}
			}
		}

		public bool Contains(ProcessInfo item) {
			return this.list.Contains(item);
		}
		static bool IsAppRunning(ProcessInfo pi) {
			ApplicationInfo ai = pi as ApplicationInfo;
			return ai != null && ai.Running();
		}
		static bool DoesServiceExist(ProcessInfo processInfo) {
			ServiceInfo si = processInfo as ServiceInfo;
			return si != null && si.Exists();
		}

		public ProcessInfoCollection Filter(Predicate<ProcessInfo> predicate){
			return new ProcessInfoCollection(this.list.FindAll(predicate));
		}
		public void ForEach(Action<ProcessInfo> action){
			this.list.ForEach(action);
		}

		public ProcessInfoCollection GetExistingServices() {
			return this.Filter(DoesServiceExist);
		}
		public ProcessInfoCollection GetRunningProcesses(){
			return GetProcessesInStatus(ProcessInfoStatus.Running);
		}
		public ProcessInfoCollection GetStoppedProcesses(){
			return GetProcessesInStatus(ProcessInfoStatus.Stopped);
		}
		public ProcessInfoCollection GetProcessesInStatus(ProcessInfoStatus status){
			return this.Filter(delegate(ProcessInfo info){
				return info.Status == status;
			});
		}

		public int CountByExe(string exe){
			return FilterByExe(exe).Count;
		}

		public ProcessInfoCollection FilterByExe(string exe) {
			ProcessInfoCollection pic = new ProcessInfoCollection();
			foreach (ProcessInfo pi in this.list) {
				// Only the file-name part of exe is compared, ignoring case, so "C:\Tools\App.EXE"
				// matches an ExeFile of "app.exe".
				if (String.Compare(pi.ExeFile, Path.GetFileName(exe), true) == 0) {
					pic.Add(pi);
				}
			}

			return pic;
		}
		/// <summary>
		/// Repeated names, or paths sharing a file name, add the same entries again, so the result
		/// can hold duplicates.
		/// </summary>
		public ProcessInfoCollection FilterByExe(string[] exeNames) {
			ProcessInfoCollection filter = new ProcessInfoCollection();

			foreach (string exe in exeNames) {
				filter.Add(FilterByExe(exe));
			}

			return filter;

		}

		/// <summary>
		/// Rows follow the Tense values 0 to 2 and columns follow the integer value of the
		/// operation; these are English fallbacks when the localizer has no entry.
		/// </summary>
		protected static string[][] OpVerbs = new string[][]{
			new string[] {"unused", "refreshed",		"stopped",			"started"},
			new string[] {"unused", "Refreshing",		"Stopping",			"Starting"},
			new string[] {"unused", "refresh",			"stop",				"start"}
		};
		protected enum Tense{
			Past = 0,
			Present = 1,
			Future = 2
		}
		#endregion
		#region Refresh
		public void Refresh(TimeSpan maxTime) {
			this.PerformOperation(ProcessInfoOperation.Refresh, maxTime, false);
		}

		public void RefreshAsync(TimeSpan maxTime) {
			this.BeginOperation(ProcessInfoOperation.Refresh, maxTime);
		}

		#endregion
		#region Stop

		public void Stop(TimeSpan maxTime) {
			this.PerformOperation(ProcessInfoOperation.Stop, maxTime, false);
		}

		public void StopAsync(TimeSpan maxTime) {
			this.BeginOperation(ProcessInfoOperation.Stop, maxTime);
		}

		#endregion


		public bool Restore {
			get { return this.restore; }
			set { this.restore = value; }
		}

		#region Start

		public void Start(TimeSpan maxTime) {
			this.PerformOperation(ProcessInfoOperation.Start, maxTime, false);
		}

		public void StartAsync(TimeSpan maxTime) {
			this.BeginOperation(ProcessInfoOperation.Start, maxTime);
		}
		#endregion

		#region PerformOperation
		public delegate void OperationProgress(ProcessInfoCollectionOperationProgressArgs args);
		public delegate void OperationError(ProcessInfoCollectionOperationErrorArgs args);

		public void PerformOperation(ProcessInfoOperation operation, TimeSpan maxTime, bool progressBar) {
			PrepareOperation(operation, maxTime);

			BackgroundWorkerProgressDialog dialog = new BackgroundWorkerProgressDialog();
			// With no localized override this gives the present-tense format filled with
			// "Processes", for example "Stopping Processes".
			dialog.Text = String.Format(GetOperationOnProcessStringFormat(Tense.Present, operation), loc.Get(operation + ".processes", "Processes"));
			// progressBar false only hides the dialog; the same prepared worker still runs through
			// Run.
			dialog.Hidden = !progressBar;

			// run the dialog
			dialog.Run(null, asyncWorker, BackgroundWorkerProgressMode.ProgressChangedEvents, TimeSpan.Zero);
		}
		ProgressTracker PrepareOperation(ProcessInfoOperation operation, TimeSpan maxTime) {
			if (this.asyncWorker != null && this.asyncWorker.IsBusy) {
				throw new ApplicationException("An attempt was made to start an operation while another operation was already in progress.");
			}

			// The whole run is budgeted at maxTime per entry: 5 entries with a 10 s maxTime expect
			// 50 s and 5 ticks.
			ProgressTracker tracker = new ProgressTracker(ProgressTrackerStartMode.Automatic, 0, 100, TimeSpan.FromMilliseconds(maxTime.TotalMilliseconds * this.Count));
			tracker.ExpectedTicks = this.Count;

			// Runs on the worker thread once per entry and once more at the end. Each call
			// attaches a fresh sub-tracker and moves the ticks to the current iteration before
			// reporting.
			OperationProgress progressHandler = delegate(ProcessInfoCollectionOperationProgressArgs args) {
				ProgressTracker subTracker = new ProgressTracker(ProgressTrackerStartMode.Automatic, 0, 100, TimeSpan.Zero);

				tracker.SetSubTracker(subTracker, 1, TimeSpan.FromMilliseconds(maxTime.TotalMilliseconds / 2));

				tracker.CurrentTicks = args.Iteration;
				tracker.Message = args.Message;

				subTracker.ExpectedDuration = maxTime;

				this.asyncWorker.ReportProgress(tracker.CurrentPercentage, tracker);

			};

			// No error callback is passed, so any exception from an entry is rethrown and
			// tracker.End is skipped.
			SimpleWorker<int, int>.WorkDelegate work = delegate(int arg) {
				tracker.Start();

				this.PerformOperation(operation, progressHandler, maxTime, null);

				tracker.End();
				return 0;
			};

			asyncWorker = new Worker(work, 0);

			// progressHandler reports through this worker's ReportProgress, so progress reporting
			// is switched on before any run.
			asyncWorker.WorkerReportsProgress = true;

			return tracker;
		}

		protected static string GetOperationOnProcessStringFormat(Tense tense, ProcessInfoOperation operation) {
			// The lookup key is built from enum names, for example "Present.StopFormat", with the
			// OpVerbs word plus " {0}" as the fallback.
			return loc.Get(tense + "." + operation + "Format", OpVerbs[(int)tense][(int)operation] + " {0}");

		}

		protected static string GetOperationString(Tense tense, ProcessInfoOperation operation) {
			return loc.Get(tense + "." + operation , OpVerbs[(int)tense][(int)operation]);

		}

		private class Worker: SimpleWorker<int, int> {
			public Worker(SimpleWorker<int, int>.WorkDelegate work, int argument)
				: base(work, argument) {

			}
		}

		/// <summary>
		/// Returns right after starting the worker, so callers watch the returned tracker or IsBusy
		/// for completion.
		/// </summary>
		public ProgressTracker BeginOperation(ProcessInfoOperation operation, TimeSpan maxTime) {
			ProgressTracker pt = PrepareOperation(operation, maxTime);
			this.asyncWorker.RunWorkerAsync();
			return pt;
		}

		public void PerformOperation(ProcessInfoOperation operation, OperationProgress onProgress, TimeSpan maxTime, OperationError onError) {
			// suc shares this.list, so the sort below reorders this collection too, and both use
			// the same lock.
			ProcessInfoCollection suc = new ProcessInfoCollection(this.list);

			if (operation == ProcessInfoOperation.Start) {
				suc.Sort(PICSortCriteria.StartOrder);
			} else if (operation == ProcessInfoOperation.Stop) {
				suc.Sort(PICSortCriteria.StopOrder);
			}

			Action<ProcessInfo> action;
			switch (operation) {
			case ProcessInfoOperation.Refresh:
				action = (pi => pi.Refresh(maxTime));
				break;
			case ProcessInfoOperation.Stop:
				action = (pi => pi.Stop(maxTime));
				break;
			case ProcessInfoOperation.Start:
				action = (pi => {
					// Entries with a StartOrder of zero or less are not started; the Restore flag
					// is passed through to each start.
					if (pi.StartOrder > 0) {
						pi.Start(this.restore, maxTime);
					}
				});
				break;
			default:
				throw new ArgumentException(operation + " is not supported.", "operation");
			}

			// The loop ran on suc, so its counts are copied back for CountRunning and CountStopped
			// here.
			suc.PerformOperation(action, onProgress, GetOperationOnProcessStringFormat(Tense.Present, operation), onError);
			this.numRunning = suc.numRunning;
			this.numStopped = suc.numStopped;

		}
		public void PerformOperation(Action<ProcessInfo> action, OperationProgress onProgress, string messageFormat, OperationError onError) {
			lock (this.list) {
				this.numRunning = -1;
				this.numStopped = -1;

				ProcessInfoCollectionOperationProgressArgs progress = new ProcessInfoCollectionOperationProgressArgs();

				try {
					progress.Iteration = 0;
					progress.Count = this.Count;

					foreach (ProcessInfo pi in list) {

						if (!String.IsNullOrEmpty(messageFormat)) {
							progress.Message = String.Format(messageFormat, pi.DisplayName);
						} else {
							progress.Message = pi.DisplayName;
						}
						// Iteration is read before it is incremented, so entry 3 of 4 (Iteration
						// 2) shows 50. An empty list never reaches this division.
						progress.Percent = 100 * progress.Iteration / progress.Count;
						progress.Info = pi;

						if (onProgress != null) {
							onProgress(progress);
						}
						bool done = false;

						// Repeats the action until it succeeds or the error callback picks
						// something other than Retry.
						while (!done) {
							try {
								action(pi);
								done = true;
							} catch(Exception e) {
								// onError sees the innermost exception text in the progress
								// message instead of the entry name.
								progress.Message = Strings.InnerMostException(e);
								bool wantToThrow = true;
								
								if (onError != null) {
									ProcessInfoCollectionOperationErrorArgs errorArgs = new ProcessInfoCollectionOperationErrorArgs(progress, e, ProcessInfoCollectionOperationErrorAction.Throw);
									onError(errorArgs);
									// Without onError the exception is always rethrown; Retry
									// reruns the action, and any other non-Throw choice counts the
									// entry and moves on.
									wantToThrow = errorArgs.Action == ProcessInfoCollectionOperationErrorAction.Throw;
									done = errorArgs.Action != ProcessInfoCollectionOperationErrorAction.Retry;
								}

								if (wantToThrow) {
									throw;
								}

							}
						}

						// Status is read after the action, and anything not Running, including
						// entries skipped on start, counts as stopped.
						if (pi.Status == ProcessInfoStatus.Running) {
							progress.NumRunning++;
						} else {
							progress.NumStopped++;
						}
						progress.Iteration++;

					}
					progress.Message = loc.Get("PerformOperation.Completed", "Completed");

						this.numRunning = progress.NumRunning;
						this.numStopped = progress.NumStopped;
				} finally {
					// The final Ending report is sent even while an exception propagates, and the
					// message then still holds the error text.
					progress.Ending = true;
					if (onProgress != null) {
						onProgress(progress);
					}
				}
			}
		}
		#endregion


		public int CountRunning {
			get { return this.numRunning; }
		}
		public int CountStopped {
			get { return this.numStopped; }
		}
		public int Count {
			get { return this.list.Count; }
		}
		public bool IsBusy {
			get {
				if (this.asyncWorker == null) {
					return false;
				}
				return this.asyncWorker.IsBusy;
			}
		}
		/// <summary>
		/// An empty criteria list makes the ProcessInfoComparer constructor throw; List.Sort may
		/// reorder entries that compare equal.
		/// </summary>
		public void Sort(params PICSortCriteria[] sortBy){
			ProcessInfoComparer comparer = new ProcessInfoComparer(sortBy);
			this.list.Sort(comparer);
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator() {
			return this.list.GetEnumerator();
		}

		#endregion

		#region IEnumerable<ProcessInfo> Members

		IEnumerator<ProcessInfo> IEnumerable<ProcessInfo>.GetEnumerator() {
			return this.list.GetEnumerator();
		}

		#endregion
		/// <summary>
		/// Two services and three applications give "2 services; 3 applications". Entries of any
		/// other type are not counted, so a list holding only those reports "0 processes".
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder buffer = new System.Text.StringBuilder();
			int numService = 0;
			int numApp = 0;
			foreach (ProcessInfo pi in this){
				if (pi.Type == ProcessInfoType.Service) {
					numService++;
				}
				if (pi.Type == ProcessInfoType.Application) {
					numApp++;
				}
			}
			if (numService > 0) {
				buffer.AppendFormat("{0} services", numService);
			}
			if (numApp > 0) {
				buffer.AppendFormat("{1}{0} applications", numApp, (numService > 0) ? "; " : String.Empty);
			}
			if (numService == 0 && numApp == 0) {
				buffer.Append("0 processes");
			}
			return buffer.ToString();
		}
	}
}
