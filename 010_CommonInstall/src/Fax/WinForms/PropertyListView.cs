/*
 * Shows objects of one type in a details-style list view, with one column for each browsable
 * public property. SetupView must run first: it sets ItemType and builds the columns. Add and
 * AddRange check the type, read each property into a subitem, and map the row back to its object.
 * UpdateItem rereads those values, and GetViewItem finds the row for an object. Clicking a column
 * header sorts rows by the text in that column.
 */
using Fax.Localization;
using Fax.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace Fax.WinForms
{
	public class PropertyListView : ListView
	{
		public PropertyListView ()
		{
			InitializeComponent ();
		}
		public PropertyListView (IContainer container)
		{
			container.Add (this);
			InitializeComponent ();
		}

		/// <summary>
		/// Rows and the row-to-object map are cleared on every call. Columns are rebuilt only when
		/// the type changes, so calling it again with the same type just empties the list.
		/// </summary>
		public void SetupView (Type itemType)
		{
			this.reflectedItems.Clear();
			Items.Clear();

			if (itemType != ItemType)
			{
				Columns.Clear ();

				foreach (PropertyInfo property in itemType.GetProperties ())
				{
					if (IsBrowsable (property))
					{
						// The column key is the raw property name and the header is its display
						// form. The property is kept in Tag, because GetItemValues reads each
						// column's value through that PropertyInfo.
						ColumnHeader header = Columns.Add (property.Name,
																							 TextFormatter.FormatSpacelessText (property.Name),
						                                   50);
						header.Tag = property;
					}
				}

				foreach (ColumnHeader header in Columns)
				{
					header.AutoResize (ColumnHeaderAutoResizeStyle.HeaderSize);
				}

				ItemType = itemType;
			}
		}

		/// <summary>
		/// Resizes columns to fit their content only when there are rows. With no rows, the widths
		/// stay sized to the headers, as SetupView left them.
		/// </summary>
		public void AutoSizeColumns ()
		{
			if (Items.Count > 0)
			{
				foreach (ColumnHeader header in Columns)
				{
					header.AutoResize (ColumnHeaderAutoResizeStyle.ColumnContent);
				}
			}
		}

		private readonly Dictionary<ListViewItem, Object> reflectedItems = new Dictionary<ListViewItem, Object> ();

		public ListViewItem Add (Object item)
		{
			// Rejects objects that are neither instances of ItemType nor derived from it. ItemType
			// comes from SetupView.
			if (!ItemType.IsInstanceOfType (item) && !item.GetType ().IsSubclassOf (ItemType))
			{
				throw new ArgumentException (new LocalizedString (GetType (), "WrongType",
				                                                  "{0} is not an instance of nor derived from {1}",
				                                                  item.GetType ().Name, ItemType.Name),
				                             "item");
			}

			List<ListViewItem.ListViewSubItem> subitems = GetItemSubItems (item);

			var result = new ListViewItem (subitems.ToArray (), 0);
			// Records which object produced the row, so UpdateItem, GetReflectedItem and
			// GetViewItem can find it later.
			this.reflectedItems[result] = item;
			Items.Add (result);

			return result;
		}

		private List<string> GetItemValues (object item)
		{
			var values = new List<string> ();

			foreach (ColumnHeader header in Columns)
			{
				var propinfo = (PropertyInfo)header.Tag;

				values.Add (GetValueText (propinfo, item));
			}

			return values;
		}

		private List<ListViewItem.ListViewSubItem> GetItemSubItems (object item)
		{
			var subitems = new List<ListViewItem.ListViewSubItem> ();

			foreach (var text in GetItemValues (item))
			{
				subitems.Add (new ListViewItem.ListViewSubItem { Text = text });
			}

			return subitems;
		}

		/// <summary>
		/// If a getter throws, the cell shows the formatted innermost exception instead of a value,
		/// so one failing property does not stop the row being added. A null value shows as empty
		/// text.
		/// </summary>
		private static string GetValueText (PropertyInfo info, object item)
		{
			try
			{
				object value = info.GetValue (item, null);

				return value != null ? value.ToString () : "";
			}
			catch (Exception ex)
			{
				return ExceptionFormatter.FormatInnermostUser (ex);
			}
		}

		public void AddRange (IEnumerable items)
		{
			foreach (object item in items)
			{
				Add (item);
			}
		}

		public Type ItemType
		{
			get;
			private set;
		}

		/// <summary>
		/// Uses the first BrowsableAttribute found, inherited ones included. A property with no
		/// such attribute counts as browsable.
		/// </summary>
		private static Boolean IsBrowsable (ICustomAttributeProvider info)
		{
			object[] attrs = info.GetCustomAttributes (typeof (BrowsableAttribute), true);

			foreach (BrowsableAttribute attr in attrs)
			{
				return attr.Browsable;
			}

			return true;
		}

		/// <summary>
		/// Rereads every column value from the mapped object and writes only the cells whose text
		/// changed. The item must have been created by Add, or the dictionary lookup throws.
		/// </summary>
		public void UpdateItem (ListViewItem item)
		{
			List<string> subitems = GetItemValues (this.reflectedItems[item]);

			if (subitems.Count > 0)
			{
				for (int i = 0; i < subitems.Count; i++)
				{
					if (item.SubItems[i].Text != subitems[i])
					{
						item.SubItems[i].Text = subitems[i];
					}
				}
			}
		}

		public TItem GetReflectedItem<TItem> (ListViewItem item)
		{
			return (TItem)this.reflectedItems[item];
		}

		/// <summary>
		/// Scans the rows in order and matches by reference, so an equal but separate object is not
		/// found. It returns null when nothing matches.
		/// </summary>
		public ListViewItem GetViewItem (Object item)
		{
			foreach (ListViewItem viewItem in Items)
			{
				var refItem = GetReflectedItem<Object> (viewItem);

				if (refItem == item)
				{
					return viewItem;
				}
			}

			return null;
		}

		private class GeneralItemComparer : IComparer
		{
			#region IComparer Members

			/// <summary>
			/// Compares the clicked column's cell text ordinally, so numbers sort as text: "10"
			/// comes before "9". Descending order just negates the result.
			/// </summary>
			public int Compare (object x, object y)
			{
				var first = (ListViewItem)x;
				var second = (ListViewItem)y;

				int result = String.CompareOrdinal (first.SubItems[this.Column].Text, second.SubItems[this.Column].Text);

				if (this.Order == SortOrder.Descending)
				{
					result = -result;
				}

				return result;
			}

			#endregion

			public int Column
			{
				get;
				set;
			}

			public SortOrder Order
			{
				get;
				set;
			}

			public GeneralItemComparer()
			{
				this.Column = 0;
				this.Order = SortOrder.Ascending;
			}

		}

		private readonly GeneralItemComparer sorter = new GeneralItemComparer ();

		/// <summary>
		/// Clicking the current sort column again flips the order. Clicking a different column
		/// keeps the current order and only switches the column.
		/// </summary>
		private void PropertyListViewColumnClick (object sender, ColumnClickEventArgs e)
		{
			if (this.sorter.Column == e.Column)
			{
				this.sorter.Order = this.sorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
			}

			ListViewItemSorter = this.sorter;
			this.sorter.Column = e.Column;
			Sort ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose ();
			}

			base.Dispose (disposing);
		}

		private void InitializeComponent ()
		{
			SuspendLayout ();

			FullRowSelect = true;
			HideSelection = false;
			this.Sorting = SortOrder.Ascending;
			this.ColumnClick += PropertyListViewColumnClick;

			ResumeLayout (false);
		}

		private IContainer components;
	}
}
