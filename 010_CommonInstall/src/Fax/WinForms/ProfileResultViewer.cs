/*
 * Shows profiling results from a ProfilerProvider as a tree of module, namespace, type and method
 * groups, with a detail pane on the right. FillProfiles builds the tree from
 * Provider.Results.CreateSnapshot() and keeps that collection in ResultsSnapshot. Selecting a node
 * calls UpdateReport: a leaf result goes to the property grid, while a group node or no selection
 * fills the list with every result beneath it. The list is sorted, bolded and colored by the cost
 * column in colorBy. The grouping flags and colorBy are the shared state that the drop-down menus
 * change before rebuilding the tree or the list. Clearing tree nodes also removes results from the
 * provider, but hiding list items only removes list rows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Fax.Applications;
using Fax.Localization;
using Fax.Metrics.Performance;
using Fax.Reflection;
using Fax.Text;

namespace Fax.WinForms
{
    /// <summary>
    /// Shows the result of profiling.
    /// </summary>
    public partial class ProfileResultViewer : UserControl
    {
        #region Lifecycle

        /// <summary>
        /// Creates a new instance of the <see cref="ProfileResultViewer"/> class.
        /// </summary>
        public ProfileResultViewer()
        {
            InitializeComponent();
        }

        #endregion
        #region Properties

        /// <summary>
        /// The <see cref="ProfilerProvider"/> to be inspected.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProfilerProvider Provider { get; set; }

        /// <summary>
        /// Gets the snapshot of current results.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProfileResultCollection ResultsSnapshot { get; private set; }

        #endregion
        #region Methods

        #region Event Handlers

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Sorted is turned on before the first fill, so nodes are placed in alphabetical order
            // as they are added.
            resultsView.Sorted = true;
            // The first fill also looks up the Provider from ApplicationServices when none was
            // assigned.
            FillProfiles();
        }

        /// <summary>
        /// Fills the grouping choices when the drop-down opens.
        /// </summary>
        /// <param name="sender">The control sender.</param>
        /// <param name="e">Event arguments.</param>
        private void GroupByDropDownOpening(object sender, EventArgs e)
        {
            // The items are rebuilt each time the menu opens, so their check marks always match
            // the current grouping flags.
            groupBy.DropDownItems.Clear();
            foreach (Grouping grouping in Enum.GetValues(typeof(Grouping)))
            {
                ToolStripMenuItem item = new ToolStripMenuItem(new LocalizedEnumValue(grouping), null, GroupByItemClicked);
                item.Tag = grouping;
                // An item is checked when its flag is set; with the default Namespace | Type (2 |
                // 4 = 6), Namespace and Type are checked and Module and Method are not.
                item.Checked = (this.grouping & grouping) != 0;
                groupBy.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// The values are distinct bits so any mix can be on at once. The tree always nests them in
        /// the fixed order Module, Namespace, Type, Method, whatever order they were switched on
        /// in.
        /// </summary>
        [Flags]
        private enum Grouping
        {
            Module = 1,
            Namespace = 2,
            Type = 4,
            Method = 8,
        }

        private void GroupByItemClicked(object sender, EventArgs e)
        {
            // XOR toggles only the clicked flag: 6 ^ 1 = 7 adds Module, and a second click gives 7
            // ^ 1 = 6 again. The whole tree is then rebuilt with the new nesting.
            grouping ^= (Grouping)((ToolStripItem) sender).Tag;
            FillProfiles();
        }

        private Grouping grouping =  Grouping.Namespace | Grouping.Type;

        private void ResultsViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateReport(e.Node);
        }

        private void UpdateReport()
        {
            UpdateReport(resultsView.SelectedNode);
        }

        /// <summary>
        /// Leaf nodes carry a ProfileResult in Tag and go to the property grid. Group nodes carry a
        /// NodeType, and a null node stands for the whole snapshot; both show a list instead.
        /// </summary>
        private void UpdateReport(TreeNode node)
        {
            if (node != null && node.Tag is ProfileResult)
            {
                propertiesPanel.Visible = true;
                listPanel.Visible = false;
                properties.SelectedObject = node.Tag;
                return;
            }
            propertiesPanel.Visible = false;
            listPanel.Visible = true;
            properties.SelectedObject = null;

            // For a group node, GetResults collects the results of all leaves in its subtree, at
            // any depth.
            ProfileResultCollection results = (node == null)
                                                  ? ResultsSnapshot
                                                  : GetResults(node.Nodes);
            // Column 0 of the table becomes the item text and the later columns become subitems.
            // The list headers are created only once, from the first table, so later tables are
            // read with that same column layout.
            DataTable table = results.ToDataTable();
            
            resultsList.Items.Clear();
            // The sorter is set before items are added so rows land in cost order. When colorBy is
            // None the sorter is null and the list's Ascending sorting orders rows by item text.
            resultsList.ListViewItemSorter = GetItemSorter();
            if (resultsList.Columns.Count == 0)
            {
                foreach (DataColumn column in table.Columns)
                {
                    // The header shows a spaced-out form of the column name. Tag keeps the raw
                    // name so GetHotColumnIndex can match it exactly.
                    resultsList.Columns.Add(column.ColumnName.FormatSpacelessText()).Tag = column.ColumnName;
                }
            }
            // When colorBy is None this resolves the Name column. It throws if the column name
            // isn't among the headers.
            int hotColumnIndex = GetHotColumnIndex();
            foreach (DataRow row in table.Rows)
            {
                ListViewItem item = new ListViewItem();
                item.Text = row[0].ToString();
                item.Tag = row;
                // Without this, subitems would take the item's font and colors, and neither the
                // bold cost column nor the per-subitem colors set in ShowHotSpots would show.
                item.UseItemStyleForSubItems = false;
                // The loop is bounded by the header count, not by the current table's column
                // count.
                for (int i = 1; i < resultsList.Columns.Count; i++)
                {
                    string text;
                    if (row[i] is TimeSpan)
                    {
                        // TimeSpan cells show total milliseconds; for example, 15000 ticks
                        // displays as "1.5 ms".
                        text = string.Format("{0} ms", ((TimeSpan) row[i]).TotalMilliseconds);
                    }
                    else
                    {
                        text = row[i].ToString();
                    }
                    ListViewItem.ListViewSubItem subItem = item.SubItems.Add(text);
                    if (i == hotColumnIndex)
                    {
                        // A new Font is built from the subitem's current one with the bold style
                        // applied.
                        subItem.Font = new Font(subItem.Font, FontStyle.Bold);
                    }
                }
                resultsList.Items.Add(item);
            }
            // Coloring needs every row present, because each color depends on the minimum and
            // maximum over all rows.
            ShowHotSpots();
            resultsList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Two passes run over the list rows: the first finds the lowest and highest cost, and the
        /// second blends each row's background from dark green at the lowest toward dark red at the
        /// highest.
        /// </summary>
        private void ShowHotSpots()
        {
            if (colorBy == ColumnRef.None)
            {
                return;
            }
            string hotColumn = GetHotColumn();

            // With no rows both loops are skipped and nothing is colored.
            long minValue = long.MaxValue;
            long maxValue = 0;
            foreach (ListViewItem item in resultsList.Items)
            {
                DataRow row = (DataRow) item.Tag;
                long value = GetHotValue(row[hotColumn]);
                if (value > maxValue)
                {
                    maxValue = value;
                }
                if (value < minValue)
                {
                    minValue = value;
                }
            }
            Color color1 = Color.DarkGreen;
            Color color2 = Color.DarkRed;
            long delta = maxValue - minValue;
            // When every row has the same cost, delta is forced to 1 to avoid dividing by zero, so
            // every ratio is 0 and every row is dark green.
            if (delta == 0)
            {
                delta = 1;
            }
            foreach (ListViewItem item in resultsList.Items)
            {
                DataRow row = (DataRow) item.Tag;
                long value = GetHotValue(row[hotColumn]);
                // Example: min 10, max 30, value 20 gives ratio 0.5. DarkGreen (0,100,0) and
                // DarkRed (139,0,0) then blend to (69,50,0), since the casts truncate 69.5 to 69.
                double ratio = (value - minValue)/(double) delta;
                item.BackColor = Color.FromArgb(255,
                                                (int) (color1.R*(1d - ratio) + color2.R*ratio),
                                                (int) (color1.G*(1d - ratio) + color2.G*ratio),
                                                (int) (color1.B*(1d - ratio) + color2.B*ratio));
                item.ForeColor = Color.LightGray;
                // Subitems need their own colors because UseItemStyleForSubItems was turned off in
                // UpdateReport.
                foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                {
                    subItem.ForeColor = item.ForeColor;
                    subItem.BackColor = item.BackColor;
                }
            }
        }

        /// <summary>
        /// Turns a cost cell into a comparable number: TimeSpan becomes ticks and long passes
        /// through. Any other type throws, so a column chosen for coloring or sorting must hold one
        /// of these two types.
        /// </summary>
        private static long GetHotValue(object value)
        {
            if (value is TimeSpan)
            {
                return ((TimeSpan) value).Ticks;
            }
            if (value is long)
            {
                return (long) value;
            }
            throw new ArgumentOutOfRangeException("value", value.GetType().Name, "Unsupported hot value type");
        }

        /// <summary>
        /// Maps colorBy to a DataTable column name. None maps to "Name", which is only used for the
        /// bold-column lookup, since ShowHotSpots and GetItemSorter both leave None early.
        /// </summary>
        private string GetHotColumn()
        {
            switch (colorBy)
            {
                case ColumnRef.None:
                    return "Name";
                case ColumnRef.Total:
                    return "TotalResult";
                case ColumnRef.Average:
                    return "AverageResult";
                case ColumnRef.Count:
                    return "Count";
                default:
                    throw new InvalidOperationException("Unsupported column, " + colorBy);
            }
        }

        private int GetHotColumnIndex()
        {
            string column = GetHotColumn();
            foreach (ColumnHeader header in resultsList.Columns)
            {
                if (header.Tag.ToString() == column)
                {
                    return header.Index;
                }
            }
            throw new InvalidOperationException("Column not found: " + column);
        }

        /// <summary>
        /// Returns a cost comparer for the cost columns, or null for None.
        /// </summary>
        private IComparer GetItemSorter()
        {
            switch (colorBy)
            {
                case ColumnRef.None:
                    return null;
                case ColumnRef.Total:
                case ColumnRef.Average:
                case ColumnRef.Count:
                    return new ItemNumericalComparer(GetHotColumn());
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Orders list rows by ascending cost, using the DataRow stored in each item's Tag.
        /// </summary>
        private class ItemNumericalComparer : IComparer
        {
            private readonly string column;

            public ItemNumericalComparer(string column)
            {
                this.column = column;
            }

            public int Compare(object x, object y)
            {
                DataRow a = (DataRow) ((ListViewItem) x).Tag;
                DataRow b = (DataRow) ((ListViewItem) y).Tag;
                // Only the sign of the difference is returned, so the long is never cast down to
                // an int result.
                long delta = GetHotValue(a[column]) - GetHotValue(b[column]);
                if (delta > 0)
                {
                    return 1;
                }
                if (delta < 0)
                {
                    return -1;
                }
                return 0;
            }
        }

        private enum ColumnRef
        {
            None,
            Total,
            Average,
            Count
        }

        /// <summary>
        /// Walks the subtree depth first. Leaf results are added under their Name, and each child's
        /// recursive result is added as a collection.
        /// </summary>
        private static ProfileResultCollection GetResults(TreeNodeCollection nodes)
        {
            ProfileResultCollection results = new ProfileResultCollection();
            foreach (TreeNode node in nodes)
            {
                ProfileResult profile = node.Tag as ProfileResult;
                if (profile != null)
                {
                    results.Add(profile.Name, profile);
                }
                results.Add(GetResults(node.Nodes));
            }
            return results;
        }

        /// <summary>
        /// The order must match the image indices in resultsImages (Module 0, Namespace 1, Class 2,
        /// Method 3, performance 4), because nodes set ImageIndex by casting these values.
        /// </summary>
        private enum NodeType
        {
            Module,
            Namespace,
            Type,
            Method,
            Profile
        }

        private void RefreshToolClick(object sender, EventArgs e)
        {
            FillProfiles();
        }

        private void ClearToolClick(object sender, EventArgs e)
        {
            ClearSelectedNodes();
        }

        private void ClearSelectedNodes()
        {
            if (resultsView.SelectedNode != null)
            {
                ClearNodes(resultsView.SelectedNode);
            }
        }

        /// <summary>
        /// Removes a node and everything beneath it. Each leaf's result is also removed from
        /// Provider.Results by name, so the cleared results leave the provider as well as the tree.
        /// </summary>
        private void ClearNodes(TreeNode node)
        {
            // Each recursive call removes the child it was given, so index 0 always points at the
            // next remaining child. A foreach would fail because the collection changes during the
            // loop.
            while (node.Nodes.Count > 0)
            {
                ClearNodes(node.Nodes[0]);
            }
            ProfileResult result = node.Tag as ProfileResult;
            if (result != null)
            {
                Provider.Results.Remove(result.Name);
            }
            node.Remove();
        }

        private void RefreshListToolClick(object sender, EventArgs e)
        {
            UpdateReport();
        }

        private void ColorToolDropDownOpening(object sender, EventArgs e)
        {
            colorByTool.DropDownItems.Clear();
            foreach (ColumnRef columnRef in Enum.GetValues(typeof(ColumnRef)))
            {
                ToolStripMenuItem item = new ToolStripMenuItem(new LocalizedEnumValue(columnRef), null, ColorByItemClicked);
                item.Tag = columnRef;
                item.Checked = colorBy == columnRef;
                colorByTool.DropDownItems.Add(item);
            }
        }

        private void ColorByItemClicked(object sender, EventArgs e)
        {
            colorBy = (ColumnRef) ((ToolStripItem) sender).Tag;
            UpdateReport();
        }

        private ColumnRef colorBy = ColumnRef.Total;

        private void ListClearToolClick(object sender, EventArgs e)
        {
            HideReportResults();
        }

        /// <summary>
        /// Only list rows are removed; the provider and the tree are untouched. The colors are
        /// recomputed because the remaining rows may span a narrower cost range.
        /// </summary>
        private void HideReportResults()
        {
            while (resultsList.SelectedItems.Count > 0)
            {
                resultsList.SelectedItems[0].Remove();
            }
            ShowHotSpots();
        }

        private void ResultsListItemActivate(object sender, EventArgs e)
        {
            if (resultsList.SelectedItems.Count > 0)
            {
                ListViewItem item = resultsList.SelectedItems[0];
                // The row's Name is looked up in ResultsSnapshot, and the tree leaf holding that
                // same result object is selected.
                ProfileResult result = ResultsSnapshot[((DataRow) item.Tag)["Name"].ToString()];
                SelectResult(result);
            }
        }

        private void SelectResult(ProfileResult result)
        {
            TreeNode node = FindNode(resultsView.Nodes, result);
            if (node != null)
            {
                // Setting SelectedNode raises AfterSelect, which switches the right pane to the
                // property grid for that result.
                resultsView.SelectedNode = node;
            }
        }

        /// <summary>
        /// Depth-first search for the node whose Tag is == to the given result. Returns null when
        /// no node matches.
        /// </summary>
        private static TreeNode FindNode(TreeNodeCollection nodes, ProfileResult result)
        {
            foreach (TreeNode node in nodes)
            {
                ProfileResult current = node.Tag as ProfileResult;
                if (current == result)
                {
                    return node;
                }
                TreeNode childNode = FindNode(node.Nodes, result);
                if (childNode != null)
                {
                    return childNode;
                }
            }
            return null;
        }

        private void RefreshGridClick(object sender, EventArgs e)
        {
            properties.Refresh();
        }

        /// <summary>
        /// The Delete shortcut acts on whichever pane has focus: in the tree it clears results, in
        /// the right pane it only hides list rows. The menu strip is hidden, and its items exist to
        /// carry the F5 and Delete shortcuts.
        /// </summary>
        private void ClearToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (splitContainer.Panel1.ContainsFocus)
            {
                ClearSelectedNodes();
            }
            if (splitContainer.Panel2.ContainsFocus)
            {
                HideReportResults();
            }
        }

        private void RefreshToolStripMenuItemClick(object sender, EventArgs e)
        {
            // F5 in the right pane refreshes whichever view is visible. Anywhere else it rebuilds
            // the tree from a new snapshot.
            if (splitContainer.Panel2.ContainsFocus)
            {
                if (properties.Visible)
                {
                    properties.Refresh();
                }
                if (resultsList.Visible)
                {
                    UpdateReport();
                }
            }
            else
            {
                FillProfiles();
            }
        }

        private void SettingsToolClick(object sender, EventArgs e)
        {
            // The current tracker type, sample limit and execution recording flag are copied into
            // a settings object the dialog can edit.
            ProfileResultViewerSettings settings = new ProfileResultViewerSettings();
            settings.SampleTracker = Provider.Results.SampleTracker.GetType();
            settings.MaxSamples = Provider.Results.SampleTracker.MaxSamples;
            settings.RecordExecutions = Provider.RecordExecutions;
            PropertyViewerDialog dialog = new PropertyViewerDialog();
            dialog.ItemOfInterest = settings;
            dialog.ShowDialog(this);
            // After the modal dialog closes, a new tracker of the chosen type is created with
            // MaxSamples as its argument and installed in Provider.Results.
            Provider.Results.SampleTracker = settings.SampleTracker.CreateInstance<IPerformanceSampleTracker>(settings.MaxSamples);
            Provider.RecordExecutions = settings.RecordExecutions;
        }

        private void ShowExecutionsToolClick(object sender, EventArgs e)
        {
            // When the control sits in a Form, the dialog is given that form's Owner; otherwise
            // the top-level control is used. The dialog is shown modeless.
            Form owner = TopLevelControl as Form;
            Control parent = (owner == null) ? TopLevelControl : owner.Owner;
            ProfileExecutionsDialog dialog = new ProfileExecutionsDialog();
            dialog.Show(parent);
        }

        /// <summary>
        /// Reloads the viewer with the current profiling session.
        /// </summary>
        public void Reload()
        {
            FillProfiles();
        }

        #endregion

        #region Private Subroutines

        /// <summary>
        /// Clears then refills the profiles being viewed.
        /// </summary>
        private void FillProfiles()
        {
            // Existing nodes are discarded and the tree is rebuilt completely on every fill.
            resultsView.Nodes.Clear();
            if (Provider == null)
            {
                Provider = ApplicationServices.Get<ProfilerProvider>();
            }
            // The tree, the list and list-item lookups all work from this collection until the
            // next fill.
            ResultsSnapshot = Provider.Results.CreateSnapshot();
            foreach (ProfileResult profile in ResultsSnapshot.Values)
            {
                // Each enabled level either finds or creates a group node and moves down into its
                // children; a disabled level keeps the current collection. With Namespace | Type,
                // a result is placed under its namespace node, then its type node.
                TreeNodeCollection nodes = (grouping & Grouping.Module) != 0
                                               ? GetModuleNode(profile)
                                               : resultsView.Nodes;

                nodes = (grouping & Grouping.Namespace) != 0
                            ? GetNameSpaceNode(nodes, profile)
                            : nodes;
                nodes = (grouping & Grouping.Type) != 0
                            ? GetTypeNode(nodes, profile)
                            : nodes;
                nodes = (grouping & Grouping.Method) != 0
                            ? GetMethodNode(nodes, profile)
                            : nodes;
                // The leaf is added without a key, so GetNode's key lookup never matches a result
                // leaf.
                TreeNode node = nodes.Add(profile.ToString());
                node.ImageIndex = (int) NodeType.Profile;
                node.SelectedImageIndex = node.ImageIndex;
                node.Tag = profile;
                // If the grid still shows this profile object, its new leaf is selected again,
                // which raises AfterSelect and refreshes the right pane.
                if (properties.SelectedObject == profile)
                {
                    resultsView.SelectedNode = node;
                }
            }
            if (resultsView.SelectedNode == null)
            {
                // With nothing selected, the list is filled with the whole snapshot.
                UpdateReport(null);
            }
        }

        /// <summary>
        /// Creates and gets a node for the specified method.
        /// </summary>
        /// <param name="nodes">The list of node siblongs.</param>
        /// <param name="result">The profiling result on which to base the node.</param>
        /// <returns>A new or existing node.</returns>
        private TreeNodeCollection GetMethodNode(TreeNodeCollection nodes, ProfileResult result)
        {
            return GetNode(nodes, NodeType.Method, Grouping.Method, result.CallerMethodName);
        }

        /// <summary>
        /// Creates and gets a node for the specified type.
        /// </summary>
        /// <param name="nodes">The list of node siblongs.</param>
        /// <param name="result">The profiling result on which to base the node.</param>
        /// <returns>A new or existing node.</returns>
        private TreeNodeCollection GetTypeNode(TreeNodeCollection nodes, ProfileResult result)
        {
            return GetNode(nodes, NodeType.Type, Grouping.Type, result.CallerTypeName);
        }

        /// <summary>
        /// Returns the child collection to descend into for one grouping level, or the given
        /// collection unchanged when that level's flag is off.
        /// </summary>
        private TreeNodeCollection GetNode(TreeNodeCollection nodes,
                                           NodeType type,
                                           Grouping group,
                                           string name)
        {
            if ((grouping & group) == 0)
            {
                return nodes;
            }
            // Only direct children are searched, by key. A sibling with the same name but a
            // different node type is not reused.
            foreach (TreeNode node in nodes.Find(name, false))
            {
                if ((node.Tag is NodeType) && ((NodeType)node.Tag == type))
                {
                    return node.Nodes;
                }
            }
            // The name is used as both key and text, so later results with the same name find this
            // node through nodes.Find.
            TreeNode newNode = nodes.Add(name, name);
            newNode.ImageIndex = (int) type;
            newNode.SelectedImageIndex = newNode.ImageIndex;
            newNode.Tag = type;
            return newNode.Nodes;
        }

        /// <summary>
        /// Creates and gets a node for the specified namespace.
        /// </summary>
        /// <param name="nodes">The list of node siblongs.</param>
        /// <param name="result">The profiling result on which to base the node.</param>
        /// <returns>A new or existing node.</returns>
        private TreeNodeCollection GetNameSpaceNode(TreeNodeCollection nodes, ProfileResult result)
        {
            return GetNode(nodes, NodeType.Namespace, Grouping.Namespace, result.CallerNamespace);
        }

        /// <summary>
        /// Creates and gets a node for the specified module.
        /// </summary>
        /// <param name="result">The profiling result on which to base the node.</param>
        /// <returns>A new or existing node.</returns>
        private TreeNodeCollection GetModuleNode(ProfileResult result)
        {
            return GetNode(resultsView.Nodes, NodeType.Module, Grouping.Module, result.CallerModuleName);
        }
        #endregion
        #endregion
    }
}
