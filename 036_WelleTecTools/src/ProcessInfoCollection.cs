using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using WelleTec.Tools.UI;
using WelleTec.Tools;
using System.ComponentModel;

namespace WelleTec.Tools
{
  /// <summary>
  /// Collection of <see cref="ProcessInfo"/> objects.
  /// </summary>
  public class ProcessInfoCollection : IEnumerable<ProcessInfo>
  {
    readonly List<ProcessInfo> list;

    /// <summary>
    /// Defaultor
    /// </summary>
    public ProcessInfoCollection()
    {
      list = new List<ProcessInfo>();
    }

    private ProcessInfoCollection(List<ProcessInfo> processInfos)
    {
      this.list = processInfos;
    }

    /// <summary>
    /// Add to list.
    /// </summary>
    public void Add(ProcessInfo pi)
    {
      // Locks on the list itself. Contains, Filter, ForEach, Sort and enumeration do not take the
      // lock.
      lock (list)
      {
        list.Add(pi);
      }
    }

    /// <summary>
    /// Add to list.
    /// </summary>
    public void Add(object pi)
    {
      Add((ProcessInfo)pi);
    }

    /// <summary>
    /// Add to list.
    /// </summary>
    public void Add(ProcessInfoCollection pic)
    {
      lock (list)
      {
        // Adding a collection to itself would change the list while it is enumerated and throw.
        foreach (ProcessInfo item in pic.list)
        {
          list.Add(item);
        }
      }
    }

    /// <summary>
    /// Add an <see cref="IEnumerable{T}"/> of <see cref="ProcessInfo"/> to list.
    /// </summary>
    /// <param name="collection">The <see cref="IEnumerable{T}"/> of <see cref="ProcessInfo"/> objects to add.</param>
    public void Add( IEnumerable<ProcessInfo> collection )
    {
      lock( list )
      {
        foreach( ProcessInfo item in collection )
          list.Add( item );
      } // End lock
    } // End Add

    /// <summary>
    /// Remove from list     
    /// </summary>
    public void Remove(ProcessInfo pi)
    {
      lock (list)
      {
        list.Remove(pi);
      }
    }

    /// <summary>
    /// Remove each service which does not exist as per the operating system.
    /// Applications which not running are automatically removed.
    /// </summary>
    public void RemoveNonExistantServices()
    {
      RemoveNonExistantServices(false);
    }

    /// <summary>
    /// Remove each service which does not exist as per the operating system.
    /// Applications which are not running are removed too, unless keepApps is set.
    /// </summary>
    public void RemoveNonExistantServices(bool keepApps)
    {

      lock (list)
      {
        // Matches are collected first and removed afterwards because removing from a List during
        // foreach throws.
        ProcessInfoCollection odd = new ProcessInfoCollection();
        foreach (ProcessInfo pi in list)
        {
          // An application entry that is not an ApplicationInfo counts as not running and is
          // removed; likewise a service entry that is not a ServiceInfo.
          if (!keepApps && (pi.Type == ProcessInfoType.Application) && !IsAppRunning(pi))
            odd.Add(pi);
          if ((pi.Type == ProcessInfoType.Service) && !DoesServiceExist(pi))
            odd.Add(pi);
        }
        foreach (ProcessInfo pi in odd)
          list.Remove(pi);
      }
    }

    /// <summary>
    /// Determines whether the <see cref="ProcessInfo"/> is a member of the list.
    /// </summary>
    /// <param name="item">The <see cref="ProcessInfo"/> object to locate in the list.</param>
    /// <returns>true if item is found in the list, false otherwise.</returns>
    public bool Contains(ProcessInfo item) => list.Contains(item);

    static bool IsAppRunning(ProcessInfo pi) => (pi is ApplicationInfo app) && app.Running();

    static bool DoesServiceExist(ProcessInfo processInfo) => (processInfo is ServiceInfo svc) && svc.Exists();

    /// <summary>
    /// Return the subset of <see cref="ProcessInfo"/> items that match the <see cref="Predicate{T}"/>.
    /// </summary>
    /// <param name="predicate">The <see cref="Predicate{T}"/> delegate that defines the conditions of the elements to search for.</param>
    /// <returns></returns>
    public ProcessInfoCollection Filter(Predicate<ProcessInfo> predicate)
    {
      // FindAll gives a separate list, so sorting or changing the result leaves this collection
      // alone.
      List<ProcessInfo> newList =
        list.FindAll(predicate);
      return new ProcessInfoCollection(newList);
    }

    /// <summary>
    /// Performs the specified <see cref="Action{T}"/> on each element of the list.
    /// </summary>
    /// <param name="action">
    /// The <see cref="Action{T}"/> delegate to perform
    /// on each element of the list.
    /// </param>
    public void ForEach(Action<ProcessInfo> action)
    {
      list.ForEach(action);
    }

    /// <summary>
    /// Returns the subset of <see cref="ProcessInfo"/> items are services that are currently
    /// installed by the operating system.
    /// </summary>
    public ProcessInfoCollection GetExistingServices()
    {
      return Filter(DoesServiceExist);
    }

    /// <summary>
    /// Returns the subset of <see cref="ProcessInfo"/> items are currently running.
    /// </summary>
    public ProcessInfoCollection GetRunningProcesses()
    {
      return GetProcessesInStatus(ProcessInfoStatus.Running);
    }

    /// <summary>
    /// Returns the subset of <see cref="ProcessInfo"/> items are currently stopped.
    /// </summary>

    public ProcessInfoCollection GetStoppedProcesses()
    {
      return GetProcessesInStatus(ProcessInfoStatus.Stopped);
    }

    /// <summary>
    /// Returns the subset of <see cref="ProcessInfo"/> items which match the specified status.
    /// </summary>
    public ProcessInfoCollection GetProcessesInStatus(ProcessInfoStatus status)
    {
      return Filter(delegate(ProcessInfo info)
      {
        return info.Status == status;
      });
    }

    /// <summary>
    /// Returns the number of <see cref="ProcessInfo"/> items whose executable matches the specified file path.
    /// The matching is performed with the file name only.
    /// </summary>
    public int CountByExe(string exe)
    {
      return FilterByExe(exe).Count;
    }

    /// <summary>
    /// Returns the subset of <see cref="ProcessInfo"/> items matching the specified executable file name.
    /// The matching is performed with the file name only.
    /// </summary>
    public ProcessInfoCollection FilterByExe(string exe)
    {
      ProcessInfoCollection pic = new ProcessInfoCollection();
      foreach (ProcessInfo pi in list)
        if (string.Compare(pi.ExeFile, Path.GetFileName(exe), true) == 0)
          pic.Add(pi);
      return pic;
    }

    /// <summary>
    /// Returns the subset of <see cref="ProcessInfo"/> items matching the specified executable file names.
    /// The matching is performed with the file names only.
    /// </summary>
    public ProcessInfoCollection FilterByExe(string[] exeNames)
    {
      ProcessInfoCollection pic = new ProcessInfoCollection();
      // An item matching several names, or a name given twice, is added once for each match.
      foreach (string exe in exeNames)
        pic.Add(FilterByExe(exe));
      return pic;
    }

    /// <summary>
    /// Invokes <see cref="ProcessInfo.Refresh()"/> on each <see cref="ProcessInfo"/> in this collection.
    /// Uses the <see cref="ProcessInfoCollection.PerformOperation(ProcessInfoOperation, TimeSpan, bool)" /> operation,
    /// </summary>
    public void Refresh(TimeSpan maxTime)
    {
      PerformOperation(ProcessInfoOperation.Refresh, maxTime, false);
    }

    /// <summary>
    /// Same as calling <see cref="ProcessInfoCollection.Refresh" /> in a background thread and return immediately and not throw for errors.
    /// Does not support progress.
    /// </summary>
    public void RefreshAsync(TimeSpan maxTime)
    {
      BeginOperation(ProcessInfoOperation.Refresh, maxTime);
    }

    /// <summary>
    /// Invokes <see cref="ProcessInfo.Stop()"/> on each <see cref="ProcessInfo"/> in this collection.
    /// Uses the <see cref="ProcessInfoCollection.PerformOperation(ProcessInfoOperation, TimeSpan, bool)" /> operation,
    /// </summary>
    public void Stop(TimeSpan maxTime)
    {
      PerformOperation(ProcessInfoOperation.Stop, maxTime, false);
    }

    /// <summary>
    /// Same as calling <see cref="ProcessInfoCollection.Stop" /> in a background thread and return immediately and not throw for errors.
    /// Does not support progress.
    /// </summary>
    public void StopAsync(TimeSpan maxTime)
    {
      BeginOperation(ProcessInfoOperation.Stop, maxTime);
    }

    /// <summary>
    /// To be used if previously stopped products need to be started back up after patching.
    /// </summary>
    public bool Restore
    {
      get
      {
        return restore;
      }
      set
      {
        restore = value;
      }
    }
    bool restore;

    /// <summary>
    /// Invokes <see cref="ProcessInfo.Start()"/> on each <see cref="ProcessInfo"/> in this collection.
    /// Uses the <see cref="ProcessInfoCollection.PerformOperation(ProcessInfoOperation, TimeSpan, bool)" /> operation,
    /// </summary>
    public void Start(TimeSpan maxTime)
    {
      PerformOperation(ProcessInfoOperation.Start, maxTime, false);
    }

    /// <summary>
    /// Same as calling <see cref="ProcessInfoCollection.Start" /> in a background thread and return immediately and not throw for errors.
    /// Does not support progress.
    /// </summary>
    public void StartAsync(TimeSpan maxTime)
    {
      BeginOperation(ProcessInfoOperation.Start, maxTime);
    }

    class Worker : SimpleWorker<int, int>
    {
      public Worker(WorkDelegate work, int argument)
        : base(work, argument)
      {
      }
    }

    ProcessInfoCollection.Worker asyncWorker;

    /// <summary>
    /// Called when an operation on a process fails.
    /// </summary>
    public delegate void OperationError(ProcessInfoCollectionOperationErrorArgs args);

    /// <summary>
    /// Called to report the progress of an operation.
    /// </summary>
    public delegate void OperationProgress(ProcessInfoCollectionOperationProgressArgs args);

    /// <summary>
    /// The tense used to pick the verb describing an operation.
    /// </summary>
    protected enum Tense
    {
      Past = 0,
      Present = 1,
      Future = 2,
    }

    /// <summary>
    /// Perform some operation on all (started or not) the processes in this collection.
    /// </summary>
    public void PerformOperation(ProcessInfoOperation operation, TimeSpan maxTime, bool progressBar)
    {
      PrepareOperation(operation, maxTime);

      BackgroundWorkerProgressDialog dialog = new BackgroundWorkerProgressDialog();
      dialog.Text =
        string.Format(
          GetOperationOnProcessStringFormat(Tense.Present, operation),
          loc.Get(operation + ".processes", "Processes")
        );
      dialog.Hidden = !progressBar;
      // The dialog runs even when hidden so that a call waits for the worker in the same way
      // whether or not progress is shown.
      dialog.Run(null, asyncWorker, BackgroundWorkerProgressMode.ProgressChangedEvents, TimeSpan.Zero);
    }

    private ProgressTracker PrepareOperation(ProcessInfoOperation operation, TimeSpan maxTime)
    {
      // Only one worker runs at a time, and asyncWorker is replaced below, so a second call while
      // one is running would lose track of the first.
      if (asyncWorker != null && asyncWorker.IsBusy)
        throw new ApplicationException("An attempt was made to start an operation while another operation was already in progress.");

      ProgressTracker tracker =
        new ProgressTracker(ProgressTrackerStartMode.Automatic, 0, 100, TimeSpan.FromMilliseconds(maxTime.TotalMilliseconds * Count));
      tracker.ExpectedTicks = Count;

      OperationProgress progressHandler =
        delegate(ProcessInfoCollectionOperationProgressArgs args)
        {
          ProgressTracker subTracker =
            new ProgressTracker(ProgressTrackerStartMode.Automatic, 0, 100, TimeSpan.Zero);
          // Each progress call installs a new sub-tracker worth one tick with half the per-item
          // time, so only the latest item's progress feeds the overall tracker.
          tracker.SetSubTracker(subTracker, 1, TimeSpan.FromMilliseconds(maxTime.TotalMilliseconds / 2));
          // Iteration counts the items already finished, so the tracker lags one item behind the
          // message.
          tracker.CurrentTicks = args.Iteration;
          tracker.Message = args.Message;
          subTracker.ExpectedDuration = maxTime;
          asyncWorker.ReportProgress(tracker.CurrentPercentage, tracker);
        };

      SimpleWorker<int, int>.WorkDelegate work =
        delegate(int arg)
        {
          tracker.Start();
          // This runs on the worker thread and calls the overload that takes a progress delegate,
          // with no error handler, so any failure ends the work.
          PerformOperation(operation, progressHandler, maxTime, null);
          tracker.End();
          return 0;
        };
      asyncWorker = new Worker(work, 0);
      asyncWorker.WorkerReportsProgress = true;
      return tracker;
    }

    /// <summary>
    /// Same as calling <see cref="ProcessInfoCollection.PerformOperation(ProcessInfoOperation, TimeSpan, bool)" /> in a background thread and returns immediately,
    /// and does not throw for errors. Returns a <see cref="ProgressTracker" /> for feedback if desired.
    /// </summary>
    public ProgressTracker BeginOperation(ProcessInfoOperation operation, TimeSpan maxTime)
    {
      ProgressTracker tracker = PrepareOperation(operation, maxTime);
      asyncWorker.RunWorkerAsync();
      return tracker;
    }

    /// <summary>
    /// Indexed as [Tense][ProcessInfoOperation], so the order of entries must match both enums.
    /// Column 0 pads for an operation value that is never used here.
    /// </summary>
    protected static string[][] OpVerbs =
      new string[][]
      {
        // Normaly these are "unused". Just here to keep the indexes in line with Tense and ProcessInfoOperation.
        new string[]{"unused", "refreshed", "stopped", "started"}, // Past
        new string[]{"unused", "Refreshing", "Stopping", "Starting"}, // Present
        new string[]{"unused", "refresh", "stop", "start"}, // Future
      };

    /// <summary>
    /// Get the localized verb string for the specified <see cref="Tense" /> and <see cref="ProcessInfoOperation"/>.
    /// This is the same as applying the format: "{something} {process}" to the result of this method.
    /// </summary>
    protected static string GetOperationOnProcessStringFormat(Tense tense, ProcessInfoOperation operation)
    {
      // The key is built from the enum names, e.g. "Present.StopFormat", and falls back to
      // "Stopping {0}".
      return loc.Get(tense.ToString() + "." + operation.ToString() + "Format", OpVerbs[(int)tense][(int)operation] + " {0}");
    }

    /// <summary>
    /// Get the localized verb string for the specified <see cref="Tense" /> and <see cref="ProcessInfoOperation"/>.
    /// </summary>
    protected static string GetOperationString(Tense tense, ProcessInfoOperation operation)
    {
      return loc.Get(tense.ToString() + "." + operation.ToString(), OpVerbs[(int)tense][(int)operation]);
    }

    /// <summary>
    /// Performs an operation against each process in the collection.
    /// </summary>
    /// <param name="operation">The operation to perform on each process.</param>
    /// <param name="onProgress">Progress tracking function (optional).</param>
    /// <param name="maxTime">The maximum time allowed for the operation on each process.</param>
    /// <param name="onError">Error handler (optional).</param>
    public void PerformOperation(ProcessInfoOperation operation, OperationProgress onProgress, TimeSpan maxTime, OperationError onError)
    {
      // The new collection shares this list rather than copying it, so the Sort below reorders
      // this collection's own items in place.
      ProcessInfoCollection pic = new ProcessInfoCollection(list);

      // Sort the collection to order must stop first.
      if (operation == ProcessInfoOperation.Start)
        pic.Sort(PICSortCriteria.StartOrder);
      else if (operation == ProcessInfoOperation.Stop)
        pic.Sort(PICSortCriteria.StopOrder);

      Action<ProcessInfo> action;
      switch (operation)
      {
        case ProcessInfoOperation.Refresh:
          action =
            delegate(ProcessInfo pi)
            {
              pi.Refresh(maxTime);
            };
          break;
        case ProcessInfoOperation.Stop:
          action =
            delegate(ProcessInfo pi)
            {
              pi.Stop(maxTime);
            };
          break;
        case ProcessInfoOperation.Start:
          action =
            delegate(ProcessInfo pi)
            {
              // Some services are just cloaked products. They do not need restoring since the apps were not killed.
              if (pi.StartOrder > 0)
                pi.Start(restore, maxTime);
            };
          break;
        default:
          throw new ArgumentException(operation + " is not supported.", "operation");
      }

      pic.PerformOperation(action, onProgress, GetOperationOnProcessStringFormat(Tense.Present, operation), onError);
      // Update current stat to whatever was done from last time,
      numRunning = pic.numRunning;
      numStopped = pic.numStopped;
    }

    /// <summary>
    /// Performs an operation against each process in the collection.
    /// </summary>
    /// <param name="action">The operation to perform on each process.</param>
    /// <param name="onProgress">Progress tracking function (optional).</param>
    /// <param name="messageFormat">Report the action and process name. The format should contain "{0}" where the process name will be inserted.</param>
    /// <param name="onError">Error handler (optional).</param>
    public void PerformOperation(Action<ProcessInfo> action, OperationProgress onProgress, string messageFormat, OperationError onError)
    {
      lock (list)
      {
        // -1 marks the counts as unknown while the operation runs, and they stay -1 if it throws,
        // since the final counts are only set after the loop completes.
        numRunning = -1;
        numStopped = -1;
        ProcessInfoCollectionOperationProgressArgs progressArgs = new ProcessInfoCollectionOperationProgressArgs();
        try
        {
          progressArgs.Iteration = 0;
          progressArgs.Count = Count;
          foreach (ProcessInfo pi in list)
          {
            // Prepare known values.
            if (!string.IsNullOrEmpty(messageFormat))
              progressArgs.Message = string.Format(messageFormat, pi.DisplayName);
            else
              progressArgs.Message = pi.DisplayName;
            // Integer percent of items finished before this one, e.g. the third of eight items
            // gives 2 * 100 / 8 = 25. Count is at least one here because the loop only runs with
            // items.
            progressArgs.Percent = progressArgs.Iteration * 100 / progressArgs.Count;
            progressArgs.Info = pi;

            // Call OnProgress.
            if (onProgress != null)
              onProgress(progressArgs);

            // Perform the operation and retry if requested.
            bool retry = false;
            while (!retry)
            {
              try
              {
                action(pi);
                retry = true;
              }
              catch (Exception ex)
              {
                // The message now holds the innermost exception text, and the handler and later
                // progress calls see it in place of the item's name.
                progressArgs.Message = Strings.InnerMostException(ex);

                // Event Handling
                bool shouldRethrow = true;
                if (onError != null)
                {
                  ProcessInfoCollectionOperationErrorArgs errorArgs =
                    new ProcessInfoCollectionOperationErrorArgs(progressArgs, ex, ProcessInfoCollectionOperationErrorAction.Throw);
                  onError(errorArgs);
                  // Only Throw rethrows; any other action the handler picks lets the loop carry on
                  // with the next item.
                  shouldRethrow = errorArgs.Action == ProcessInfoCollectionOperationErrorAction.Throw;
                  // Retry loop flag is inverted in meaning: true ends the loop. Any action other
                  // than Retry stops retrying, while Retry leaves it false so the same item is run
                  // again.
                  retry = errorArgs.Action != ProcessInfoCollectionOperationErrorAction.Retry;
                }
                if (shouldRethrow)
                  throw;
              }
            } // End retry loop

            // Anything not Running, whatever its status, is counted as stopped.
            if (pi.Status == ProcessInfoStatus.Running)
              progressArgs.NumRunning++;
            else
              progressArgs.NumStopped++;

            // Prepare for the next operation.
            ++progressArgs.Iteration;
          } // End foreach service
          progressArgs.Message = loc.Get("PerformOperation.Completed", "Completed");

          // For current stats.
          numRunning = progressArgs.NumRunning;
          numStopped = progressArgs.NumStopped;
        }
        finally
        {
          // Runs on success and on a rethrown failure alike, so a subscriber always receives one
          // last call with Ending set.
          progressArgs.Ending = true; // So that subscribers know that it's over. For last minute GUI updates, etc.
          if (onProgress != null)
            onProgress(progressArgs);
        }
      }
    }

    /// <summary>
    /// As per the last operaon, the number of items in this collection which are running.
    /// </summary>
    public int CountRunning
    {
      get
      {
        return numRunning;
      }
    }
    volatile int numRunning;
    /// <summary>
    /// As per the last operaon, the number of items in this collection which are stopped.
    /// </summary>
    public int CountStopped
    {
      get
      {
        return numStopped;
      }
    }
    volatile int numStopped;

    /// <summary>
    /// The number of <see cref="ProcessInfo"/> objects in this collection.
    /// </summary>
    public int Count
    {
      get
      {
        return list.Count;
      }
    }

    /// <summary>
    /// Returns true if either type of async operation is currently in progress.
    /// </summary>
    public bool IsBusy
    {
      get
      {
        return asyncWorker == null ? false : asyncWorker.IsBusy;
      }
    }

    /// <summary>
    /// Sort the canned lists using the specified <see cref="PICSortCriteria"/>.
    /// </summary>
    public void Sort(params PICSortCriteria[] sortBy)
    {
      ProcessInfoComparer picc = new ProcessInfoComparer(sortBy);
      list.Sort(picc);
    }

    #region IEnumerable<ProcessInfo> Members

    /// <summary>
    /// Returns an enumerator over the <see cref="ProcessInfo"/> items.
    /// </summary>
    public System.Collections.IEnumerator GetEnumerator()
    {
      return list.GetEnumerator();
    }

    #endregion

    private static readonly Localizer loc = new Localizer();

    IEnumerator<ProcessInfo> IEnumerable<ProcessInfo>.GetEnumerator()
    {
      return list.GetEnumerator();
    }

    /// <summary>
    /// The status in human readable form.
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      int services = 0;
      int apps = 0;
      foreach (ProcessInfo pi in this)
      {
        if (pi.Type == ProcessInfoType.Service)
          services++;
        if (pi.Type == ProcessInfoType.Application)
          apps++;
      }
      if (services > 0)
        sb.AppendFormat("{0} services", services);
      if (apps > 0)
        sb.AppendFormat("{1}{0} applications", apps, services > 0 ? "; " : string.Empty);
      if (services == 0 && apps == 0)
        sb.Append("0 processes");
      return sb.ToString();
    }
  } // End class ProcessInfoCollection

  /// <summary>
  /// Class for comparing two instance of <see cref="ProcessInfo"/>.
  /// </summary>
  public class ProcessInfoComparer : IComparer<ProcessInfo>
  {
    /// <summary>
    /// Compare each of the ProcessInfo properties in order of most
    /// significant to least significant using <see cref="String.Compare"/>.
    /// </summary>
    /// <param name="list">One or more items from <see cref="PICSortCriteria" />.</param>
    /// <exception cref="Exception">If no sort criteria is specified.</exception>
    public ProcessInfoComparer(PICSortCriteria[] list)
    {
      // Refusing an empty list means Compare can always read index 0.
      if (list == null || list.Length == 0)
        throw new Exception("Must specify at least one sort criteria.");
      else
        this.list = list;
    }

    /// <summary>
    /// Look at the specified <see cref="PICSortCriteria"/> in the order specified during construction.
    /// </summary>
    public int Compare(object x, object y)
    {
      ProcessInfo sx = (ProcessInfo)x;
      ProcessInfo sy = (ProcessInfo)y;
      return Compare(sx, sy, 0);
    }

    /// <summary>
    /// Look at the specified <see cref="PICSortCriteria"/> at the specified index in the order specified during construction.
    /// </summary>
    protected int Compare(ProcessInfo x, ProcessInfo y, int index)
    {
      int retVal = 0;
      PICSortCriteria criteria = list[index];

      if (criteria == PICSortCriteria.DisplayName)
        retVal = string.Compare(x.DisplayName, y.DisplayName);

      else if (criteria == PICSortCriteria.Type)
        retVal = string.Compare(x.Type.ToString(), y.Type.ToString());

      else if (criteria == PICSortCriteria.Exe)
        retVal = string.Compare(x.ExeFile, y.ExeFile);

      else if (criteria == PICSortCriteria.Publisher)
        retVal = string.Compare(x.Publisher, y.Publisher);
      else if( criteria == PICSortCriteria.StartOrder )
        retVal = x.StartOrder - y.StartOrder;

      else if (criteria == PICSortCriteria.StopOrder)
        retVal = x.StopOrder - y.StopOrder;

      else if (criteria == PICSortCriteria.Status)
        retVal = (int)x.Status - (int)y.Status;

      // Sort it out if they're the same.
      if (retVal == 0 && index + 1 < list.Length)
        retVal = Compare(x, y, ++index);
      return retVal;
    }

    /// <summary>
    /// The collection being compared.
    /// </summary>
    protected PICSortCriteria[] list;

    #region IComparer<ProcessInfo> Members

    /// <summary>
    /// Look at the specified <see cref="PICSortCriteria"/> in the order specified during construction.
    /// </summary>
    public int Compare(ProcessInfo x, ProcessInfo y)
    {
      return Compare(x, y, 0);
    }

    #endregion
  } // End class ProcessInfoComparer
}
