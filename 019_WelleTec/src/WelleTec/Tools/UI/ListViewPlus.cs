/*
 * A ListView that hides a column by shrinking it to zero width and later restores the width it
 * saved. It also stops the user from dragging a hidden column open again, and moves the top row
 * before a virtual list shrinks. HiddenColumnSizes is the shared state: ShowHeader fills and
 * empties it, and IsHeaderVisible and WndProc read it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI
{
    public class ListViewPlus : ListView
    {
        const int WM_NOTIFY = 0x004e;
        const int HDN_FIRST = (0 - 300);
        const int HDN_BEGINTRACKA = (HDN_FIRST - 6);
        const int HDN_BEGINTRACKW = (HDN_FIRST - 26);

        [StructLayout(LayoutKind.Sequential)]
        private struct NMHDR
        {
            public IntPtr hwndFrom;
            public IntPtr idFrom;
            public Int32 code;
        }

        // Struct to pass to WM_NOTIFY messages.
        [StructLayout(LayoutKind.Sequential)]
        private struct NMHEADER
        {
            public NMHDR hdr;
            public Int32 iItem;
            public Int32 iButton;
        }

        /// <summary>
        /// Maps a column index to the width it had when it was hidden. Only ShowHeader adds or
        /// removes keys.
        /// </summary>
        Dictionary<int, int> HiddenColumnSizes = new Dictionary<int, int>();

        public ListViewPlus()
        {
            this.InitializeComponent();
            this.DoubleBuffered = true;
        }

        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
        {
            base.OnRetrieveVirtualItem(e);

            if (e.Item != null)
            {
                foreach (ListViewItem.ListViewSubItem subItem in e.Item.SubItems)
                {
                    // Any subitem whose text is exactly 260 characters long gets a trailing space,
                    // which makes it 261.
                    if (subItem.Text.Length == 260)
                        subItem.Text += " ";
                }
            }
        }

        public new int VirtualListSize
        {
            get { return base.VirtualListSize; }
            set
            {
                // In Details virtual mode, a shrink below the current top row first moves the top
                // to the new last row. For example, TopItem.Index 50 with a value of 20 sets
                // TopItem to Items[19].
                if (VirtualMode && (View== View.Details) && (TopItem != null) && (value > 0) && (TopItem.Index > (value - 1)))
                    TopItem = Items[value - 1];

                // Any exception from the base setter is caught and discarded, so callers never see
                // it.
                try
                {
                    base.VirtualListSize = value;
                }
                catch { }
            }
        }

        public void ShowHeader(int iHeaderIndex, bool bShow)
        {
            bool bCurrent = IsHeaderVisible(iHeaderIndex);
            if (bShow != bCurrent)
            {
                if (bShow)
                {
                    // This branch is reached only for a column hidden through this method, so a
                    // saved width exists for it.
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
            // A zero width alone doesn't mean hidden. A column counts as hidden only when its
            // width is 0 and a width was saved for it, so a column sized to 0 some other way still
            // counts as visible.
            return ((Columns[iHeaderIndex].Width != 0) || !HiddenColumnSizes.ContainsKey(iHeaderIndex));
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NOTIFY)
            {
                NMHEADER hdr = (NMHEADER)m.GetLParam(typeof(NMHEADER));
                // Header begin-track notifications come in ANSI and wide forms. For a hidden
                // column the reply is 1, which stops the header from starting a resize, and the
                // base handler is skipped.
                if ((hdr.hdr.code == HDN_BEGINTRACKA) || (hdr.hdr.code == HDN_BEGINTRACKW))
                {
                    if (!IsHeaderVisible(hdr.iItem))
                    {
                        m.Result = new IntPtr(1);
                        return;
                    }
                }
            }
            base.WndProc(ref m);
        }
        #region Designer generated code
        // Required designer variable.
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        // InitializeComponent - Required method for Designer support
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
