/*
 * A modeless find dialog searches a ListView one item at a time, wrapping around the ends.
 * FindNext and FindPrevious call Find with a step of +1 or -1. Find checks every column of each
 * item without regard to case, then selects, focuses and scrolls to the first match. Closing the
 * dialog by hand only hides it, so the search text is kept.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Modeless find box for a ListView: FindNext and FindPrevious select and show the next item,
	/// from the focused one on, whose text (any column) contains FindText, ignoring case.
	/// </summary>
	public class DlgFind : Form
	{
		private readonly TextBox textFind = new TextBox();
		private readonly Button buttonNext = new Button();
		private readonly Button buttonPrevious = new Button();

		public DlgFind(Form owner)
		{
			Owner = owner;
			Text = "Find";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			ClientSize = new Size(330, 40);
			textFind.SetBounds(8, 10, 150, 20);
			buttonNext.SetBounds(166, 8, 75, 23);
			buttonNext.Text = "Find &Next";
			buttonNext.Click += delegate { FindNext(); };
			buttonPrevious.SetBounds(247, 8, 75, 23);
			buttonPrevious.Text = "Find &Previous";
			buttonPrevious.Click += delegate { FindPrevious(); };
			Controls.AddRange(new Control[] { textFind, buttonNext, buttonPrevious });
			AcceptButton = buttonNext;
		}

		public ListView TargetListView { get; set; }

		public string FindText
		{
			get { return textFind.Text; }
			set { textFind.Text = value ?? ""; }
		}

		/// <summary>
		/// Hiding instead of closing keeps the dialog for the next search.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only a close by the user is turned into Hide. Other close reasons, such as the owner
			// closing, still close the form.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}

		public bool FindNext()
		{
			return Find(1);
		}

		public bool FindPrevious()
		{
			return Find(-1);
		}

		private bool Find(int step)
		{
			ListView list = TargetListView;
			if (list == null || list.Items.Count == 0 || FindText.Length == 0)
				return false;
			int count = list.Items.Count;
			// With no focused item, start sits one step outside the list, so n = 1 lands on item 0
			// going forward or on item count-1 going back.
			int start = list.FocusedItem != null ? list.FocusedItem.Index : (step > 0 ? -1 : count);
			// Each item is visited once, and the focused item comes last, at n = count.
			for (int n = 1; n <= count; n++)
			{
				// C# % keeps the sign of the left side, so count is added before the second %. For
				// example, with count 5, start 0 and step -1: -1 % 5 = -1, then (-1 + 5) % 5 = 4.
				ListViewItem item = list.Items[((start + n * step) % count + count) % count];
				foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
				{
					if (sub.Text.IndexOf(FindText, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						list.SelectedItems.Clear();
						item.Selected = item.Focused = true;
						item.EnsureVisible();
						return true;
					}
				}
			}
			return false;
		}
	}
}
