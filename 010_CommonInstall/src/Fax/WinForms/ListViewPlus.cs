/*
 * Extends the WinForms list view with column hiding and virtual-mode safeguards. ShowHeader hides
 * a column by saving its width in HiddenColumnSizes and zeroing it, then restores that width
 * later. IsHeaderVisible reads the same dictionary, and WndProc uses it to block drag-resizing of
 * hidden columns.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Fax.WinForms
{
	public class ListViewPlus : ListView
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Maps a column index to its width before ShowHeader hid it; an entry exists only while
		/// that column is hidden.
		/// </summary>
		Dictionary<int, int> HiddenColumnSizes = new Dictionary<int, int>();

		public ListViewPlus()
		{
			InitializeComponent();
			DoubleBuffered = true;
		}

		const int WmNotify = 0x4E;

		// Comctl32 structures for header notifications
		[StructLayout(LayoutKind.Sequential)]
		private struct Nmhdr
		{
			public IntPtr hwndFrom;
			public IntPtr idFrom;
			public int    code;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct Nmheader
		{
			public Nmhdr hdr;
			public int   iItem;
			public int   iButton;
		}
		const int HdnFirst = -300;
		const int HdnBegintracka = HdnFirst -  6;
		const int HdnBegintrackw = HdnFirst - 26;

		/// <summary>
		/// Do not allow drag of columns with zero width.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WmNotify)
			{
				Nmheader nmheader = (Nmheader) m.GetLParam(typeof(Nmheader));
				if (nmheader.hdr.code == HdnBegintracka || nmheader.hdr.code == HdnBegintrackw)
				{
					if (!IsHeaderVisible(nmheader.iItem))
					{
						// A nonzero result cancels the begin-track, so a hidden column cannot be
						// dragged back open.
						m.Result = (IntPtr) 1;
						return;
					}
				}
			}
			base.WndProc(ref m);
		}

		protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
		{
			base.OnRetrieveVirtualItem(e);
			if (e.Item != null)
			{
				foreach (ListViewItem.ListViewSubItem sub in e.Item.SubItems)
				{
					// Sub-item texts of exactly 260 characters get one trailing space, becoming
					// 261 long.
					if (sub.Text.Length == 260)
					{
						sub.Text = sub.Text + " ";
					}
				}
			}
		}

		new public int VirtualListSize
		{
			get { return base.VirtualListSize; }
			[System.Diagnostics.DebuggerNonUserCode]
			set
			{
				if (VirtualMode && View == View.Details)
				{
					// If the top row lies past the new end, scroll first: top index 50 with a new
					// size of 10 moves TopItem to Items[9].
					if (TopItem != null && value > 0 && TopItem.Index > value - 1)
					{
						TopItem = Items[value - 1];
					}
				}

				try
				{
					base.VirtualListSize = value;
				}
				catch
				{
				}
			}
		}

		public void ShowHeader(int iHeaderIndex, bool bShow)
		{
			bool state = IsHeaderVisible(iHeaderIndex);
			if (bShow != state)
			{
				if (bShow)
				{
					// Being hidden implies a saved width exists, so this lookup succeeds, and the
					// entry is dropped once restored.
					Columns[iHeaderIndex].Width = HiddenColumnSizes[iHeaderIndex];
					HiddenColumnSizes.Remove(iHeaderIndex);
				}
				else
				{
					HiddenColumnSizes[iHeaderIndex] = Columns[iHeaderIndex].Width;
					Columns[iHeaderIndex].Width = 0;
				}
			}
		}

		public bool IsHeaderVisible(int iHeaderIndex)
		{
			// A zero-width column counts as hidden only when ShowHeader stored its width, so
			// columns sized to zero otherwise still report visible.
			return Columns[iHeaderIndex].Width != 0 || !HiddenColumnSizes.ContainsKey(iHeaderIndex);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
