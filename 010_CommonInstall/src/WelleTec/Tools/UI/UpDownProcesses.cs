/*
 * Shows a list of services and processes and works out which of them need changing for a stop,
 * start or restart. Setup must be called first to supply the collection, the operation and the
 * timeout. When the control is shown, FillList clears the list and starts a background worker. On
 * that worker thread, DoWork sorts the collection by the clicked column and adds one row per
 * entry, marshalling each row to the UI thread. It then filters the collection into
 * ProcessesToOperateOn, and each status check also updates its row and removes rows needing no
 * change. RunWorkerCompleted sets the message text, and PerformOperation later acts on the
 * filtered set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;

using WelleTec.Tools.Configuration;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// A control that displays a list of services and/or processes and allows them to
	/// be started and stopped.
	/// </summary>
	public class UpDownProcesses : BaseControl
	{
        private readonly Localizer loc = new Localizer();

		private System.ComponentModel.IContainer components;

        public UpDownProcesses()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The collection of processes and/or services to start, stop or restart. 
        /// </summary>
        /// <remarks>Only processes and services whose status needs to be changed
        /// will be in this list. Processes that are either already running or
        /// already stopped will not be included.</remarks>
        public ProcessInfoCollection ProcessesToOperateOn
        {
            // Stays null until DoWork has run once, and is replaced on every re-check after a
            // column click, so callers should read it only once IsBusy is false.
            get { return processesToOperateOn; }
        }

        /// <summary>
        /// Indicates the UpDownProcesses control is busy (such as querying for activity on
        /// background thread).
        /// </summary>
        public bool IsBusy
        {
            // IsBusyChanged is raised just after the worker starts and again when it completes, so
            // listeners can re-read this value at both points.
            get{ return checkProcessStatusWorker.IsBusy; }
        }

        /// <summary>
        /// Occurs when the value of the IsBusy property has changed.
        /// </summary>
        [Category("PropertyChanged"),
        Description("Occurs when the IsBusy property has changed.")]
        public event EventHandler IsBusyChanged;

        protected void OnIsBusyChanged(EventArgs args)
        {
            // Copying the handler to a local first means an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke.
            EventHandler temp = IsBusyChanged;
            if (temp != null)
                temp(this, args);
        }

		/// <summary>
        /// Setup service and/or process information. This method must be called once
        /// before the user control is displayed.
        /// </summary>
        /// <param name="processes">The list of services and/or processes to manage.</param>
        /// <param name="op">Indicates whether the specified services and/or processes are 
        /// to be stopped, started or restarted.</param>
        /// <param name="timeOut">The maximum amount of time to wait for the specified services and/or processes to 
        /// start and/or stop.</param>
        public void Setup(ProcessInfoCollection processes, ProcessOperation op, TimeSpan timeOut)
        {
            processesToConsider = processes;
            operation = op;
            maxTime = timeOut;
        }
		WelleTec.Tools.Configuration.ProcessInfoCollection processesToConsider;
		ProcessOperation operation;
		/// <summary>
		/// Index of the last clicked column; values 0 to 4 pick a sort order in DoWork, while 5
		/// (Host) matches no case and leaves the collection's order as it is.
		/// </summary>
		int columnSort = 0;
		ProcessInfoCollection processesToOperateOn;
		TimeSpan maxTime;

        protected override void OnShown(PaintEventArgs e)
        {
            base.OnShown(e);
            // The list is filled only at run time, since in the designer Setup has not been called
            // and there is nothing to query.
            if (!DesignMode)
            {
                FillList();
            }
        }

        /// <summary>
        /// Checks whether the status of a service/process is equal to 'status'.
        /// </summary>
        /// <remarks>If not, will remove the item from the list.</remarks>
        bool CheckStatus(ProcessInfo info, ProcessInfoStatus status)
        {
            // Returns true when the entry is in the given state, which means the operation must
            // act on it.
            bool ret = true;
            try
            {
                if (info.Status == ProcessInfoStatus.Unknown)
                {
                    // An entry whose status is not yet known is refreshed first, with a 10 second
                    // limit, so the comparison uses a real state.
                    info.Refresh(TimeSpan.FromSeconds(10));
                }
                ret = info.Status == status;
            }
            catch (Exception)
            {
                // If reading the status fails, the entry counts as matching only when Stopped is
                // wanted; a Start then still includes it, while a Stop or Restart drops it.
                ret = (status == ProcessInfoStatus.Stopped);
            }
            finally
            {
            	// Runs on both the normal and the failure path, so every row gets its status text,
            	// and a row is removed when ret is false (no change needed).
            	UpdateStatus(info, !ret);
            }
        	return ret;
        }
        void UpdateStatus(ProcessInfo info, bool remove)
        {
			// Reached from the worker thread through the filter predicate; Invoke blocks until the
			// UI thread has run the update, so rows change in order.
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(() =>
					{
						UpdateStatus(info, remove);
					}
					));
			}
			else
			{
	        	// FindItem returns null for an entry that has no row; DoWork adds all rows before
	        	// filtering, which is what keeps this lookup from coming back empty.
	        	ListViewItem item = FindItem(info);
				item.SubItems[this.statusColumn.Index].Text = info.Status.ToString();
				if (remove)
					item.Remove();
			}
        }

	    ListViewItem FindItem(ProcessInfo info)
	    {
	        foreach (ListViewItem item in listProcs.Items)
	        {
	            // Matches by reference against the ProcessInfo stored in Tag by AddProcess, not by
	            // name.
	            if (item.Tag == info)
	                return item;
	        }
	        return null;
	    }

        private void FillList()
        {
            // A request that arrives while a check is still running, such as a column click, is
            // simply dropped.
            if (checkProcessStatusWorker.IsBusy == true)
                return;

            // Rows are rebuilt from scratch each time, so a re-sort also re-queries every status.
            listProcs.Items.Clear();
            msg.Text = loc.Get("FillList.Msg", "Checking service status.");
            checkProcessStatusWorker.RunWorkerAsync();
            OnIsBusyChanged(new EventArgs());
        }

        private void listProcs_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            columnSort = e.Column;
            FillList();
        }
        private ColumnHeader statusColumn;
        private ColumnHeader columnHeader5;


        /// <exception cref="InvalidOperationException">Unsupported operation.</exception>
        private void checkProcessStatusWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each case sorts first by the clicked column and then by the other columns as
            // tie-breakers; for example, clicking Status (1) orders by status, then by display
            // name.
            switch (columnSort)
            {
                // Name
                case 0:
                    processesToConsider.Sort(
                        PICSortCriteria.Display,
                        PICSortCriteria.Status,
                        PICSortCriteria.Type,
                        PICSortCriteria.Exe,
                        PICSortCriteria.Publisher);
                    break;
                // Status
                case 1:
                    processesToConsider.Sort(
                        PICSortCriteria.Status,
                        PICSortCriteria.Display,
                        PICSortCriteria.Type,
                        PICSortCriteria.Exe,
                        PICSortCriteria.Publisher);
                    break;
                // Type
                case 2:
                    processesToConsider.Sort(
                        PICSortCriteria.Type,
                        PICSortCriteria.Display,
                        PICSortCriteria.Status,
                        PICSortCriteria.Exe,
                        PICSortCriteria.Publisher);
                    break;
                // Process
                case 3:
                    processesToConsider.Sort(
                        PICSortCriteria.Exe,
                        PICSortCriteria.Display,
                        PICSortCriteria.Status,
                        PICSortCriteria.Type,
                        PICSortCriteria.Publisher);
                    break;
                case 4:
                    processesToConsider.Sort(
                        PICSortCriteria.Publisher,
                        PICSortCriteria.Display,
                        PICSortCriteria.Status,
                        PICSortCriteria.Type,
                        PICSortCriteria.Exe);
                    break;
            }
            // Restart uses Running, like Stop, because only entries that are running need to be
            // stopped and started again.
            Predicate<ProcessInfo> fnMustBeChanged;

            switch (operation)
            {
                case ProcessOperation.Stop:
                    fnMustBeChanged = delegate(ProcessInfo info) { return CheckStatus(info, ProcessInfoStatus.Running); };
                    break;
                case ProcessOperation.Start:
                    fnMustBeChanged = delegate(ProcessInfo info) { return CheckStatus(info, ProcessInfoStatus.Stopped); };
                    break;
                case ProcessOperation.Restart:
                    fnMustBeChanged = delegate(ProcessInfo info) { return CheckStatus(info, ProcessInfoStatus.Running); };
                    break;
                default:
                    // An exception thrown here is caught by the BackgroundWorker and shows up as
                    // e.Error in RunWorkerCompleted, which displays its message as a list row.
                    throw new InvalidOperationException("Unsupported operation, " + operation);
            }

            // All rows are added before filtering, so entries with Unknown status first read
            // "Checking status..." until the filter below resolves them.
            foreach (ProcessInfo info in processesToConsider)
            {
                AddProcess(info);
            }

            // Filter calls the predicate once per entry, and each call updates or removes that
            // entry's row as a side effect of CheckStatus.
            processesToOperateOn = processesToConsider.Filter(fnMustBeChanged);
        }

        void AddProcess(ProcessInfo info)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate() { AddProcess(info); }));
            }
            else
            {
                // Sub-items must follow the column order (Name, Status, Type, Process, Publisher,
                // Host), because UpdateStatus writes the status through statusColumn.Index.
                ListViewItem item = new ListViewItem(info.DisplayName);
                if (info.Status == ProcessInfoStatus.Unknown)
                    item.SubItems.Add(loc.Get("AddProcess.Unknown.Status", "Checking status..."));
                else
                    item.SubItems.Add(info.Status.ToString());
                item.SubItems.Add(info.Type.ToString());
                item.SubItems.Add(info.ExeFile);
                item.SubItems.Add(info.Publisher);
                // Only services carry a host; the Host cell is left blank for plain processes.
                item.SubItems.Add(info is ServiceInfo ? ((ServiceInfo)info).Computer : string.Empty);
                item.Tag = info;
                listProcs.Items.Add(item);
            }
        }

        /// <exception cref="InvalidOperationException">Unsupported operation.</exception>
        private void checkProcessStatusWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker can finish after the control has been disposed, and touching the list or
            // label then would fail, so the whole update is skipped.
            if (!(IsDisposed))
            {
                string msgToAdd = null;
                if (e.Error != null)
                {
                    msgToAdd = e.Error.Message;
                }
                else
                {
                    // Rows left after the filter removed the unchanged entries decide whether the
                    // list is enabled and which message is shown.
                    listProcs.Enabled = listProcs.Items.Count > 0;
                    if (listProcs.Enabled)
                    {
                        switch (operation)
                        {
                            case ProcessOperation.Stop:
                                msg.Text = loc.Get("Message.Stop", "The following applications or services must be stopped in order to apply changes.");
                                break;
                            case ProcessOperation.Start:
                                msg.Text = loc.Get("Message.Start", "The following applications or services must be started in order to apply changes.");
                                break;
                            case ProcessOperation.Restart:
                                msg.Text = loc.Get("Message.Restart", "The following applications or services must be restarted in order to apply changes.");
                                break;
                            default:
                                throw new InvalidOperationException("Unsupported operation, " + operation);
                        }
                    }
                    else
                    {
                        // With nothing to do, the label is cleared and the explanation goes into
                        // the list as a row instead.
                        msg.Text = string.Empty;
                        switch (operation)
                        {
                            case ProcessOperation.Stop:
                                msgToAdd = loc.Get("NothingToDo.Stop", "No applications or services need to be stopped.");
                                break;
                            case ProcessOperation.Start:
                                msgToAdd = loc.Get("NothingToDo.Start", "No applications or services need to be started.");
                                break;
                            case ProcessOperation.Restart:
                                msgToAdd = loc.Get("NothingToDo.Restart", "No applications or services need to be restarted.");
                                break;
                            default:
                                throw new InvalidOperationException("Unsupported operation, " + operation);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(msgToAdd))
                {
                    // Error and nothing-to-do messages are added as plain rows with no Tag, so
                    // FindItem never matches them.
                    listProcs.Items.Add(msgToAdd);
                }
                listProcs.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                OnIsBusyChanged(new EventArgs());
            }
        }

        /// <exception cref="InvalidOperationException">Unsupported operation.</exception>
        public void PerformOperation()
        {
            // Does nothing when the last check left no entries to change.
            if (ProcessesToOperateOn.Count > 0)
            {
                switch (operation)
                {
                    case ProcessOperation.Stop:
                        ExecuteProcessOperation(ProcessInfoOperation.Stop);
                        break;
                    case ProcessOperation.Start:
                        ExecuteProcessOperation(ProcessInfoOperation.Start);
                        break;
                    case ProcessOperation.Restart:
                        // A restart stops every selected entry first and then starts them all,
                        // using the same timeout for each step.
                        ExecuteProcessOperation(ProcessInfoOperation.Stop);
                        ExecuteProcessOperation(ProcessInfoOperation.Start);
                        break;
                    default:
                        throw new InvalidOperationException("Unsupported operation, " + operation);
                }
            }
        }

        private void ExecuteProcessOperation(ProcessInfoOperation op)
        {
            ProcessesToOperateOn.PerformOperation(op, maxTime, true);
        }

        #region Component Designer generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
        private Label msg;
        private ListView listProcs;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private BackgroundWorker checkProcessStatusWorker;

        /// <summary>
        /// Required method for Designer support - do not modify the contents
        /// of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.msg = new System.Windows.Forms.Label();
			this.listProcs = new System.Windows.Forms.ListView();
			this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.statusColumn = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader4 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeader5 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.checkProcessStatusWorker = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// msg
			// 
			this.msg.Dock = System.Windows.Forms.DockStyle.Top;
			this.msg.Location = new System.Drawing.Point(0, 0);
			this.msg.Name = "msg";
			this.msg.Size = new System.Drawing.Size(542, 20);
			this.msg.TabIndex = 2;
			this.msg.Text = "The following applications or services must be stopped while changes are applied" +
    ".";
			// 
			// listProcs
			// 
			this.listProcs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.statusColumn,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
			this.listProcs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listProcs.FullRowSelect = true;
			this.listProcs.Location = new System.Drawing.Point(0, 20);
			this.listProcs.MultiSelect = false;
			this.listProcs.Name = "listProcs";
			this.listProcs.Size = new System.Drawing.Size(542, 308);
			this.listProcs.TabIndex = 3;
			this.listProcs.UseCompatibleStateImageBehavior = false;
			this.listProcs.View = System.Windows.Forms.View.Details;
			this.listProcs.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listProcs_ColumnClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 178;
			// 
			// statusColumn
			// 
			this.statusColumn.Text = "Status";
			this.statusColumn.Width = 80;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Type";
			this.columnHeader2.Width = 80;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Process";
			this.columnHeader3.Width = 100;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Publisher";
			this.columnHeader4.Width = 100;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Host";
			this.columnHeader5.Width = 70;
			// 
			// checkProcessStatusWorker
			// 
			this.checkProcessStatusWorker.WorkerReportsProgress = true;
			this.checkProcessStatusWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.checkProcessStatusWorker_DoWork);
			this.checkProcessStatusWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.checkProcessStatusWorker_RunWorkerCompleted);
			// 
			// UpDownProcesses
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listProcs);
			this.Controls.Add(this.msg);
			this.Name = "UpDownProcesses";
			this.Size = new System.Drawing.Size(542, 328);
			this.whatsThisTips.SetToolTip(this, "Lists processes whose status need to be changed.");
			this.ResumeLayout(false);
        }
		#endregion
	}
}
