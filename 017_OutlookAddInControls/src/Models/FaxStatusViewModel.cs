/*
 * Drives the fax status list and its folder tree over one server connection. If the connection
 * succeeds, the constructor reads the owner's user ID, captures the UI SynchronizationContext and
 * builds the folder tree; otherwise these stay unset and refresh stays disabled. LoadFaxList
 * rebuilds FaxList with one FaxModel per row of the current folder for that user: newest first, at
 * most 1000 rows, and skipping rows flagged for deletion. Page counts load lazily: items queue
 * themselves through AddLoadTask, and one background task drains TaskQueue, with loadRunning under
 * the queue lock keeping at most one drain running.
 */
using Fax.Localization;
using Fax.XamlTools;
using OutlookAddInControls.Models;
using Outlook2010Tools;
using WelleTec.Api.Client;
using static WelleTec.Api.Client.Documents;
using static WelleTec.Api.Common.Column;
using static WelleTec.Api.Common.RFApi32;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Input;

namespace OutlookAddInControls.Models
{
    public class SampleFaxStatusModel : FaxStatusModel
    {
        /// <summary>
        /// The base constructor has already run, connection included, before FaxList is replaced
        /// here with a new empty collection.
        /// </summary>
        public SampleFaxStatusModel()
        {
            FaxList = new System.Collections.ObjectModel.ObservableCollection<FaxModel>();
        }
    }

    public class FaxStatusModel : ModelBase
    {
        /// <summary>
        /// Created once per model and reached by every FaxModel through its parent for server
        /// calls.
        /// </summary>
        public readonly WelleTecServerConnection Connection;
        protected SynchronizationContext SyncContext;
        protected Task LoadTask;
        public RelayCommand RefreshViewCommand { get; private set; }
        protected bool IsTrash { get; set; }

        public FaxStatusModel()
        {
            FaxList = new System.Collections.ObjectModel.ObservableCollection<FaxModel>();
            TaskQueue = new Queue<FaxModel>();
            InitRelayCommands();
            Connection = new WelleTecServerConnection(false, false);
            // When the connection fails, UserId, Title, SyncContext, CurrentFolder and FolderTree
            // stay unset, and RefreshViewCommand stays disabled.
            if (Connection.IsConnected)
            {
                WelleTec.Api.Client.User owner = Connection.Server.LoadUser(Connection.Server.OwnerHandle);
                UserId = owner.UserID;
                Title = new LocalizedString(this.GetType(), "FaxStatusTitle", "Real Time Fax Status");
                SyncContext = SynchronizationContext.Current;
                CurrentFolder = WelleTec.Api.Client.Folders.ID.All;
                LoadFolderList();
            }
        }

        void InitRelayCommands()
        {
            RefreshViewCommand = new RelayCommand(delegate(object a) { LoadFaxList(); },delegate(object a){return Connection != null && Connection.IsConnected;});
        }

        protected string UserId { get; set; }

        public void LoadFaxList()
        {
            // Runs synchronously on the calling thread, so the wait cursor covers the server
            // query.
            Mouse.SetCursor(Cursors.Wait);
            // Old models leave the list here, but any already queued for page counts are still
            // loaded by the background task.
            FaxList.Clear();
            Filter filter = new Filter()
            {
                folder = CurrentFolder,
                AndNotFlags = FAXFLAG.F_FF_DELETE,
                strOrderBy = "Documents.CreationTime DESC",
                astrUserIDs = new string[] { UserId },
                iMaxRecords = 1000
            };
            foreach (DataRow faxStatusRow in Connection.Server.LoadDocuments(filter).Rows)
            {
                FaxList.Add(new FaxModel(faxStatusRow, this));
            }
            Mouse.SetCursor(Cursors.Arrow);
        }

        protected WelleTec.Api.Client.Folders.ID CurrentFolder { get; set; }

        void LoadFolderList()
        {
            FolderTree = new System.Collections.Generic.List<FolderTreeItemModel>();
            Folders folders = Connection.Server.LoadFolders();
            FolderTreeItemModel root = new FolderTreeItemModel(Connection.Server.ConnectionInfo.LoginUserID, folders);
            FolderTree.Add(root); 
        }

        public System.Collections.ObjectModel.ObservableCollection<FaxModel> FaxList { get; set; }
        public System.Collections.Generic.List<FolderTreeItemModel> FolderTree { get; set; }

        /// <summary>
        /// Selecting a tree folder switches the filter folder and reloads at once.
        /// </summary>
        public void UpdateSelectedItem(FolderTreeItemModel newValue)
        {
            CurrentFolder = newValue.Id;
            LoadFaxList();
        }

        Queue<FaxModel> TaskQueue { get; set; }
        private bool loadRunning;
        /// <summary>
        /// Called from FaxModel.Pages on the UI thread. Enqueueing and the loadRunning check share
        /// one lock, so three quick reads queue three items and only the first starts a task.
        /// </summary>
        public void AddLoadTask(FaxModel model)
        {
            lock (TaskQueue)
            {
                TaskQueue.Enqueue(model);
                if (!loadRunning)
                {
                    loadRunning = true;
                    LoadTask = Task.Factory.StartNew(() => LoadTaskFunction());
                }
            }
        }

        /// <summary>
        /// The lock is held only to dequeue, so GetPageCount's server call runs unlocked. After the
        /// queue empties, a 500 ms pause catches late items. The task ends only if the queue is
        /// still empty under the lock. Because loadRunning is cleared under the same lock
        /// AddLoadTask checks, an item queued in between is either drained here or starts a new
        /// task.
        /// </summary>
        protected void LoadTaskFunction()
        {
            bool done = false;
            try
            {
                while(!done) 
                {
                    while (true)
                    {
                        FaxModel next;
                        lock (TaskQueue)
                        {
                            if (TaskQueue.Count == 0)
                                break;
                            next = TaskQueue.Dequeue();
                        }
                        next.GetPageCount();
                    }
                    Thread.Sleep(500);
                    lock (TaskQueue)
                    {
                        if (TaskQueue.Count == 0)
                        {
                            done = true;
                            loadRunning = false;
                        }
                    }
                }
            }
            finally
            {
                // If GetPageCount throws, done is still false, so loadRunning is cleared here and
                // the next AddLoadTask starts a fresh task. Items still queued wait for that call,
                // and the exception stays on the Task.
                if (!done)
                {
                    lock (TaskQueue)
                    {
                        loadRunning = false;
                    }
                }
            }
        }
    }
}
