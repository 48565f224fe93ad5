/*
 * Shows entries from the application Logger in a virtual-mode ListView, with filtering, search,
 * export and a viewer for each entry. A BufferedLogListener registered in the constructor collects
 * entries, and a 200 ms timer hands them to UpdateLogEntries on the UI thread. LogEntryWriter puts
 * every entry into allEntries, and puts only those that pass IsShowing into showingEntries, which
 * backs the rows built in RetrieveVirtualItem. Any change to a type, level, category or text
 * filter rebuilds showingEntries from allEntries in RefillList and keeps the selection where it
 * can. Settings are pulled lazily through SettingsNeeded and pushed into the UI by ApplySettings,
 * and user edits are reported through SettingsChanged. A static registry maps message types to
 * ILogEntryViewer types, which open an entry and supply its row icon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Fax.Applications;
using Fax.Collections;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.Storage;
using Fax.Text;
using Fax.WinForms.Properties;
using ListView = System.Windows.Forms.ListView;

namespace Fax.WinForms
{
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
    /// <summary>
    /// A user control for viewing log entries.
    /// </summary>
    public partial class LogViewControl : UserControl
    {
        /// <summary>
        /// Every entry written by LogEntryWriter is added here, whatever the filters say. Its two
        /// capacities are replaced by the settings values in ApplySettings, and IsRetainableEntry
        /// is the buffer's retention rule.
        /// </summary>
        private readonly RidicularBuffer<LogEntry> allEntries = new RidicularBuffer<LogEntry>(10000, 10, IsRetainableEntry);
        /// <summary>
        /// Created in the constructor and added to the Logger's listeners, then removed again in
        /// Dispose; LogTimerTick drains it.
        /// </summary>
        private readonly BufferedLogListener listener;
        /// <summary>
        /// Counts entries whose Message is not a string; ResetStatusTotals zeroes it.
        /// </summary>
        private int loggedObjectCount;
        /// <summary>
        /// The subset of allEntries that passes IsShowing, in display order; list row i is
        /// showingEntries[i]. RefillList replaces the whole buffer, which is why this field is not
        /// readonly.
        /// </summary>
        private RidicularBuffer<LogEntry> showingEntries = new RidicularBuffer<LogEntry>(10000, 10, IsRetainableEntry);
        /// <summary>
        /// Per-type totals for the status bar, kept whatever the filters say. ResetStatusTotals
        /// must create a key for each LogType before LogEntryWriter increments one.
        /// </summary>
        private readonly Dictionary<LogType, int> logEntryCounts = new Dictionary<LogType, int>();
        /// <summary>
        /// Maps each LogName seen to whether it is shown. LogEntryWriter adds unknown names as
        /// enabled before IsShowing looks them up with the indexer, which would throw on a missing
        /// key.
        /// </summary>
        private readonly Dictionary<string, bool> logCategories = new Dictionary<string, bool>();
        /// <summary>
        /// Maps each LogLevel to whether it is shown. ApplySettings fills a key for every enum
        /// value, so IsShowing's indexer lookup finds one.
        /// </summary>
        private readonly Dictionary<LogLevel, bool> logLevels = new Dictionary<LogLevel, bool>();
        /// <summary>
        /// Colour for each LogName, drawn on the Log column and used, dimmed, for informational
        /// messages. New names start as Black.
        /// </summary>
        private readonly Dictionary<string, Color> categoryPalette = new Dictionary<string, Color>();

        /// <summary>
        /// Shared by every instance: maps a message type to the ILogEntryViewer type that opens it.
        /// It is filled only through RegisterLogEntryViewer.
        /// </summary>
        private static readonly Dictionary<Type, Type> EntryViewers = new Dictionary<Type, Type>();
        /// <summary>
        /// Shared by every instance: maps a viewer type to its icon. OnLoad copies these into each
        /// control's image list, keyed by the viewer's FullName.
        /// </summary>
        private static readonly Dictionary<Type, Image> MasterEntryImages = new Dictionary<Type, Image>();

        /// <summary>
        /// Turns a timestamp into the Time column text while no time origin is set. The time-format
        /// menu swaps it among the three FormatTime methods.
        /// </summary>
        private Func<DateTime, string> timeFormatter;
        /// <summary>
        /// Constructs an instance of the <see cref="LogViewControl"/> class.
        /// </summary>
        public LogViewControl()
        {
            // The designer controls must exist before the list columns and the RightToLeft setting
            // are touched below.
            InitializeComponent();
            timeFormatter = FormatTimeDefault;

            // The right-to-left choice follows the UI culture of the thread that creates the
            // control.
            var isRightToLeft = Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft;
            logEntryView.RightToLeft = isRightToLeft ? RightToLeft.Yes : RightToLeft.No;
            // .NET removes the ability to set the RTL through the Properties window, so it must be done manually
            if (isRightToLeft)
            {
                // The column headers are taken out and put back in reverse order, so the first
                // logical column (Time) ends up on the right. ApplySettings and the width handler
                // mirror indices to match this.
                var columns = logEntryView.Columns.Cast<ColumnHeader>().ToList();
                logEntryView.Columns.Clear();
                columns.Reverse();
                foreach (var column in columns)
                    logEntryView.Columns.Add(column);
            }

            // Registration with the Logger is what lets entries reach this control; Dispose
            // removes the listener again.
            listener = new BufferedLogListener { Formatter = { FieldSeparator = string.Empty } };
            ApplicationServices.Get<Logger>().Listeners.Add(listener);
        }

        /// <summary>
        /// Registers the built-in viewers once per process. Because object is registered,
        /// GetViewerType always finds a viewer for any non-null message.
        /// </summary>
        static LogViewControl()
        {
            RegisterLogEntryViewer(typeof(object), typeof(LogObjectViewer));
            RegisterLogEntryViewer(typeof(string), typeof(LogStringViewer));
            RegisterLogEntryViewer(typeof(Exception), typeof(LogExceptionViewer));
            RegisterLogEntryViewer(typeof(FileInfo), typeof(LogFileInfoViewer));
        }

        /// <summary>
        /// Gets the tool strip for this control.
        /// </summary>
        public ToolStrip Tools { get { return tools; } }

        /// <summary>
        /// Gets the status bar for this control.
        /// </summary>
        public ToolStrip StatusBar { get { return statusStrip1; } }

        /// <summary>
        /// Gets or sets entries to be loaded into the control when it is loaded.
        /// </summary>
        protected IEnumerable<LogEntry> PreloadEntries { get; set; }

        /// <summary>
        /// Occurs when the control wants the <see cref="Settings"/> to be populated.
        /// </summary>
        public event EventHandler SettingsNeeded;

        /// <summary>
        /// Occurs when a setting on this control has changed.
        /// </summary>
        public event EventHandler SettingsChanged;

        /// <summary>
        /// Gets or sets the settings for this control. If the settings
        /// have not yet been specified, the <see cref="SettingsNeeded"/> event is
        /// raised. If after this event, the value is still <see langword="null"/>,
        /// the default values are used.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LogViewControlSettings Settings
        {
            // Reading calls GetSettings first, so the first access may raise SettingsNeeded or
            // create default settings.
            get
            {
                GetSettings();
                return settingsInternal;
            }

            // Each assignment runs ApplySettings at once, so the settings object must be complete
            // when it is assigned.
            set
            {
                settingsInternal = value;
                ApplySettings();
            }
        }

        /// <summary>
        /// By raising the <see cref="SettingsNeeded"/> event on the
        /// <see cref="LogViewControl"/> class, retrieves the settings
        /// from the receiving application.
        /// </summary>
        private void GetSettings()
        {
            // raise the event to get the settings from the application
            if (settingsInternal == null)
                OnSettingsNeeded();

            // Assigning through the property, rather than the field, also runs ApplySettings for
            // the defaults. A SettingsNeeded handler that sets Settings gets the same treatment.
            if (settingsInternal == null)
                Settings = LogViewControlSettings.Create();
        }

        /// <summary>
        /// Transfers log entries from the library to be displayed.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void LogTimerTick(object sender, EventArgs e)
        {
            // While paused, entries stay in the listener, and the button text shows how many are
            // waiting.
            if (pauseResumeConsumption.Checked)
            {
                pauseResumeConsumption.Text = string.Format("{0} pending", listener.Count);
                return;
            }

            // Clears the pending-count text only once after resuming, not on every tick.
            if (!string.IsNullOrEmpty(pauseResumeConsumption.Text))
                pauseResumeConsumption.Text = "";

            // listener.Transfer receives LogEntryWriter as the callback for each entry. Wrapping
            // the call in UpdateLogEntries resets the batch counters first and fixes the list
            // size, selection and scrolling afterwards.
            UpdateLogEntries(() => listener.Transfer(LogEntryWriter));
        }

        /// <summary>
        /// Raises the <see cref="UserControl.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Runs base.OnLoad first so Load handlers run before the entries and images are set
            // up.
            base.OnLoad(e);

            // Makes the find split button's main click act as "find next" until FindPrevious
            // switches it.
            findButton.DefaultItem = findNextToolStripMenuItem;

            // Copies the icons from the static registry, keyed by viewer FullName, which is the
            // key GetEntryImageIndex looks up. Viewers registered after this point get no icon in
            // this instance.
            foreach (var loaderType in MasterEntryImages.Keys)
                logEntryView.SmallImageList.Images.Add(loaderType.FullName, MasterEntryImages[loaderType]);

            // Makes sure settings exist and are applied, so logLevels and the buffer capacities
            // are set before any entry is written.
            GetSettings();
            ResetStatusTotals();

            // Set by OpenLogView for a child window. The entries go through UpdateLogEntries so
            // list sizing and scrolling happen as for live entries.
            if (PreloadEntries != null)
            {
                // we must load these on the main thread, because the UI will be touched
                UpdateLogEntries(() =>
                {
                    foreach (var entry in PreloadEntries)
                        LogEntryWriter(entry);
                });

                // no further use
                PreloadEntries = null;
            }
        }

        /// <summary>
        /// Puts a zero count under every LogType key and refreshes its label, and resets the object
        /// count. UpdateStatusTotals throws for a type with no case, so every LogType value needs a
        /// case there.
        /// </summary>
        private void ResetStatusTotals()
        {
            foreach (LogType type in Enum.GetValues(typeof(LogType)))
            {
                logEntryCounts[type] = 0;
                UpdateStatusTotals(type);
            }
            loggedObjectCount = 0;
            UpdateLoggedObjectCount();
        }

        /// <summary>
        /// The actual copy of the settings
        /// </summary>
        private LogViewControlSettings settingsInternal;
        /// <summary>
        /// Stays false until the first ApplySettings finishes and during each later ApplySettings.
        /// This stops the column-width events caused by applying settings from raising
        /// SettingsChanged.
        /// </summary>
        private bool allowChangeNotification;
        /// <summary>
        /// Per-batch flags and counters, reset at the start of UpdateLogEntries and updated by
        /// AddEntryView.
        /// </summary>
        private bool changedEntries;
        private int numLostEntries;
        private int numAddedEntries;

        /// <summary>
        /// Loads the UI parameters with the state contained in the settings.
        /// </summary>
        private void ApplySettings()
        {
            // Setting column widths below raises ColumnWidthChanged, and that handler must not
            // report these changes as user edits.
            allowChangeNotification = false;

            // The display buffer takes the same limits as the full buffer, so filtering never
            // allows more rows than the entries it draws from.
            allEntries.RegularCapacity = Settings.MaximumLogEntries;
            allEntries.RetentionCapacity = Settings.MaximumRetainedErrors;
            showingEntries.RegularCapacity = Settings.MaximumLogEntries;
            showingEntries.RetentionCapacity = Settings.MaximumRetainedErrors;

            // column widths
            if (Settings.ColumnWidths != null)
            {
                // Stops at the shorter of the stored widths and the actual columns. Stored widths
                // are in logical order, so with right-to-left the index is mirrored. Example: 9
                // widths with right-to-left: width 0 goes to column 8 and width 8 goes to column
                // 0.
                for (var i = 0; i < Settings.ColumnWidths.Length && i < logEntryView.Columns.Count; ++i)
                {
                    var index = logEntryView.RightToLeft == RightToLeft.Yes
                        ? Settings.ColumnWidths.Length - 1 - i
                        : i;
                    logEntryView.Columns[index].Width = Settings.ColumnWidths[i];
                }
            }

            // enable all categories
            foreach (var key in logCategories.ToArray())
                logCategories[key.Key] = true;
            // now disable the ones we need to
            foreach (var logCategory in Settings.DisabledCategories)
                logCategories[logCategory] = false;

            // Copies the stored colours over the current palette. Categories without a stored
            // colour keep whatever colour they already have.
            foreach (var pair in Settings.CategoryPalette)
                categoryPalette[pair.Item1] = (Color)pair.Item2;

            // Every LogLevel gets a key, shown only if the settings list it as enabled.
            foreach (LogLevel entryLevel in Enum.GetValues(typeof(LogLevel)))
                logLevels[entryLevel] = Settings.EnabledLevels.Contains(entryLevel);

            allowChangeNotification = true;
        }

        /// <summary>
        /// The type buttons use CheckOnClick, so their Checked state has already flipped when this
        /// handler runs, and RefillList reads the new state.
        /// </summary>
        private void LogEntryCriteriaClicked(object sender, EventArgs e)
        {
            RefillList();
        }

        /// <summary>
        /// Passed to both buffers as their retention rule: every entry whose type is not
        /// LogType.Info qualifies.
        /// </summary>
        private static bool IsRetainableEntry(LogEntry entry)
        {
            return entry.Type != LogType.Info;
        }

        /// <summary>
        /// Rebuilds the display buffer from allEntries under the current filters, then swaps it in.
        /// It also restores the selection by entry identity and scrolls to the restored entry.
        /// </summary>
        private void RefillList()
        {
            //  Stash away the selected entries so we can find them later.
            var selectedEntries = GetSelectedShowingEntries();

            // Create a new display list buffer.
            var refilledEntries = new RidicularBuffer<LogEntry>(showingEntries.RegularCapacity, showingEntries.RetentionCapacity, IsRetainableEntry);

            // Iterate over all entries, reading them into the replacement display list
            // based on display criteria.  Note that we track a new "removed entry" count.
            var tempNumRemoved = numLostEntries;
            // For the first allEntries.RetentionCount entries enumerated, an entry that was added
            // is removed again right away by RemoveTail on the new buffer.
            var iterationCount = 0;
            foreach (var entry in allEntries)
            {
                // removeTail is false, so AddEntryView never counts lost entries here; only
                // numAddedEntries changes.
                var addedEntry = AddEntryView(entry, false, refilledEntries);

                if (iterationCount++ < allEntries.RetentionCount)
                {
                    if (addedEntry)
                        refilledEntries.RemoveTail();
                }
            }

            // Now, with the two lists filled, reset them.

            // During reset operations, no layout should be done.
            logEntryView.SuspendLayout();

            // Counting of lost entries is only proper for a single complete iteration.
            numLostEntries = tempNumRemoved;

            // Reset the display list.
            showingEntries = refilledEntries;
            // The list size must be set before the indices are selected again, because
            // SelectedIndices.Add needs an index inside VirtualListSize.
            logEntryView.VirtualListSize = showingEntries.Count;

            // Clear the selected indices, and try to re-apply them if possible.
            logEntryView.SelectedIndices.Clear();
            // Entries that no longer pass the filters get IndexOf -1 and are skipped. After the
            // loop this holds the index of the last entry restored.
            int? firstIndex = null;
            foreach (var entryIndex in from entry in selectedEntries
                                       select showingEntries.IndexOf(entry) into entryIndex
                                       where entryIndex >= 0
                                       select entryIndex)
            {
                firstIndex = entryIndex;
                logEntryView.SelectedIndices.Add(entryIndex);
            }

            // Fill the control again.
            logEntryView.ResumeLayout();

            // Only execute this stuff if we actually located the indices.
            if (firstIndex.HasValue)
            {
                // In virtual mode, Items[i] calls RetrieveVirtualItem to build the row.
                logEntryView.FocusedItem = logEntryView.Items[firstIndex.Value];
                logEntryView.EnsureVisible(firstIndex.Value);
            }

            // Update the status display at the bottom of the control
            UpdateStatusGrandTotal();
        }

        /// <summary>
        /// Retrieves a list of log entry recipients on the main thread.
        /// </summary>
        /// <param name="transferEntries"></param>
        public void UpdateLogEntries(Action transferEntries)
        {
            // Public entry point for batches. transferEntries must run on the UI thread and must
            // call LogEntryWriter for each entry, because AddEntryView throws from any other
            // thread and the counters below are read after the call.
            changedEntries = false;
            numLostEntries = 0;
            numAddedEntries = 0;

            transferEntries();

            if (changedEntries)
            {
                // When the size changes, assigning VirtualListSize makes the list fetch its rows
                // again. When the size stays the same but entries were both dropped and added, the
                // same indices now hold different entries, so every row is redrawn.
                if (showingEntries.Count != logEntryView.VirtualListSize)
                {
                    logEntryView.VirtualListSize = showingEntries.Count;
                }
                else
                {
                    RedrawEntries();
                }

                // Moves selected rows back by the number of rows dropped, except rows below
                // RetentionCount. Example: RetentionCount 2 and 3 lost: index 10 becomes 7, index
                // 1 stays, and index 4 becomes 1. Negative results are dropped, and index 0 is
                // selected if nothing is left.
                if (numLostEntries > 0 && logEntryView.SelectedIndices.Count > 0)
                {
                    var newSelection = new List<int>();
                    foreach (int index in logEntryView.SelectedIndices)
                    {
                        var newIndex = index;
                        if (index >= showingEntries.RetentionCount)
                            newIndex = index - numLostEntries;

                        // ReSharper disable HeuristicUnreachableCode
                        if (newIndex < 0)
                            continue;
                        // ReSharper restore HeuristicUnreachableCode

                        newSelection.Add(newIndex);
                    }
                    if (newSelection.Count == 0 && showingEntries.Count > 0)
                        newSelection.Add(0);

                    logEntryView.SelectedIndices.Clear();
                    foreach (var index in newSelection)
                        logEntryView.SelectedIndices.Add(index);
                }

                // been auto scrolling to the bottom prior to modification of the list?
                var autoScrolling = showingEntries.Count - (numAddedEntries + 1 - numLostEntries);
                // Example: 100 rows after a batch that added 5 and lost 5 gives a threshold of 100
                // - (5 + 1 - 5) = 99. A single selection at row 99 or beyond is cleared, and the
                // view then scrolls to and focuses row 99, the last row.
                var lastItem = showingEntries.Count - 1;

                // ...or if there is a selection, is the selection displaced?
                if (logEntryView.SelectedIndices.Count == 1 && logEntryView.SelectedIndices[0] >= autoScrolling)
                {
                    logEntryView.SelectedIndices.Clear();
                }

                // Only scrolls when nothing is selected, so the user's selection elsewhere is left
                // in view.
                if (logEntryView.SelectedIndices.Count == 0 && autoScrolling >= 0 && lastItem >= 0)
                {
                    logEntryView.EnsureVisible(lastItem);
                    logEntryView.FocusedItem = logEntryView.Items[lastItem];
                }
            }
        }

        /// <summary>
        /// Forces every virtual row to be fetched again, so a new time format, time origin or
        /// changed data shows. The guard avoids calling RedrawItems with a range of 0 to -1 on an
        /// empty list.
        /// </summary>
        private void RedrawEntries()
        {
            if (logEntryView.VirtualListSize > 0)
                logEntryView.RedrawItems(0, logEntryView.VirtualListSize - 1, true);
        }

        /// <summary>
        /// Adds a log entry to the list view.
        /// </summary>
        /// <param name="entry">The entry to add.</param>
        private void LogEntryWriter(LogEntry entry)
        {
            // Unknown categories are registered before AddEntryView, because IsShowing and
            // DecorateEntry read both dictionaries with the indexer.
            if (!logCategories.ContainsKey(entry.LogName))
                logCategories.Add(entry.LogName, true);
            if (!categoryPalette.ContainsKey(entry.LogName))
                categoryPalette.Add(entry.LogName, Color.Black);

            // Add the entry to the display control.
            changedEntries |= AddEntryView(entry, allEntries.RegularCapacity == allEntries.RegularCount,
                showingEntries);

            // Add the entry to the list, dropping the oldest entry if there is a maximum.
            allEntries.AddHead(entry);

            // Remember the type count for the status (which is type and filter independent)
            logEntryCounts[entry.Type]++;
            // Any message that is not a string, including null, counts as an object, even though
            // AddEntryView does not display null messages.
            if (!(entry.Message is string))
            {
                loggedObjectCount++;
                UpdateLoggedObjectCount();
            }
            // Update the UI that tracks log type counts.
            UpdateStatusTotals(entry.Type);
        }

        /// <summary>
        /// Updates the parts of the UI which display the quantity of log type entries.
        /// </summary>
        /// <param name="type">The entry to update status for.</param>
        private void UpdateStatusTotals(LogType type)
        {
            // Only Error, Warning and Info have a label, and any other value throws
            // ArgumentOutOfRangeException. Each call also refreshes the "Showing" total.
            switch (type)
            {
                case LogType.Error:
                    numErrors.Text = string.Format("Errors: {0}", logEntryCounts[type]);
                    break;
                case LogType.Warning:
                    numWarnings.Text = string.Format("Warnings: {0}", logEntryCounts[type]);
                    break;
                case LogType.Info:
                    numMessages.Text = string.Format("Messages: {0}", logEntryCounts[type]);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }

            UpdateStatusGrandTotal();
        }

        /// <summary>
        /// Updates the part of the UI which displays the quantity of loged objects.
        /// </summary>
        private void UpdateLoggedObjectCount()
        {
            // Shows the count of non-string messages, kept whatever the filters say.
            numObjects.Text = String.Format("Objects: {0}", loggedObjectCount);
        }

        /// <summary>
        /// Shows an overall tally in the statusbar.
        /// </summary>
        private void UpdateStatusGrandTotal()
        {
            // Example: 120 entries with 100 shown gives "Showing: 100 (20 hidden)"; when all are
            // shown the bracketed part is left off.
            var totalText = new StringBuilder();
            totalText.AppendFormat("Showing: {0}", showingEntries.Count);
            if (allEntries.Count > showingEntries.Count)
            {
                totalText.AppendFormat(" ({0} hidden)", allEntries.Count - showingEntries.Count);
            }

            numEntries.Text = totalText.ToString();
        }

        /// <summary>
        /// Adds the entry to the control's list of entries.
        /// </summary>
        /// <param name="entry">The entry to add.</param>
        /// <param name="removeTail">If true, removes the oldest entry upon adding the new entry if the maximum number
        /// of entries is reached.</param>
        /// <param name="entries">A buffer into which the entry should be added</param>
        private bool AddEntryView(LogEntry entry, bool removeTail, RidicularBuffer<LogEntry> entries)
        {
            // Buffers and list state are changed only on the UI thread; any other thread gets an
            // InvalidOperationException here.
            if (InvokeRequired)
            {
                throw new InvalidOperationException(
                    "An attempt was made to add an entry to the viewer from an incorrect thread.");
            }

            // Entries with no message are never displayed, although LogEntryWriter still stores
            // and counts them.
            if (entry.Message == null)
                return false;

            var modified = false;
            // The tail is dropped only when the caller reports that allEntries's regular part is
            // full and both buffers hold the same entry at index RetentionCount. LogEntryWriter
            // calls this before allEntries.AddHead, so the comparison sees allEntries as it was
            // before the new entry. Each drop adds 1 to numLostEntries.
            if (removeTail && allEntries.RegularCount != 0 && entries.RegularCount != 0
                && allEntries[allEntries.RetentionCount] == entries[entries.RetentionCount])
            {
                entries.RemoveTail();
                modified = true;
                ++numLostEntries;
            }

            // A filtered-out entry leaves the buffer unchanged apart from any tail removal;
            // modified reports either change to the caller.
            if (IsShowing(entry))
            {
                entries.AddHead(entry);

                modified = true;
                ++numAddedEntries;
            }

            return modified;
        }

        /// <summary>
        /// Only creates a new view item if necessary
        /// </summary>
        private void LogEntryViewRetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // A virtual list must get an item for every index it asks for. Indices past the buffer
            // get a blank item with one subitem per column, so no column is left without a cell.
            e.Item = GetLogEntry(e.ItemIndex);
            if (e.Item == null)
            {
                e.Item = new System.Windows.Forms.ListViewItem();
                while (e.Item.SubItems.Count < logEntryView.Columns.Count)
                    e.Item.SubItems.Add(string.Empty);
            }
        }

        private ListViewItem GetLogEntry(int index)
        {
            // Guards against an index beyond showingEntries.Count; the caller then supplies a
            // blank item.
            if (index >= showingEntries.Count)
                return null;

            return GetLogEntry(showingEntries[index]);
        }

        private ListViewItem GetLogEntry(LogEntry entry)
        {
            // Cells are placed by each column's current Index, so the reversed right-to-left order
            // still puts every value under its own header.
            var fields = new string[logEntryView.Columns.Count];
            fields[timeColumn.Index] = GetTimeStamp(entry);
            fields[logColumn.Index] = entry.LogName;
            fields[typeColumn.Index] = entry.Type.ToString();
            fields[classColumn.Index] = entry.CallerClassName;
            fields[methodColumn.Index] = entry.CallerMethodName;
            fields[fileColumn.Index] = entry.CallerFileName;
            fields[lineColumn.Index] = entry.CallerLineNumber.ToString();
            fields[messageColumn.Index] = entry.MessageText;
            fields[urlColumn.Index] = entry.Url;

            // Without UseItemStyleForSubItems = false, the per-cell colours and fonts set in
            // DecorateEntry would be ignored. Tag keeps the entry for activation.
            var item = new ListViewItem(fields) { Tag = entry, UseItemStyleForSubItems = false };
            if (entry.Message != null)
                item.ImageIndex = GetEntryImageIndex(entry.Message.GetType());
            DecorateEntry(entry, item);
            return item;
        }

        private string GetTimeStamp(LogEntry entry)
        {
            // With no origin set, the chosen formatter is used. With an origin set, the text is a
            // signed offset, and hours are not wrapped into days. Example: origin 10:00:00.000,
            // entry 09:59:58.500 gives "-00:00:01.500"; an entry 26 hours later shows
            // "26:00:00.000".
            if (!timeOrigin.HasValue)
                return timeFormatter(entry.Timestamp);

            var delta = entry.Timestamp - timeOrigin.Value;
            var negative = delta < TimeSpan.Zero ? "-" : "";
            return string.Format("{4}{0:00}:{1:00}:{2:00}.{3:000}", (int)Math.Abs(delta.TotalHours), Math.Abs(delta.Minutes), Math.Abs(delta.Seconds), Math.Abs(delta.Milliseconds), negative);
        }

        /// <summary>
        /// Non-string messages can be opened in a viewer and are shown underlined.
        /// </summary>
        private static bool IsOpenable(LogEntry entry)
        {
            return !(entry.Message is string);
        }

        private bool IsShowing(LogEntry entry)
        {
            // An entry whose type is not Info, Warning or Error starts as hidden. A non-string
            // message ignores its type button and follows the objects button only. The category,
            // level and text-filter checks then apply in turn.
            var matches = false;
            switch (entry.Type)
            {
                case LogType.Info:
                    matches = showInfo.Checked;
                    break;
                case LogType.Warning:
                    matches = showWarnings.Checked;
                    break;
                case LogType.Error:
                    matches = showErrors.Checked;
                    break;
            }
            if (!(entry.Message is string))
                matches = showObjects.Checked;

            if (matches)
                matches = logCategories[entry.LogName];

            if (matches)
                matches = logLevels[entry.Level];

            if (matches && filterToolStripMenuItem.Checked)
            {
                matches = MessageContainsText(entry);
            }

            return matches;
        }

        private Regex GetFilterExpression()
        {
            // A new compiled Regex is built on each call from the current search text.
            // IgnorePatternWhitespace drops unescaped spaces, so "foo bar" matches "foobar". An
            // invalid pattern throws ArgumentException, which MessageContainsText catches.
            return new Regex(searchText.Text,
                RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.Compiled);
        }

        private void DecorateEntry(LogEntry entry, ListViewItem item)
        {
            // Level sets the font weight and the dimming; type sets the message cell colours. The
            // palette colour goes on the Log column cell.
            var messageStyle = FontStyle.Regular;
            var messageField = item.SubItems[messageColumn.Index];
            var typeField = item.SubItems[logColumn.Index];
            var intensity = 1.00;

            switch (entry.Level)
            {
                case LogLevel.Critical:
                    messageStyle = FontStyle.Bold;
                    break;
                case LogLevel.Verbose:
                    // Example: intensity 0.5 turns palette colour (200, 100, 50) into (100, 50,
                    // 25). The default Black stays black, so dimming only shows for categories
                    // that have a colour.
                    intensity = 0.75;
                    break;
                case LogLevel.Diagnostic:
                    intensity = 0.50;
                    break;
            }
            typeField.ForeColor = categoryPalette[entry.LogName];

            switch (entry.Type)
            {
                case LogType.Error:
                    messageField.BackColor = Color.DarkRed;
                    messageField.ForeColor = Color.White;
                    break;
                case LogType.Warning:
                    messageField.BackColor = Color.DarkOrange;
                    messageField.ForeColor = Color.White;
                    break;
                default:
                    // Only messages that are neither errors nor warnings take the category colour,
                    // dimmed by level.
                    messageField.ForeColor = DimColor(typeField.ForeColor, intensity);
                    break;
            }

            if (IsOpenable(entry))
                messageStyle |= FontStyle.Underline;

            // A new Font is made only when bold or underline applies, so plain cells keep the
            // list's font.
            if (messageStyle != FontStyle.Regular)
                messageField.Font = new Font(messageField.Font, messageStyle);
        }

        private static Color DimColor(Color color, double intensity)
        {
            // An intensity within 0.01 of 1.0 returns the colour unchanged. Otherwise alpha is
            // forced to 255 and each channel is scaled and truncated.
            if (Math.Abs(intensity - 1.0) < 0.01)
                return color;

            return Color.FromArgb(255, (int)(color.R * intensity), (int)(color.G * intensity), (int)(color.B * intensity));
        }

        private void LogEntryListItemActivate(object sender, EventArgs e)
        {
            // The clicked cell is found from the current mouse position. If the pointer is not
            // over a row, nothing opens, even when the activation came from the keyboard.
            if (logEntryView.SelectedIndices.Count > 0)
            {
                var info = logEntryView.HitTest(logEntryView.PointToClient(Control.MousePosition));
                if (info.Item == null)
                    return;
                var entry = (LogEntry)info.Item.Tag;

                // open a new view on the log
                if (info.SubItem != null && info.Item.SubItems.IndexOf(info.SubItem) == logColumn.Index)
                {
                    // Activating the Log column opens a window filtered to that category; any
                    // other cell opens the entry's viewer.
                    OpenLogView(entry.LogName);
                }
                else
                {
                    OpenLogEntry(entry);
                }
            }
        }

        private void OpenLogView(string logName)
        {
            // Every other category known here is disabled. Levels and palette are copied, so
            // changes in the child window do not alter these lists.
            var settings = new LogViewControlSettings
            {
                DisabledCategories = logCategories.Keys.Where(key => key != logName).ToList(),
                EnabledLevels = new List<LogLevel>(Settings.EnabledLevels),
                CategoryPalette = new List<SerializableTuple<string, SerializableColor>>(Settings.CategoryPalette)
            };

            // Settings is set first, which runs ApplySettings. The child takes the allEntries
            // buffer as PreloadEntries and reads it in its own OnLoad.
            var viewControl = new LogViewControl
            { 
                Settings = settings,
                PreloadEntries = allEntries
            };
            var dialog = new Dialog(logName, viewControl, null)
            {
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
            };
            dialog.Show(this);
        }

        private void OpenLogEntry(LogEntry entry)
        {
            var message = entry.Message;
            if (message != null)
            {
                var entryType = message.GetType();
                // Example: a FileNotFoundException message walks through IOException and
                // SystemException to Exception and opens in LogExceptionViewer.
                var viewerType = GetViewerType(entryType);
                if (viewerType != null)
                {
                    var title = string.Format("{0} {1} {2} {3} {4}", entry.Timestamp, entry.LogName, entry.Level, entry.CallerClassName, entry.CallerMethodName);
                    // A new viewer instance is created for each open, so viewers need a public
                    // parameterless constructor.
                    var viewer = (ILogEntryViewer)Activator.CreateInstance(viewerType);
                    viewer.ShowEntry(this, title, entry);
                }
                else
                {
                    // The format text and the title come from localized resources; {0} becomes the
                    // message's runtime type.
                    var message1 = new LocalizedString(GetType(), "NoViewerForX", "No viewer found for entries of type {0}");
                    var title = new LocalizedString(GetType(), "NoViewerForX.Title", "No Viewer Found");
                    MessageBox.Show(this, string.Format((string)message1, message.GetType()), (string)title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Retrieves the <see cref="Type"/> for the viewer of the specified log entry.
        /// </summary>
        /// <param name="entryType">The type of the log entry.</param>
        /// <returns>A <see cref="Type"/> representing the viewer for the particular log entry type.</returns>
        private static Type GetViewerType(Type entryType)
        {
            // Climbs BaseType from the message's runtime type until a registered type is found. A
            // null type yields null.
            Type viewerType = null;
            while (entryType != null && !EntryViewers.TryGetValue(entryType, out viewerType))
                entryType = entryType.BaseType;
            return viewerType;
        }

        /// <summary>
        /// The key used is the viewer type's FullName, matching what OnLoad added to the image
        /// list; -1 means no image.
        /// </summary>
        private int GetEntryImageIndex(Type entryType)
        {
            Type viewerType = GetViewerType(entryType);
            if (viewerType != null)
                return entryImages.Images.IndexOfKey(viewerType.FullName);
            return -1;
        }

        private void ShowCategoriesDropDownOpening(object sender, EventArgs e)
        {
            // Removing all items also removes the designer's "check all", "uncheck all" and
            // separator items, so they are inserted again at the top after the sorted categories.
            showCategories.DropDownItems.Clear();
            var keys = new List<string>(logCategories.Keys);
            keys.Sort();
            foreach (var key in keys)
            {
                var item = new ToolStripMenuItem(key, null, LogEntryCategoryClicked);
                item.Checked = logCategories[key];
                item.Tag = key;
                showCategories.DropDownItems.Add(item);
            }
            // A disabled "No Categories" item stands in when no category has been seen yet.
            if (showCategories.DropDownItems.Count == 0)
                showCategories.DropDownItems.Add("No Categories").Enabled = false;

            showCategories.DropDownItems.Insert(0, uncheckAllCategories);
            showCategories.DropDownItems.Insert(1, checkAllCategories);
            showCategories.DropDownItems.Insert(2, categorySeparator);
        }

        private void LogEntryCategoryClicked(object sender, EventArgs e)
        {
            var item = (ToolStripMenuItem) sender;
            // The generated items do not use CheckOnClick, so Checked still holds the old state
            // and the new state is its inverse.
            var value = !item.Checked;
            var key = (string) item.Tag;
            logCategories[key] = value;

            // The disabled list changes only when it disagrees with the new state: enabling a
            // category listed as disabled removes it, and disabling an unlisted one adds it.
            if (value == Settings.DisabledCategories.Contains(key))
            {
                if (value)
                    Settings.DisabledCategories.Remove(key);
                else
                    Settings.DisabledCategories.Add(key);

                OnSettingsChanged();
            }
            RefillList();
        }

        private void UncheckAllCategoriesClick(object sender, EventArgs e)
        {
            EnableAllCategories(false);
            RefillList();
        }

        private void CheckAllCategoriesClick(object sender, EventArgs e)
        {
            EnableAllCategories(true);
            RefillList();
        }

        /// <summary>
        /// Rebuilds the disabled list from scratch: empty when enabling, every known category when
        /// disabling. Categories first seen later are still added as enabled by LogEntryWriter.
        /// </summary>
        private void EnableAllCategories(bool enabled)
        {
            Settings.DisabledCategories.Clear();

            var keys = new List<string>(logCategories.Keys);
            foreach (var key in keys)
            {
                logCategories[key] = enabled;
                if (!enabled)
                    Settings.DisabledCategories.Add(key);
            }

            OnSettingsChanged();
        }

        /// <summary>
        /// Locates the first entry of the specified type, and selects the entry.
        /// </summary>
        /// <param name="findLogType">The type of log entry to find.</param>
        private void SelectNextItemOfType(LogType findLogType)
        {
            // Searches forward from the current selection for the next row of this type, wrapping
            // around the end.
            SelectNextItemMatch(entry => entry.Type == findLogType);
        }

        private IEnumerable<int> IterateShowingIndiciesFromIndex(int startIndex, bool forward)
        {
            // Yields every index once, starting after startIndex and ending at startIndex itself,
            // wrapping once at either end. Example: start 3, count 5, forward gives 4, 0, 1, 2, 3;
            // start 0 backward gives 4, 3, 2, 1, 0.
            var index = startIndex;
            var reset = false;
            do
            {
                if (forward)
                    ++index;
                else
                    --index;

                // try wrapping around
                if (!reset)
                {
                    if (index >= showingEntries.Count)
                    {
                        index = 0;
                        reset = true;
                    }
                    if (index < 0)
                    {
                        index = showingEntries.Count - 1;
                        reset = true;
                    }
                }

                yield return index;
            } while (index != startIndex);
        }

        private void SelectNextItemMatch(Func<LogEntry, bool> predicate, bool forward = true)
        {
            // A start index of -1 means the list is empty, so there is nothing to search.
            var startIndex = GetStartItemIndex();
            if (startIndex < 0)
                return;

            // The sequence is lazy and the loop breaks on the first match, so the predicate runs
            // no further than the first hit.
            foreach (var index in IterateShowingIndiciesFromIndex(startIndex, forward)
                .Where(index => predicate(showingEntries[index])))
            {
                logEntryView.SelectedIndices.Clear();
                logEntryView.SelectedIndices.Add(index);
                logEntryView.EnsureVisible(index);
                break;
            }
        }

        private void SelectAllItemMatches(Func<LogEntry, bool> predicate)
        {
            // Selects every matching row. Because the start row is visited last, a match on it is
            // still included.
            var startIndex = GetStartItemIndex();
            if (startIndex < 0)
                return;

            logEntryView.SelectedIndices.Clear();
            foreach (var index in IterateShowingIndiciesFromIndex(startIndex, true)
                .Where(index => predicate(showingEntries[index])))
            {
                logEntryView.SelectedIndices.Add(index);
            }
        }

        /// <summary>
        /// Starts from the first selected row. With no selection it starts from the top visible
        /// row, and with neither it returns -1.
        /// </summary>
        private int GetStartItemIndex()
        {
            var startIndex = -1;
            if (logEntryView.SelectedIndices.Count > 0)
            {
                startIndex = logEntryView.SelectedIndices[0];
            }
            else if (logEntryView.TopItem != null)
            {
                startIndex = logEntryView.TopItem.Index;
            }
            return startIndex;
        }

        private void NumMessagesClick(object sender, EventArgs e)
        {
            SelectNextItemOfType(LogType.Info);
        }

        private void NumWarningsClick(object sender, EventArgs e)
        {
            SelectNextItemOfType(LogType.Warning);
        }

        private void NumErrorsClick(object sender, EventArgs e)
        {
            SelectNextItemOfType(LogType.Error);
        }

        private void NumObjectsClick(object sender, EventArgs e)
        {
            // Finds the next row whose message is not a string, the same test used for the object
            // counter.
            SelectNextItemMatch(entry => !(entry.Message is string));
        }

        private void UncheckAllLevelsClick(object sender, EventArgs e)
        {
            EnableAllLevels(false);
            RefillList();
        }

        private void CheckAllLevelsClick(object sender, EventArgs e)
        {
            EnableAllLevels(true);
            RefillList();
        }

        /// <summary>
        /// Distinct drops the repeated values that Enum.GetValues returns for enum names sharing a
        /// value. EnabledLevels ends up empty or lists every level.
        /// </summary>
        private void EnableAllLevels(bool enabled)
        {
            Settings.EnabledLevels.Clear();

            foreach (var level in Enum.GetValues(typeof(LogLevel)).Cast<LogLevel>().Distinct())
            {
                logLevels[level] = enabled;
                if (enabled)
                    Settings.EnabledLevels.Add(level);
            }

            OnSettingsChanged();
        }

        /// <summary>
        /// As with categories, clearing removes the fixed items, so they are inserted again at the
        /// top.
        /// </summary>
        private void ShowLevelsDropDownOpening(object sender, EventArgs e)
        {
            showLevels.DropDownItems.Clear();
            foreach (var level in Enum.GetValues(typeof(LogLevel)).Cast<LogLevel>().Distinct())
            {
                var item = new ToolStripMenuItem(level.ToString(), null, LogEntryLevelClicked);
                item.Checked = logLevels[level];
                item.Tag = level;
                showLevels.DropDownItems.Add(item);
            }

            showLevels.DropDownItems.Insert(0, uncheckAllLevels);
            showLevels.DropDownItems.Insert(1, checkAllLevels);
            showLevels.DropDownItems.Insert(2, levelSeparator);
        }

        private void LogEntryLevelClicked(object sender, EventArgs e)
        {
            var item = (ToolStripMenuItem) sender;
            // The generated items do not use CheckOnClick, so the new state is the inverse of
            // Checked.
            var value = !item.Checked;
            var key = (LogLevel) item.Tag;
            logLevels[key] = value;

            // IsShowing reads logLevels, so refilling before the settings update is enough for the
            // display.
            RefillList();

            if (value != Settings.EnabledLevels.Contains(key))
            {
                if (value)
                    Settings.EnabledLevels.Add(key);
                else
                    Settings.EnabledLevels.Remove(key);

                OnSettingsChanged();
            }
        }

        /// <summary>
        /// Each column's menu item is checked when its width is not zero; hidden columns are width
        /// 0.
        /// </summary>
        private void ShowColumnsDropDownOpening(object sender, EventArgs e)
        {
            showColumns.DropDownItems.Clear();
            var columns = new List<ColumnHeader>(logEntryView.Columns.Cast<ColumnHeader>());
            foreach (var column in columns)
            {
                var item = new ToolStripMenuItem(column.Text, null, ShowColumnClicked);
                item.Checked = GetColumnVisibility(column);
                item.Tag = column;
                showColumns.DropDownItems.Add(item);
            }

            showColumns.DropDownItems.Insert(0, showStandardColumns);
            showColumns.DropDownItems.Insert(1, showAllColumns);
            showColumns.DropDownItems.Insert(2, showColumnsSeparator);
        }

        /// <summary>
        /// The item's Checked still holds the old state, so the new visibility is its inverse.
        /// </summary>
        private static void ShowColumnClicked(object sender, EventArgs e)
        {
            var item = (ToolStripMenuItem)sender;
            var value = !item.Checked;
            var column = (ColumnHeader)item.Tag;
            SetColumnVisibility(column, value);
        }

        /// <summary>
        /// Shows Log, Time, Type and Message and hides the rest. Each width change raises
        /// ColumnWidthChanged, which stores the new widths in the settings.
        /// </summary>
        private void ShowStandardColumnsClick(object sender, EventArgs e)
        {
            SetColumnVisibility(logColumn, true);
            SetColumnVisibility(timeColumn, true);
            SetColumnVisibility(typeColumn, true);
            SetColumnVisibility(messageColumn, true);
            SetColumnVisibility(urlColumn, false);
            SetColumnVisibility(classColumn, false);
            SetColumnVisibility(methodColumn, false);
            SetColumnVisibility(fileColumn, false);
            SetColumnVisibility(lineColumn, false);
        }

        /// <summary>
        /// Only hidden columns get the default width of 60 pixels. A column that is already visible
        /// keeps its width, for example the Message column's 412.
        /// </summary>
        private static void SetColumnVisibility(ColumnHeader columnHeader, bool visible)
        {
            if (GetColumnVisibility(columnHeader) != visible)
                columnHeader.Width = visible ? 60 : 0;
        }

        private static bool GetColumnVisibility(ColumnHeader column)
        {
            return column.Width != 0;
        }

        private void ShowAllColumnsClick(object sender, EventArgs e)
        {
            foreach (var column in logEntryView.Columns.Cast<ColumnHeader>())
                SetColumnVisibility(column, true);
        }

        private void LogEntryViewColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Copies every current width when no array is stored or it has fewer slots than there
            // are columns. Otherwise only the changed slot is updated. Both paths mirror indices
            // for right-to-left, as ApplySettings does.
            if (Settings.ColumnWidths == null || Settings.ColumnWidths.Length < logEntryView.Columns.Count)
            {
                Settings.ColumnWidths = new int[logEntryView.Columns.Count];
                for (var i = 0; i < logEntryView.Columns.Count; ++i)
                {
                    var index = logEntryView.RightToLeft == RightToLeft.Yes
                        ? Settings.ColumnWidths.Length - 1 - i
                        : i;
                    Settings.ColumnWidths[i] = logEntryView.Columns[index].Width;
                }
            }
            else
            {
                var index = logEntryView.RightToLeft == RightToLeft.Yes
                    ? Settings.ColumnWidths.Length - 1 - e.ColumnIndex
                    : e.ColumnIndex;
                Settings.ColumnWidths[e.ColumnIndex] = logEntryView.Columns[index].Width;
            }
            OnSettingsChanged();
        }

        /// <summary>
        /// Raises the <see cref="SettingsNeeded"/> event.
        /// </summary>
        protected void OnSettingsNeeded()
        {
            // Handlers are expected to assign Settings; if none does, GetSettings falls back to
            // defaults.
            var handler = SettingsNeeded;
            if (handler != null)
                handler(this, new EventArgs());
        }

        /// <summary>
        /// Raises the <see cref="SettingsChanged"/> event.
        /// </summary>
        protected void OnSettingsChanged()
        {
            // Suppressed until settings are first applied and while ApplySettings runs.
            if (allowChangeNotification)
            {
                var handler = SettingsChanged;
                if (handler != null)
                    handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Gets a snapshot of all the entries in the log.
        /// </summary>
        /// <returns>A list containing all entries in the display log.</returns>
        private List<LogEntry> GetAllEntries()
        {
            // Copies the buffer into a new list, so saving or copying works on a fixed set even if
            // new entries arrive.
            return new List<LogEntry>(allEntries);
        }

        /// <summary>
        /// Gets a snapshot of the entries showing in the display.
        /// </summary>
        /// <returns>A list containing entries showing in the display.</returns>
        private List<LogEntry> GetShowingEntries()
        {
            return new List<LogEntry>(showingEntries);
        }

        /// <summary>
        /// Gets a snapshot of the selected entries showing in the list.
        /// </summary>
        /// <returns>A list containing the entries selected in the display.</returns>
        private List<LogEntry> GetSelectedShowingEntries()
        {
            // Maps each selected row index to its entry in showingEntries.
            var selected = new List<LogEntry>(logEntryView.SelectedIndices.Count);
            // ReSharper disable once RedundantEnumerableCastCall
            selected.AddRange(logEntryView.SelectedIndices.Cast<int>().Select(index => showingEntries[index]));
            return selected;
        }

        /// <summary>
        /// Saves the entries to a file.
        /// </summary>
        /// <param name="entries">The entries to save.</param>
        private void SaveEntries(ICollection<LogEntry> entries)
        {
            // Offers a name built from the application and the current time. A cancelled dialog
            // writes nothing.
            saveEntriesDialog.FileName = GetLogExportFileName();
            if (saveEntriesDialog.ShowDialog(this) != DialogResult.OK)
                return;

            var fileName = saveEntriesDialog.FileName;
            var extension = Path.GetExtension(fileName);
            // Path.GetExtension returns null only for a null path.
            if (extension == null)
                throw new ArgumentNullException();

            // The comparison ignores case, so ".CSV" also gives comma-separated output. Any
            // extension other than .xml or .csv gets tab-separated text.
            switch (extension.ToLowerInvariant())
            {
                case ".xml":
                    SaveXmlEntries(entries, fileName);
                    break;
                case ".csv":
                    SaveCsvEntries(entries, fileName);
                    break;
                default:
                    SaveTxtEntries(entries, fileName);
                    break;
            }
        }

        private static string GetLogExportFileName()
        {
            // Takes the entry assembly's full name, passes it through the Substring(string)
            // extension with ",", and appends the local time. The time uses ';' between its parts
            // because ':' is not allowed in Windows file names.
            return Assembly.GetEntryAssembly().FullName.Substring(",") + DateTime.Now.ToString(" yyyy-MM-dd HH;mm;ss");
        }

        private static void SaveEntries(IEnumerable<LogEntry> entries, string fileName, string delimiter, string grouper)
        {
            // Writes the whole text in one call, replacing any existing file.
            File.WriteAllText(fileName, GetTextEntries(entries, delimiter, grouper));
        }

        private static string GetTextEntries(IEnumerable<LogEntry> entries, string delimiter, string grouper)
        {
            var textBuilder = new StringBuilder();
            foreach (var entry in entries)
            {
                // Each line is timestamp, log name, type and message, separated by the delimiter.
                // Only log name and message go through GroupField; timestamp and type are wrapped
                // but not escaped.
                textBuilder.Append(grouper + entry.Timestamp + grouper + delimiter);
                textBuilder.Append(GroupField(entry.LogName, grouper) + delimiter);
                textBuilder.Append(grouper + entry.Type + grouper + delimiter);
                textBuilder.AppendLine(GroupField(entry.MessageText, grouper));
            }
            return textBuilder.ToString();
        }

        private static string GroupField(string text, string grouper)
        {
            // Example with grouper '"': say "hi" becomes "say ""hi""", and null text becomes "".
            // An empty grouper returns the text unchanged.
            if (string.IsNullOrEmpty(grouper) || text == null)
                return grouper + text + grouper;
            return grouper + text.Replace(grouper, grouper + grouper) + grouper;
        }

        private static void SaveTxtEntries(IEnumerable<LogEntry> entries, string fileName)
        {
            SaveEntries(entries, fileName, "\t", "");
        }

        private static void SaveCsvEntries(IEnumerable<LogEntry> entries, string fileName)
        {
            SaveEntries(entries, fileName, ",", "\"");
        }

        /// <summary>
        /// Each entry is wrapped in a LogEntryView, and the list is written through
        /// XmlStorageProvider to the chosen file.
        /// </summary>
        private static void SaveXmlEntries(ICollection<LogEntry> entries, string fileName)
        {
            var entriesView = new List<LogEntryView>(entries.Count);
            entriesView.AddRange(entries.Select(entry => new LogEntryView(entry)));
            
            var xmlSaver = new XmlStorageProvider() { Uri = fileName };
            xmlSaver.Save(entriesView);
        }

        private void SaveAllEntriesToolStripMenuItemClick(object sender, EventArgs e)
        {
            SaveEntries(GetAllEntries());
        }

        private void SaveShowingEntriesToolStripMenuItemClick(object sender, EventArgs e)
        {
            SaveEntries(GetShowingEntries());
        }

        private void SaveSelectedEntriesToolStripMenuItemClick(object sender, EventArgs e)
        {
            SaveEntries(GetSelectedShowingEntries());
        }

        private void CopyAllEntriesToolStripMenuItemClick(object sender, EventArgs e)
        {
            CopyEntries(GetAllEntries());
        }

        private void CopyShowingEntriesToolStripMenuItemClick(object sender, EventArgs e)
        {
            CopyEntries(GetShowingEntries());
        }

        private void CopySelectedEntriesToolStripMenuItemClick(object sender, EventArgs e)
        {
            CopyEntries(GetSelectedShowingEntries());
        }

        /// <summary>
        /// The clipboard needs an STA thread, so the copy runs on a new STA thread. Join blocks the
        /// caller until it finishes.
        /// </summary>
        private static void CopyEntries(IEnumerable<LogEntry> list)
        {
            var thread = new Thread(() => CopyEntriesSta(list));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        private static void CopyEntriesSta(IEnumerable<LogEntry> list)
        {
            var text = GetTextEntries(list, "\t", "");
            // Clipboard.SetText throws on empty text, so copying an empty list does nothing.
            if (!string.IsNullOrEmpty(text))
                Clipboard.SetText(text);
        }

        public static void RegisterLogEntryViewer(Type entryType, Type viewerType)
        {
            // Throws ArgumentException unless viewerType implements ILogEntryViewer, and
            // InvalidOperationException if the entry type already has a viewer.
            if (viewerType.FindInterfaces((m, filterCriteria) => m == typeof(ILogEntryViewer), null).Length == 0)
            {
                throw new ArgumentException(
                    string.Format("The type {0} does not implement {1}", viewerType,
                    typeof(ILogEntryViewer)), "viewerType");
            }

            if (EntryViewers.ContainsKey(entryType))
                throw new InvalidOperationException(string.Format("There is already a viewer for type {0}", entryType));

            EntryViewers.Add(entryType, viewerType);
            // A throwaway instance is created only to get the icon, so viewers need a public
            // parameterless constructor. Because Add throws on a repeated key, a viewer type with
            // an image can be registered for only one entry type.
            var viewer = (ILogEntryViewer)Activator.CreateInstance(viewerType);
            var image = viewer.GetImage();
            if (image != null)
                MasterEntryImages.Add(viewerType, image);
        }

        private void ClearAllToolClick(object sender, EventArgs e)
        {
            ClearLogEntries();
        }

        /// <summary>
        /// Clears all log entries from the control.
        /// </summary>
        public void ClearLogEntries()
        {
            // Empties both buffers and the list, and zeroes the counters. Known categories,
            // colours and settings stay as they are.
            logEntryView.SuspendLayout();
            showingEntries.Clear();
            allEntries.Clear();
            numLostEntries = 0;
            logEntryView.VirtualListSize = showingEntries.Count;
            logEntryView.ResumeLayout();
            UpdateStatusGrandTotal();
            ResetStatusTotals();
        }

        private void FindPreviousButtonClick(object sender, EventArgs e)
        {
            // Makes the split button's main click repeat this direction, as FindNextButtonClick
            // does for forward.
            findButton.DefaultItem = findPreviousToolStripMenuItem;
            SelectNextTextMatch(false);
        }

        private void FindNextButtonClick(object sender, EventArgs e)
        {
            findButton.DefaultItem = findNextToolStripMenuItem;
            SelectNextTextMatch(true);
        }

        private void SelectNextTextMatch(bool forward)
        {
            // An empty search box does nothing.
            if (!string.IsNullOrEmpty(searchText.Text))
                SelectNextItemMatch(MessageContainsText, forward);
        }

        private bool MessageContainsText(LogEntry entry)
        {
            if (regularExpressionToolStripMenuItem.Checked)
            {
                try
                {
                    // A new Regex is built for every entry checked. An invalid pattern makes every
                    // entry fail, so filtering with it hides every row.
                    return GetFilterExpression().Match(entry.MessageText).Success;
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }

            // Uses the Contains(string, bool) extension from Fax.Text with the raw search text.
            return entry.MessageText.Contains(searchText.Text, true);
        }

        private void SearchTextKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled)
                return;

            switch (e.KeyCode)
            {
                case Keys.Return:
                    // Enter refilters when Filter mode is checked, and otherwise finds the next
                    // match. Marking it handled stops further processing of the key.
                    if (filterToolStripMenuItem.Checked)
                        ApplyFilter();
                    else
                        SelectNextTextMatch(true);
                    e.Handled = true;
                    break;
            }

        }

        private void FindAllButtonClick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(searchText.Text))
                SelectAllItemMatches(MessageContainsText);
        }

        /// <summary>
        /// The Filter item uses CheckOnClick, so its new state is in place when RefillList runs
        /// IsShowing.
        /// </summary>
        private void FilterToolStripMenuItemClick(object sender, EventArgs e)
        {
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            RefillList();
        }

        private void ChoosecolorToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (logEntryView.SelectedIndices.Count > 0)
            {
                // Acts on the first selected row's category.
                var entry = showingEntries[logEntryView.SelectedIndices[0]];

                var dialog = new ColorDialog
                {
                    Color = categoryPalette[entry.LogName]
                };
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    categoryPalette[entry.LogName] = dialog.Color;
                    // Refresh repaints the list, so rows are built again with the new colour. The
                    // stored tuple for this category is then replaced.
                    logEntryView.Refresh();
                    Settings.CategoryPalette.RemoveAll(item => item.Item1 == entry.LogName);
                    Settings.CategoryPalette.Add(new SerializableTuple<string, SerializableColor>(
                        entry.LogName,
                        new SerializableColor { Data = dialog.Color }));
                    OnSettingsChanged();
                }
            }
        }

        private void OpenInNewWindowToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (logEntryView.SelectedIndices.Count > 0)
            {
                var entry = showingEntries[logEntryView.SelectedIndices[0]];
                OpenLogView(entry.LogName);
            }
        }

        private void ClearFilterToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Empties the search box and turns off Filter mode, then refills so hidden entries
            // return.
            searchText.Text = "";
            filterToolStripMenuItem.Checked = false;
            ApplyFilter();
        }

        private void ShowValueToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (logEntryView.SelectedIndices.Count > 0)
            {
                var entry = showingEntries[logEntryView.SelectedIndices[0]];
                OpenLogEntry(entry);
            }
        }

        private void ClearColorToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (logEntryView.SelectedIndices.Count > 0)
            {
                var entry = showingEntries[logEntryView.SelectedIndices[0]];
                // Returns the category to the Black default that LogEntryWriter gives new
                // categories, and removes its stored colour.
                categoryPalette[entry.LogName] = Color.Black;
                logEntryView.Refresh();
                Settings.CategoryPalette.RemoveAll(item => item.Item1 == entry.LogName);
                OnSettingsChanged();
            }
        }

        private string FormatTimeDefault(DateTime time)
        {
            // Culture-dependent general format, with date and long time.
            return time.ToString("G");
        }

        private static string FormatTimeNoDate(DateTime time)
        {
            // Culture-dependent long time only, with no date.
            return time.ToString("T");
        }

        private static string FormatTimePrecise(DateTime time)
        {
            // Fixed 24-hour time with hundredths, for example 14:05:09.37.
            return time.ToString(@"HH\:mm\:ss\.ff");
        }

        private void TimeFormatDropDownOpening(object sender, EventArgs e)
        {
            timeFormat.DropDownItems.Clear();
            // Each item's text is the current time shown in that format, so the menu previews the
            // output.
            var now = DateTime.Now;
            timeFormat.DropDownItems.Add(GetTimeFormatterMenuItem(now, FormatTimeDefault));
            timeFormat.DropDownItems.Add(GetTimeFormatterMenuItem(now, FormatTimeNoDate));
            timeFormat.DropDownItems.Add(GetTimeFormatterMenuItem(now, FormatTimePrecise));
        }

        private ToolStripMenuItem GetTimeFormatterMenuItem(DateTime now, Func<DateTime, string> formatter)
        {
            return new ToolStripMenuItem(formatter(now), null, (s, a) =>
                {
                    // Picking a format also clears the time origin, so the chosen format shows at
                    // once.
                    timeFormatter = formatter;
                    ClearTimeOrigin();
                    RedrawEntries();
                })
            {
                // Delegate equality compares the method and target, so a new method-group delegate
                // matches the stored formatter.
                Checked = timeFormatter == formatter
            };
        }

        private void PauseResumeConsumptionClick(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped Checked: a paused button shows the play image, a
            // running one the pause image.
            pauseResumeConsumption.Image = pauseResumeConsumption.Checked ? Resources.PlayHS : Resources.PauseHS;
        }

        /// <summary>
        /// When set, the Time column shows each entry's offset from this timestamp instead of the
        /// formatted time.
        /// </summary>
        private DateTime? timeOrigin;

        private void SetTimeOriginToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (logEntryView.SelectedIndices.Count <= 0)
                return;

            // The first selected entry becomes time zero for every row.
            var entry = showingEntries[logEntryView.SelectedIndices[0]];
            timeOrigin = entry.Timestamp;
            RedrawEntries();
        }

        private void ClearTimeOriginToolStripMenuItemClick(object sender, EventArgs e)
        {
            ClearTimeOrigin();
            RedrawEntries();
        }

        private void ClearTimeOrigin()
        {
            timeOrigin = null;
        }

        /// <summary>
        /// Releases all resources used by the <see cref="LogViewControl"/> class.
        /// </summary>
        /// <param name="disposing">If true, disposes of all managed resources in
        /// addition to the unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Removes the listener added in the constructor before the components are disposed.
            if (disposing)
                ApplicationServices.Get<Logger>().Listeners.Remove(listener);
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout. The list runs in VirtualMode, so all rows come from
        /// RetrieveVirtualItem. Class, File, Line and URL start at width 0, which
        /// GetColumnVisibility treats as hidden. logTimer starts enabled with a 200 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogViewControl));
            this.tools = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.showInfo = new System.Windows.Forms.ToolStripButton();
            this.showWarnings = new System.Windows.Forms.ToolStripButton();
            this.showErrors = new System.Windows.Forms.ToolStripButton();
            this.showObjects = new System.Windows.Forms.ToolStripButton();
            this.showLevels = new System.Windows.Forms.ToolStripDropDownButton();
            this.uncheckAllLevels = new System.Windows.Forms.ToolStripMenuItem();
            this.checkAllLevels = new System.Windows.Forms.ToolStripMenuItem();
            this.levelSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.showCategories = new System.Windows.Forms.ToolStripDropDownButton();
            this.uncheckAllCategories = new System.Windows.Forms.ToolStripMenuItem();
            this.checkAllCategories = new System.Windows.Forms.ToolStripMenuItem();
            this.categorySeparator = new System.Windows.Forms.ToolStripSeparator();
            this.showColumns = new System.Windows.Forms.ToolStripDropDownButton();
            this.showStandardColumns = new System.Windows.Forms.ToolStripMenuItem();
            this.showAllColumns = new System.Windows.Forms.ToolStripMenuItem();
            this.showColumnsSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.saveAllEntriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveShowingEntriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveSelectedEntriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.copyAllEntriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyShowingEntriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copySelectedEntriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearAllTool = new System.Windows.Forms.ToolStripButton();
            this.searchText = new System.Windows.Forms.ToolStripTextBox();
            this.findButton = new System.Windows.Forms.ToolStripSplitButton();
            this.findNextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findPreviousToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearFilterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.regularExpressionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeFormat = new System.Windows.Forms.ToolStripDropDownButton();
            this.pauseResumeConsumption = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusSpacer = new System.Windows.Forms.ToolStripStatusLabel();
            this.numMessages = new System.Windows.Forms.ToolStripStatusLabel();
            this.numWarnings = new System.Windows.Forms.ToolStripStatusLabel();
            this.numErrors = new System.Windows.Forms.ToolStripStatusLabel();
            this.numObjects = new System.Windows.Forms.ToolStripStatusLabel();
            this.numEntries = new System.Windows.Forms.ToolStripStatusLabel();
            this.logEntryView = new Fax.WinForms.ListViewPlus();
            this.timeColumn = new System.Windows.Forms.ColumnHeader();
            this.logColumn = new System.Windows.Forms.ColumnHeader();
            this.typeColumn = new System.Windows.Forms.ColumnHeader();
            this.classColumn = new System.Windows.Forms.ColumnHeader();
            this.methodColumn = new System.Windows.Forms.ColumnHeader();
            this.fileColumn = new System.Windows.Forms.ColumnHeader();
            this.lineColumn = new System.Windows.Forms.ColumnHeader();
            this.messageColumn = new System.Windows.Forms.ColumnHeader();
            this.urlColumn = new System.Windows.Forms.ColumnHeader();
            this.logEntryMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openInNewWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showValueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.choosecolorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearColorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.setTimeOriginToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearTimeOriginToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.entryImages = new System.Windows.Forms.ImageList(this.components);
            this.saveEntriesDialog = new System.Windows.Forms.SaveFileDialog();
            this.logTimer = new System.Windows.Forms.Timer(this.components);
            this.tools.SuspendLayout();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.logEntryMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tools
            // 
            this.tools.Dock = System.Windows.Forms.DockStyle.None;
            this.tools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.showInfo,
            this.showWarnings,
            this.showErrors,
            this.showObjects,
            this.showLevels,
            this.showCategories,
            this.showColumns,
            this.toolStripSeparator,
            this.saveToolStripButton,
            this.copyToolStripButton,
            this.clearAllTool,
            this.searchText,
            this.findButton,
            this.timeFormat,
            this.pauseResumeConsumption,
            this.toolStripSeparator1});
            this.tools.Location = new System.Drawing.Point(3, 0);
            this.tools.Name = "tools";
            this.tools.Size = new System.Drawing.Size(618, 25);
            this.tools.TabIndex = 3;
            this.tools.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(39, 22);
            this.toolStripLabel1.Text = "Show:";
            // 
            // showInfo
            // 
            this.showInfo.Checked = true;
            this.showInfo.CheckOnClick = true;
            this.showInfo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showInfo.Image = global::Fax.WinForms.Properties.Resources.Information;
            this.showInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showInfo.Name = "showInfo";
            this.showInfo.Size = new System.Drawing.Size(23, 22);
            this.showInfo.Text = "Show informational messages";
            this.showInfo.Click += new System.EventHandler(this.LogEntryCriteriaClicked);
            // 
            // showWarnings
            // 
            this.showWarnings.Checked = true;
            this.showWarnings.CheckOnClick = true;
            this.showWarnings.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showWarnings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showWarnings.Image = global::Fax.WinForms.Properties.Resources.Warning;
            this.showWarnings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showWarnings.Name = "showWarnings";
            this.showWarnings.Size = new System.Drawing.Size(23, 22);
            this.showWarnings.Text = "Show warning messages";
            this.showWarnings.Click += new System.EventHandler(this.LogEntryCriteriaClicked);
            // 
            // showErrors
            // 
            this.showErrors.Checked = true;
            this.showErrors.CheckOnClick = true;
            this.showErrors.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showErrors.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showErrors.Image = global::Fax.WinForms.Properties.Resources.Error;
            this.showErrors.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showErrors.Name = "showErrors";
            this.showErrors.Size = new System.Drawing.Size(23, 22);
            this.showErrors.Text = "Show error messages";
            this.showErrors.Click += new System.EventHandler(this.LogEntryCriteriaClicked);
            // 
            // showObjects
            // 
            this.showObjects.Checked = true;
            this.showObjects.CheckOnClick = true;
            this.showObjects.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showObjects.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showObjects.Image = global::Fax.WinForms.Properties.Resources.Object;
            this.showObjects.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showObjects.Name = "showObjects";
            this.showObjects.Size = new System.Drawing.Size(23, 22);
            this.showObjects.Text = "Show logged objects";
            this.showObjects.Click += new System.EventHandler(this.LogEntryCriteriaClicked);
            // 
            // showLevels
            // 
            this.showLevels.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.showLevels.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uncheckAllLevels,
            this.checkAllLevels,
            this.levelSeparator});
            this.showLevels.Image = ((System.Drawing.Image)(resources.GetObject("showLevels.Image")));
            this.showLevels.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showLevels.Name = "showLevels";
            this.showLevels.Size = new System.Drawing.Size(52, 22);
            this.showLevels.Text = "Levels";
            this.showLevels.DropDownOpening += new System.EventHandler(this.ShowLevelsDropDownOpening);
            // 
            // uncheckAllLevels
            // 
            this.uncheckAllLevels.Name = "uncheckAllLevels";
            this.uncheckAllLevels.Size = new System.Drawing.Size(135, 22);
            this.uncheckAllLevels.Text = "Uncheck all";
            this.uncheckAllLevels.Click += new System.EventHandler(this.UncheckAllLevelsClick);
            // 
            // checkAllLevels
            // 
            this.checkAllLevels.Name = "checkAllLevels";
            this.checkAllLevels.Size = new System.Drawing.Size(135, 22);
            this.checkAllLevels.Text = "Check all";
            this.checkAllLevels.Click += new System.EventHandler(this.CheckAllLevelsClick);
            // 
            // levelSeparator
            // 
            this.levelSeparator.Name = "levelSeparator";
            this.levelSeparator.Size = new System.Drawing.Size(132, 6);
            // 
            // showCategories
            // 
            this.showCategories.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.showCategories.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uncheckAllCategories,
            this.checkAllCategories,
            this.categorySeparator});
            this.showCategories.Image = ((System.Drawing.Image)(resources.GetObject("showCategories.Image")));
            this.showCategories.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showCategories.Name = "showCategories";
            this.showCategories.Size = new System.Drawing.Size(76, 22);
            this.showCategories.Text = "Categories";
            this.showCategories.DropDownOpening += new System.EventHandler(this.ShowCategoriesDropDownOpening);
            // 
            // uncheckAllCategories
            // 
            this.uncheckAllCategories.Name = "uncheckAllCategories";
            this.uncheckAllCategories.Size = new System.Drawing.Size(135, 22);
            this.uncheckAllCategories.Text = "Uncheck all";
            this.uncheckAllCategories.Click += new System.EventHandler(this.UncheckAllCategoriesClick);
            // 
            // checkAllCategories
            // 
            this.checkAllCategories.Name = "checkAllCategories";
            this.checkAllCategories.Size = new System.Drawing.Size(135, 22);
            this.checkAllCategories.Text = "Check all";
            this.checkAllCategories.Click += new System.EventHandler(this.CheckAllCategoriesClick);
            // 
            // categorySeparator
            // 
            this.categorySeparator.Name = "categorySeparator";
            this.categorySeparator.Size = new System.Drawing.Size(132, 6);
            // 
            // showColumns
            // 
            this.showColumns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.showColumns.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showStandardColumns,
            this.showAllColumns,
            this.showColumnsSeparator});
            this.showColumns.Image = ((System.Drawing.Image)(resources.GetObject("showColumns.Image")));
            this.showColumns.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showColumns.Name = "showColumns";
            this.showColumns.Size = new System.Drawing.Size(68, 22);
            this.showColumns.Text = "Columns";
            this.showColumns.DropDownOpening += new System.EventHandler(this.ShowColumnsDropDownOpening);
            // 
            // showStandardColumns
            // 
            this.showStandardColumns.Name = "showStandardColumns";
            this.showStandardColumns.Size = new System.Drawing.Size(201, 22);
            this.showStandardColumns.Text = "Show standard columns";
            this.showStandardColumns.Click += new System.EventHandler(this.ShowStandardColumnsClick);
            // 
            // showAllColumns
            // 
            this.showAllColumns.Name = "showAllColumns";
            this.showAllColumns.Size = new System.Drawing.Size(201, 22);
            this.showAllColumns.Text = "Show all columns";
            this.showAllColumns.Click += new System.EventHandler(this.ShowAllColumnsClick);
            // 
            // showColumnsSeparator
            // 
            this.showColumnsSeparator.Name = "showColumnsSeparator";
            this.showColumnsSeparator.Size = new System.Drawing.Size(198, 6);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveAllEntriesToolStripMenuItem,
            this.saveShowingEntriesToolStripMenuItem,
            this.saveSelectedEntriesToolStripMenuItem});
            this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(29, 22);
            this.saveToolStripButton.Text = "&Save";
            this.saveToolStripButton.ToolTipText = "Save entries to a file";
            // 
            // saveAllEntriesToolStripMenuItem
            // 
            this.saveAllEntriesToolStripMenuItem.Name = "saveAllEntriesToolStripMenuItem";
            this.saveAllEntriesToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.saveAllEntriesToolStripMenuItem.Text = "Save all entries";
            this.saveAllEntriesToolStripMenuItem.Click += new System.EventHandler(this.SaveAllEntriesToolStripMenuItemClick);
            // 
            // saveShowingEntriesToolStripMenuItem
            // 
            this.saveShowingEntriesToolStripMenuItem.Name = "saveShowingEntriesToolStripMenuItem";
            this.saveShowingEntriesToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.saveShowingEntriesToolStripMenuItem.Text = "Save showing entries";
            this.saveShowingEntriesToolStripMenuItem.Click += new System.EventHandler(this.SaveShowingEntriesToolStripMenuItemClick);
            // 
            // saveSelectedEntriesToolStripMenuItem
            // 
            this.saveSelectedEntriesToolStripMenuItem.Name = "saveSelectedEntriesToolStripMenuItem";
            this.saveSelectedEntriesToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.saveSelectedEntriesToolStripMenuItem.Text = "Save selected entries";
            this.saveSelectedEntriesToolStripMenuItem.Click += new System.EventHandler(this.SaveSelectedEntriesToolStripMenuItemClick);
            // 
            // copyToolStripButton
            // 
            this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyToolStripButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyAllEntriesToolStripMenuItem,
            this.copyShowingEntriesToolStripMenuItem,
            this.copySelectedEntriesToolStripMenuItem});
            this.copyToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripButton.Image")));
            this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripButton.Name = "copyToolStripButton";
            this.copyToolStripButton.Size = new System.Drawing.Size(29, 22);
            this.copyToolStripButton.Text = "&Copy";
            this.copyToolStripButton.ToolTipText = "Copy entries to the clipboard";
            // 
            // copyAllEntriesToolStripMenuItem
            // 
            this.copyAllEntriesToolStripMenuItem.Name = "copyAllEntriesToolStripMenuItem";
            this.copyAllEntriesToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.copyAllEntriesToolStripMenuItem.Text = "Copy all entries";
            this.copyAllEntriesToolStripMenuItem.Click += new System.EventHandler(this.CopyAllEntriesToolStripMenuItemClick);
            // 
            // copyShowingEntriesToolStripMenuItem
            // 
            this.copyShowingEntriesToolStripMenuItem.Name = "copyShowingEntriesToolStripMenuItem";
            this.copyShowingEntriesToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.copyShowingEntriesToolStripMenuItem.Text = "Copy showing entries";
            this.copyShowingEntriesToolStripMenuItem.Click += new System.EventHandler(this.CopyShowingEntriesToolStripMenuItemClick);
            // 
            // copySelectedEntriesToolStripMenuItem
            // 
            this.copySelectedEntriesToolStripMenuItem.Name = "copySelectedEntriesToolStripMenuItem";
            this.copySelectedEntriesToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.copySelectedEntriesToolStripMenuItem.Text = "Copy selected entries";
            this.copySelectedEntriesToolStripMenuItem.Click += new System.EventHandler(this.CopySelectedEntriesToolStripMenuItemClick);
            // 
            // clearAllTool
            // 
            this.clearAllTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.clearAllTool.Image = global::Fax.WinForms.Properties.Resources.Clear;
            this.clearAllTool.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.clearAllTool.Name = "clearAllTool";
            this.clearAllTool.Size = new System.Drawing.Size(23, 22);
            this.clearAllTool.Text = "Clear all";
            this.clearAllTool.ToolTipText = "Clear all entries";
            this.clearAllTool.Click += new System.EventHandler(this.ClearAllToolClick);
            // 
            // searchText
            // 
            this.searchText.Name = "searchText";
            this.searchText.Size = new System.Drawing.Size(100, 25);
            this.searchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchTextKeyDown);
            // 
            // findButton
            // 
            this.findButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.findButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findNextToolStripMenuItem,
            this.findPreviousToolStripMenuItem,
            this.selectAllToolStripMenuItem,
            this.filterToolStripMenuItem,
            this.clearFilterToolStripMenuItem,
            this.regularExpressionToolStripMenuItem});
            this.findButton.Image = global::Fax.WinForms.Properties.Resources.Find;
            this.findButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.findButton.Name = "findButton";
            this.findButton.Size = new System.Drawing.Size(32, 22);
            this.findButton.Text = "Find Next";
            this.findButton.ToolTipText = "Search options";
            // 
            // findNextToolStripMenuItem
            // 
            this.findNextToolStripMenuItem.Image = global::Fax.WinForms.Properties.Resources.FindNext;
            this.findNextToolStripMenuItem.Name = "findNextToolStripMenuItem";
            this.findNextToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.findNextToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.findNextToolStripMenuItem.Text = "Find &next";
            this.findNextToolStripMenuItem.ToolTipText = "Find next occurence";
            this.findNextToolStripMenuItem.Click += new System.EventHandler(this.FindNextButtonClick);
            // 
            // findPreviousToolStripMenuItem
            // 
            this.findPreviousToolStripMenuItem.Image = global::Fax.WinForms.Properties.Resources.FindPrevious;
            this.findPreviousToolStripMenuItem.Name = "findPreviousToolStripMenuItem";
            this.findPreviousToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F3 | System.Windows.Forms.Keys.Shift)));
            this.findPreviousToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.findPreviousToolStripMenuItem.Text = "Find &previous";
            this.findPreviousToolStripMenuItem.ToolTipText = "Find previous occurrence";
            this.findPreviousToolStripMenuItem.Click += new System.EventHandler(this.FindPreviousButtonClick);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Image = global::Fax.WinForms.Properties.Resources.MultiSelect;
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.selectAllToolStripMenuItem.Text = "&Select all";
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.FindAllButtonClick);
            // 
            // filterToolStripMenuItem
            // 
            this.filterToolStripMenuItem.CheckOnClick = true;
            this.filterToolStripMenuItem.Image = global::Fax.WinForms.Properties.Resources.Filter;
            this.filterToolStripMenuItem.Name = "filterToolStripMenuItem";
            this.filterToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.filterToolStripMenuItem.Text = "&Filter";
            this.filterToolStripMenuItem.Click += new System.EventHandler(this.FilterToolStripMenuItemClick);
            // 
            // clearFilterToolStripMenuItem
            // 
            this.clearFilterToolStripMenuItem.Name = "clearFilterToolStripMenuItem";
            this.clearFilterToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.clearFilterToolStripMenuItem.Text = "&Clear filter";
            this.clearFilterToolStripMenuItem.Click += new System.EventHandler(this.ClearFilterToolStripMenuItemClick);
            // 
            // regularExpressionToolStripMenuItem
            // 
            this.regularExpressionToolStripMenuItem.CheckOnClick = true;
            this.regularExpressionToolStripMenuItem.Name = "regularExpressionToolStripMenuItem";
            this.regularExpressionToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.regularExpressionToolStripMenuItem.Text = "Use regular e&xpressions";
            // 
            // timeFormat
            // 
            this.timeFormat.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.timeFormat.Image = global::Fax.WinForms.Properties.Resources.clock;
            this.timeFormat.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.timeFormat.Name = "timeFormat";
            this.timeFormat.Size = new System.Drawing.Size(29, 22);
            this.timeFormat.ToolTipText = "Time format options";
            this.timeFormat.DropDownOpening += new System.EventHandler(this.TimeFormatDropDownOpening);
            // 
            // pauseResumeConsumption
            // 
            this.pauseResumeConsumption.CheckOnClick = true;
            this.pauseResumeConsumption.Image = ((System.Drawing.Image)(resources.GetObject("pauseResumeConsumption.Image")));
            this.pauseResumeConsumption.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pauseResumeConsumption.Name = "pauseResumeConsumption";
            this.pauseResumeConsumption.Size = new System.Drawing.Size(23, 22);
            this.pauseResumeConsumption.ToolTipText = "Suspend or resume collecting new entries.";
            this.pauseResumeConsumption.Click += new System.EventHandler(this.PauseResumeConsumptionClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.AutoScroll = true;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.logEntryView);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(644, 123);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(644, 170);
            this.toolStripContainer1.TabIndex = 4;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.tools);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusSpacer,
            this.numMessages,
            this.numWarnings,
            this.numErrors,
            this.numObjects,
            this.numEntries});
            this.statusStrip1.Location = new System.Drawing.Point(0, 0);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(644, 22);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusSpacer
            // 
            this.statusSpacer.AutoSize = false;
            this.statusSpacer.Name = "statusSpacer";
            this.statusSpacer.Size = new System.Drawing.Size(30, 17);
            this.statusSpacer.Text = "     ";
            // 
            // numMessages
            // 
            this.numMessages.Image = global::Fax.WinForms.Properties.Resources.Information;
            this.numMessages.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.numMessages.IsLink = true;
            this.numMessages.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.numMessages.Name = "numMessages";
            this.numMessages.Size = new System.Drawing.Size(80, 17);
            this.numMessages.Text = "Messages: ";
            this.numMessages.ToolTipText = "Number of informational messages logged overall";
            this.numMessages.Click += new System.EventHandler(this.NumMessagesClick);
            // 
            // numWarnings
            // 
            this.numWarnings.Image = global::Fax.WinForms.Properties.Resources.Warning;
            this.numWarnings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.numWarnings.IsLink = true;
            this.numWarnings.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.numWarnings.Name = "numWarnings";
            this.numWarnings.Size = new System.Drawing.Size(76, 17);
            this.numWarnings.Text = "Warnings:";
            this.numWarnings.ToolTipText = "Number of warnings logged overall";
            this.numWarnings.Click += new System.EventHandler(this.NumWarningsClick);
            // 
            // numErrors
            // 
            this.numErrors.Image = global::Fax.WinForms.Properties.Resources.Error;
            this.numErrors.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.numErrors.IsLink = true;
            this.numErrors.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.numErrors.Name = "numErrors";
            this.numErrors.Size = new System.Drawing.Size(56, 17);
            this.numErrors.Text = "Errors:";
            this.numErrors.ToolTipText = "Number of errors logged overall";
            this.numErrors.Click += new System.EventHandler(this.NumErrorsClick);
            // 
            // numObjects
            // 
            this.numObjects.Image = global::Fax.WinForms.Properties.Resources.Object;
            this.numObjects.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.numObjects.IsLink = true;
            this.numObjects.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.numObjects.Name = "numObjects";
            this.numObjects.Size = new System.Drawing.Size(66, 17);
            this.numObjects.Text = "Objects:";
            this.numObjects.ToolTipText = "Number of objects logged overall";
            this.numObjects.Click += new System.EventHandler(this.NumObjectsClick);
            // 
            // numEntries
            // 
            this.numEntries.Name = "numEntries";
            this.numEntries.Size = new System.Drawing.Size(56, 17);
            this.numEntries.Text = "Showing:";
            this.numEntries.ToolTipText = "Number of entries not purged";
            // 
            // logEntryView
            // 
            this.logEntryView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.timeColumn,
            this.logColumn,
            this.typeColumn,
            this.classColumn,
            this.methodColumn,
            this.fileColumn,
            this.lineColumn,
            this.messageColumn,
            this.urlColumn});
            this.logEntryView.ContextMenuStrip = this.logEntryMenu;
            this.logEntryView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logEntryView.FullRowSelect = true;
            this.logEntryView.HideSelection = false;
            this.logEntryView.Location = new System.Drawing.Point(0, 0);
            this.logEntryView.Name = "logEntryView";
            this.logEntryView.Size = new System.Drawing.Size(644, 123);
            this.logEntryView.SmallImageList = this.entryImages;
            this.logEntryView.TabIndex = 2;
            this.logEntryView.UseCompatibleStateImageBehavior = false;
            this.logEntryView.View = System.Windows.Forms.View.Details;
            this.logEntryView.VirtualMode = true;
            this.logEntryView.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.LogEntryViewColumnWidthChanged);
            this.logEntryView.ItemActivate += new System.EventHandler(this.LogEntryListItemActivate);
            this.logEntryView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.LogEntryViewRetrieveVirtualItem);
            // 
            // timeColumn
            // 
            this.timeColumn.Text = "Time";
            // 
            // logColumn
            // 
            this.logColumn.Text = "Log";
            // 
            // typeColumn
            // 
            this.typeColumn.Text = "Type";
            // 
            // classColumn
            // 
            this.classColumn.Text = "Class";
            this.classColumn.Width = 0;
            // 
            // methodColumn
            // 
            this.methodColumn.Text = "Method";
            // 
            // fileColumn
            // 
            this.fileColumn.Text = "File";
            this.fileColumn.Width = 0;
            // 
            // lineColumn
            // 
            this.lineColumn.Text = "Line";
            this.lineColumn.Width = 0;
            // 
            // messageColumn
            // 
            this.messageColumn.Text = "Message";
            this.messageColumn.Width = 412;
            // 
            // urlColumn
            // 
            this.urlColumn.Text = "URL";
            this.urlColumn.Width = 0;
            // 
            // logEntryMenu
            // 
            this.logEntryMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openInNewWindowToolStripMenuItem,
            this.showValueToolStripMenuItem,
            this.toolStripSeparator2,
            this.choosecolorToolStripMenuItem,
            this.clearColorToolStripMenuItem,
            this.toolStripSeparator3,
            this.setTimeOriginToolStripMenuItem,
            this.clearTimeOriginToolStripMenuItem});
            this.logEntryMenu.Name = "logEntryMenu";
            this.logEntryMenu.Size = new System.Drawing.Size(187, 170);
            // 
            // openInNewWindowToolStripMenuItem
            // 
            this.openInNewWindowToolStripMenuItem.Name = "openInNewWindowToolStripMenuItem";
            this.openInNewWindowToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.openInNewWindowToolStripMenuItem.Text = "&Open in new window";
            this.openInNewWindowToolStripMenuItem.Click += new System.EventHandler(this.OpenInNewWindowToolStripMenuItemClick);
            // 
            // showValueToolStripMenuItem
            // 
            this.showValueToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.showValueToolStripMenuItem.Name = "showValueToolStripMenuItem";
            this.showValueToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.showValueToolStripMenuItem.Text = "Show &value";
            this.showValueToolStripMenuItem.Click += new System.EventHandler(this.ShowValueToolStripMenuItemClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(183, 6);
            // 
            // choosecolorToolStripMenuItem
            // 
            this.choosecolorToolStripMenuItem.Name = "choosecolorToolStripMenuItem";
            this.choosecolorToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.choosecolorToolStripMenuItem.Text = "Choose &color...";
            this.choosecolorToolStripMenuItem.Click += new System.EventHandler(this.ChoosecolorToolStripMenuItemClick);
            // 
            // clearColorToolStripMenuItem
            // 
            this.clearColorToolStripMenuItem.Name = "clearColorToolStripMenuItem";
            this.clearColorToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.clearColorToolStripMenuItem.Text = "Clear color";
            this.clearColorToolStripMenuItem.Click += new System.EventHandler(this.ClearColorToolStripMenuItemClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(183, 6);
            // 
            // setTimeOriginToolStripMenuItem
            // 
            this.setTimeOriginToolStripMenuItem.Name = "setTimeOriginToolStripMenuItem";
            this.setTimeOriginToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.setTimeOriginToolStripMenuItem.Text = "Set &time origin";
            this.setTimeOriginToolStripMenuItem.Click += new System.EventHandler(this.SetTimeOriginToolStripMenuItemClick);
            // 
            // clearTimeOriginToolStripMenuItem
            // 
            this.clearTimeOriginToolStripMenuItem.Name = "clearTimeOriginToolStripMenuItem";
            this.clearTimeOriginToolStripMenuItem.Size = new System.Drawing.Size(186, 22);
            this.clearTimeOriginToolStripMenuItem.Text = "Clear time origin";
            this.clearTimeOriginToolStripMenuItem.Click += new System.EventHandler(this.ClearTimeOriginToolStripMenuItemClick);
            // 
            // entryImages
            // 
            this.entryImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.entryImages.ImageSize = new System.Drawing.Size(16, 16);
            this.entryImages.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // saveEntriesDialog
            // 
            this.saveEntriesDialog.Filter = "Text files|*.txt|XML files|*.xml|CSV files|*.csv";
            this.saveEntriesDialog.ShowHelp = true;
            this.saveEntriesDialog.CreatePrompt = true;
            this.saveEntriesDialog.OverwritePrompt = true;
            // 
            // logTimer
            // 
            this.logTimer.Enabled = true;
            this.logTimer.Interval = 200;
            this.logTimer.Tick += new System.EventHandler(this.LogTimerTick);
            // 
            // LogViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.DoubleBuffered = true;
            this.Name = "LogViewControl";
            this.Size = new System.Drawing.Size(644, 170);
            this.tools.ResumeLayout(false);
            this.tools.PerformLayout();
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.logEntryMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Every row is virtual; its count is VirtualListSize, which is kept equal to
        /// showingEntries.Count.
        /// </summary>
        private Fax.WinForms.ListViewPlus logEntryView;
        private System.Windows.Forms.ColumnHeader timeColumn;
        private System.Windows.Forms.ColumnHeader logColumn;
        private System.Windows.Forms.ColumnHeader typeColumn;
        private System.Windows.Forms.ColumnHeader messageColumn;
        private System.Windows.Forms.ToolStrip tools;
        private System.Windows.Forms.ToolStripButton showInfo;
        private System.Windows.Forms.ToolStripButton showWarnings;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripButton showErrors;
        private System.Windows.Forms.ToolStripDropDownButton showLevels;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel numMessages;
        private System.Windows.Forms.ToolStripStatusLabel numWarnings;
        private System.Windows.Forms.ToolStripStatusLabel numErrors;
        private System.Windows.Forms.ToolStripStatusLabel numEntries;
        private System.Windows.Forms.ToolStripStatusLabel statusSpacer;
        private System.Windows.Forms.ToolStripDropDownButton showCategories;
        private System.Windows.Forms.ToolStripMenuItem uncheckAllCategories;
        private System.Windows.Forms.ToolStripMenuItem checkAllCategories;
        private System.Windows.Forms.ToolStripSeparator categorySeparator;
        private System.Windows.Forms.ToolStripMenuItem uncheckAllLevels;
        private System.Windows.Forms.ToolStripMenuItem checkAllLevels;
        private System.Windows.Forms.ToolStripSeparator levelSeparator;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        /// <summary>
        /// Its filter offers txt, xml and csv; SaveEntries chooses the output format from the
        /// extension of the chosen file name.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveEntriesDialog;
        private System.Windows.Forms.ToolStripDropDownButton saveToolStripButton;
        private System.Windows.Forms.ToolStripMenuItem saveAllEntriesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveShowingEntriesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveSelectedEntriesToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton copyToolStripButton;
        private System.Windows.Forms.ToolStripMenuItem copyAllEntriesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyShowingEntriesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copySelectedEntriesToolStripMenuItem;
        /// <summary>
        /// A Windows Forms timer, so LogTimerTick runs on the UI thread, as AddEntryView requires.
        /// </summary>
        private System.Windows.Forms.Timer logTimer;
        private System.Windows.Forms.ImageList entryImages;
        private System.Windows.Forms.ToolStripButton clearAllTool;
        private System.Windows.Forms.ColumnHeader classColumn;
        private System.Windows.Forms.ColumnHeader methodColumn;
        private System.Windows.Forms.ColumnHeader fileColumn;
        private System.Windows.Forms.ColumnHeader lineColumn;
        private System.Windows.Forms.ToolStripDropDownButton showColumns;
        private System.Windows.Forms.ToolStripMenuItem showStandardColumns;
        private System.Windows.Forms.ToolStripMenuItem showAllColumns;
        private System.Windows.Forms.ToolStripSeparator showColumnsSeparator;
        private System.Windows.Forms.ToolStripButton showObjects;
        private System.Windows.Forms.ToolStripStatusLabel numObjects;
        private System.Windows.Forms.ToolStripTextBox searchText;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ColumnHeader urlColumn;
        private System.Windows.Forms.ToolStripSplitButton findButton;
        private System.Windows.Forms.ToolStripMenuItem findPreviousToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem filterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem findNextToolStripMenuItem;
        /// <summary>
        /// A CheckOnClick item that switches MessageContainsText between regex matching and plain
        /// text search.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem regularExpressionToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip logEntryMenu;
        private System.Windows.Forms.ToolStripMenuItem openInNewWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem choosecolorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearFilterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showValueToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem clearColorToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton timeFormat;
        /// <summary>
        /// Its Checked state means paused; LogTimerTick reads it on every tick.
        /// </summary>
        private System.Windows.Forms.ToolStripButton pauseResumeConsumption;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem setTimeOriginToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearTimeOriginToolStripMenuItem;
    }
}
