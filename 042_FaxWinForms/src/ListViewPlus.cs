/*
 * Extends ListView so columns can be hidden by setting their width to 0 while remembering the
 * previous width, and intercepts header notifications so a hidden column cannot be dragged back
 * open. Also guards changes to the virtual list size and pads sub-item text that is exactly 260
 * characters long.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Fax.WinForms {
	public partial class ListViewPlus : ListView {
		const int WM_NOTIFY = 0x004E;
		/// <summary>
		/// Win32 header notification codes: HDN_FIRST is -300, so the ANSI begin-track code is -306
		/// and the Unicode one -326.
		/// </summary>
		const int HDN_FIRST = (0 - 300);
		const int HDN_BEGINTRACKA = (HDN_FIRST - 6);
		const int HDN_BEGINTRACKW = (HDN_FIRST - 26);
		
		/// <summary>
		/// Layouts matching Win32 NMHDR and NMHEADER, used to read the notification's lParam.
		/// </summary>
		private struct NMHDR {
			public IntPtr hwndFrom;
			public IntPtr idFrom;
			public int code;
		}

		private struct NMHEADER {
			public NMHDR hdr;
			public int iItem;
			public int iButton;
		}
		
		/// <summary>
		/// Column index to width before hiding; an entry exists only while that column is hidden.
		/// </summary>
		private Dictionary<int, int> HiddenColumnSizes = new Dictionary<int, int>();
		
		public ListViewPlus() {
			InitializeComponent();
			DoubleBuffered = true;
		}

		protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e) {
			base.OnRetrieveVirtualItem(e);
			if (e.Item != null) {
				foreach (ListViewItem.ListViewSubItem sub in e.Item.SubItems) {
					if (sub.Text.Length == 260) sub.Text = sub.Text + " ";
				}
			}
		}
		
		public new int VirtualListSize {
			[DebuggerNonUserCode()]
			set {
				if (VirtualMode && View == System.Windows.Forms.View.Details && TopItem != null)
				{
					// Moves the top item to the last remaining row before shrinking, if it would
					// fall past the new end.
					if (value > 0 && TopItem.Index > value - 1) TopItem = Items[value - 1];
				}
				try {
					base.VirtualListSize = value;
				} catch {
					//ignore
				}
			}
			get {
				return base.VirtualListSize;
			}
		}
		
		public void ShowHeader(int iHeaderIndex, bool bShow) {
			bool bCur = IsHeaderVisible(iHeaderIndex);
			// Hiding a hidden column or showing one that is not in the dictionary is a no-op,
			// because IsHeaderVisible already matches.
			if (bShow != bCur) {
				if (bShow) {
					Columns[iHeaderIndex].Width = HiddenColumnSizes[iHeaderIndex];
					HiddenColumnSizes.Remove(iHeaderIndex);
				} else {
					HiddenColumnSizes[iHeaderIndex] = Columns[iHeaderIndex].Width;
					Columns[iHeaderIndex].Width = 0;
				}
			}
		}
		
		public bool IsHeaderVisible(int iHeaderIndex) {
			// A column set to width 0 elsewhere, without a saved entry, still counts as visible.
			return Columns[iHeaderIndex].Width != 0 || (!HiddenColumnSizes.ContainsKey(iHeaderIndex));
		}
		
		protected override void WndProc(ref Message m) {
			if ((m.Msg == WM_NOTIFY)) {
				var nm = (NMHEADER)m.GetLParam(typeof(NMHEADER));
				if (nm.hdr.code == HDN_BEGINTRACKA || nm.hdr.code == HDN_BEGINTRACKW) {
					if (!IsHeaderVisible(nm.iItem)) {
						// A nonzero result cancels the drag for hidden columns.
						m.Result = (IntPtr)1;
						return;
					}
				}
			}
			base.WndProc(ref m);
		}
	}
}
