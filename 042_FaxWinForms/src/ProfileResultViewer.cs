using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Fax.Metrics.Performance;
using Fax.Applications;
using Fax.Localization;
using Fax.Reflection;
using Fax.Text;
using System.ComponentModel;

namespace Fax.WinForms
{
    /// <summary>
    /// Provides a common Windows Forms control for presenting profile performance results.
    /// </summary>
    public partial class ProfileResultViewer : System.Windows.Forms.UserControl
    {

		#region Embedded types

		/// <summary>
		/// Describes when a color should be shown for a given result.
		/// </summary>
		private enum ColumnRef
		{
			None = 0,
			Total = 1,
			Average = 2,
			/// <summary>
			/// Count takes the value 3.
			/// </summary>
			Count
		}

		/// <summary>
		/// Describes the grouping actions that can be applied to performance results.
		/// </summary>
		[Flags]
		private enum Grouping
		{			
			/// <summary>
			/// Values are distinct bits so levels can be combined and toggled independently.
			/// </summary>
			Module = 1,
			Namespace = 2,
			Type = 4,
			Method = 8
		}

		/// <summary>
		/// Describes the grouping nodes that may be displayed in the result tree.
		/// </summary>
		private enum NodeType
		{
			/// <summary>
			/// The order must match the image list entries set in InitializeComponent.
			/// </summary>
			Module,
			Namespace,
			Type,
			Method,
			Profile
		}

		#endregion

		#region Fields

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.TreeView resultsView;
		private System.Windows.Forms.ToolStrip groupingTools;
		private System.Windows.Forms.ToolStripDropDownButton groupBy;
		private System.Windows.Forms.ImageList resultsImages;
		private System.Windows.Forms.PropertyGrid properties;
		private System.Windows.Forms.ToolStripButton refreshTool;
		private System.Windows.Forms.ListView resultsList;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton clearTool;
		private System.Windows.Forms.Panel listPanel;
		private System.Windows.Forms.Panel propertiesPanel;
		private System.Windows.Forms.ToolStrip listTools;
		private System.Windows.Forms.ToolStrip propertiesTools;
		private System.Windows.Forms.ToolStripButton refreshListTool;
		private System.Windows.Forms.ToolStripDropDownButton colorByTool;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton listClearTool;
		private System.Windows.Forms.ToolStripButton refreshGrid;
		private System.Windows.Forms.MenuStrip accelerators;
		private System.Windows.Forms.ToolStripMenuItem acceleratorsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton settingsTool;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton showExecutionsTool;

		/// <summary>
		/// Module and method levels start off, so results first appear under namespace and type.
		/// </summary>
		private Grouping grouping = Grouping.Namespace | Grouping.Type;
		private ColumnRef colorBy = ColumnRef.Total;

		#endregion

		#region Contructors

		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		public ProfileResultViewer()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the provider from which profile results are derived. If none is specified, 
		/// the viewer selelcts the default for the current application.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ProfilerProvider Provider { get; set; }
		
		/// <summary>
		/// Gets the most recent snapshot of profile results created when this control last loaded 
		/// or a manual reload occurred.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ProfileResultCollection ResultsSnapshot { get; private set; }

		#endregion

		#region Virtual methods

		/// <summary>
		/// Overrides the "Load" method.
		/// </summary>
		/// <param name="e">Empty event args.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Sorting is turned on before the first fill, so nodes are kept in order as they are
			// added.
			resultsView.Sorted = true;
			this.FillProfiles();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Fills in the list of actively measured performance results.
		/// </summary>
		private void FillProfiles()
		{
			resultsView.Nodes.Clear();
			// The default provider is fetched once and kept for later fills, clears and settings.
			if(this.Provider == null)
			{
				//  If the provider is not set then get the default...
				this.Provider = ApplicationServices.Get<ProfilerProvider>();
			}
			//  Grab a snapshot so when it comes time to access results, they do not disappear on us...
			this.ResultsSnapshot = this.Provider.Results.CreateSnapshot();
        	foreach (ProfileResult result in this.ResultsSnapshot.Values) 
			{
				// The levels must be applied from module down to method, each taking the
				// collection returned by the one before.
				TreeNodeCollection nodes = this.GetModuleNode(result);
				nodes = this.GetNameSpaceNode(nodes, result);
				nodes = this.GetTypeNode(nodes, result);
				nodes = this.GetMethodNode(nodes, result);
				TreeNode node = nodes.Add(result.ToString());
				node.ImageIndex = (int)NodeType.Profile;
				node.SelectedImageIndex = node.ImageIndex;
				node.Tag = result;
				// The previously shown result is reselected by reference, and setting SelectedNode
				// raises AfterSelect, which refreshes the report.
				if(this.properties.SelectedObject == result)
				{
					this.resultsView.SelectedNode = node;
				}
			}
			// With nothing selected, the list shows the whole snapshot.
			if(this.resultsView.SelectedNode == null)
			{
				this.UpdateReport(null);
			}
        }

		/// <summary>
		/// Gets the node node collection to which the add performance results should be added.
		/// </summary>
		/// <param name="nodes">The root node collection.</param>
		/// <param name="type">The type of node.</param>
		/// <param name="group">The grouping flag describing the type of grouping.</param>
		/// <param name="name">Node name.</param>
		/// <returns>Node collection to which results should be added.</returns>
		private TreeNodeCollection GetNode(TreeNodeCollection nodes, NodeType type,
			Grouping group, string name)
		{
			// When this level's grouping flag is off, the level is skipped and results attach to
			// the parent collection.
			if((this.grouping & group) == 0)
			{
				return nodes;
			}

			// Find matches node keys at this level only, and profile nodes are added without a
			// key, so just group nodes are found here.
			foreach(TreeNode node in nodes.Find(name, false))
			{
				// The tag check keeps a group from reusing a same-named node of another level.
				if(node.Tag is NodeType && (NodeType)node.Tag == type)
				{
					return node.Nodes;
				}
			}
		
			// Passing the name as the key is what lets Find locate this node on later results.
			TreeNode tn = nodes.Add(name, name);
			// NodeType values double as image list indices: 0 module, 1 namespace, 2 class, 3
			// method, 4 profile.
			tn.ImageIndex = (int)type;
			tn.SelectedImageIndex = tn.ImageIndex;
			tn.Tag = type;
			return tn.Nodes;
		}

		/// <summary>
		/// Gets the method node collection to which the add performance results should be added.
		/// </summary>
		/// <param name="nodes">The root node collection.</param>
		/// <param name="result">A performance profile result.</param>
		/// <returns>Node collection to which results should be added.</returns>
		private TreeNodeCollection GetMethodNode(TreeNodeCollection nodes, ProfileResult result)
		{
			return this.GetNode(nodes, NodeType.Method, Grouping.Method, 
				result.CallerMethodName);
		}

		/// <summary>
		/// Gets the type node collection to which the add performance results should be added.
		/// </summary>
		/// <param name="nodes">The root node collection.</param>
		/// <param name="result">A performance profile result.</param>
		/// <returns>Node collection to which results should be added.</returns>
		private TreeNodeCollection GetTypeNode(TreeNodeCollection nodes, ProfileResult result)
		{
			return this.GetNode(nodes, NodeType.Type, Grouping.Type, 
				result.CallerTypeName);
		}

		/// <summary>
		/// Gets the namespace node collection to which the add performance results should be added.
		/// </summary>
		/// <param name="nodes">The root node collection.</param>
		/// <param name="result">A performance profile result.</param>
		/// <returns>Node collection to which results should be added.</returns>
		private TreeNodeCollection GetNameSpaceNode(TreeNodeCollection nodes, ProfileResult result)
		{
			return this.GetNode(nodes, NodeType.Namespace, Grouping.Namespace, 
				result.CallerNamespace);
		}

		/// <summary>
		/// Gets the module node collection to which the add performance results should be added.
		/// </summary>
		/// <param name="result">A performance profile result.</param>
		/// <returns>Node collection to which results should be added.</returns>
		private TreeNodeCollection GetModuleNode(ProfileResult result)
		{
			return this.GetNode(this.resultsView.Nodes, NodeType.Module, 
				Grouping.Module, result.CallerModuleName);
		}

		private void GroupByDropDownOpening(object sender, EventArgs e)
		{
			// Items are rebuilt on each opening so the check marks reflect the current grouping.
			groupBy.DropDownItems.Clear();
			foreach (Grouping grouping in Enum.GetValues(typeof(Grouping)))
			{
				ToolStripMenuItem item = new ToolStripMenuItem(new LocalizedEnumValue(grouping), null, GroupByItemClicked);
				item.Tag = grouping;
				item.Checked = (this.grouping & grouping) != 0;
				groupBy.DropDownItems.Add(item);
			}
		}

		/// <summary>
		/// Handles the "ItemClicked" event for the groupings buttons.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void GroupByItemClicked(object sender, EventArgs e)
		{
			// The tag of each drop-down item must be a single Grouping flag; XOR toggles that
			// level on or off.
			grouping ^= (Grouping) ((ToolStripItem) sender).Tag;
			this.FillProfiles();
		}

		/// <summary>
		/// Handles the "AfterSelect" event for the results view.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Node selection event arguments.</param>
		private void ResultsViewAfterSelect(object sender, TreeViewEventArgs e)
		{
			this.UpdateReport(e.Node);
		}

		/// <summary>
		/// Updates the report using the currantly selected node.
		/// </summary>
		private void UpdateReport()
		{
			this.UpdateReport(this.resultsView.SelectedNode);
		}

		/// <summary>
		/// Updates the report using the specified tree node tag.
		/// </summary>
		/// <param name="node">A selected node.</param>
		private void UpdateReport(TreeNode node)
		{
			// Only profile nodes show the property grid; group nodes and no selection show the
			// aggregated list.
			bool showDetails = node != null && node.Tag is ProfileResult;
			this.propertiesPanel.Visible = showDetails;
			this.listPanel.Visible = !showDetails;
			if(showDetails)
			{
				this.properties.SelectedObject = node.Tag;
			}
			else
			{
				this.properties.SelectedObject = null;
				ProfileResultCollection report = (node != null ? 
					ProfileResultViewer.GetResults(node.Nodes) : this.ResultsSnapshot);
				DataTable table = report.ToDataTable();
				this.resultsList.Items.Clear();
				// The sorter is set before items are added, so each item is placed in order as it
				// goes in; a null sorter falls back to sorting by item text.
				this.resultsList.ListViewItemSorter = this.GetItemSorter();
				// Columns are built only from the first table, and later rows are read by
				// position, so every report table must keep the same column order.
				if(this.resultsList.Columns.Count == 0)
				{
					//  Add all the columns the first time around (support restoring hotspots)...
					foreach(DataColumn column in table.Columns)
					{
						ColumnHeader columnHeader = 
							this.resultsList.Columns.Add(TextFormatter.FormatSpacelessText(
							column.ColumnName));
						columnHeader.Tag = column.ColumnName;
					}
				}
				//  Do the hot columns display...
				int hotIndex = this.GetHotColumnIndex();
				foreach(DataRow row in table.Rows)
				{
					ListViewItem item = new ListViewItem();
					item.Text = row[0].ToString();
					item.Tag = row;
					item.UseItemStyleForSubItems = false;
					// Column zero is the item text, so sub items start at index one.
					for(int i = 1; i < this.resultsList.Columns.Count; i++)
					{
						string text;
						if(row[i] is TimeSpan)
						{
							//  Ensure time spans (timers) are always shown in milliseconds rather than ticks...
							text = String.Format("{0} ms", ((TimeSpan) row[i]).TotalMilliseconds);
						}
						else
						{
							text = row[i].ToString();
						}
						ListViewItem.ListViewSubItem subItem = item.SubItems.Add(text);
						if(i == hotIndex)
						{
							subItem.Font = new Font(subItem.Font, FontStyle.Bold);
						}
					}
					this.resultsList.Items.Add(item);
				}
				this.ShowHotSpots();
				this.resultsList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
			}
		}

		/// <summary>
		/// Shows any hot results if applicable and possible.
		/// </summary>
		private void ShowHotSpots()
		{
			//  If colors are not used (none) then nothing to do...
			if(this.colorBy == ColumnRef.None) return;
			string hotName = this.GetHotColumn();
			// With no items, min stays at Int64.MaxValue and max stays at zero, but the coloring
			// loop below then has nothing to visit.
			long minHot = Int64.MaxValue;
			long maxHot = 0;
			foreach(ListViewItem item in this.resultsList.Items)
			{
				DataRow row = (DataRow) item.Tag;
				long itemValue = GetHotValue(row[hotName]);
				//  Obtain the maximum, and minimum items...
				if(itemValue > maxHot)
				{
					maxHot = itemValue;
				}
				if(itemValue < minHot)
				{
					minHot = itemValue;
				}
			}
			Color lowHot = Color.DarkGreen;
			Color highHot = Color.DarkRed;
			//  Remove the low value to get a "range" for better color resolution...
			long range = maxHot - minHot;
			// When every row shares one value, each numerator is zero, so every row gets lowHot
			// whatever nonzero range is picked here.
			if(range == 0)
			{
				//  Use the max value if the entire set shares the same value (all same color)...
				range = minHot;
			}
			// A range of one only guards against a zero divisor; every factor is still zero.
			if(range == 0)
			{
				//  Every value is zero (all same color)...
				range = 1;
			}
			foreach(ListViewItem item in this.resultsList.Items)
			{
				DataRow row = (DataRow) item.Tag;
				long itemValue = GetHotValue(row[hotName]);
				// The factor runs from 0 for the smallest value to 1 for the largest, so the
				// cheapest row is lowHot and the costliest is highHot.
				double itemFactor = (itemValue - minHot) / (double) range;
				item.BackColor = Color.FromArgb(
					255,	
					(int) (lowHot.R * (1 - itemFactor) + highHot.R * itemFactor),
					(int) (lowHot.G * (1 - itemFactor) + highHot.G * itemFactor),
					(int) (lowHot.B * (1 - itemFactor) + highHot.B * itemFactor));
				item.ForeColor = Color.LightGray;
				// Sub items need their own colors because UseItemStyleForSubItems is false, which
				// was set so the hot column could be bold.
				foreach(ListViewItem.ListViewSubItem popItem in item.SubItems)
				{
					popItem.ForeColor = item.ForeColor;
					popItem.BackColor = item.BackColor;
				}
			}
		}

		/// <summary>
		/// Gets the hot value for a given timer object.
		/// </summary>
		/// <param name="value">The time span reflecting a measurement.</param>
		/// <returns>Raw internal tick count.</returns>
		private static long GetHotValue(object value)
		{
			if(value is TimeSpan)
			{
				// Ticks are 100 ns units, so TimeSpan and Int64 columns compare on a single long
				// scale; any other column type throws.
				return ((TimeSpan) value).Ticks;
			}
			if(value is Int64)
			{
				return (Int64) value;
			}
			throw new ArgumentOutOfRangeException("value", value.GetType().Name, 
				"Unsupported hot value type");
		}

		/// <summary>
		/// Gets the current hot column.
		/// </summary>
		/// <returns>Name of column being used for the hot column.</returns>
		private string GetHotColumn()
		{
			switch(this.colorBy)
			{
			case ColumnRef.None:
				// None maps to "Name" only so the column lookup still succeeds; ShowHotSpots
				// returns before coloring in that case.
				return "Name";
			case ColumnRef.Total:
				return "TotalResult";
			case ColumnRef.Average:
				return "AverageResult";
			case ColumnRef.Count:
				return "Count";
			default:
				throw new InvalidOperationException("Unsupported column, " + this.colorBy);
			}
		}

		/// <summary>
		/// Gets the current hot column index.
		/// </summary>
		/// <returns>Index of column being used for the hot column.</returns>
		private int GetHotColumnIndex()
		{
			string columnName = this.GetHotColumn();
			foreach(ColumnHeader column in this.resultsList.Columns)
			{
				if(column.Tag.ToString() == columnName)
				{
					return column.Index;
				}
			}
			throw new InvalidOperationException("Column not found: " + columnName);
		}

		/// <summary>
		/// Gets the current item sorter. This method can return null if the items are not sorted.
		/// </summary>
		/// <returns>A list view item comparer, or null if <see cref="colorBy"/> = ColumnRef.None.</returns>
		private IComparer GetItemSorter()
		{
			switch(this.colorBy)
			{
			case ColumnRef.None:
				return null;
			case ColumnRef.Total:
			case ColumnRef.Average:
			case ColumnRef.Count:
				return new ItemNumericalComparer(this.GetHotColumn());
			default:
				throw new System.ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// A list view item comparer that works on a numerical column.
		/// </summary>
		private class ItemNumericalComparer : IComparer
		{
			private readonly string column;

			/// <summary>
			/// Constructs a new comparer for the given column.
			/// </summary>
			/// <param name="column">Name of column to be compared as numerical.</param>
			public ItemNumericalComparer(string column)
			{
				this.column = column;
			}

			/// <summary>
			/// Compares two items.
			/// </summary>
			/// <param name="x">First item.</param>
			/// <param name="y">Second item.</param>
			/// <returns>Comparison result: 1 if x is greater, -1 if y is greater, 0 if same.</returns>
			public int Compare(object x, object y)
			{
				DataRow xRow = (DataRow) ((ListViewItem) x).Tag;
				DataRow yRow = (DataRow) ((ListViewItem) y).Tag;
				long xValue = GetHotValue(xRow[this.column]);
				long yValue = GetHotValue(yRow[this.column]);
				// The sign of the difference decides the order, and with the list's Ascending
				// sorting the cheapest rows come first.
				long result = xValue - yValue;
				if(result > 0) return 1;
				if(result < 0) return -1;
				return 0;
			}

		}

		/// <summary>
		/// Gets the profile results within the given tree nodes.
		/// </summary>
		/// <param name="nodes">Tree node collection to search.</param>
		/// <returns>Collection of child profile results.</returns>
		private static ProfileResultCollection GetResults(TreeNodeCollection nodes)
		{
			ProfileResultCollection results = new ProfileResultCollection();
			foreach(TreeNode node in nodes)
			{
				ProfileResult result = node.Tag as ProfileResult;
				if(result != null)
				{
					results.Add(result.Name, result);
				}
				//  Add the collection results even if result is null.
				//  Show either the result for a particular node, or
				//  the children of the various namespace, module, or type
				//  containers...
				results.Add(ProfileResultViewer.GetResults(node.Nodes));
			}
			return results;
		}

		/// <summary>
		/// Handles the "Click" event for the refresh button.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void RefreshToolClick(object sender, EventArgs e)
		{
			this.FillProfiles();
		}

		/// <summary>
		/// Handles the "Click" event for the clear buttons.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void ClearToolClick(object sender, EventArgs e)
		{
			this.ClearSelectedNodes();
		}

		/// <summary>
		/// Clears the selected tree nodes.
		/// </summary>
		private void ClearSelectedNodes()
		{
			if(this.resultsView.SelectedNode != null)
			{
				this.ClearNodes(this.resultsView.SelectedNode);
			}
		}

		/// <summary>
		/// Clears the specified tree node(s).
		/// </summary>
		/// <param name="node">Node to clear.</param>
		private void ClearNodes(TreeNode node)
		{
			// Always take the first child, because each recursive call removes it, so the
			// collection shrinks until it is empty.
			while(node.Nodes.Count > 0)
			{
				this.ClearNodes(node.Nodes[0]);
			}
			ProfileResult result = node.Tag as ProfileResult;
			if(result != null)
			{
				// Results are removed from the live provider; the snapshot keeps them until the
				// next fill.
				this.Provider.Results.Remove(result.Name);
			}
			node.Remove();
		}

		/// <summary>
		/// Handles the "Click" event for the update list tool.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void RefreshListToolClick(object sender, EventArgs e)
		{
			this.UpdateReport();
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

		/// <summary>
		/// Handles the "ItemClicked" event for the color by buttons.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void ColorByItemClicked(object sender, EventArgs e)
		{
			// The tag of each drop-down item must be a ColumnRef value.
			this.colorBy = (ColumnRef) ((ToolStripItem) sender).Tag;
			this.UpdateReport();
		}

		/// <summary>
		/// Handles the "Click" event for the list clear button.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void ListClearToolClick(object sender, EventArgs e)
		{
			this.HideReportResults();
		}

		/// <summary>
		/// Hides the list selected performance results.
		/// </summary>
		private void HideReportResults()
		{
			// Hidden rows leave the list only; the provider and the snapshot keep them.
			while(this.resultsList.SelectedItems.Count > 0)
			{
				this.resultsList.SelectedItems[0].Remove();
			}
			//  Refresh the results (may not be hot background anymore).
			this.ShowHotSpots();
		}

		/// <summary>
		/// Handles the "ItemActivate" event for the results list.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void ResultsListItemActivate(object sender, EventArgs e)
		{
			if(this.resultsList.SelectedItems.Count > 0)
			{
				// The row is found in the snapshot by its Name column, then in the tree by
				// reference.
				this.SelectResult(this.ResultsSnapshot[((DataRow) this.resultsList.SelectedItems[0].Tag)["Name"].ToString()]);
			}
		}

		/// <summary>
		/// Shows the specified result.
		/// </summary>
		/// <param name="result">View result.</param>
		private void SelectResult(ProfileResult result)
		{
			TreeNode node = ProfileResultViewer.FindNode(this.resultsView.Nodes, result);
			if(node != null)
			{
				this.resultsView.SelectedNode = node;
			}
		}

		/// <summary>
		/// Finds the relevant node for the given profiler result.
		/// </summary>
		/// <param name="nodes">Nodes collection to search.</param>
		/// <param name="result">Profiler result.</param>
		/// <returns>Tree node of result, or null if not found.</returns>
		private static TreeNode FindNode(TreeNodeCollection nodes, ProfileResult result)
		{
			foreach(TreeNode node in nodes)
			{
				ProfileResult child = node.Tag as ProfileResult;
				// Group nodes yield a null child and are never matched, only searched.
				if(child == result)
				{
					return node;
				}
				TreeNode sub = ProfileResultViewer.FindNode(node.Nodes, result);
				if(sub != null)
				{
					return sub;
				}
			}
			//  Not found...
			return null;
		}

		/// <summary>
		/// Handles the "Click" event for the refresh grid button.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void RefreshGridClick(object sender, EventArgs e)
		{
			this.properties.Refresh();
		}

		/// <summary>
		/// Handles the "Click" event for the clear item menu item.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void ClearToolStripMenuItemClick(object sender, EventArgs e)
		{
			// The Delete shortcut acts on whichever half of the split has focus: the tree removes
			// results, the list only hides rows.
			if(this.splitContainer.Panel1.ContainsFocus)
			{
				this.ClearSelectedNodes();
			}
			if(this.splitContainer.Panel2.ContainsFocus)
			{
				this.HideReportResults();
			}
		}

		/// <summary>
		/// Handles the "Click" event for the refresh item menu item.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void RefreshToolStripMenuItemClick(object sender, EventArgs e)
		{
			// F5 refreshes the visible pane on the right and returns after rebuilding the list;
			// otherwise the whole tree is rebuilt.
			if(this.splitContainer.Panel2.ContainsFocus)
			{
				if(this.properties.Visible)
				{
					this.properties.Refresh();
				}
				if(this.resultsList.Visible)
				{
					this.UpdateReport();
					return;
				}
			}
			else
			{
				this.FillProfiles();
			}
		}

		/// <summary>
		/// Handles the "Click" event for the settings tool.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void SettingsToolClick(object sender, EventArgs e)
		{
			ProfileResultViewerSettings settings = new ProfileResultViewerSettings();
			// The current tracker type and settings are copied out for editing, then a new tracker
			// is built from them once the dialog closes.
			settings.SampleTracker = (TypeReference) this.Provider.Results.SampleTracker.GetType();
			settings.MaxSamples = this.Provider.Results.SampleTracker.MaxSamples;
			settings.RecordExecutions = this.Provider.RecordExecutions;
			PropertyViewerDialog performanceSettingsDialog = new PropertyViewerDialog();
			performanceSettingsDialog.ItemOfInterest = settings;
			performanceSettingsDialog.ShowDialog(this);
			this.Provider.Results.SampleTracker = 
				settings.SampleTracker.CreateInstance<IPerformanceSampleTracker>(
				settings.MaxSamples);
			this.Provider.RecordExecutions = settings.RecordExecutions;
		}

		/// <summary>
		/// Handles the "Click" event for the show executions tool.
		/// </summary>
		/// <param name="sender">Control raising the event.</param>
		/// <param name="e">Empty event arguments.</param>
		private void ShowExecutionsToolClick(object sender, EventArgs e)
		{
			Form parentForm = this.TopLevelControl as Form;
			// The executions window gets the parent form's owner when the top level is a form,
			// otherwise the top level control itself, and it opens modeless.
			Control owner = parentForm != null ? parentForm.Owner : this.TopLevelControl;
			ProfileExecutionsDialog previewImg = new ProfileExecutionsDialog();
			previewImg.Show(owner);
		}

		/// <summary>
		/// Reloads a previous profile snapshot.
		/// </summary>
		public void Reload()
		{
			this.FillProfiles();
		}

		/// <summary>
		/// Overrides the "Dispose" method.
		/// </summary>
		/// <param name="disposing">True when disposing, false when finalizing.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Designer

		/// <summary>
		/// Creates and lays out the child controls.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ProfileResultViewer));
			this.splitContainer = new SplitContainer();
			this.resultsView = new TreeView();
			this.resultsImages = new ImageList(this.components);
			this.groupingTools = new ToolStrip();
			this.refreshTool = new ToolStripButton();
			this.groupBy = new ToolStripDropDownButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.clearTool = new ToolStripButton();
			this.settingsTool = new ToolStripButton();
			this.listPanel = new Panel();
			this.resultsList = new ListView();
			this.listTools = new ToolStrip();
			this.refreshListTool = new ToolStripButton();
			this.colorByTool = new ToolStripDropDownButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.listClearTool = new ToolStripButton();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.showExecutionsTool = new ToolStripButton();
			this.propertiesPanel = new Panel();
			this.properties = new PropertyGrid();
			this.propertiesTools = new ToolStrip();
			this.refreshGrid = new ToolStripButton();
			this.accelerators = new MenuStrip();
			this.acceleratorsToolStripMenuItem = new ToolStripMenuItem();
			this.refreshToolStripMenuItem = new ToolStripMenuItem();
			this.clearToolStripMenuItem = new ToolStripMenuItem();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.groupingTools.SuspendLayout();
			this.listPanel.SuspendLayout();
			this.listTools.SuspendLayout();
			this.propertiesPanel.SuspendLayout();
			this.propertiesTools.SuspendLayout();
			this.accelerators.SuspendLayout();
			this.SuspendLayout();
			//
			//  splitContainer
			//
			this.splitContainer.BorderStyle = BorderStyle.FixedSingle;
			this.splitContainer.Dock = DockStyle.Fill;
			this.splitContainer.FixedPanel = FixedPanel.Panel1;
			this.splitContainer.Location = new Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Panel1.Controls.Add(this.resultsView);
			this.splitContainer.Panel1.Controls.Add(this.groupingTools);
			this.splitContainer.Panel2.Controls.Add(this.listPanel);
			this.splitContainer.Panel2.Controls.Add(this.propertiesPanel);
			this.splitContainer.Size = new Size(797, 390);
			this.splitContainer.SplitterDistance = 216;
			this.splitContainer.TabIndex = 0;
			//
			//  resultsView
			//
			this.resultsView.Dock = DockStyle.Fill;
			this.resultsView.HideSelection = false;
			this.resultsView.ImageIndex = 0;
			this.resultsView.ImageList = this.resultsImages;
			this.resultsView.Location = new Point(0, 25);
			this.resultsView.Name = "resultsView";
			this.resultsView.SelectedImageIndex = 0;
			this.resultsView.Size = new Size(214, 363);
			this.resultsView.TabIndex = 0;
			this.resultsView.AfterSelect += new TreeViewEventHandler(this.ResultsViewAfterSelect);
			//
			//  resultsImages
			//
			this.resultsImages.ImageStream = (ImageListStreamer) resources.GetObject("resultsImages.ImageStream");
			this.resultsImages.TransparentColor = Color.Magenta;
			this.resultsImages.Images.SetKeyName(0, "Module.bmp");
			this.resultsImages.Images.SetKeyName(1, "Namespace.bmp");
			this.resultsImages.Images.SetKeyName(2, "Class.bmp");
			this.resultsImages.Images.SetKeyName(3, "Method.bmp");
			this.resultsImages.Images.SetKeyName(4, "performance.ico");
			//
			//  groupingTools
			//
			this.groupingTools.Items.AddRange(new ToolStripItem[] {
				this.refreshTool,
				this.groupBy,
				this.toolStripSeparator1,
				this.clearTool,
				this.settingsTool});
			this.groupingTools.Location = new Point(0, 0);
			this.groupingTools.Name = "groupingTools";
			this.groupingTools.Size = new Size(214, 25);
			this.groupingTools.TabIndex = 1;
			this.groupingTools.Text = "Grouping Tools";
			//
			//  refreshTool
			//
			this.refreshTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.refreshTool.Image = global::Fax.WinForms.Properties.Resources.Refresh;
			this.refreshTool.ImageTransparentColor = Color.Magenta;
			this.refreshTool.Name = "refreshTool";
			this.refreshTool.Size = new Size(23, 22);
			this.refreshTool.Text = "Refresh";
			this.refreshTool.ToolTipText = "Update performance results";
			this.refreshTool.Click += new EventHandler(this.RefreshToolClick);
			//
			//  groupBy
			//
			this.groupBy.Name = "groupBy";
			this.groupBy.Size = new Size(69, 22);
			this.groupBy.Text = "Group by";
			this.groupBy.ToolTipText = "Choose how to arrange results";
			this.groupBy.DropDownOpening += new EventHandler(this.GroupByDropDownOpening);
			//
			//  toolStripSeparator1
			//
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(6, 25);
			//
			//  clearTool
			//
			this.clearTool.Image = global::Fax.WinForms.Properties.Resources.Delete;
			this.clearTool.ImageTransparentColor = Color.Magenta;
			this.clearTool.Name = "clearTool";
			this.clearTool.Size = new Size(54, 22);
			this.clearTool.Text = "Clear";
			this.clearTool.ToolTipText = "Clear the selected results";
			this.clearTool.Click += new EventHandler(this.ClearToolClick);
			//
			//  settingsTool
			//
			this.settingsTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.settingsTool.Image = global::Fax.WinForms.Properties.Resources.Settings;
			this.settingsTool.ImageTransparentColor = Color.Magenta;
			this.settingsTool.Name = "settingsTool";
			this.settingsTool.Size = new Size(23, 22);
			this.settingsTool.Text = "Settings";
			this.settingsTool.ToolTipText = "Performance measurement settings";
			this.settingsTool.Click += new EventHandler(this.SettingsToolClick);
			//
			//  listPanel
			//
			this.listPanel.Controls.Add(this.resultsList);
			this.listPanel.Controls.Add(this.listTools);
			this.listPanel.Dock = DockStyle.Fill;
			this.listPanel.Location = new Point(0, 0);
			this.listPanel.Name = "listPanel";
			this.listPanel.Size = new Size(575, 388);
			this.listPanel.TabIndex = 4;
			//
			//  resultsList
			//
			this.resultsList.Dock = DockStyle.Fill;
			this.resultsList.FullRowSelect = true;
			this.resultsList.HideSelection = false;
			this.resultsList.Location = new Point(0, 25);
			this.resultsList.Name = "resultsList";
			this.resultsList.Size = new Size(575, 363);
			this.resultsList.Sorting = SortOrder.Ascending;
			this.resultsList.TabIndex = 2;
			this.resultsList.UseCompatibleStateImageBehavior = false;
			this.resultsList.View = View.Details;
			this.resultsList.ItemActivate += new EventHandler(this.ResultsListItemActivate);
			//
			//  listTools
			//
			this.listTools.Items.AddRange(new ToolStripItem[] {
				this.refreshListTool,
				this.colorByTool,
				this.toolStripSeparator2,
				this.listClearTool,
				this.toolStripSeparator3,
				this.showExecutionsTool});
			this.listTools.Location = new Point(0, 0);
			this.listTools.Name = "listTools";
			this.listTools.Size = new Size(575, 25);
			this.listTools.TabIndex = 3;
			this.listTools.Text = "List Tools";
			//
			//  refreshListTool
			//
			this.refreshListTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.refreshListTool.Image = global::Fax.WinForms.Properties.Resources.Refresh;
			this.refreshListTool.ImageTransparentColor = Color.Magenta;
			this.refreshListTool.Name = "refreshListTool";
			this.refreshListTool.Size = new Size(23, 22);
			this.refreshListTool.Text = "Refresh List";
			this.refreshListTool.ToolTipText = "Update list";
			this.refreshListTool.Click += new EventHandler(this.RefreshListToolClick);
			//
			//  colorByTool
			//
			this.colorByTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.colorByTool.Image = global::Fax.WinForms.Properties.Resources.Color;
			this.colorByTool.ImageTransparentColor = Color.Magenta;
			this.colorByTool.Name = "colorByTool";
			this.colorByTool.Size = new Size(29, 22);
			this.colorByTool.Text = "Color by cost (shows hot spots)";
			this.colorByTool.DropDownOpening += new EventHandler(this.ColorToolDropDownOpening);
			//
			//  toolStripSeparator2
			//
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(6, 25);
			//
			//  listClearTool
			//
			this.listClearTool.Image = global::Fax.WinForms.Properties.Resources.Clear;
			this.listClearTool.ImageTransparentColor = Color.Magenta;
			this.listClearTool.Name = "listClearTool";
			this.listClearTool.Size = new Size(52, 22);
			this.listClearTool.Text = "Hide";
			this.listClearTool.ToolTipText = "Hide the selected results (does not clear)";
			this.listClearTool.Click += new EventHandler(this.ListClearToolClick);
			//
			//  toolStripSeparator3
			//
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new Size(6, 25);
			//
			//  showExecutionsTool
			//
			this.showExecutionsTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.showExecutionsTool.Image = global::Fax.WinForms.Properties.Resources.GraphWindow;
			this.showExecutionsTool.ImageTransparentColor = Color.Magenta;
			this.showExecutionsTool.Name = "showExecutionsTool";
			this.showExecutionsTool.Size = new Size(23, 22);
			this.showExecutionsTool.Text = "Executions";
			this.showExecutionsTool.ToolTipText = "Show executions";
			this.showExecutionsTool.Click += new EventHandler(this.ShowExecutionsToolClick);
			//
			//  propertiesPanel
			//
			this.propertiesPanel.Controls.Add(this.properties);
			this.propertiesPanel.Controls.Add(this.propertiesTools);
			this.propertiesPanel.Dock = DockStyle.Fill;
			this.propertiesPanel.Location = new Point(0, 0);
			this.propertiesPanel.Name = "propertiesPanel";
			this.propertiesPanel.Size = new Size(575, 388);
			this.propertiesPanel.TabIndex = 5;
			//
			//  properties
			//
			this.properties.Dock = DockStyle.Fill;
			this.properties.Location = new Point(0, 25);
			this.properties.Name = "properties";
			this.properties.Size = new Size(575, 363);
			this.properties.TabIndex = 0;
			//
			//  propertiesTools
			//
			this.propertiesTools.Items.AddRange(new ToolStripItem[] {
				this.refreshGrid});
			this.propertiesTools.Location = new Point(0, 0);
			this.propertiesTools.Name = "propertiesTools";
			this.propertiesTools.Size = new Size(575, 25);
			this.propertiesTools.TabIndex = 4;
			this.propertiesTools.Text = "toolStrip1";
			//
			//  refreshGrid
			//
			this.refreshGrid.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.refreshGrid.Image = global::Fax.WinForms.Properties.Resources.Refresh;
			this.refreshGrid.ImageTransparentColor = Color.Magenta;
			this.refreshGrid.Name = "refreshGrid";
			this.refreshGrid.Size = new Size(23, 22);
			this.refreshGrid.Text = "Refresh Properties";
			this.refreshGrid.ToolTipText = "Update details";
			this.refreshGrid.Click += new EventHandler(this.RefreshGridClick);
			//
			//  accelerators
			//
			this.accelerators.Items.AddRange(new ToolStripItem[] {
				this.acceleratorsToolStripMenuItem});
			this.accelerators.Location = new Point(0, 0);
			this.accelerators.Name = "accelerators";
			this.accelerators.Size = new Size(797, 24);
			this.accelerators.TabIndex = 4;
			this.accelerators.Text = "menuStrip1";
			this.accelerators.Visible = false;
			//
			//  acceleratorsToolStripMenuItem
			//
			this.acceleratorsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.refreshToolStripMenuItem,
				this.clearToolStripMenuItem});
			this.acceleratorsToolStripMenuItem.Name = "acceleratorsToolStripMenuItem";
			this.acceleratorsToolStripMenuItem.Size = new Size(84, 20);
			this.acceleratorsToolStripMenuItem.Text = "Accelerators";
			//
			//  refreshToolStripMenuItem
			//
			this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
			this.refreshToolStripMenuItem.ShortcutKeys = Keys.F5;
			this.refreshToolStripMenuItem.Size = new Size(132, 22);
			this.refreshToolStripMenuItem.Text = "Refresh";
			this.refreshToolStripMenuItem.Click += new EventHandler(this.RefreshToolStripMenuItemClick);
			//
			//  clearToolStripMenuItem
			//
			this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
			this.clearToolStripMenuItem.ShortcutKeys = Keys.Delete;
			this.clearToolStripMenuItem.Size = new Size(132, 22);
			this.clearToolStripMenuItem.Text = "Clear";
			this.clearToolStripMenuItem.Click += new EventHandler(this.ClearToolStripMenuItemClick);
			//
			//  ProfileResultViewer
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.accelerators);
			this.Name = "ProfileResultViewer";
			this.Size = new Size(797, 390);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel1.PerformLayout();
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.groupingTools.ResumeLayout(false);
			this.groupingTools.PerformLayout();
			this.listPanel.ResumeLayout(false);
			this.listPanel.PerformLayout();
			this.listTools.ResumeLayout(false);
			this.listTools.PerformLayout();
			this.propertiesPanel.ResumeLayout(false);
			this.propertiesPanel.PerformLayout();
			this.propertiesTools.ResumeLayout(false);
			this.propertiesTools.PerformLayout();
			this.accelerators.ResumeLayout(false);
			this.accelerators.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

    }
}
