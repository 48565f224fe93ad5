using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace WelleTec.Tools.UI.Wizard
{
	public partial class WizardListPage : WizardPage
	{
		/// <summary>
		/// Type whose properties are the current columns; null forces the next fill to rebuild
		/// them.
		/// </summary>
		private Type lastCur;
		/// <summary>
		/// With the default of 1, Next stays disabled until one item is checked or highlighted; 0
		/// keeps it enabled even with an empty list.
		/// </summary>
		private int minimumSelectedItems = 1;
		/// <summary>
		/// 0 means no upper limit on checked or highlighted items.
		/// </summary>
		private int maximumSelectedItems = 0;

		#region Constructors
		public WizardListPage()
		{
			InitializeComponent();
		}
		#endregion

		#region Methods
		[Flags]
		public enum AutoSizeType
		{
			Headers = 1,
			Items = 2,
			Both = Headers | Items
		}

		protected override void OnPageBegin()
		{
			base.OnPageBegin();

			// The list is refilled every time the page is entered, so it reflects the current
			// GetItems result.
			this.FillList();
		}

		/// <summary>
		/// Derived pages override this method to provide the list of items to display in the grid.
		/// </summary>
		/// <returns>A list of items to display in the grid.</returns>
		public virtual IEnumerable GetItems()
		{
			return new ArrayList();
		}

		/// <summary>
		/// Calls GetItems to obtain a list of items and fills the grid with the returned items.
		/// </summary>
		public void FillList()
		{
			this.Fill(GetItems());
		}

		/// <summary>
		/// Fills the grid with the provided items and sets column headers accordingly if there is at least one item in the enumeration.
		/// </summary>
		/// <param name="enumeration">A list of items to display in the grid.</param>
		private void Fill(IEnumerable enumeration)
		{
			// Clear removes columns as well as items, so lastCur is reset to make the columns be
			// rebuilt.
			list.Clear();
			this.lastCur = null;

			IEnumerator en = enumeration.GetEnumerator();
			// An empty sequence leaves the list without columns or rows. The sequence is
			// enumerated twice, so GetItems must return something that can be enumerated again.
			if (en.MoveNext())
			{
				// Only the first item's type decides the columns. Every row is then read by these
				// property names.
				CreateColumnsFromType(en.Current.GetType());
				CreateItemsFromCollection(enumeration);
			}

			UpdateUI();
		}

		/// <summary>
		/// Auto-size all columns to their minimum size.
		/// </summary>
		public void AutoSizeColumns()
		{
			AutoSizeColumns(AutoSizeType.Both, 150);
		}

		/// <summary>
		/// Creates the column headers in the grid as determined by the type given.  If the columns were already created for this type, nothing happens.
		/// </summary>
		/// <param name="type">The type to use for the column headers.</param>
		private void CreateColumnsFromType(Type type)
		{
			if (!type.Equals(lastCur))
			{
				PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
				ColumnHeader[] columns = new ColumnHeader[properties.Length];
				for (int i = 0; i < properties.Length; i++)
				{
					ColumnHeader col = new ColumnHeader();
					col.Text = properties[i].Name;
					columns[i] = col;
				}
				list.Columns.AddRange(columns);
				this.lastCur = type;
			}
		}

		/// <summary>
		/// Gets the property names from the list of columns in the grid and retrieves the values
		/// for each object in the enumeration, creating the list item rows one by one.
		/// </summary>
		/// <param name="enumeration">The list of items for which to create items.</param>
		private void CreateItemsFromCollection(IEnumerable enumeration)
		{
			foreach (object obj in enumeration)
			{
				CreateListItemFromObj(obj);
			}
		}

		/// <summary>
		/// Adds an item to the list based on the given data object.
		/// </summary>
		/// <param name="obj">The data containing the values to insert into the list as an item.</param>
		private void CreateListItemFromObj(object obj)
		{
			string[] subItems = new string[list.Columns.Count];

			foreach (ColumnHeader col in list.Columns)
			{
				object value = Tools.Types.Reflections.GetPropertyValue(col.Text, obj);
				// Each cell goes to its column's index, so the order matches the headers.
				subItems[col.Index] = (value != null ? value.ToString() : "(null)");
			}

			ListViewItem lvi = new ListViewItem(subItems);
			// The source object is kept so SelectedItems can return it.
			lvi.Tag = obj;
			list.Items.Add(lvi);
		}

		/// <summary>
		/// Resize columns so that they all fit nicely in the list.  Columns are sized on the basis of the headers, the items, or both,
		/// and are never wider than maxSize.
		/// </summary>
		/// <param name="type">Can be Headers, Items, or Both.  Basically indicates whether to expand on the basis of the header and/or the items.</param>
		/// <param name="maxSize">The maximum size the column should be.</param>
		private void AutoSizeColumns(AutoSizeType type, int maxSize)
		{
			list.BeginUpdate();
			// Size based on headers, if specified
			foreach (ColumnHeader col in this.list.Columns)
			{
				if ((type & AutoSizeType.Headers) != 0) // If we want to consider the headers
				{
					// -2 sizes the column to its header text.
					col.Width = -2; // First, size them based on the header
				}

				// Without Headers, this is simply the current width.
				int headerSize = col.Width; // Store the size of the header

				if ((type & AutoSizeType.Items) != 0 && list.Items.Count > 0) // If we want to consider the items
				{
					// -1 sizes the column to its widest item. It is skipped for an empty list,
					// which would shrink the column.
					col.Width = -1; // Automatically size column based on item
				}

				// Get the maximum of the two sizes, but only if the user specified that we should check BOTH
				if ((type & AutoSizeType.Both) == AutoSizeType.Both && col.Width < headerSize)
				{
					col.Width = headerSize;
				}

				if (maxSize >= 0 && col.Width > maxSize) // If there is a max and this column is larger than the max
				{
					col.Width = maxSize;
				}
			}
			list.EndUpdate();
		}

		private void UpdateUI()
		{
			// A minimum of 0 always enables Next.
			this.EnableNext = ((this.CheckBoxes ? this.list.CheckedItems.Count : this.list.SelectedItems.Count) >= this.minimumSelectedItems);
		}
		#endregion

		#region Properties
		[Browsable(true)]
		[Category("Appearance")]
		[DefaultValue("Page Message")]
		[Description("Text displayed as the content of this page above the list.")]
		public string PageMessage
		{
			get
			{
				return message.Text;
			}
			set
			{
				message.Text = value;
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[DefaultValue(true)]
		[Description("Get or set whether check boxes will be used for item selection.  If true, the SelectedItems property will return the checked items; if false, the SelectedItems property will return the items highlighted in the list view.")]
		public bool CheckBoxes
		{
			get
			{
				return this.list.CheckBoxes;
			}
			set
			{
				this.list.CheckBoxes = value;
				// Highlighting is limited to one row when check boxes are in use.
				this.list.MultiSelect = !value;
			}
		}

		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue(1)]
		[Description("Indicates how many items are required to be selected before Next can be chosen.  0 indicates none.")]
		public int MinimumSelectedItems
		{
			get
			{
				return this.minimumSelectedItems;
			}
			set
			{
				this.minimumSelectedItems = value;
			}
		}

		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue(0)]
		[Description("Indicates the maximum number of items that can be selected.  0 indicates no limit.")]
		public int MaximumSelectedItems
		{
			get
			{
				return this.maximumSelectedItems;
			}
			set
			{
				this.maximumSelectedItems = value;
			}
		}

		public IEnumerable SelectedItems
		{
			get
			{
				ArrayList selected = new ArrayList();
				foreach (ListViewItem lvi in (this.CheckBoxes ? (ICollection)this.list.CheckedItems : (ICollection)this.list.SelectedItems))
				{
					// Only checked rows are returned in check box mode.
					if (!this.CheckBoxes || lvi.Checked)
					{
						selected.Add(lvi.Tag);
					}
				}
				return selected;
			}
		}
		#endregion

		private void list_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			UpdateUI();
		}

		private void list_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// This event fires after the change, so the count already includes the new row. With a
			// maximum of 3, a fourth selection gives 4 > 3 and is undone.
			if (!this.CheckBoxes && e.IsSelected && this.maximumSelectedItems > 0 && this.list.SelectedItems.Count > this.maximumSelectedItems)
			{
				e.Item.Selected = false;
				MessageBoxPlus.Show(string.Format("No more than {0} items can be selected.", this.maximumSelectedItems), "Too many items selected");
			}
			UpdateUI();
		}

		private void list_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck fires before the state changes, so the count excludes this item. With a
			// maximum of 3 and 3 checked, the fourth gives 3 >= 3 and is refused.
			if (this.maximumSelectedItems > 0 && e.NewValue == CheckState.Checked && this.list.CheckedItems.Count >= this.maximumSelectedItems)
			{
				e.NewValue = CheckState.Unchecked;
				MessageBoxPlus.Show(string.Format("No more than {0} items can be checked.", this.maximumSelectedItems), "Too many items checked");
			}
		}
	}
}
