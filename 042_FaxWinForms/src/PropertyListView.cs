/*
 * Shows objects of one type as ListView rows, with one column for each browsable public property.
 * SetupView builds the columns and stores each PropertyInfo in its column's Tag. Add and
 * UpdateItem read cell values through those Tags, and reflectedItems links each row back to its
 * source object. Clicking a header re-sorts the rows through the nested comparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Fax.Localization;
using Fax.Text;
using System.Reflection;

namespace Fax.WinForms
{
    /// <summary>
    /// Wraps a ListView to show properties of a given type as columns and collections of them as a list of rows.
    /// </summary>
    public class PropertyListView
        : ListView
    {
        private IContainer components;
        /// <summary>
        /// Maps each row created by Add to the object it was built from. UpdateItem,
        /// GetReflectedItem and GetViewItem rely on this map.
        /// </summary>
        private readonly Dictionary<ListViewItem, object> reflectedItems = new Dictionary<ListViewItem, object>();
        private readonly GeneralItemComparer sorter = new GeneralItemComparer();

        /// <summary>
        /// Construct
        /// </summary>
        public PropertyListView()
        {
            this.InitializeComponent();
        }

        public PropertyListView(IContainer container)
        {
            // Adding to the container lets the container dispose this view along with its other
            // components.
            container.Add(this);
            this.InitializeComponent();
        }

        /// <summary>
        /// Setup the view to show instances of the given type.
        /// </summary>
        /// <param name="itemType">Type of view data.</param>
        public void SetupView(System.Type itemType)
        {
            // Rows and their mappings are always cleared, even when the type is unchanged and the
            // columns are kept.
            this.reflectedItems.Clear();
            this.Items.Clear();
            // Columns are rebuilt only for a new type. Calling again with the same type just
            // empties the list.
            if (itemType != this.ItemType)
            {
                this.Columns.Clear();
                foreach (PropertyInfo info in itemType.GetProperties())
                {
                    if (IsBrowsable(info))
                    {
                        var column = this.Columns.Add(info.Name, TextFormatter.FormatSpacelessText(info.Name), 50);
                        // GetItemValues reads this Tag back, so every column must hold a
                        // PropertyInfo.
                        column.Tag = info;
                    }
                }

                foreach (ColumnHeader column in this.Columns)
                {
                    // There are no rows yet, so widths fit the header text. AutoSizeColumns refits
                    // them to the content later.
                    column.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                }
                this.ItemType = itemType;
            }
        }

        public void AutoSizeColumns()
        {
            // With no rows, the header-based widths are kept.
            if (this.Items.Count > 0)
            {
                foreach (ColumnHeader column in this.Columns)
                {
                    column.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                }
            }
        }

        /// <summary>
        /// Add the given item.  The item managed to have the same type as ItemType or be a subclass of ItemType.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <returns>List view item associated with the given item.</returns>
        public ListViewItem Add(object item)
        {
            // SetupView must have run first so that ItemType is set. A mismatched item throws
            // ArgumentException before anything is added.
            if (!this.ItemType.IsInstanceOfType(item) && !item.GetType().IsSubclassOf(this.ItemType))
            {
                throw new ArgumentException(new LocalizedString(this.GetType(), "WrongType", "{0} is not an instance of nor derived from {1}", item.GetType().Name, this.ItemType.Name), "item");
            }
            var subItems = this.GetItemSubItems(item);
            // ListView takes the first subitem as the row's own text, so column 0's value labels
            // the row. Image index 0 is used for every row.
            var lvItem = new ListViewItem(subItems.ToArray(), 0);
            this.reflectedItems[lvItem] = item;
            this.Items.Add(lvItem);
            return lvItem;
        }

        private List<String> GetItemValues(object item)
        {
            var list = new List<String>();
            foreach (ColumnHeader column in this.Columns)
            {
                var info = (PropertyInfo)column.Tag;
                list.Add(GetValueText(info, item));
            }
            return list;
        }

        private List<ListViewItem.ListViewSubItem> GetItemSubItems(object item)
        {
            var list = new List<ListViewItem.ListViewSubItem>();
            foreach (string value in this.GetItemValues(item))
            {
                list.Add(new ListViewItem.ListViewSubItem() { Text = value });
            }
            return list;
        }

        private static String GetValueText(PropertyInfo info, object item)
        {
            try
            {
                var value = info.GetValue(item, null);
                // A null property value shows as an empty cell.
                return value != null ? value.ToString() : "";
            }
            catch (Exception exc)
            {
                // A getter that throws shows the formatted exception text in its cell and does not
                // stop the row from being built.
                return ExceptionFormatter.FormatInnermostUser(exc);
            }
        }

        /// <summary>
        /// Add multiple items.
        /// </summary>
        /// <param name="items">Items to add.</param>
        public void AddRange(System.Collections.IEnumerable items)
        {
            foreach (object item in items)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// Get and set the type, instances of which, will be displayed.
        /// </summary>
        public Type ItemType { get; private set; }

        private static bool IsBrowsable(ICustomAttributeProvider info)
        {
            foreach (BrowsableAttribute attr in info.GetCustomAttributes(typeof(BrowsableAttribute), true))
            {
                // The first BrowsableAttribute found, including inherited ones, decides. A
                // property without one is shown.
                return attr.Browsable;
            }
            return true;
        }

        /// <summary>
        /// Update a list item by re-interrogating its property values.
        /// </summary>
        /// <param name="item"></param>
        public void UpdateItem(ListViewItem item)
        {
            // Throws KeyNotFoundException for a row that was not created by Add. Cells are
            // rewritten only when their text differs.
            var valueList = this.GetItemValues(this.reflectedItems[item]);
            if (valueList.Count > 0)
            {
                for (var column = 0; column < valueList.Count; column++)
                {
                    if (item.SubItems[column].Text != valueList[column])
                    {
                        item.SubItems[column].Text = valueList[column];
                    }
                }
            }
        }

        public TItem GetReflectedItem<TItem>(ListViewItem item)
        {
            // Throws InvalidCastException if TItem does not match the stored object.
            return (TItem)this.reflectedItems[item];
        }

        public ListViewItem GetViewItem(object item)
        {
            // Linear scan using reference equality. Returns null when the object has no row.
            foreach (ListViewItem listItem in this.Items)
            {
                var reflectedItem = this.GetReflectedItem<Object>(listItem);
                if (reflectedItem == item)
                {
                    return listItem;
                }
            }
            return null;
        }

        private void PropertyListViewColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the column that is already sorted flips the order. Another column keeps the
            // current order. The comparer starts on column 0, ascending, so the first click on
            // column 0 gives descending.
            if (this.sorter.Column == e.Column)
            {
                this.sorter.Order = this.sorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            }
            this.ListViewItemSorter = this.sorter;
            this.sorter.Column = e.Column;
            this.Sort();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.FullRowSelect = true;
            this.HideSelection = false;
            this.Sorting = SortOrder.Ascending;
            this.ColumnClick += new ColumnClickEventHandler(this.PropertyListViewColumnClick);
            this.ResumeLayout(false);
        }

        private class GeneralItemComparer
            : System.Collections.IComparer
        {
            public int Column { get; set; }
            public SortOrder Order { get; set; }

            public GeneralItemComparer()
            {
                this.Column = 0;
                this.Order = SortOrder.Ascending;
            }

            public int Compare(object x, object y)
            {
                // Ordinal text comparison of that column's cells, so numbers sort as text: "10"
                // comes before "9".
                int rv = String.CompareOrdinal(((ListViewItem)x).SubItems[this.Column].Text, ((ListViewItem)y).SubItems[this.Column].Text);
                if (this.Order == SortOrder.Descending)
                {
                    rv = -rv;
                }
                return rv;
            }
        }
    }
}
