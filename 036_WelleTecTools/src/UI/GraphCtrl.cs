/*
 * Plots a DataTable in a WinForms user control. Rows are split into groups by one column, and each
 * listed y column is drawn against an x column: as lines, or as hatched bars when there is no x
 * column or only one distinct x value. ScanExtremes walks the table to build per-group y ranges,
 * the sorted distinct x values, color assignments and a checkable legend tree. Each paint runs
 * RefreshData, which rescans only after a setter has flagged a change, then DrawScope draws the
 * grid and DrawData the series. Legend check states choose what is drawn and also set the y range
 * through MinMax.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Summary description for GraphCtrl.
	/// </summary>
	public class GraphCtrl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Chart surface: the paint and mouse handlers are attached to this panel, and GetGraphDesc
        /// and the selection drawing work in its client coordinates.
        /// </summary>
        private Panel pnlChart;
        private ComboBox cmbHatchStyle;
        private System.Windows.Forms.Splitter splitterV;
        /// <summary>
        /// Legend with checkboxes. Top-level nodes are groups tagged with GetGroupingKey, and their
        /// children are data columns tagged with GetDataKey; the drawing code finds nodes by these
        /// tags.
        /// </summary>
        private System.Windows.Forms.TreeView tvKey;
        /// <summary>
        /// Holds the chart and the hatch-style controls; its width is kept equal to the splitter's
        /// X position.
        /// </summary>
        private Panel panel1;
        private Label labelHatchStyle;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GraphCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pnlChart = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cmbHatchStyle = new System.Windows.Forms.ComboBox();
            this.labelHatchStyle = new System.Windows.Forms.Label();
            this.tvKey = new System.Windows.Forms.TreeView();
            this.splitterV = new System.Windows.Forms.Splitter();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlChart
            // 
            this.pnlChart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlChart.BackColor = System.Drawing.Color.Azure;
            this.pnlChart.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlChart.Cursor = System.Windows.Forms.Cursors.Cross;
            this.pnlChart.Location = new System.Drawing.Point(0, 24);
            this.pnlChart.Name = "pnlChart";
            this.pnlChart.Size = new System.Drawing.Size(288, 240);
            this.pnlChart.TabIndex = 1;
            this.pnlChart.SizeChanged += new System.EventHandler(this.pnlChart_SizeChanged);
            this.pnlChart.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnlChart_MouseUp);
            this.pnlChart.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlChart_Paint);
            this.pnlChart.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnlChart_MouseMove);
            this.pnlChart.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnlChart_MouseDown);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.pnlChart);
            this.panel1.Controls.Add(this.cmbHatchStyle);
            this.panel1.Controls.Add(this.labelHatchStyle);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(288, 264);
            this.panel1.TabIndex = 10;
            // 
            // cmbHatchStyle
            // 
            this.cmbHatchStyle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbHatchStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbHatchStyle.Location = new System.Drawing.Point(120, 0);
            this.cmbHatchStyle.Name = "cmbHatchStyle";
            this.cmbHatchStyle.Size = new System.Drawing.Size(168, 21);
            this.cmbHatchStyle.TabIndex = 6;
            this.cmbHatchStyle.SelectedIndexChanged += new System.EventHandler(this.cmbHatchStyle_SelectedIndexChanged);
            // 
            // labelHatchStyle
            // 
            this.labelHatchStyle.Location = new System.Drawing.Point(0, 5);
            this.labelHatchStyle.Name = "labelHatchStyle";
            this.labelHatchStyle.Size = new System.Drawing.Size(120, 16);
            this.labelHatchStyle.TabIndex = 7;
            this.labelHatchStyle.Text = "Bar Graph Hatch Style:";
            // 
            // tvKey
            // 
            this.tvKey.BackColor = System.Drawing.Color.Azure;
            this.tvKey.CheckBoxes = true;
            this.tvKey.Dock = System.Windows.Forms.DockStyle.Right;
            this.tvKey.ImageIndex = -1;
            this.tvKey.Location = new System.Drawing.Point(295, 0);
            this.tvKey.Name = "tvKey";
            this.tvKey.SelectedImageIndex = -1;
            this.tvKey.Size = new System.Drawing.Size(121, 264);
            this.tvKey.TabIndex = 4;
            this.tvKey.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvKey_AfterCheck);
            // 
            // splitterV
            // 
            this.splitterV.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitterV.Location = new System.Drawing.Point(292, 0);
            this.splitterV.Name = "splitterV";
            this.splitterV.Size = new System.Drawing.Size(3, 264);
            this.splitterV.TabIndex = 8;
            this.splitterV.TabStop = false;
            this.splitterV.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterV_SplitterMoved);
            // 
            // GraphCtrl
            // 
            this.Controls.Add(this.splitterV);
            this.Controls.Add(this.tvKey);
            this.Controls.Add(this.panel1);
            this.Name = "GraphCtrl";
            this.Size = new System.Drawing.Size(416, 264);
            this.Resize += new System.EventHandler(this.GraphCtrl_Resize);
            this.Load += new System.EventHandler(this.GraphCtrl_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// A min/max pair whose fresh instance holds 0 for both, so any range widened from a new
        /// instance, as in ScanExtremes and MinMax, includes zero.
        /// </summary>
        public class Extent
        {
            public double dMin;
            public double dMax;
        }

        private DataTable m_table = null;
        private string m_strXAxisDataColumn = null;
        private string m_strXAxisLabelsTitle = null;
        /// <summary>
        /// Names of the columns plotted for each group; the loops read them as strings.
        /// </summary>
        private ArrayList m_alYAxisDataColumns = new ArrayList();
        private string m_strYAxisGroupingColumn = null;
        /// <summary>
        /// Distinct grouping values in sorted order from the last scan; it is empty until the first
        /// scan and null if a scan stops partway.
        /// </summary>
        private ArrayList m_alYGroups = new ArrayList();
        /// <summary>
        /// Number of distinct x values from the last scan; a value of 1 makes IsDataSingular true.
        /// </summary>
        private int m_iXValuesCount = 0;
        /// <summary>
        /// Sorted distinct raw x values; the element at index 0 is the x origin for drawing and for
        /// GetGraphDesc.
        /// </summary>
        private ArrayList m_alXValues = null;
        private string m_strYAxisLabelsTitle = "";
        /// <summary>
        /// Seeds m_extent.dMax on every scan.
        /// </summary>
        private double m_dSmallestScopeHeight = 20;
        /// <summary>
        /// Reset on each scan and only tested for null by Renderable; the range that is drawn comes
        /// from m_lsExtents through MinMax.
        /// </summary>
        private Extent m_extent = new Extent();
        /// <summary>
        /// Maps each group value to the Extent of all non-null y cells in that group's rows.
        /// </summary>
        private SortedList m_lsExtents = new SortedList();
        /// <summary>
        /// Maps each raw x value to a double position; its sorted keys become m_alXValues, and
        /// repeated x values collapse into one key.
        /// </summary>
        private SortedList m_lsXValuePos = new SortedList();
        private Color m_clrGridPenColor = Color.DarkGreen;
        private Color m_clrLabelsColor = Color.Green;
        /// <summary>
        /// Palette used for group and column colors, indexed by how many colors are already
        /// assigned modulo its 12 entries, so the 13th group reuses the first color.
        /// </summary>
        private Color[] m_aclrDefaults = new Color[] 
            { 
                Color.Red, 
                Color.Magenta, 
                Color.SeaGreen, 
                Color.DodgerBlue, 
                Color.Magenta, 
                Color.DarkGray, 
                Color.DarkOrange, 
                Color.SlateBlue, 
                Color.Gold, 
                Color.Chartreuse, 
                Color.SpringGreen, 
                Color.FromArgb(0x00, 0xC0, 0xC0)
                };
        private int m_iGridPenWidth = 1;
        /// <summary>
        /// Lower bound on grid spacing, in data units.
        /// </summary>
        private int m_iGridElementSize = 5;
        /// <summary>
        /// Preferred grid spacing as a percentage of the axis range; e.g. a range of 1000 gives 50
        /// units.
        /// </summary>
        private int m_iGridElementSizePercentage = 5;
        private int m_iDataPenWidth = 2;
        private int m_iGroupingPenWidth = 6;
        private HatchStyle m_BarGraphHatchStyle = HatchStyle.SolidDiamond;
        /// <summary>
        /// Column name to Color; a scan fills only missing names, so colors set by callers
        /// beforehand are kept.
        /// </summary>
        private SortedList m_lsDataColors = new SortedList();
        /// <summary>
        /// Group value to Color, filled on the first sight of each value and kept across scans.
        /// </summary>
        private SortedList m_lsGroupingColors = new SortedList();
        /// <summary>
        /// Pending check states keyed by group tag; UpdateEnabledGroups applies them and empties
        /// the list.
        /// </summary>
        private SortedList m_lsDrawYGrouping = new SortedList();
        /// <summary>
        /// A negative value means the area is computed from the font on first read.
        /// </summary>
        private int m_iLabelsAreaHeight = -1;
        private int m_iLabelsAreaWidth = -1;
        private int m_iLabelsOffsetFromGrid = -1;
        /// <summary>
        /// Pixels left free above the highest value by GetScaleY.
        /// </summary>
        private int m_iMaxDataBuffer = 5;

        /// <summary>
        /// Like the other data and style setters below, assigning only marks the data as changed;
        /// nothing is rescanned until the next paint of the chart runs RefreshData.
        /// </summary>
        public DataTable Table
        {
            get { return m_table; }
            set { m_table = value; m_bInvalidated = true; }
        }
        public string XAxisDataColumn
        {
            get { return m_strXAxisDataColumn; }
            set { m_strXAxisDataColumn = value; m_bInvalidated = true; }
        }
        public string XAxisLabelsTitle
        {
            // Falls back to the x column name when no title was set.
            get { return (m_strXAxisLabelsTitle != null) ? m_strXAxisLabelsTitle : m_strXAxisDataColumn; }
            set { m_strXAxisLabelsTitle = value; m_bInvalidated = true; }
        }
        public ArrayList YAxisDataColumns
        {
            get { return m_alYAxisDataColumns; }
            set { m_alYAxisDataColumns = value; m_bInvalidated = true; }
        }
        public string YAxisGroupingColumn
        {
            get { return m_strYAxisGroupingColumn; }
            set { m_strYAxisGroupingColumn = value; m_bInvalidated = true; }
        }
        /// <summary>
        /// The list from the last scan; reading it mid-scan or after a failed scan gives null.
        /// </summary>
        public ArrayList YAxisGroups
        {
            get { return m_alYGroups; }
        }
        public string YAxisLabelsTitle
        {
            get { return m_strYAxisLabelsTitle; }
            set { m_strYAxisLabelsTitle = value; m_bInvalidated = true; }
        }
        /// <summary>
        /// True when there is no x column or exactly one distinct x value, which makes DrawData
        /// choose bars. Before any scan the count is 0, so data with an x column is not singular.
        /// </summary>
        public bool IsDataSingular
        {
            // data is singular if no usable x values exist
            get { return (m_strXAxisDataColumn == null) || (m_iXValuesCount == 1); }
        }
        public double SmallestScopeHeight
        {
            get { return m_dSmallestScopeHeight; }
            set { m_dSmallestScopeHeight = value; m_bInvalidated = true; }
        }
        /// <summary>
        /// Sets the panel and legend colors directly and does not flag a rescan.
        /// </summary>
        public Color GridBackColor
        {
            get { return pnlChart.BackColor; }
            set { pnlChart.BackColor = value; tvKey.BackColor = value; }
        }
        /// <summary>
        /// Requires a table containing the grouping column and every y column, plus the x column
        /// when one is named. An empty y column list does not by itself block rendering.
        /// </summary>
        public bool Renderable
        {
            get
            {
                bool bRenderable = false;
                if (m_table != null)
                {
                    // legend needs to be drawn somewhere - must have at least one yaxis
                    // data column defined
                    // we can store/draw data without a grouping column, so long as we have
                    // an x axis or single data to draw
                    bRenderable = (m_extent != null)
                        && (m_strXAxisDataColumn == null || m_table.Columns.Contains(m_strXAxisDataColumn))
                        && (m_table.Columns.Contains(m_strYAxisGroupingColumn));
                    foreach (string strCol in m_alYAxisDataColumns)
                    {
                        if (!m_table.Columns.Contains(strCol))
                            bRenderable = false;
                    }
                }
                return bRenderable;
            }
        }
        //!!additional nonvisual properties
        public Extent MinMax
        {
            get
            {
                Extent extent = new Extent();
                // Widens a fresh 0..0 extent by each checked group that has scanned data. E.g.
                // checked groups spanning -3..40 and 0..120 give -3..120. With nothing checked the
                // result stays 0..0, which makes GetScaleY return 1.
                foreach (TreeNode tn in tvKey.Nodes)
                {
                    if (tn.Checked && m_lsExtents.ContainsKey(tn.Tag as string))
                    {
                        Extent extentGroup = (m_lsExtents[tn.Tag] as Extent);
                        if (extentGroup.dMax > extent.dMax)
                            extent.dMax = extentGroup.dMax;
                        if (extentGroup.dMin < extent.dMin)
                            extent.dMin = extentGroup.dMin;
                    }
                }
                return extent;
            }
        }
        public Color GridPenColor
        {
            get { return m_clrGridPenColor; }
            set { m_clrGridPenColor = value; m_bInvalidated = true; }
        }
        public Color LabelsColor
        {
            get { return m_clrLabelsColor; }
            set { m_clrLabelsColor = value; m_bInvalidated = true; }
        }
        public int GridPenWidth
        {
            get { return m_iGridPenWidth; }
            set { m_iGridPenWidth = value; m_bInvalidated = true; }
        }
        public int GridElementSize
        {
            get { return m_iGridElementSize; }
            set { m_iGridElementSize = value; m_bInvalidated = true; }
        }
        public int GridElementSizePercentage
        {
            get { return m_iGridElementSizePercentage; }
            set { m_iGridElementSizePercentage = value; m_bInvalidated = true; }
        }
        public int DataPenWidth
        {
            get { return m_iDataPenWidth; }
            set { m_iDataPenWidth = value; m_bInvalidated = true; }
        }
        public int GroupingPenWidth
        {
            get { return m_iGroupingPenWidth; }
            set { m_iGroupingPenWidth = value; m_bInvalidated = true; }
        }
        public HatchStyle BarGraphHatchStyle
        {
            get { return m_BarGraphHatchStyle; }
            set 
            { 
                m_BarGraphHatchStyle = value; 
                // Assigning SelectedItem can also fire cmbHatchStyle_SelectedIndexChanged, which
                // stores the same style and redraws as well.
                this.cmbHatchStyle.SelectedItem = m_BarGraphHatchStyle;
                RedrawData(); 
            }
        }
        /// <summary>
        /// The live list; callers may add entries before a scan to choose colors.
        /// </summary>
        public SortedList DataColors
        {
            get { return m_lsDataColors; }
        }
        public SortedList GroupingColors
        {
            get { return m_lsGroupingColors; }
        }
        /// <summary>
        /// Callers add group tag to bool entries here; the next UpdateEnabledGroups, run at the end
        /// of a scan or on a paint with no pending changes, applies them to the legend.
        /// </summary>
        public SortedList DrawYGrouping
        {
            get { return m_lsDrawYGrouping; }
        }
        /// <summary>
        /// One-shot flag: UpdateEnabledGroups checks every group once and then resets it to false.
        /// </summary>
        public bool DrawAllYGroupings
        {
            get { return m_bDrawAllYGroupings; }
            set { m_bDrawAllYGroupings = value; m_bInvalidated = true; }
        }
        /// <summary>
        /// Lazily three font heights, e.g. 39 px for a 13 px font. The value is cached, so a later
        /// font change does not alter it; setting a negative value brings back the lazy default.
        /// </summary>
        public int LabelsAreaHeight
        {
            get
            {
                if (m_iLabelsAreaHeight < 0)
                    m_iLabelsAreaHeight = Font.Height * 3;
                return m_iLabelsAreaHeight;
            }
            set { m_iLabelsAreaHeight = value; }
        }
        /// <summary>
        /// Lazily five font heights, e.g. 65 px for a 13 px font, and cached like the height.
        /// </summary>
        public int LabelsAreaWidth
        {
            get
            {
                if (m_iLabelsAreaWidth < 0)
                    m_iLabelsAreaWidth = Font.Height * 5;
                return m_iLabelsAreaWidth;
            }
            set { m_iLabelsAreaWidth = value; }
        }
        /// <summary>
        /// Lazily one font height, added to each measured label width as spacing.
        /// </summary>
        public int LabelsOffsetFromGrid
        {
            get
            {
                if (m_iLabelsOffsetFromGrid < 0)
                    m_iLabelsOffsetFromGrid = Font.Height;
                return m_iLabelsOffsetFromGrid;
            }
            set { m_iLabelsOffsetFromGrid = value; }
        }
        public int MaxDataBuffer
        {
            get { return m_iMaxDataBuffer; }
            set { m_iMaxDataBuffer = value; }
        }
        int m_iShadowOffset = 0;
        /// <summary>
        /// Zero or negative triggers a recompute as Font.Height / 10 with integer division: 13
        /// gives 1. A font under 10 px gives 0, so the value is recomputed on every read.
        /// </summary>
        public int ShadowOffset
        {
            get
            {
                if (m_iShadowOffset <= 0)
                    m_iShadowOffset = Font.Height / 10;
                return m_iShadowOffset;
            }
            set { m_iShadowOffset = value; }
        }
        /// <summary>
        /// Starts true so the first paint scans; it is cleared only after a scan completes.
        /// </summary>
        bool m_bInvalidated = true;
        bool m_bDrawAllYGroupings = false;

        [System.ComponentModel.Category("Bar Graphs")]
        [System.ComponentModel.Description("Hides the controls that are only used for bar graphs")]
        [System.ComponentModel.DefaultValue(false)]
        public bool HideBarGraphControls
        {
            get { return !cmbHatchStyle.Visible; }
            // When shown, the chart starts under the combo box and loses that much height. E.g.
            // combo bottom 21 and legend height 264 give Y 21 and height 243. When hidden, the
            // chart moves to the legend's top and takes its full height.
            set
            {
                bool bShow = !value;
                this.cmbHatchStyle.Visible = bShow;
                this.labelHatchStyle.Visible = bShow;
                if (bShow)
                {
                    this.pnlChart.Location = new Point(pnlChart.Location.X, this.cmbHatchStyle.Bounds.Bottom);
                    this.pnlChart.Size = new Size(pnlChart.Size.Width, this.tvKey.Size.Height - (this.pnlChart.Location.Y - tvKey.Location.Y));
                }
                else
                {
                    this.pnlChart.Location = new Point(pnlChart.Location.X, tvKey.Location.Y);
                    this.pnlChart.Size = new Size(pnlChart.Size.Width, this.tvKey.Size.Height);
                }
            }
        }

        public Size KeySize
        {
            get { return tvKey.Size; }
            set { tvKey.Size = value; }
        }

        /// <summary>
        /// The point is in chart panel client coordinates, as GetGraphDesc expects.
        /// </summary>
        public delegate void CursorEventHandler(GraphCtrl ctrl, Point ptCursor);
        public event CursorEventHandler GraphCursorMove;
        protected virtual void OnGraphCursorMove(int iX, int iY)
        {
            if (GraphCursorMove != null)
                GraphCursorMove(this, new System.Drawing.Point(iX, iY));
        }
        public delegate void GraphMouseButtonEventHandler(GraphCtrl ctrl, MouseEventArgs e);
        public event GraphMouseButtonEventHandler GraphMouseButtonDown;
        protected virtual void OnGraphMouseButtonDown(MouseEventArgs e)
        {
            if (GraphMouseButtonDown != null)
                GraphMouseButtonDown(this, e);
        }
        public event GraphMouseButtonEventHandler GraphMouseButtonUp;
        protected virtual void OnGraphMouseButtonUp(MouseEventArgs e)
        {
            if (GraphMouseButtonUp != null)
                GraphMouseButtonUp(this, e);
        }

        /// <summary>
        /// Maps a chart panel point to "y at x" text. x: subtract the label area width and divide
        /// by the value-based x scale, as DrawLineGraph does, then add the first x value and
        /// convert back to the x column type. E.g. iX 165, label width 65 and scale 2 give 50 units
        /// past the first x. Points left of the data area give "Nil".
        /// </summary>
        public string GetGraphDesc(int iX, int iY)
        {
            float fXScale = GetScaleX(pnlChart, true),
                fYScale = GetScaleY(pnlChart);
            float fLabelAreaWidth = LabelsAreaWidth, fScopeX = -1;
            if (fXScale != 0)
                fScopeX = (iX - fLabelAreaWidth) / fXScale;
            int iDataHeight = pnlChart.ClientRectangle.Height;
            iDataHeight -= LabelsAreaHeight;
            string strXDesc = "Nil";
            if (fScopeX >= 0)
            {
                if (m_alXValues != null && m_alXValues.Count >= 1)
                    strXDesc = Convert.ToString(ConvertFromDouble(ConvertToDouble(m_alXValues[0]) + fScopeX));
                else
                    strXDesc = fScopeX.ToString();
            }
            string strYDesc = "Nil";
            // Only points above the label strip get a y value. The screen y is flipped and scaled,
            // then MinMax.dMin is added. E.g. data height 201, iY 101 and scale 2 give 50 + min.
            // Negative results are reported as "Nil".
            if (iY < iDataHeight && fYScale != 0)
            {
                Extent extent = MinMax;
                int iGraphY = iDataHeight - iY;
                float fScopeY = (float)(iGraphY / fYScale + extent.dMin);
                if (fScopeY >= 0)
                    strYDesc = fScopeY.ToString();
            }
            return string.Format("{1} at {0}", strXDesc, strYDesc);
        }

        /// <summary>
        /// The selection rectangle currently on screen; Empty means there is none to erase.
        /// </summary>
        Rectangle m_rcLastDrawSelection = Rectangle.Empty;

        /// <summary>
        /// Erases the previous rectangle before drawing the new one, so at most one selection drawn
        /// through this method is visible.
        /// </summary>
        public void DrawSelection(Rectangle rc)
        {
            EraseLastSelection();
            DrawSelectionInternal(rc);
            m_rcLastDrawSelection = rc;
        }
        public void DrawSelection(int iX, int iY, int iX2, int iY2)
        {
            Rectangle rc = Rectangle.FromLTRB(iX, iY, iX2, iY2);
            DrawSelection(rc);
        }
        public void EraseLastSelection()
        {
            if (m_rcLastDrawSelection != Rectangle.Empty)
            {
                DrawSelectionInternal(m_rcLastDrawSelection);
                m_rcLastDrawSelection = Rectangle.Empty;
            }
        }
        /// <summary>
        /// Draws straight onto the panel outside a paint; drawing the same rectangle again is how
        /// EraseLastSelection removes it. A repaint wipes it, which is why pnlChart_Paint forgets
        /// the stored rectangle.
        /// </summary>
        private void DrawSelectionInternal(Rectangle rc)
        {
            Graphics graphics = Graphics.FromHwnd(pnlChart.Handle);
            GDIRubberBandRect gdirbr = new GDIRubberBandRect();
            gdirbr.PenStyle = PenStyles.PS_DOT;
            gdirbr.DrawXORRectangle(graphics, rc.X, rc.Y, rc.Right, rc.Bottom);
        }

        /// <summary>
        /// An empty string maps to a sentinel so an empty group name still gets a non-empty tag;
        /// non-string values give null through the as cast.
        /// </summary>
        internal string GetGroupingKey(object oYVal)
        {
            string strKey = oYVal as string;
            if (strKey == string.Empty)
                strKey = "@@@Empty@@@";
            return strKey;
        }
        /// <summary>
        /// E.g. group "North" and column "Rate" give "North.Rate"; this tags the legend's column
        /// nodes.
        /// </summary>
        internal string GetDataKey(object oYVal, string strCol)
        {
            return string.Format("{0}.{1}", oYVal, strCol);
        }

        /// <summary>
        /// Milliseconds, e.g. 1.5 seconds becomes 1500.
        /// </summary>
        private double TimeSpanToDouble(TimeSpan ts)
        {
            return ts.Ticks / (double)(TimeSpan.TicksPerMillisecond);
        }
        /// <summary>
        /// Ticks, in 100-nanosecond units, so DateTime axes are scaled in ticks.
        /// </summary>
        private double DateTimeToDouble(DateTime dt)
        {
            return dt.Ticks;
        }
        private double ConvertToDouble(object oVal)
        {
            if (oVal is TimeSpan)
                return TimeSpanToDouble((TimeSpan)oVal);
            else if (oVal is DateTime)
                return DateTimeToDouble((DateTime)oVal);
            return Convert.ToDouble(oVal);
        }
        /// <summary>
        /// Reverses ConvertToDouble for the x column's type: DateTime is rebuilt from ticks, and
        /// numeric types go through ChangeType, so an int column turns 2.6 into 3. It needs Table
        /// and the x column to be set.
        /// </summary>
        private object ConvertFromDouble(double dVal)
        {
            if (Table.Columns[m_strXAxisDataColumn].DataType == typeof(DateTime))
                return new DateTime((long)dVal);
            return Convert.ChangeType(dVal, Table.Columns[m_strXAxisDataColumn].DataType);
        }
        /// <summary>
        /// Rebuilds the y extents, the sorted x values, the color assignments and the legend tree
        /// from the current table. It does nothing when the control is not renderable, skips null
        /// y cells, and throws if any other cell cannot be turned into a number.
        /// </summary>
        public void ScanExtremes()
        {
            if (Renderable)
            {
                try
                {
                    // Saves the checked groups before the legend is cleared; UpdateEnabledGroups
                    // re-checks them at the end of the scan.
                    foreach (TreeNode tn in tvKey.Nodes)
                    {
                        if (tn.Checked)
                            m_lsDrawYGrouping[tn.Tag] = true;
                    }

                    m_extent.dMin = 0;
                    m_extent.dMax = m_dSmallestScopeHeight;
                    // start collectio
                    m_lsExtents.Clear();
                    m_iXValuesCount = 0;
                    // Nulling these first makes DrawData skip drawing if the scan throws before
                    // they are rebuilt.
                    m_alYGroups = null;
                    m_alXValues = null;
                    m_lsXValuePos = new SortedList();
                    SortedList slYGroups = new SortedList();
                    bool bFirstPos = true;
                    double dFirstPos = 0.0f;
                    // examine each row
                    foreach (DataRow row in m_table.Rows)
                    {
                        // collect data per Y group
                        object oYVal = row[m_strYAxisGroupingColumn];
                        // A SortedList used as a sorted set of group values; its keys must be
                        // comparable with one another or the insert throws.
                        slYGroups[oYVal] = 0;
                        // A new group gets the palette color at the current count, e.g. the third
                        // new group gets index 2.
                        if (!m_lsGroupingColors.Contains(oYVal))
                        {
                            int iCount = m_lsGroupingColors.Count;
                            m_lsGroupingColors[oYVal] = m_aclrDefaults[iCount % m_aclrDefaults.Length];
                        }
                        // but we also store the x values in a single sorted list
                        // this list always contains the whole range of possible x values, 
                        //rather than the values actually used by the filtered table
                        if (m_strXAxisDataColumn != null)
                        {
                            // Every row's x value is collected, so m_iXValuesCount counts distinct
                            // x values across the whole table.
                            object oXVal = row[m_strXAxisDataColumn];
                            double dPos = ConvertToDouble(oXVal);
                            // we store the x positions as a double, offset from the first position
                            m_lsXValuePos[oXVal] = dPos - dFirstPos;
                            // capture the x origin on the first row
                            if (bFirstPos)
                            {
                                bFirstPos = false;
                                dFirstPos = dPos;
                            }
                        }
                        // collect for each y group
                        Extent extent = null;
                        // Each group's extent is created once and widened by every non-null y cell
                        // of that group over all y columns.
                        if (!m_lsExtents.Contains(oYVal))
                            m_lsExtents.Add(oYVal, new Extent());
                        extent = (m_lsExtents[oYVal] as Extent);
                        foreach (string strCol in m_alYAxisDataColumns)
                        {
                            // a null cell has no value to take into the extent
                            if (row[strCol] is DBNull)
                                continue;
                            double dVal = ConvertToDouble(row[strCol]);
                            // update absolute extents 
                            if (extent.dMax < dVal)
                                extent.dMax = dVal;
                            if (extent.dMin > dVal)
                                extent.dMin = dVal;
                        }
                    }
                    // rebuild the node list
                    tvKey.Nodes.Clear();
                    m_iXValuesCount = m_lsXValuePos.Count;
                    // get the list of groups, but the grouping names, and the list of 
                    // x values per grouping, but without the y values
                    m_alYGroups = new ArrayList(slYGroups.Keys);
                    m_alXValues = new ArrayList(m_lsXValuePos.Keys);
                    // populate colors, where missing
                    // set color for data nodes
                    foreach (string strCol in m_alYAxisDataColumns)
                    {
                        if (!m_lsDataColors.Contains(strCol))
                        {
                            int iCount = m_lsDataColors.Count;
                            m_lsDataColors[strCol] = m_aclrDefaults[iCount % m_aclrDefaults.Length];
                        }
                    }
                    // One top-level node per group, with a child per y column. Children share the
                    // group color when only one column is plotted, otherwise they take the column
                    // color.
                    foreach (object oYVal in m_alYGroups)
                    {
                        TreeNode tnGroup = tvKey.Nodes.Add(oYVal as string);
                        tnGroup.Tag = GetGroupingKey(oYVal);
                        tnGroup.ForeColor = (Color)m_lsGroupingColors[oYVal];
                        // if we are graphing a single set of data, then color the
                        // top level node with the color specified for that dataset
                        bool bGraphingOneDataSet = (m_alYAxisDataColumns.Count == 1);
                        // need a node for for each x axis column
                        foreach (string strCol in m_alYAxisDataColumns)
                        {
                            TreeNode tnColumn = tnGroup.Nodes.Add(strCol);
                            tnColumn.Tag = GetDataKey(oYVal, strCol);
                            if (bGraphingOneDataSet)
                                tnColumn.ForeColor = tnGroup.ForeColor;
                            else
                                tnColumn.ForeColor = (Color)m_lsDataColors[strCol];
                        }
                    }
                    // Reapplies the saved check states and the DrawAllYGroupings request to the
                    // new nodes.
                    UpdateEnabledGroups();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Span of the x axis in units. With bars (singular data) it is the row count, e.g. 12.
        /// Otherwise it is distinct x count minus 1, e.g. 4 for 5 values; with bValues and more
        /// than one step it becomes the difference between the sorted x values at index lRange - 1
        /// and index 0, truncated to a whole number. Results under 2 become 2, and an unrenderable
        /// control gives 1.
        /// </summary>
        public float GetRangeX(bool bValues)
        {
            if (Renderable)
            {
                long lRange = 2;
                if (!IsDataSingular)
                {
                    lRange = m_iXValuesCount - 1;
                    if (bValues && lRange > 1)
                        lRange = (long)((ConvertToDouble(m_alXValues[(int)lRange - 1]) - ConvertToDouble(m_alXValues[0])));
                }
                else
                    lRange = Table.Rows.Count;
                if (lRange < 2)
                {
                    lRange = 2;
                }
                return lRange;
            }

            return 1f; // avoid divide by zero
        }
        /// <summary>
        /// Pixels per x unit across the width left after the label area. E.g. (288 - 65) / 4 =
        /// 55.75.
        /// </summary>
        public float GetScaleX(Control ctrl, bool bValues)
        {
            if (Renderable)
            {
                float fRange = GetRangeX(bValues);
                return (ctrl.ClientRectangle.Width - LabelsAreaWidth) / fRange;
            }
            return 1f; // avoid divide by zero
        }
        /// <summary>
        /// Pixels per y unit over the height left after the label strip and top buffer. E.g. (240 -
        /// 39 - 5) / 100 = 1.96. A zero range keeps 1.
        /// </summary>
        public float GetScaleY(Control ctrl)
        {
            Extent extent = MinMax;
            float fRange = (float)(extent.dMax - extent.dMin);
            float fScaleY = 1f;
            if (fRange != 0)
                fScaleY = (ctrl.ClientRectangle.Height - LabelsAreaHeight - MaxDataBuffer) / fRange;
            return fScaleY;
        }
        /// <summary>
        /// Only invalidates the panel; the drawing happens in pnlChart_Paint.
        /// </summary>
        public void RedrawData()
        {
            if (Renderable)
            {
                pnlChart.Invalidate();
            }
        }
        #region UI
        #region Events

        /// <summary>
        /// Rescans only after a setter has marked the data changed, or after a scan that threw.
        /// Otherwise it just applies any pending legend check states.
        /// </summary>
        public void RefreshData()
        {
            // When the control is not renderable the flag stays set, so each paint tries the scan
            // again.
            if (m_bInvalidated)
            {
                if (Renderable)
                {
                    ScanExtremes();
                    m_bInvalidated = false;
                    RedrawData();
                }
            }
            else
                UpdateEnabledGroups();
        }
        /// <summary>
        /// Draws the grid lines, axis value labels and axis titles using the same scales as the
        /// data drawing.
        /// </summary>
        public void DrawScope(Control ctrl, Graphics graphics)
        {
            Extent extent = MinMax;

            float fXScale = GetScaleX(ctrl, true),
                fYScale = GetScaleY(ctrl);

            float fLabelAreaWidth = LabelsAreaWidth,
                fScopeWidth = ctrl.ClientRectangle.Width - fLabelAreaWidth;
            float fScopeHeight = ctrl.ClientRectangle.Height;
            fScopeHeight -= LabelsAreaHeight;

            Pen curGridPen = new Pen(GridPenColor, GridPenWidth);
            Brush brLabels = new SolidBrush(LabelsColor);
            Pen penLabels = new Pen(LabelsColor, GridPenWidth);
            // horizontal lines represent x axis
            // data are labelled on the x axis
            // data are situated at default spacing (fXScale)
            bool bDataSingular = IsDataSingular;
            float fXPos = 0, fGraphX = 0;
            float fPos = GetRangeX(true);
            // draw vertical grid lines
            float fGridSize = fPos * m_iGridElementSizePercentage / 100.0f;
            double dXScopeStart = 0;
            if (m_alXValues != null && m_alXValues.Count > 0)
                dXScopeStart = ConvertToDouble(m_alXValues[0]);
            if (fGridSize < m_iGridElementSize)
                fGridSize = m_iGridElementSize;
            // Keeps a step of at least one pixel so the loop reaches the right edge.
            if (fGridSize * fXScale < 1)
                fGridSize = 1 / fXScale;
            // The first x label may not start left of the label area, and later labels must start
            // past the end of the previous one.
            float fLastLabelPos = fLabelAreaWidth,
                fLabelY = this.Font.Height;
            do
            {
                Pen curPen = curGridPen;
                fXPos = fLabelAreaWidth + fGraphX * fXScale;
                if (m_alXValues != null && m_alXValues.Count > 0)
                {
                    string strLabel = Convert.ToString(ConvertFromDouble(dXScopeStart + fGraphX));
                    float fLabelWidth = graphics.MeasureString(strLabel, this.Font, new SizeF(fLabelAreaWidth, LabelsAreaHeight)).Width + LabelsOffsetFromGrid;
                    float fLabelXPos = fXPos - (fLabelWidth / 2);
                    // Labels that would overlap the previous one are skipped; lines at labelled
                    // positions use the label pen.
                    if (fLabelXPos > fLastLabelPos)
                    {
                        graphics.DrawString(strLabel, this.Font, brLabels, new Rectangle((int)fLabelXPos, (int)fScopeHeight, (int)fLabelWidth, LabelsAreaHeight));
                        fLastLabelPos = fLabelXPos + fLabelWidth;
                        curPen = penLabels;
                    }
                }
                graphics.DrawLine(curPen, fXPos, 0, fXPos, fScopeHeight);
                fGraphX += fGridSize;
            } while (fXPos < fLabelAreaWidth + fScopeWidth && !bDataSingular);
            // draw the horizontal grid lines
            float fYPos = this.Font.Height;
            // Horizontal lines start at the minimum value and climb by one grid step each pass.
            float dGraphY = (float)extent.dMin;
            float fScopeRange = (float)extent.dMax - (float)extent.dMin;
            float fLidPosition = 0,
                fLabelIntervalDelta = fScopeHeight + fYPos;
            fGridSize = fScopeRange * m_iGridElementSizePercentage / 100.0f;
            if (fGridSize < m_iGridElementSize)
                fGridSize = m_iGridElementSize;
            if (fGridSize * fYScale < 1)
                fGridSize = 1 / fYScale;
            do
            {
                Pen curPen = null;
                float fLastLidPos = fLidPosition;
                fLidPosition = fScopeHeight - (float)((dGraphY - extent.dMin)) * fYScale;
                float fLabelPos = fLidPosition - fYPos / 2;
                // A y label is drawn only if a full font height of room lies above the previous
                // label.
                if (fLabelPos < fLabelIntervalDelta - fYPos)
                {
                    string strLabel = dGraphY.ToString();
                    float fLabelWidth = graphics.MeasureString(strLabel, this.Font, (int)fLabelAreaWidth).Width + LabelsOffsetFromGrid;
                    graphics.DrawString(strLabel, this.Font, brLabels, new Rectangle((int)(fLabelAreaWidth - fLabelWidth), (int)fLabelPos, (int)fLabelWidth, (int)fYPos));
                    fLabelIntervalDelta = fLabelPos;
                    curPen = penLabels;
                }
                else
                    curPen = curGridPen;
                graphics.DrawLine(curPen, fLabelAreaWidth, fLidPosition, fLabelAreaWidth + fScopeWidth, fLidPosition);
                dGraphY += fGridSize;
            } while (fLidPosition > 0);
            // draw the labels
            StringFormat format = new StringFormat();
            format.FormatFlags = StringFormatFlags.DirectionVertical;
            // Measured and drawn vertically, centered down the left side of the plot height.
            float fYAxisLabelSize = graphics.MeasureString(YAxisLabelsTitle, this.Font, (int)fLabelAreaWidth, format).Height;
            graphics.DrawString(YAxisLabelsTitle, this.Font, brLabels, 0, fScopeHeight / 2 - fYAxisLabelSize / 2, format);
            float fXAxisLabelSize = graphics.MeasureString(m_strXAxisDataColumn, this.Font, (int)fLabelAreaWidth).Width;
            // The title is offset by the measured width of the x column name, not of the title
            // itself.
            graphics.DrawString(XAxisLabelsTitle, this.Font, brLabels, fLabelAreaWidth + fScopeWidth / 2 - fXAxisLabelSize, ctrl.ClientRectangle.Height - this.Font.Height);
        }
        /// <summary>
        /// Needs a completed scan, since the group and x lists are null during and after a failed
        /// scan. Singular data is drawn as bars, the rest as lines.
        /// </summary>
        public void DrawData(Control ctrl, Graphics graphics)
        {
            if (Renderable && m_alYGroups != null && m_alXValues != null)
            {
                try
                {
                    bool bDataSingular = IsDataSingular;
                    if (bDataSingular)
                        DrawBarGraph(ctrl, graphics);
                    else
                        DrawLineGraph(ctrl, graphics);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
        /// <summary>
        /// For each checked group and checked column, connects the non-null values in x order,
        /// drawing a wide line in the group color and, with several columns, a thin line in the
        /// column color on top.
        /// </summary>
        public void DrawLineGraph(Control ctrl, Graphics graphics)
        {
            Extent extent = MinMax;

            float fXScale = GetScaleX(ctrl, true),
                fYScale = GetScaleY(ctrl);
            double dXScopeStart = 0;
            if (m_alXValues != null && m_alXValues.Count > 0)
                dXScopeStart = ConvertToDouble(m_alXValues[0]);
            // points are situated at intervals determined by the x axis
            float fDataHeight = ctrl.ClientRectangle.Height - LabelsAreaHeight,
                fDataX = LabelsAreaWidth;
            // loop through each group
            foreach (object oYVal in m_alYGroups)
            {
                // Groups with no legend node or an unchecked one are skipped.
                TreeNode tnGroup = FindNodeWithKey(tvKey.Nodes, GetGroupingKey(oYVal));
                if (tnGroup != null && tnGroup.Checked)
                {
                    Color curColor;
                    if (m_lsGroupingColors.Contains(oYVal))
                        curColor = (Color)m_lsGroupingColors[oYVal];
                    else
                        curColor = Color.Yellow;
                    Pen penGroup = new Pen(curColor, GroupingPenWidth);

                    // we want to compare a subset of the table - the current grouping
                    // get a dataview on the full dataset, which filters on this group, sorted by the x scale
                    string strFilter = string.Format("{0} = '{1}'", m_strYAxisGroupingColumn, Convert.ToString(oYVal).Replace("'", "''"));
                    // Sorting by the x column makes the points run left to right.
                    DataView dview = new DataView(m_table, strFilter, m_strXAxisDataColumn, DataViewRowState.CurrentRows);
                    bool bGraphingOneDataSet = (m_alYAxisDataColumns.Count == 1);
                    // loop through the filtered data sorted by the x value
                    foreach (string strCol in m_alYAxisDataColumns)
                    {
                        TreeNode tnCol = FindNodeWithKey(tnGroup.Nodes, GetDataKey(oYVal, strCol));
                        if (tnCol != null && tnCol.Checked)
                        {
                            // track the distance of the previous x pos, so that where data points are too closely
                            // packed together, we don't try and draw thousands of points closer together than
                            // one pixel.  This has the effect of speeding up very crowded graphs
                            float fLastXPos = -1;
                            // points is a stack of the points to connect
                            ArrayList alPoints = new ArrayList();
                            foreach (DataRowView drow in dview)
                            {
                                // a row with a null cell gets no point; the line joins its neighbours
                                if (drow[strCol] is DBNull)
                                    continue;
                                // Pixel offset from the first x value.
                                float fXPos = (float)((ConvertToDouble(drow[m_strXAxisDataColumn]) - dXScopeStart) * fXScale);
                                // Thinning: a point less than a pixel right of the last kept one
                                // is dropped. E.g. pixels 0, 0.5 and 1.2 keep 0 and 1.2; the
                                // starting -1 lets a point at 0 through.
                                if (fXPos - fLastXPos < 1)
                                    continue;
                                fLastXPos = fXPos;
                                double dYVal = ConvertToDouble(drow[strCol]);
                                // point of .5 added to offset lines from edge of view, so that left hand side is still visible for last point
                                PointF pointF = new PointF(fDataX + fXPos + 0.5f, fDataHeight - (float)(dYVal - extent.dMin) * fYScale);
                                alPoints.Add(pointF);
                            }
                            // A lone point is doubled so DrawLines receives the two points it
                            // needs.
                            if (alPoints.Count == 1)
                                alPoints.Add(alPoints[0]);
                            if (alPoints.Count > 1)
                            {
                                // When a series has a kept point for every distinct x value, its
                                // last point is moved to the right edge of the panel.
                                if (m_iXValuesCount == alPoints.Count)
                                {
                                    // if there are as many points as x values, then this is the last
                                    // x value - stretch the y value to the edge of our scope
                                    int iLastPoint = alPoints.Count - 1;
                                    alPoints[iLastPoint] = new PointF(ctrl.ClientRectangle.Width, ((PointF)alPoints[iLastPoint]).Y);
                                }
                                PointF[] ptFs = (PointF[])alPoints.ToArray(typeof(PointF));
                                graphics.DrawLines(penGroup, ptFs);
                                // if there are more than one dataset graphed, then draw the individual
                                // dataset too
                                if (!bGraphingOneDataSet)
                                {
                                    // draw the individual data in a different color
                                    Color dataColor;
                                    if (m_lsDataColors.Contains(strCol))
                                        dataColor = (Color)m_lsDataColors[strCol];
                                    else
                                        dataColor = Color.Yellow;
                                    Pen penData = new Pen(dataColor, DataPenWidth);
                                    graphics.DrawLines(penData, ptFs);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws one slot per row of the checked groups, scaled by the row count. The block is
        /// right-aligned: e.g. width 288, label width 65 and 10 rows give a scale of 22.3 and a
        /// start at 65.
        /// </summary>
        public void DrawBarGraph(Control ctrl, Graphics graphics)
        {
            Extent extent = MinMax;

            float fXScale = GetScaleX(ctrl, false),
                fYScale = GetScaleY(ctrl);
            // points are situated at intervals determined by the x axis
            float fDataHeight = ctrl.ClientRectangle.Height - LabelsAreaHeight,
                fDataX = ctrl.ClientRectangle.Width - (int)((fXScale * Table.Rows.Count) + 0.5);
            // loop through each group
            int iCurRecord = 0;
            foreach (object oYVal in m_alYGroups)
            {
                TreeNode tnGroup = FindNodeWithKey(tvKey.Nodes, GetGroupingKey(oYVal));
                if (tnGroup != null && tnGroup.Checked)
                {
                    Color curColor;
                    if (m_lsGroupingColors.Contains(oYVal))
                        curColor = (Color)m_lsGroupingColors[oYVal];
                    else
                        curColor = Color.Yellow;

                    // we want to compare a subset of the table - the current grouping
                    // get a dataview on the full dataset, which filters on this group, sorted by the x scale
                    string strFilter = string.Format("{0} = '{1}'", m_strYAxisGroupingColumn, Convert.ToString(oYVal).Replace("'", "''"));
                    DataView dview = new DataView(m_table, strFilter, m_strXAxisDataColumn, DataViewRowState.CurrentRows);
                    // loop through the filtered data sorted by the x value
                    foreach (DataRowView drow in dview)
                    {
                        // Bars for one row are keyed by negated value so the tallest paints first
                        // and shorter ones land over it. E.g. 30 and 80 give keys -80 and -30.
                        // Equal values keep only the first column.
                        SortedList slBarsByHeight = new SortedList();
                        foreach (string strCol in m_alYAxisDataColumns)
                        {
                            TreeNode tnCol = FindNodeWithKey(tnGroup.Nodes, GetDataKey(oYVal, strCol));
                            if (tnCol != null && tnCol.Checked && !(drow[strCol] is DBNull))
                            {
                                double dYVal = ConvertToDouble(drow[strCol]);
                                double dInvertY = -dYVal; // reverse the order, higher heights go on the bottom
                                if (!slBarsByHeight.ContainsKey(dInvertY))
                                {
                                    Bar bar = new Bar();
                                    bar.rect.X = (int)(fDataX + (iCurRecord * fXScale) + 0.5);
                                    bar.rect.Y = (int)(fDataHeight - (float)(dYVal - extent.dMin) * fYScale);
                                    bar.rect.Width = (int)fXScale;
                                    bar.rect.Height = (int)fDataHeight - bar.rect.Y;
                                    if (m_lsDataColors.Contains(strCol))
                                        bar.clr = (Color)m_lsDataColors[strCol];
                                    else
                                        bar.clr = Color.Yellow;
                                    slBarsByHeight.Add(dInvertY, bar);
                                } // else datasets are too closely packed (and tend to overlap) so fail to draw 
                            }
                        }
                        foreach (Bar bar in slBarsByHeight.Values)
                        {
                            // Hatch pattern in the group color over the column color as
                            // background.
                            Brush brHatch = new HatchBrush(BarGraphHatchStyle, curColor, bar.clr);
                            graphics.FillRectangle(brHatch, bar.rect);
                        }
                        if (slBarsByHeight.Count > 0)
                        {
                            // The group name goes in the label strip under the row's tallest bar,
                            // drawn first in the grid pen color as a shadow offset by
                            // ShadowOffset, then in the group color.
                            Bar bar = (Bar)slBarsByHeight[slBarsByHeight.GetKey(0)];
                            Rectangle rcLbl = new Rectangle(bar.rect.X, ctrl.ClientRectangle.Height - LabelsAreaHeight, bar.rect.Width, LabelsAreaHeight);
                            Rectangle rcLblShadow = new Rectangle(rcLbl.Location, rcLbl.Size);
                            rcLblShadow.Offset(ShadowOffset, ShadowOffset);
                            graphics.DrawString(oYVal as string, Font, new SolidBrush(GridPenColor), rcLblShadow);
                            graphics.DrawString(oYVal as string, Font, new SolidBrush(curColor), rcLbl);
                        }
                        iCurRecord++;
                    }
                }
            }
        }
        #endregion
        #endregion

        #region All events hooked up
        /// <summary>
        /// Rescans if needed, then draws the grid and the data. An exception ends this paint
        /// without further drawing and is not passed on.
        /// </summary>
        private void pnlChart_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                RefreshData();
                DrawScope(pnlChart, e.Graphics);
                DrawData(pnlChart, e.Graphics);
                // The repaint has wiped any selection rectangle, so there is nothing left to
                // erase.
                m_rcLastDrawSelection = Rectangle.Empty;
            }
            catch (Exception)
            {
            }
        }

        private void pnlChart_SizeChanged(object sender, EventArgs e)
        {
            RedrawData();
        }

        private void splitterV_SplitterMoved(object sender, SplitterEventArgs e)
        {
            UpdatePanelSizeBasedOnSplitter();
        }
        /// <summary>
        /// Keeps panel1, and with it the anchored chart, filling the space left of the splitter.
        /// </summary>
        private void UpdatePanelSizeBasedOnSplitter()
        {
            panel1.Size = new Size(splitterV.Location.X, panel1.Size.Height);
        }

        /// <summary>
        /// Fills the hatch-style list and selects the current style. In the designer it also loads
        /// a sample dataset.
        /// </summary>
        private void GraphCtrl_Load(object sender, EventArgs e)
        {
            UpdatePanelSizeBasedOnSplitter();
            cmbHatchStyle.Items.Clear();
            // Items are boxed HatchStyle values, so assigning SelectedItem matches by value.
            foreach (Enum e2 in Enum.GetValues(typeof(HatchStyle)))
            {
                int iIndex = cmbHatchStyle.Items.Add(e2);
            }
            cmbHatchStyle.SelectedItem = m_BarGraphHatchStyle;
            if (DesignMode)
            {
                // add a demo dataset
                DataTable dt = new System.Data.DataTable("Sample");
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("Value", typeof(double));
                dt.Columns.Add("Recorded", typeof(DateTime));
                double[] dSimulated = new double[3];
                Random random = new Random();
                for (int i = 0; i < 3; i++)
                {
                    // Starting values fall within ±25.
                    dSimulated[i] = (random.NextDouble() - 0.5) * 100.0 / 2.0;
                }
                for (int iRows = 0; iRows < 10; iRows++)
                {
                    for (int iGroup = 0; iGroup < 3; iGroup++)
                    {
                        // Three rows per step, for days 10 down to 1 before now; each series then
                        // moves by a random step within ±5.
                        object[] oData = new object[] { "Series " + iGroup, dSimulated[iGroup], DateTime.Now - TimeSpan.FromDays(10 - iRows) };
                        dSimulated[iGroup] += (random.NextDouble() - 0.5) * 100.0 / 10.0;
                        dt.Rows.Add(oData);
                    }
                }
                this.Table = dt;
                this.XAxisDataColumn = "Recorded";
                this.YAxisGroupingColumn = "Name";
                this.YAxisLabelsTitle = "Values";
                this.YAxisDataColumns.Add("Value");
                // Makes the first scan check every sample group.
                this.DrawAllYGroupings = true;
            }
        }

        private void cmbHatchStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbHatchStyle.SelectedItem != null)
            {
                m_BarGraphHatchStyle = (HatchStyle)cmbHatchStyle.SelectedItem;
                this.RedrawData();
            }
        }

        /// <summary>
        /// Checking a group node sets all its column nodes the same way. Each child change fires
        /// this handler again, which also redraws.
        /// </summary>
        private void tvKey_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Parent == null)
            {
                // group selection changed
                // update children
                SetCheckStateOfChildren(e.Node, e.Node.Checked);
            }
            // else data selection changed

            this.RedrawData();
        }

        internal void SetCheckStateOfChildren(TreeNode tnParent, bool bChecked)
        {
            foreach (TreeNode tn in tnParent.Nodes)
            {
                tn.Checked = bChecked;
            }
        }
        /// <summary>
        /// Searches a single level of nodes. String.Compare treats two nulls as equal, so a null
        /// key finds the first node whose tag is null.
        /// </summary>
        private TreeNode FindNodeWithKey(TreeNodeCollection nodes, string strKey)
        {
            foreach (TreeNode tn in nodes)
            {
                if (String.Compare(tn.Tag as string, strKey) == 0)
                    return tn;
            }
            return null;
        }

        /// <summary>
        /// Applies and removes every pending check state in order; keys with no matching legend
        /// node are dropped. Then honors DrawAllYGroupings once.
        /// </summary>
        public void UpdateEnabledGroups()
        {
            while (m_lsDrawYGrouping.Count != 0)
            {
                TreeNode nd = FindNodeWithKey(tvKey.Nodes, m_lsDrawYGrouping.GetKey(0) as string);
                if (nd != null)
                    nd.Checked = (bool)m_lsDrawYGrouping.GetByIndex(0);
                m_lsDrawYGrouping.RemoveAt(0);
            }
            if (m_bDrawAllYGroupings)
            {
                //make checked
                foreach (TreeNode nd in tvKey.Nodes)
                {
                    nd.Checked = true;
                }
                m_bDrawAllYGroupings = false;
            }

        }

        /// <summary>
        /// Repaints the chart when the control is resized.
        /// </summary>
        private void GraphCtrl_Resize(object sender, EventArgs e)
        {
            pnlChart.Invalidate();
        }

        private void pnlChart_MouseMove(object sender, MouseEventArgs e)
        {
            OnGraphCursorMove(e.X, e.Y);
        }

        private void pnlChart_MouseDown(object sender, MouseEventArgs e)
        {
            OnGraphMouseButtonDown(e);
        }

        private void pnlChart_MouseUp(object sender, MouseEventArgs e)
        {
            OnGraphMouseButtonUp(e);
        }

        #endregion

        /// <summary>
        /// One bar of a bar graph row: its pixel rectangle and the column color used as the hatch
        /// background.
        /// </summary>
        private class Bar
        {
            public Rectangle rect = Rectangle.Empty;
            public Color clr = Color.Empty;
        }
    }
}
