/*
 * Static helpers for WinForms ListViews: sorting on a column click, saving and restoring the
 * selection by subitem text, bold fonts, lookups by text, padding subitems, and showing or hiding
 * an item by adding or removing it. Sort keeps its state in the list's ListViewItemSorter and
 * reuses it across clicks to flip the direction on the same column. PrepareSortedListForRefresh
 * clears that state, so the next Sort starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WelleTec.Tools.Types;
using System.Drawing;

namespace WelleTec.Tools.UI
{
    public class ListViews
    {
        public static void PrepareSortedListForRefresh(ListView lv)
        {
            lv.Sorting = SortOrder.None;	// Turn sorting off
            lv.ListViewItemSorter = null;	// remove the sorter
        }

        private class ListViewItemComparer : System.Collections.IComparer
        {
            public int col;
            public SortOrder order;

            public System.TypeCode type;

            public ListViewItemComparer()
            {
                col = 0;
            }
            public ListViewItemComparer(int _col, SortOrder _order, System.TypeCode _type)
            {
                col = _col;
                order = _order;
                type = _type;
            }
            /// <summary>
            /// Each argument must be a ListViewItem with at least col+1 subitems. If either text
            /// fails to parse as the chosen type, that pair is compared as plain strings instead;
            /// for example, "12" against "n/a" under Int32.
            /// </summary>
            public int Compare(object x, object y)
            {
                ListViewItem ItemX = (ListViewItem)x;
                ListViewItem ItemY = (ListViewItem)y;

                string strItemX = ItemX.SubItems[col].Text;
                string strItemY = ItemY.SubItems[col].Text;

                int iCompareTo = 0;
                try
                {
                    switch (type)
                    {
                        case TypeCode.Int32:
                            iCompareTo = (Convert.ToInt32(strItemX) - Convert.ToInt32(strItemY));
                            break;
                        case TypeCode.Double:
                            iCompareTo = Convert.ToDouble(strItemX).CompareTo(Convert.ToDouble(strItemY));
                            break;
                        case TypeCode.DateTime:
                            iCompareTo = DateTime.Compare(Convert.ToDateTime(strItemX), Convert.ToDateTime(strItemY));
                            break;
                        default:
                            iCompareTo = String.Compare(strItemX, strItemY);
                            break;
                    }
                }
                catch (Exception)
                {
                    iCompareTo = String.Compare(strItemX, strItemY);
                }

                // Any order other than Descending, including None, sorts ascending.
                if (order == SortOrder.Descending)
                    iCompareTo = -iCompareTo;

                return iCompareTo;
            }

        }

        public static void Sort(ListView lv, ColumnClickEventArgs e, TypeCode type)
        {
            ListViewItemComparer ColComparer = null;
            SortOrder SortBy = lv.Sorting;

            // A sorter is reused only if it is exactly this comparer type. Clicking the column it
            // already sorts flips the direction: None or Ascending becomes Descending, and
            // Descending becomes Ascending. A click on another column keeps lv.Sorting.
            if ((lv.ListViewItemSorter != null) && (lv.ListViewItemSorter.GetType() == typeof(ListViewItemComparer)))
            {
                ColComparer = (ListViewItemComparer)lv.ListViewItemSorter;
                if (ColComparer != null && ColComparer.col == e.Column)
                    SortBy = ((lv.Sorting == SortOrder.Ascending || lv.Sorting == SortOrder.None) ? SortOrder.Descending : SortOrder.Ascending);
            }
            if (type == TypeCode.Object)
            {
                // guess type by samples
                type = TypeCode.String;
                System.Collections.SortedList ListSmp = new System.Collections.SortedList();
                foreach (ListViewItem item in lv.Items)
                {
                    type = Reflections.GetTypeOfValue(item.SubItems[e.Column].Text);
                    if (ListSmp.Contains(type))
                        ListSmp[type] = (int)ListSmp[type] + 1;
                    else
                        ListSmp.Add(type, 1);
                }
                // TypeCode.Object asks for the type to be guessed from the column's values.
                // SortedList keeps its keys ordered by TypeCode value, so index 0 is the smallest
                // TypeCode seen, and the counts don't affect the choice. With no items, the type
                // stays String.
                if (ListSmp.Count > 0)
                    type = (TypeCode)ListSmp.GetKey(0);
            }
            // A new comparer takes the current or flipped direction and is installed as the
            // sorter. The method then returns without calling Sort or setting Sorting.
            if (ColComparer == null)
            {
                ColComparer = new ListViewItemComparer(e.Column, SortBy, type);
                lv.ListViewItemSorter = ColComparer;
                return;
            }

            ColComparer.col = e.Column;
            ColComparer.order = SortBy;
            ColComparer.type = type;

            // Sort is called directly only when the direction hasn't changed; otherwise the new
            // direction is applied through Sorting.
            if (lv.Sorting == SortBy)
                lv.Sort();
            else
                lv.Sorting = SortBy;
        }

        /// <summary>
        /// Returns the text of subitem iSubItem of each selected item, in selection order.
        /// </summary>
        public static string[] RememberSelection(ListView lv, int iSubItem)
        {
            string[] astrSels = new string[lv.SelectedItems.Count];
            int i = 0;
            foreach (ListViewItem itm in lv.SelectedItems)
                astrSels[i++] = itm.SubItems[iSubItem].Text;

            return astrSels;
        }

        public static void RestoreSelection(ListView lv, string[] astrSels, int iSubItem)
        {
            foreach (string item in astrSels)
            {
                // Each saved text selects only the first item that matches it. Existing selections
                // are not cleared, so the restored items are added to what is already selected.
                ListViewItem itm = FindItemByText(lv, item, iSubItem);
                if (itm != null)
                    itm.Selected = true;
            }
        }

        public static void MakeItemBold(ListViewItem lvi)
        {
            lvi.Font = CreateBoldFont(lvi.Font);
        }

        private static Font CreateBoldFont(Font font)
        {
            // Builds a new Font that keeps the family, the size and the existing style flags, and
            // adds Bold.
            return new Font(font.FontFamily, font.Size, font.Style | FontStyle.Bold);
        }

        public static void MakeItemBold(ListViewItem.ListViewSubItem lvsi)
        {
            lvsi.Font = CreateBoldFont(lvsi.Font);
        }

        public static ListViewItem FindItemByText(ListView lv, string strText, int iSubItem)
        {
            // Returns the first item whose subitem text compares equal under CompareTo, a
            // culture-sensitive comparison, or null if none does. Every item needs at least
            // iSubItem+1 subitems.
            foreach (ListViewItem itm in lv.Items)
                if (itm.SubItems[iSubItem].Text.CompareTo(strText) == 0)
                    return itm;

            return null;
        }

        public static ListViewItem.ListViewSubItem GetSubItem(ListViewItem lvi, int iItm)
        {
            // Adds empty subitems until the index exists. For example, an item holding only its
            // own text (one subitem) asked for index 3 gets three empty ones.
            while (lvi.SubItems.Count <= iItm)
                lvi.SubItems.Add("");

            return lvi.SubItems[iItm];
        }

        public static ColumnHeader FindColumnByText(ListView lv, string strText)
        {
            foreach (ColumnHeader hdr in lv.Columns)
                if (hdr.Text.CompareTo(strText) == 0)
                    return hdr;

            return null;
        }

        public static void ShowItem(ListView lv, ListViewItem itm, bool bShow)
        {
            // Nothing changes when the item is already in the requested state.
            bool bCurrent = lv.Items.Contains(itm);
            if (bShow != bCurrent)
            {
                if (bShow)
                    lv.Items.Add(itm);
                else
                    lv.Items.Remove(itm);
            }
        }
    }
}
