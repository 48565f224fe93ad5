/*
 * Shows a list of traces with name, description and level, and lets the user change the level of
 * the selected rows through an owner-drawn combo box. Each row's Tag holds a copy of the trace as
 * it was added, while the Value column text holds the edited level. TracesChanged compares the
 * two, AcceptChanges copies the text into the Tags, and Traces returns new proxies carrying the
 * edited levels. Column widths are kept as proportions captured by InitColumns and reapplied on
 * each resize. The combo's drop-down width is measured on the first paint.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelleTec.Tools.Diagnostics
{
	public class EzTraceControl : System.Windows.Forms.UserControl
	{
		// Members

		private bool bAutoResizeColumns = true;

		// Child controls

        private System.Windows.Forms.ListView listSwitches;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.ComboBox comboValue;

		// Private data

		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Width of the list not taken by columns, found as the list width minus the sum of the
		/// column widths when InitColumns last ran.
		/// </summary>
		private int iListNonColumnWidth;
		/// <summary>
		/// Column widths as last set or measured; OnResize compares them with the live widths to
		/// notice a column that was dragged or changed through a width property.
		/// </summary>
		private int[] aiListColumnWidths;
		/// <summary>
		/// Each column's share of the column area, e.g. 70 of 280 pixels gives 0.25; null until
		/// InitColumns has run.
		/// </summary>
		private float[] afListColumnSizes;

		/// <summary>
		/// Created from the first DrawItem event's ForeColor and reused for every later item.
		/// </summary>
		private SolidBrush foreColorBrush;
		/// <summary>
		/// X offset inside a drop-down item where the description starts, set on the first paint.
		/// </summary>
		private float fComboDescLeft;
		/// <summary>
		/// Guards OnPaint so the drop-down measurement happens once.
		/// </summary>
		private bool bCalculatedSize = false;

		// Constructor

		public EzTraceControl()
		{
			InitializeComponent();
            
            // The combo stays disabled until a row is selected; listSwitches_SelectedIndexChanged
            // turns it on.
            comboValue.Enabled = false;
            SetupTraceCombo();
		    // Captures the designer column layout as proportions, which OnResize then keeps.
		    InitColumns();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#endregion

        // Public interface

        public void ClearTraces()
        {
            listSwitches.Items.Clear();
        }
        public void AddTrace(EzTraceProxy trace)
        {
            // See if an entry already exists for this trace
            bool bFound = false;
            // Duplicates are matched by DisplayName ignoring case, so the first trace with a given
            // name wins and later ones are dropped.
            foreach (ListViewItem item in listSwitches.Items)
            {
                if (String.Compare(trace.DisplayName, item.Text, true) == 0)
                {
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                EzTraceProxy traceCopy = new EzTraceProxy(trace); // Create a copy, since we don't want changes to apply unless Ok is chosen
                // The list sorts ascending, so the new row lands in name order; its columns are
                // Name, Description and Value as subitems 0, 1 and 2.
                ListViewItem item = listSwitches.Items.Add(traceCopy.DisplayName);
                item.SubItems.Add(traceCopy.Description);
                item.SubItems.Add(traceCopy.Level.ToString());
                // The Tag keeps the unedited copy, while the combo edits only the Value text, and
                // TracesChanged compares the two.
                item.Tag = traceCopy; 
            }
        }
        public void AddTraces(ICollection collection)
        {
            foreach (object trace in collection)
            {
                EzTraceProxy traceProxy;
                // Elements must be EzTrace or EzTraceProxy; any other type makes the cast throw
                // InvalidCastException.
                if (trace is EzTrace)
                    traceProxy = new EzTraceProxy((EzTrace)trace);
                else
                    traceProxy = (EzTraceProxy)trace;
                AddTrace(traceProxy);
            }
        }
        public ICollection Traces
        {
            get 
            { 
                ArrayList list = new ArrayList();
                foreach (ListViewItem item in listSwitches.Items)
                {
                    // Each row gives a new proxy with the displayed name, description and edited
                    // level, parsed back from the Value text with Enum.Parse, while Real still
                    // points at the trace the row came from.
                    list.Add(new EzTraceProxy(item.Text, item.SubItems[1].Text, (System.Diagnostics.TraceLevel)Enum.Parse(typeof(System.Diagnostics.TraceLevel), item.SubItems[2].Text), ((EzTraceProxy)item.Tag).Real));
                }
                return list;
            }
        }
        public bool TracesChanged
        {
            get
            {
                bool bChanged = false;
                foreach (ListViewItem item in listSwitches.Items)
                {
                    System.Diagnostics.TraceLevel level1 = ((EzTraceProxy)item.Tag).Level;
                    System.Diagnostics.TraceLevel level2 = (System.Diagnostics.TraceLevel)Enum.Parse(typeof(System.Diagnostics.TraceLevel), item.SubItems[2].Text);
                    // True if any row's displayed level differs from the level in its Tag copy;
                    // false for an empty list.
                    bChanged |= (level1 != level2);
                }
                return bChanged;
            }
        }
        public void AcceptChanges()
        {
            // Copies displayed levels into the Tag copies only, so TracesChanged then reports
            // false; the real traces are not changed here.
            foreach (ListViewItem item in listSwitches.Items)
            {
                ((EzTraceProxy)item.Tag).Level = (System.Diagnostics.TraceLevel)Enum.Parse(typeof(System.Diagnostics.TraceLevel), item.SubItems[2].Text);
            }
        }

		// Automatically resize columns if control is resized

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e); 

			// Skipped when auto-resize is off and until InitColumns has filled afListColumnSizes.
			if (bAutoResizeColumns && afListColumnSizes != null)
			{
				bool bReinitColumns = false;
				for (int i = 0; i < listSwitches.Columns.Count; i++)
				{
					// A mismatch means a column was resized since the last pass, so the
					// proportions are recomputed from the current layout before being applied.
					if (aiListColumnWidths[i] != listSwitches.Columns[i].Width)
					{
						bReinitColumns = true;
					}
				}
				if (bReinitColumns)
					InitColumns();
				for (int i = 0; i < listSwitches.Columns.Count; i++)
				{
					// Each column gets its share of the new column area, e.g. share 0.25 with a
					// 420-pixel list and 20 non-column pixels gives (int)(0.25 * 400) = 100.
					listSwitches.Columns[i].Width = (int)(afListColumnSizes[i] * (listSwitches.Width - iListNonColumnWidth));
					aiListColumnWidths[i] = listSwitches.Columns[i].Width;
				}
			}
		}

		// Adjust the size of the descriptions in the combo switch control's drop-down list to accomodate long names

		protected override void OnPaint(PaintEventArgs e)
		{
			// Measuring needs a Graphics object, so it waits for the first paint and uses the
			// combo's font.
			if (!bCalculatedSize)
			{
				bCalculatedSize = true;
				float comboTextSize = 0;
				float comboDescSize = 0;
				for (int i = 0; i < TraceLevelHelper.ComboValues.Length; i++)
				{
					string strComboValue = TraceLevelHelper.ComboValues[i];
					string strComboDesc = TraceLevelHelper.ComboDescriptions[i];
					SizeF sizeText = e.Graphics.MeasureString(strComboValue, comboValue.Font);
					if (sizeText.Width > comboTextSize) comboTextSize = sizeText.Width;
					SizeF sizeDesc = e.Graphics.MeasureString(strComboDesc, comboValue.Font);
					if (sizeDesc.Width > comboDescSize) comboDescSize = sizeDesc.Width;
				}
				// Widest value plus 10, plus widest description plus 5; with 40 and 120 pixels the
				// drop-down is 175 wide and descriptions start at 50.
				comboValue.DropDownWidth = (int)(comboTextSize + 10 + comboDescSize + 5);
				fComboDescLeft = comboTextSize + 10; // 10 is width of combo's button
			}

			base.OnPaint (e);
		}
		
		// Private methods

        private void SetupTraceCombo()
        {
            comboValue.Items.Clear();
            comboValue.Items.AddRange(TraceLevelHelper.ComboValues);
            // Selects the first level so SelectedIndex is valid; MaxDropDownItems lets every value
            // show without scrolling.
            comboValue.SelectedIndex = 0;
            comboValue.MaxDropDownItems = TraceLevelHelper.ComboValues.Length;
        }
		private void InitColumns()
		{
			iListNonColumnWidth = listSwitches.Width;
			aiListColumnWidths = new int[listSwitches.Columns.Count];
			for (int i = 0; i < listSwitches.Columns.Count; i++)
			{
				// Subtracting each column leaves the non-column width, e.g. a 300-pixel list with
				// columns totalling 280 leaves 20.
				iListNonColumnWidth -= listSwitches.Columns[i].Width;
				aiListColumnWidths[i] = listSwitches.Columns[i].Width;
			}
			afListColumnSizes = new float[listSwitches.Columns.Count];
			for (int i = 0; i < listSwitches.Columns.Count; i++)
			{
				afListColumnSizes[i] = (float)listSwitches.Columns[i].Width / 
					((float)(listSwitches.Width - iListNonColumnWidth)); // Calculate percent of width this column takes
			}
		}

        /// <summary>
        /// The field starts true, so this DefaultValue(true) makes the designer serialize the
        /// setting only when it is false.
        /// </summary>
        [Browsable(true), Category("Appearance"), Description("Indicates whether columns will maintain their relative sizes as the control is resized."), DefaultValue(true)]
        public bool AutoResizeColumns
        {
            get { return bAutoResizeColumns; }
            set { bAutoResizeColumns = value; }
        }
        [Browsable(true), Category("Appearance"), Description("The width of 'Name' column.")]
        public int NameColumnWidth
        {
            // Columns are addressed by fixed index: 0 is Name, 1 is Description, 2 is Value.
            get { return listSwitches.Columns[0].Width; }
            // Setting a width makes the next OnResize see a mismatch and rebuild the proportions
            // around it.
            set { listSwitches.Columns[0].Width = value; }
        }
        [Browsable(true), Category("Appearance"), Description("The width of 'Description' column.")]
        public int DescriptionColumnWidth
        {
            get { return listSwitches.Columns[1].Width; }
            set { listSwitches.Columns[1].Width = value; }
        }
        [Browsable(true), Category("Appearance"), Description("The width of 'Value' column.")]
        public int ValueColumnWidth
        {
            get { return listSwitches.Columns[2].Width; }
            set { listSwitches.Columns[2].Width = value; }
        }
        [Browsable(true), Category("Appearance"), Description("The text for the 'Name' column."), Localizable(true)]
        public string NameColumnText
        {
            get { return listSwitches.Columns[0].Text;  }
            set { listSwitches.Columns[0].Text = value; }
        }
        [Browsable(true), Category("Appearance"), Description("The text for the 'Description' column."), Localizable(true)]
        public string DescriptionColumnText
        {
            get { return listSwitches.Columns[1].Text;  }
            set { listSwitches.Columns[1].Text = value; }
        }
        [Browsable(true), Category("Appearance"), Description("The text for the 'Value' column."), Localizable(true)]
        public string ValueColumnText
        {
            get { return listSwitches.Columns[2].Text;  }
            set { listSwitches.Columns[2].Text = value; }
        }

    /// <summary>
    /// Builds the list with three detail columns, full-row select, kept selection and ascending
    /// sort, and the owner-drawn drop-down-list combo anchored bottom-right; the three handlers
    /// wired here drive the editing.
    /// </summary>
    private void InitializeComponent() {
      this.listSwitches = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.comboValue = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // listSwitches
      // 
      this.listSwitches.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right);
      this.listSwitches.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
      this.listSwitches.FullRowSelect = true;
      this.listSwitches.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.listSwitches.HideSelection = false;
      this.listSwitches.Location = new System.Drawing.Point(0, 0);
      this.listSwitches.Name = "listSwitches";
      this.listSwitches.Size = new System.Drawing.Size(288, 124);
      this.listSwitches.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.listSwitches.TabIndex = 6;
      this.listSwitches.View = System.Windows.Forms.View.Details;
      this.listSwitches.SelectedIndexChanged += new System.EventHandler(this.listSwitches_SelectedIndexChanged);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "Name";
      this.columnHeader1.Width = 63;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Description";
      this.columnHeader2.Width = 141;
      // 
      // columnHeader3
      // 
      this.columnHeader3.Text = "Value";
      // 
      // comboValue
      // 
      this.comboValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.comboValue.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.comboValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboValue.Location = new System.Drawing.Point(200, 128);
      this.comboValue.Name = "comboValue";
      this.comboValue.Size = new System.Drawing.Size(84, 21);
      this.comboValue.TabIndex = 5;
      this.comboValue.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboValue_DrawItem);
      this.comboValue.SelectionChangeCommitted += new System.EventHandler(this.comboValue_SelectionChangeCommitted);
      // 
      // EzTraceControl
      // 
      this.Controls.Add(this.listSwitches);
      this.Controls.Add(this.comboValue);
      this.Name = "EzTraceControl";
      this.Size = new System.Drawing.Size(288, 152);
      this.ResumeLayout(false);

    }
    #region Event handlers

        /// <summary>
        /// Writes the chosen value into the Value column of every selected row; only the text
        /// changes, and Traces, TracesChanged and AcceptChanges later parse it as a TraceLevel.
        /// </summary>
        private void comboValue_SelectionChangeCommitted(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listSwitches.SelectedItems)
            {
                item.SubItems[2].Text = TraceLevelHelper.ComboValues[comboValue.SelectedIndex];
            }

        }
		private void listSwitches_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When a different selection is made, show the selected trace level in the combo switch
            if (listSwitches.SelectedItems.Count > 0)
            {
                string strLevel = listSwitches.SelectedItems[0].SubItems[2].Text;
                for (int i = 1; i < listSwitches.SelectedItems.Count; i++)
                {
                    if (strLevel.CompareTo(listSwitches.SelectedItems[i].SubItems[2].Text) != 0) // Don't show selected trace if multiple entries selected are different
                    {
                        strLevel = null;
                        break;
                    }
                }
                // When all selected rows share a level the combo shows it; mixed levels fall back
                // to the first entry.
                if (strLevel != null)
                    comboValue.SelectedIndex = comboValue.Items.IndexOf(strLevel);
                else
                    comboValue.SelectedIndex = 0;
                comboValue.Enabled = true;
            }
            else
            {
                comboValue.Enabled = false;
            }
        }
		private void comboValue_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (foreColorBrush == null)
				foreColorBrush = new SolidBrush(e.ForeColor);

			// Get appropriate brush
			Brush brush = ((e.State & DrawItemState.Selected) != 0) ? SystemBrushes.HighlightText : foreColorBrush;

			if ((e.State & DrawItemState.Disabled) == 0)
				e.DrawBackground();
			e.Graphics.DrawString(TraceLevelHelper.ComboValues[e.Index], e.Font, brush, e.Bounds.Left, e.Bounds.Top); 
			// Descriptions are drawn only in the open list, not in the edit portion, offset by
			// fComboDescLeft from OnPaint.
			if (comboValue.DroppedDown && (e.State & DrawItemState.ComboBoxEdit) == 0)
			{
				e.Graphics.DrawString(TraceLevelHelper.ComboDescriptions[e.Index], e.Font, brush, e.Bounds.Left + fComboDescLeft, e.Bounds.Top);
			}
			e.DrawFocusRectangle();
		}

		
		#endregion
	}
}
