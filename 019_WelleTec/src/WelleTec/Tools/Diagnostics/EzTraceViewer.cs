using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using WelleTec.Tools.UI;
using System.Text;
using WelleTec.Tools.Text;

namespace WelleTec.Tools.Diagnostics
{
    ///////////////////////////////////////////////////////////////////

    /// <summary>
    /// Summary description for EzTraceViewer.
    /// </summary>
    public class EzTraceViewer : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.ColumnHeader headerTimestamp;
        private System.Windows.Forms.ColumnHeader headerCategory;
        private System.Windows.Forms.ColumnHeader headerThreadName;
        private System.Windows.Forms.ColumnHeader headerThreadId;
        private System.Windows.Forms.ColumnHeader headerMessage;
        /// <summary>
        /// Guards the buffers and the virtual list size in AddLines, AddLine and the Capacity
        /// setter.
        /// </summary>
        private object myLock = new object();
        private ListViewPlus listView;
        private EzTraceLineBuffer linesFull;
        private EzTraceLineBuffer linesView;
        private int capacity = 5000;
        private bool wantsScrollToEnd;
        private int countErrors;
        private int countWarnings;
        private int countTotalLines;
        private UI.DlgFind dlgFind;

        public EzTraceViewer()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Auto-scroll starts on, so AddLines reads lines and follows the newest one from the
            // start.
            wantsScrollToEnd = true;

            // Both buffers share one capacity. linesView holds the subset of linesFull that passes
            // the Show filters, and list rows index into linesView.
            linesFull = new EzTraceLineBuffer(capacity, true);
            linesView = new EzTraceLineBuffer(capacity, true);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!this.DesignMode)
            {
                listView.VirtualListSize = 0;
                PrepareListView();
            }
        }

        /// <summary>
        /// Sets the size of the virtual list to the number of viewable lines. Make sure this is done
        /// when ever the size of the lines array is changed.
        /// </summary>
        private void PrepareListView()
        {
            listView.SuspendLayout();
            // Call this after any change to the count of linesView made outside AddLines.
            // Otherwise the list view asks for rows that no longer exist or leaves new ones
            // hidden.
            listView.VirtualListSize = GetViewLineCount();
            listView.ResumeLayout(true);
            ResizeMessageColumn();
        }

        /// <summary>
        /// Get the number of data columns in the grid.
        /// </summary>
        /// <returns>The number of columns.</returns>
        private int GetNumColumns()
        {
            return listView.Columns.Count;
        }

        public void AddLines(EzQueueListener listener, TimeSpan maximumTime)
        {
            lock (myLock)
            {
                // While scroll is locked, no lines are read and they stay queued in the listener.
                // This check comes before the null check, so a null listener is not reported while
                // scroll is locked.
                if (!wantsScrollToEnd)
                {
                    return;
                }

                if (listener == null)
                {
                    throw new ArgumentNullException("listener");
                }

                bool refreshExistingGrid = false;

                LoopTimer lt = new LoopTimer();
                // The do-while reads at least one line, even when maximumTime is zero. Reading
                // stops when the listener returns null or when lt.TotalTimeNextIteration reaches
                // maximumTime, which bounds the time one call holds myLock.
                do
                {
                    using (lt.Iteration())
                    {
                        EzTraceLine line = listener.ReadLine();
                        if (line != null)
                        {
                            refreshExistingGrid |= OnAddLine(line);
                        }
                        else
                        {
                            break;
                        }
                    }
                } while (lt.TotalTimeNextIteration < maximumTime);

                if (refreshExistingGrid)
                {
                    // Once the view is full, one line dropped and one line added leave the count
                    // unchanged. With capacity 5000 the count stays at 5000, so setting
                    // VirtualListSize would change nothing and only RedrawItems refreshes the
                    // shifted rows.
                    int currLineCount = GetViewLineCount();
                    if (currLineCount != listView.VirtualListSize)
                    {
                        listView.VirtualListSize = currLineCount;
                    }
                    // force an update
                    else if (listView.VirtualListSize > 0)
                    {
                        listView.RedrawItems(0, listView.VirtualListSize - 1, true);
                    }

                    if (wantsScrollToEnd)
                    {
                        JumpToEnd();
                    }
                    ResizeMessageColumn();
                }
            }

            return;
        }

        /// <summary>
        /// Add a line to the end of the buffer to display.
        /// </summary>
        /// <param name="line">The line to add.</param>
        public void AddLine(EzTraceLine line)
        {
            lock (myLock)
            {
                // Unlike AddLines, this adds a line even while scroll is locked and never scrolls.
                // A null line throws when OnAddLine calls Prepare.
                if (OnAddLine(line))
                {
                    listView.VirtualListSize = GetViewLineCount();
                }
            }
        }

        /// <summary>
        /// Clear all lines from the buffer.
        /// </summary>
        public void ClearLines()
        {
            // CountErrors, CountWarnings and CountTotalLines are not reset here, so they stay
            // cumulative across clears.
            linesFull.Clear();
            linesView.Clear();
            PrepareListView();
        }

        /// <summary>
        /// Function that gets called for each line read from the queue.
        /// </summary>
        /// <param name="line">The line that was read.</param>
        /// <returns>True if the existing grid is changed (such as the removal of an old line). False otherwise.</returns>
        private bool OnAddLine(EzTraceLine line)
        {
            bool refreshExistingGrid = false;

            // add a ListViewItem to this line
            line.Prepare();

            // The returned item is not used here. CreateItem stores it in line.Tag, where
            // listView_RetrieveVirtualItem picks it up, so each item is built once per line and
            // not on every redraw.
            CreateItem(line);

            // When the full buffer is already at capacity, adding a line pushes out its line at
            // index 0. If the view's line at index 0 is that same line, the view drops it too, so
            // the view never shows a line the full buffer no longer holds. This test must run
            // before AddHead, while index 0 still holds the line about to go.
            if (linesFull.Count == linesFull.Capacity && linesView.Count > 0 && linesFull[0] == linesView[0])
            {
                linesView.RemoveTail();
                // Removing the view's first row shifts every later row index down by one. Rows
                // already drawn are then stale, even if the row count ends up unchanged.
                refreshExistingGrid = true;
            }

            linesFull.AddHead(line);

            refreshExistingGrid |= AddLineToView(line);

            // The counts use IsError and IsWarning rather than the category string. They count
            // every line added, including lines hidden by filters or later dropped from the
            // buffers.
            if (line.IsError)
            {
                countErrors++;
            }
            else if (line.IsWarning)
            {
                countWarnings++;
            }
            countTotalLines++;
            return refreshExistingGrid;
        }

        /// <summary>
        /// Get the number of lines currently visible in the grid.
        /// </summary>
        private int GetViewLineCount()
        {
            return linesView.Count;
        }

        /// <summary>
        /// Get the number of lines currently in the full data buffer.
        /// </summary>
        private int GetFullLineCount()
        {
            return linesFull.Count;
        }

        /// <summary>
        /// Get the EzTraceLine at a given index of the list view.
        /// </summary>
        /// <param name="index">The index (0-based) of the line to retrieve.</param>
        /// <returns>The requested line (or null if there was a problem).</returns>
        private EzTraceLine GetLine(int index)
        {
            // An index at or past Count returns null, so callers check for null.
            if (index >= linesView.Count)
            {
                return null;
            }
            return linesView[index];
        }

        public EzTraceLineBuffer LinesFull
        {
            get { return linesFull; }
        }

        public EzTraceLineBuffer LinesView
        {
            get { return linesView; }
        }

        /// <summary>
        /// Property to get/set the Show timestamps flag.
        /// </summary>
        /// <returns>True if the flag is set and will show a timestamp column.</returns>
        public bool ShowTimestamps
        {
            get
            {
                return listView.IsHeaderVisible(headerTimestamp.Index);
            }
            set
            {
                listView.ShowHeader(headerTimestamp.Index, value);
            }
        }

        /// <summary>
        /// Property to get/set the Show categories flag.
        /// </summary>
        /// <returns>True if the flag is set and will show a categories column.</returns>
        public bool ShowCategories
        {
            get
            {
                return listView.IsHeaderVisible(headerCategory.Index);
            }
            set
            {
                listView.ShowHeader(headerCategory.Index, value);
            }
        }

        /// <summary>
        /// Property to get/set the Show thread names flag.
        /// </summary>
        /// <returns>True if the flag is set and will show a thread names column.</returns>
        public bool ShowThreadNames
        {
            get
            {
                return listView.IsHeaderVisible(headerThreadName.Index);
            }
            set
            {
                listView.ShowHeader(headerThreadName.Index, value);
            }
        }

        /// <summary>
        /// Property to get/set the Show thread IDs flag.
        /// </summary>
        /// <returns>True if the flag is set and will show a thread IDs column.</returns>
        public bool ShowThreadIds
        {
            get
            {
                return listView.IsHeaderVisible(headerThreadId.Index);
            }
            set
            {
                listView.ShowHeader(headerThreadId.Index, value);
            }
        }

        /// <summary>
        /// Property to get/set the column width of the timestamp column.
        /// </summary>
        /// <returns>The width of the timestamp column.</returns>
        public int WidthTimestamps
        {
            get
            {
                return headerTimestamp.Width;
            }
            set
            {
                headerTimestamp.Width = value;
            }
        }

        /// <summary>
        /// Property to get/set the column width of the categories column.
        /// </summary>
        /// <returns>The width of the categories column.</returns>
        public int WidthCategories
        {
            get
            {
                return headerCategory.Width;
            }
            set
            {
                headerCategory.Width = value;
            }
        }

        /// <summary>
        /// Property to get/set the column width of the thread names column.
        /// </summary>
        /// <returns>The width of the thread names column.</returns>
        public int WidthThreadNames
        {
            get
            {
                return headerThreadName.Width;
            }
            set
            {
                headerThreadName.Width = value;
            }
        }

        /// <summary>
        /// Property to get/set the column width of the thread IDs column.
        /// </summary>
        /// <returns>The width of the thread IDs column.</returns>
        public int WidthThreadIds
        {
            get
            {
                return headerThreadId.Width;
            }
            set
            {
                headerThreadId.Width = value;
            }
        }

        /// <summary>
        /// Property to get/set the number of lines in the buffer.
        /// </summary>
        /// <returns>The number of lines this control will hold.</returns>
        public int Capacity
        {
            get
            {
                return capacity;
            }
            set
            {
                // The new capacity applies to both buffers together, so the view is never bounded
                // differently from the full buffer. linesFull is null only before the constructor
                // has created the buffers.
                capacity = value;
                if (linesFull != null)
                {
                    lock (myLock)
                    {
                        linesFull.Capacity = capacity;
                        linesView.Capacity = capacity;
                        PrepareListView();
                    }
                }
            }
        }

        public bool IsScrollLocked
        {
            get
            {
                return !wantsScrollToEnd;
            }
            set
            {
                wantsScrollToEnd = !value;
            }
        }

        public int CountCurrentLinesFull
        {
            get
            {
                if (linesFull == null)
                {
                    return 0;
                }
                return GetFullLineCount();
            }
        }

        public int CountCurrentLinesView
        {
            get
            {
                if (linesView == null)
                {
                    return 0;
                }
                return GetViewLineCount();
            }
        }

        public int CountTotalLines
        { 
            get
            {
                return countTotalLines;
            }
        }

        public int CountWarnings
        {
            get
            {
                return countWarnings;
            }
        }

        public int CountErrors
        {
            get
            {
                return countErrors;
            }
        }

        public ListView List
        {
            get
            {
                return listView;
            }
        }


        /// <summary>
        /// Get notified when the list view is resized.
        /// </summary>
        private void listView_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Get notified when a new range of virtual ListViewItems are created.
        /// </summary>
        private void listView_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
        {
        }

        /// <summary>
        /// Get notified when a ListViewItem is needed to be displayed/processed.
        /// </summary>
        private void listView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            EzTraceLine line = GetLine(e.ItemIndex);
            if (line != null)
            {
                // In virtual mode the list view needs an item for every index it asks for. An
                // index past the view buffer gets an empty item instead of null.
                e.Item = line.Tag as ListViewItem;
            }
            else
            {
                e.Item = new ListViewItem();
            }
        }

        /// <summary>
        /// Called when the selection changes in the list view.
        /// </summary>
        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListView.SelectedIndexCollection selectedItems = listView.SelectedIndices;

            if (selectedItems.Count > 0)
            {
                // Selecting the last row turns auto-scroll back on. Selecting any other row turns
                // it off, which also makes AddLines stop reading. An empty selection leaves the
                // flag as it is.
                if (selectedItems[0] == listView.Items.Count - 1)
                {
                    wantsScrollToEnd = true;
                }
                else
                {
                    wantsScrollToEnd = false;
                }
            }
        }

        /// <summary>
        /// This expands the message column (last one) so a full line can be displayed wihtout a horizontal scollbar. Since the
        /// number of lines being viewed can be large (over 10,000 lines) this can take a while. We'll just stretch it to be very
        /// wide and then we won't have to do much.
        /// </summary>
        private void ResizeMessageColumn()
        {
            // A fixed width of 3000 pixels avoids measuring every message, which would be slow
            // with many thousands of lines. It assumes the message column is the last one.
            listView.Columns[listView.Columns.Count - 1].Width = 3000;
        }

        /// <summary>
        /// Used to convert an EzTraceLine to a system ListViewItem.
        /// </summary>
        /// <param name="line">The line to convert</param>
        /// <returns>The corresponding ListViewItem.</returns>
        private ListViewItem CreateItem(EzTraceLine line)
        {
            ListViewItem item = null;
            // There is one slot per column. The fill order below must match the column order set
            // in InitializeComponent: time, category, thread name, thread id, message. With fewer
            // than five columns this throws IndexOutOfRangeException.
            string[] values = new string[GetNumColumns()];
            if (line != null)
            {
                int index = 0;
                values[index++] = line.TimeAsString;
                values[index++] = line.Category;
                values[index++] = line.ThreadName;
                values[index++] = line.ThreadIdAsString;
                values[index] = line.Message;
                item = new ListViewItem(values);
                // Without this, the per-cell colours and the message font set below are ignored
                // and every cell takes the item's style.
                item.UseItemStyleForSubItems = false;

                item.ForeColor = line.EzCategory.Color;
                for (int i = 0; i < item.SubItems.Count; i++)
                {
                    item.SubItems[i].ForeColor = line.EzCategory.Color;
                }

                // index is 4 here, so only the message column gets the monospaced font.
                item.SubItems[index].Font = new Font(FontFamily.GenericMonospace, 8, FontStyle.Regular);

                // Attach the listview to the line being added to the list
                line.Tag = item;

                // Associated the line to the listview this way we can report data accurately in the list box if there's a filter
                //  applied
                item.Tag = line;
            }
            else
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = "";
                }

                item = new ListViewItem(values);
            }

            return item;
        }


        /// <summary>
        /// Copy the selected items to the clipboard. They are formatted as a series of lines (one per selected item) with each
        /// value within the line separated by a tab.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyItemsToClipboard(true); // copy selected lines to the clipboard
        }

        /// <summary>
        /// Get the formatted string containing the selected items to copy to the clipboard.
        /// </summary>
        /// <param name="str">The StringBuilder that contains the items to copy on return.</param>
        /// <param name="iItemIndex">The index of the item to add.</param>
        /// <param name="items">Specifies the items to add to the string.</param>
        /// <param name="fieldDelimiter">String placed at the end of a field.</param>
        private void GetItemString(ref StringBuilder str, int iItemIndex, LogItems items, string fieldDelimiter)
        {
            EzTraceLine line = GetLine(iItemIndex);
            if (line != null)
            {
                // A line break goes before every line except the first, so the text has no
                // trailing newline.
                if (str.Length > 0)
                {
                    str.AppendLine();
                }
                if ((items & LogItems.LineNumber) != 0)
                {
                    str.AppendFormat("Line {0:D5}{1}", iItemIndex + 1, fieldDelimiter);
                }
                if ((items & LogItems.Time) != 0)
                {
                    str.Append(line.TimeAsString + fieldDelimiter);
                }
                if ((items & LogItems.Category) != 0)
                {
                    str.Append(line.Category + fieldDelimiter);
                }
                if ((items & LogItems.ThreadName) != 0)
                {
                    str.Append(line.ThreadName + fieldDelimiter);
                }
                if ((items & LogItems.ThreadId) != 0)
                {
                    str.Append(line.ThreadIdAsString + fieldDelimiter);
                }
                // The message is always the last field, so no delimiter follows it.
                if ((items & LogItems.Message) != 0)
                {
                    str.Append(line.Message);
                }
            }
        }

        /// <summary>
        /// Get a formatted string containing the selected items to copy to the clipboard.
        /// </summary>
        /// <param name="items">Specifies the items to add to the string.</param>
        /// <param name="selectedItems">Only gets the selected items if true; all items otherwise.</param>
        public string GetItemsString(LogItems items, bool selectedItems)
        {
            return GetItemsString(items, selectedItems, "\t");
        }

        /// <summary>
        /// Get a formatted string containing the selected items to copy to the clipboard.
        /// </summary>
        /// <param name="items">Specifies the items to add to the string.</param>
        /// <param name="selectedItems">Only gets the selected items if true; all items otherwise.</param>
        /// <param name="fieldDelimiter">The string delimiter between "fields."</param>
        public string GetItemsString(LogItems items, bool selectedItems, string fieldDelimiter)
        {
            StringBuilder formattedText = new StringBuilder();

            // With no LogItems flags set, the result is an empty string.
            if (items != 0)
            {
                if (selectedItems)
                {
                    foreach(int idx in listView.SelectedIndices)
                    {
                        GetItemString(ref formattedText, idx, items, fieldDelimiter);
                    }
                }
                else
                {
                    int numItems = listView.Items.Count;
                    for (int i = 0; i < numItems; i++)
                    {
                        GetItemString(ref formattedText, i, items, fieldDelimiter);
                    }
                }
            }

            return formattedText.ToString();
        }
        
        /// <summary>
        /// Copy the selected lines to the clipboard.
        /// </summary>
        public void CopyItemsToClipboard(LogItems items, bool selectedItems)
        {
            using (new TempCursor())
            {
                string formattedText = GetItemsString(items, selectedItems);
                if (formattedText.Length > 0)
                {
                    // Clipboard.SetText throws on an empty string, so empty output clears the
                    // clipboard instead.
                    Clipboard.SetText(formattedText);
                }
                else
                {
                    Clipboard.Clear();
                }
            }
        }

        public void CopyItemsToClipboard(bool selectedItems)
        {
            // Fields always come out in the fixed order used by GetItemString, whatever the flag
            // order here. This gives "Line nnnnn", then the time, then the message, each followed
            // by a tab except the message.
            CopyItemsToClipboard(LogItems.Time | LogItems.Message | LogItems.LineNumber, selectedItems);
        }

        /// <summary>
        /// Show the next error in the list view.
        /// </summary>
        private void nextErrorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowNextItem("Error");
        }

        /// <summary>
        /// Show the next error or warning in the list view.
        /// </summary>
        private void nextWarningOrErrorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowNextItem("Error", "Warning");
        }

        /// <summary>
        /// Searches for the next item matching one of a given category. The selected item will be the first item following that
        /// ID, or the jump to the end of the list if no item is found.
        /// </summary>
        /// <param name="categories">A collection of categories to match against.</param>
        public void ShowNextItem(params string[] categories)
        {
            // Null or empty categories return at once, without changing the cursor or the
            // selection.
            if (categories == null || categories.Length == 0)
            {
                return;
            }

            using (new TempCursor())
            {
                // already sorted, so just need the last index
                int maxSelectedIndex = -1;
                foreach (int selectedIndex in listView.SelectedIndices)
                {
                    if (selectedIndex > maxSelectedIndex)
                    {
                        maxSelectedIndex = selectedIndex;
                    }
                }

                // increment index we're starting from to skip the line that is appearing as selected
                ++maxSelectedIndex;
                bool hasMatch = false;
                // The search begins one row after the highest selected row, so repeated calls step
                // through the matches. With nothing selected it starts at row 0.
                for (int i = listView.Items.Count, j = maxSelectedIndex; j < i; j++)
                {
                    EzTraceLine line = GetLine(j);
                    if (line != null && Strings.Contains(categories, line.Category, true))
                    {
                        listView.SelectedIndices.Add(j);
                        listView.EnsureVisible(j);

                        hasMatch = true;
                        break;
                    }
                }

                // If no match is found go to the end
                if (!hasMatch)
                {
                    // JumpToEnd also clears the selection, so the next search starts again from
                    // row 0.
                    if (listView.Items.Count > 0)
                    {
                        JumpToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Jump to the end of the list of items.
        /// </summary>
        private void jumpToEndToolStripMenuItem_Click(object sender, EventArgs e)
        {
            JumpToEnd();
        }

        public void JumpToEnd()
        {
            // With no rows there is nothing to scroll to, so only the selection and flag change.
            if (listView.Items.Count > 0)
            {
                listView.EnsureVisible(listView.Items.Count - 1);
            }
            listView.SelectedIndices.Clear();
            // This is set last, after the selection is cleared, so auto-scroll is left on.
            wantsScrollToEnd = true;
        }

        /// <summary>
        /// Called when something in the grid is double-clicked on.
        /// </summary>
        private void listView_ItemActivate(object sender, EventArgs e)
        {
            string text = string.Empty;

            foreach (int idx in listView.SelectedIndices)
            {
                ListViewItem item = listView.Items[idx];
                for (int i = 0; i < item.SubItems.Count; i++)
                {
                    // Sub-item i is labelled with the header of column i, giving lines like
                    // "Message:\tvalue". In virtual mode, Items[idx] is filled through
                    // RetrieveVirtualItem.
                    text += listView.Columns[i].Text + ":" + "\t" + item.SubItems[i].Text + "\n";
                }
            }

            if (text != null && text.Length > 0)
            {
                MessageBoxPlus.Show(this, text, "Entry Info", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Called when one of the Show... menu items is changed.
        /// </summary>
        private void showToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFilteredLines();
        }

        /// <summary>
        /// Add a line to the viewable buffer if it passes all the filters.
        /// </summary>
        /// <param name="line">The line to add.</param>
        /// <returns>True if the line was added; false otherwise.</returns>
        private bool AddLineToView(EzTraceLine line)
        {
            // Categories are matched by exact, case-sensitive string comparison. A line whose
            // category is none of these four never reaches the view, though it stays in linesFull.
            bool added = ((showErrorsToolStripMenuItem.Checked && (line.Category == "Error")) ||
                            (showWarningsToolStripMenuItem.Checked && (line.Category == "Warning")) ||
                            (showInformationToolStripMenuItem.Checked && (line.Category == "Info")) ||
                            (showVerboseToolStripMenuItem.Checked && (line.Category == "Verbose")));

            if (added)
            {
                linesView.AddHead(line);
            }

            return added;
        }

        /// <summary>
        /// Reset the list of displayed lines (after a filter change).
        /// </summary>
        private void UpdateFilteredLines()
        {
            // Rebuilding from linesFull lets lines hidden by an earlier filter reappear. The view
            // then holds only lines that linesFull still holds.
            linesView.Clear();
            foreach (EzTraceLine line in linesFull)
            {
                AddLineToView(line);
            }
            PrepareListView();
        }

        public void ShowFindDialog()
        {
            CreateFindDialog();
            dlgFind.Show();
        }

        /// <summary>
        /// Create the find dialog if it does not exist yet.
        /// </summary>
        private void CreateFindDialog()
        {
            if (dlgFind == null)
            {
                // TopLevelControl as Form is null when the control is not hosted in a Form. The
                // dialog is created once and reused after that.
                dlgFind = new DlgFind(TopLevelControl as Form);
                dlgFind.TargetListView = List;
            }
        }

        /// <summary>
        /// Show the find dialog.
        /// </summary>
        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowFindDialog();
        }

        /// <summary>
        /// Find next instance of something (pops the dialog if necessary).
        /// </summary>
        private void findNextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateFindDialog();

            // With no search text the dialog is shown first, but FindNext still runs straight
            // after.
            if (dlgFind.FindText.Length == 0)
            {
                ShowFindDialog();
            }
            dlgFind.FindNext();
        }

        /// <summary>
        /// Find previous instance of something (pops the dialog if necessary).
        /// </summary>
        private void findPreviousToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateFindDialog();

            if (dlgFind.FindText.Length == 0)
            {
                ShowFindDialog();
            }
            dlgFind.FindPrevious();
        }

        /// <summary>
        /// Find the next instance of the focused item. No dialog is every popped, you always "find" the same thing.
        /// </summary>
        private void findNextLikeThisOneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listView.FocusedItem != null)
            {
                EzTraceLine line = listView.FocusedItem.Tag as EzTraceLine;
                if (line != null)
                {
                    CreateFindDialog();

                    // Searches for the whole message text of the focused line.
                    dlgFind.FindText = line.Message;
                    dlgFind.FindNext();
                }
            }
        }

        /// <summary>
        /// Find the previous instance of the focused item. No dialog is every popped, you always "find" the same thing.
        /// </summary>
        private void findPreviousLikeThisOneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listView.FocusedItem != null)
            {
                EzTraceLine line = listView.FocusedItem.Tag as EzTraceLine;
                if (line != null)
                {
                    CreateFindDialog();

                    dlgFind.FindText = line.Message;
                    dlgFind.FindPrevious();
                }
            }
        }

        /// <summary>
        /// Show the settings dialog.
        /// </summary>
        private void settingsMenuItem_Click(object sender, EventArgs e)
        {
            new EzTraceForm().ShowDialog(this);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem nextErrorToolStripMenuItem;
        private ToolStripMenuItem nextWarningOrErrorToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem jumpToEndToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem showErrorsToolStripMenuItem;
        private ToolStripMenuItem showWarningsToolStripMenuItem;
        private ToolStripMenuItem showVerboseToolStripMenuItem;
        private ToolStripMenuItem showInformationToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem findToolStripMenuItem;
        private ToolStripMenuItem findNextToolStripMenuItem;
        private ToolStripMenuItem findPreviousToolStripMenuItem;
        private ToolStripMenuItem findNextLikeThisOneToolStripMenuItem;
        private ToolStripMenuItem findPreviousLikeThisOneToolStripMenuItem;
        private ToolStripMenuItem showSubMenu;
        private ToolStripMenuItem findSubMenu;
        private ToolStripMenuItem settingsMenuItem;
        private ToolStripSeparator toolStripSeparator4;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.nextErrorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nextWarningOrErrorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.jumpToEndToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.showSubMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.showErrorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showWarningsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showVerboseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.findSubMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findNextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findPreviousToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findNextLikeThisOneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findPreviousLikeThisOneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.settingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listView = new WelleTec.Tools.UI.ListViewPlus();
            this.headerTimestamp = new System.Windows.Forms.ColumnHeader();
            this.headerCategory = new System.Windows.Forms.ColumnHeader();
            this.headerThreadName = new System.Windows.Forms.ColumnHeader();
            this.headerThreadId = new System.Windows.Forms.ColumnHeader();
            this.headerMessage = new System.Windows.Forms.ColumnHeader();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.toolStripSeparator1,
            this.nextErrorToolStripMenuItem,
            this.nextWarningOrErrorToolStripMenuItem,
            this.jumpToEndToolStripMenuItem,
            this.toolStripSeparator2,
            this.showSubMenu,
            this.toolStripSeparator3,
            this.findSubMenu,
            this.toolStripSeparator4,
            this.settingsMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(235, 204);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.copyToolStripMenuItem.Text = "&Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(231, 6);
            // 
            // nextErrorToolStripMenuItem
            // 
            this.nextErrorToolStripMenuItem.Name = "nextErrorToolStripMenuItem";
            this.nextErrorToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F4;
            this.nextErrorToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.nextErrorToolStripMenuItem.Text = "Next &Error";
            this.nextErrorToolStripMenuItem.Click += new System.EventHandler(this.nextErrorToolStripMenuItem_Click);
            // 
            // nextWarningOrErrorToolStripMenuItem
            // 
            this.nextWarningOrErrorToolStripMenuItem.Name = "nextWarningOrErrorToolStripMenuItem";
            this.nextWarningOrErrorToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Control)));
            this.nextWarningOrErrorToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.nextWarningOrErrorToolStripMenuItem.Text = "Next &Warning or Error";
            this.nextWarningOrErrorToolStripMenuItem.Click += new System.EventHandler(this.nextWarningOrErrorToolStripMenuItem_Click);
            // 
            // jumpToEndToolStripMenuItem
            // 
            this.jumpToEndToolStripMenuItem.Name = "jumpToEndToolStripMenuItem";
            this.jumpToEndToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((((System.Windows.Forms.Keys.LButton | System.Windows.Forms.Keys.RButton) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Control)));
            this.jumpToEndToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.jumpToEndToolStripMenuItem.Text = "&Jump to End";
            this.jumpToEndToolStripMenuItem.Click += new System.EventHandler(this.jumpToEndToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(231, 6);
            // 
            // showSubMenu
            // 
            this.showSubMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showErrorsToolStripMenuItem,
            this.showWarningsToolStripMenuItem,
            this.showVerboseToolStripMenuItem,
            this.showInformationToolStripMenuItem});
            this.showSubMenu.Name = "showSubMenu";
            this.showSubMenu.Size = new System.Drawing.Size(234, 22);
            this.showSubMenu.Text = "&Show";
            // 
            // showErrorsToolStripMenuItem
            // 
            this.showErrorsToolStripMenuItem.Checked = true;
            this.showErrorsToolStripMenuItem.CheckOnClick = true;
            this.showErrorsToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showErrorsToolStripMenuItem.Name = "showErrorsToolStripMenuItem";
            this.showErrorsToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.showErrorsToolStripMenuItem.Text = "&Show Errors";
            this.showErrorsToolStripMenuItem.CheckedChanged += new System.EventHandler(this.showToolStripMenuItem_CheckedChanged);
            // 
            // showWarningsToolStripMenuItem
            // 
            this.showWarningsToolStripMenuItem.Checked = true;
            this.showWarningsToolStripMenuItem.CheckOnClick = true;
            this.showWarningsToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showWarningsToolStripMenuItem.Name = "showWarningsToolStripMenuItem";
            this.showWarningsToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.showWarningsToolStripMenuItem.Text = "Show &Warnings";
            this.showWarningsToolStripMenuItem.CheckedChanged += new System.EventHandler(this.showToolStripMenuItem_CheckedChanged);
            // 
            // showVerboseToolStripMenuItem
            // 
            this.showVerboseToolStripMenuItem.Checked = true;
            this.showVerboseToolStripMenuItem.CheckOnClick = true;
            this.showVerboseToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showVerboseToolStripMenuItem.Name = "showVerboseToolStripMenuItem";
            this.showVerboseToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.showVerboseToolStripMenuItem.Text = "Show &Verbose";
            this.showVerboseToolStripMenuItem.CheckedChanged += new System.EventHandler(this.showToolStripMenuItem_CheckedChanged);
            // 
            // showInformationToolStripMenuItem
            // 
            this.showInformationToolStripMenuItem.Checked = true;
            this.showInformationToolStripMenuItem.CheckOnClick = true;
            this.showInformationToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showInformationToolStripMenuItem.Name = "showInformationToolStripMenuItem";
            this.showInformationToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            this.showInformationToolStripMenuItem.Text = "Show &Information";
            this.showInformationToolStripMenuItem.CheckedChanged += new System.EventHandler(this.showToolStripMenuItem_CheckedChanged);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(231, 6);
            // 
            // findSubMenu
            // 
            this.findSubMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findToolStripMenuItem,
            this.findNextToolStripMenuItem,
            this.findPreviousToolStripMenuItem,
            this.findNextLikeThisOneToolStripMenuItem,
            this.findPreviousLikeThisOneToolStripMenuItem});
            this.findSubMenu.Name = "findSubMenu";
            this.findSubMenu.Size = new System.Drawing.Size(234, 22);
            this.findSubMenu.Text = "&Find";
            // 
            // findToolStripMenuItem
            // 
            this.findToolStripMenuItem.Name = "findToolStripMenuItem";
            this.findToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
            this.findToolStripMenuItem.Size = new System.Drawing.Size(291, 22);
            this.findToolStripMenuItem.Text = "&Find...";
            this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
            // 
            // findNextToolStripMenuItem
            // 
            this.findNextToolStripMenuItem.Name = "findNextToolStripMenuItem";
            this.findNextToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.findNextToolStripMenuItem.Size = new System.Drawing.Size(291, 22);
            this.findNextToolStripMenuItem.Text = "Find &Next";
            this.findNextToolStripMenuItem.Click += new System.EventHandler(this.findNextToolStripMenuItem_Click);
            // 
            // findPreviousToolStripMenuItem
            // 
            this.findPreviousToolStripMenuItem.Name = "findPreviousToolStripMenuItem";
            this.findPreviousToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F3 | System.Windows.Forms.Keys.Shift)));
            this.findPreviousToolStripMenuItem.Size = new System.Drawing.Size(291, 22);
            this.findPreviousToolStripMenuItem.Text = "Find &Previous";
            this.findPreviousToolStripMenuItem.Click += new System.EventHandler(this.findPreviousToolStripMenuItem_Click);
            // 
            // findNextLikeThisOneToolStripMenuItem
            // 
            this.findNextLikeThisOneToolStripMenuItem.Name = "findNextLikeThisOneToolStripMenuItem";
            this.findNextLikeThisOneToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F3 | System.Windows.Forms.Keys.Control)));
            this.findNextLikeThisOneToolStripMenuItem.Size = new System.Drawing.Size(291, 22);
            this.findNextLikeThisOneToolStripMenuItem.Text = "Find Next like this One";
            this.findNextLikeThisOneToolStripMenuItem.Click += new System.EventHandler(this.findNextLikeThisOneToolStripMenuItem_Click);
            // 
            // findPreviousLikeThisOneToolStripMenuItem
            // 
            this.findPreviousLikeThisOneToolStripMenuItem.Name = "findPreviousLikeThisOneToolStripMenuItem";
            this.findPreviousLikeThisOneToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.F3 | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Control)));
            this.findPreviousLikeThisOneToolStripMenuItem.Size = new System.Drawing.Size(291, 22);
            this.findPreviousLikeThisOneToolStripMenuItem.Text = "Find Previous like this One";
            this.findPreviousLikeThisOneToolStripMenuItem.Click += new System.EventHandler(this.findPreviousLikeThisOneToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(231, 6);
            this.toolStripSeparator4.Visible = false;
            // 
            // settingsMenuItem
            // 
            this.settingsMenuItem.Name = "settingsMenuItem";
            this.settingsMenuItem.Size = new System.Drawing.Size(234, 22);
            this.settingsMenuItem.Text = "Settings...";
            this.settingsMenuItem.Visible = false;
            this.settingsMenuItem.Click += new System.EventHandler(this.settingsMenuItem_Click);
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.headerTimestamp,
            this.headerCategory,
            this.headerThreadName,
            this.headerThreadId,
            this.headerMessage});
            this.listView.ContextMenuStrip = this.contextMenu;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(590, 150);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.VirtualMode = true;
            this.listView.ItemActivate += new System.EventHandler(this.listView_ItemActivate);
            this.listView.Resize += new System.EventHandler(this.listView_Resize);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            this.listView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listView_RetrieveVirtualItem);
            this.listView.CacheVirtualItems += new System.Windows.Forms.CacheVirtualItemsEventHandler(this.listView_CacheVirtualItems);
            // 
            // headerTimestamp
            // 
            this.headerTimestamp.Text = "Time";
            this.headerTimestamp.Width = 139;
            // 
            // headerCategory
            // 
            this.headerCategory.Text = "Category";
            this.headerCategory.Width = 62;
            // 
            // headerThreadName
            // 
            this.headerThreadName.Text = "Thread";
            this.headerThreadName.Width = 62;
            // 
            // headerThreadId
            // 
            this.headerThreadId.Text = "Thread Id";
            this.headerThreadId.Width = 62;
            // 
            // headerMessage
            // 
            this.headerMessage.Text = "Message";
            this.headerMessage.Width = 250;
            // 
            // EzTraceViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listView);
            this.Name = "EzTraceViewer";
            this.Size = new System.Drawing.Size(590, 150);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated code


        /// <summary>
        /// Bit flags that choose fields for GetItemsString. Combine them with |; 0 selects nothing.
        /// </summary>
        [Flags]
        public enum LogItems
        {
            Time = 0x01,
            Category = 0x02,
            ThreadName = 0x04,
            ThreadId = 0x08,
            Message = 0x10,
            LineNumber = 0x20
        }
    }
}
