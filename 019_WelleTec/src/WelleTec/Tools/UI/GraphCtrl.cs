using System;
using System.Data;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Summary description for GraphCtrl.
	/// </summary>
	public class GraphCtrl : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.Panel pnlChart;
        private System.Windows.Forms.ComboBox cmbHatchStyle;
        private System.Windows.Forms.Splitter splitterV;
        private System.Windows.Forms.TreeView tvKey;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelHatchStyle;
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Cached data table
        /// </summary>
        private DataTable m_table;

        /// <summary>
        /// The y axis groups
        /// </summary>
        private ArrayList m_alYGroups = new ArrayList();

        /// <summary>
        /// The name of the x axis column
        /// </summary>
        private string m_strXAxisDataColumn;

        /// <summary>
        /// The title of the X Axis Labels
        /// </summary>
        private string m_strXAxisLabelsTitle;

        /// <summary>
        /// The list of data columns used for the y axis
        /// </summary>
        private ArrayList m_alYAxisDataColumns = new ArrayList();

        /// <summary>
        /// The y axis grouping column
        /// </summary>
        private string m_strYAxisGroupingColumn;

        /// <summary>
        /// The title of the Y Axis Labels
        /// </summary>
        private string m_strYAxisLabelsTitle = "";

        /// <summary>
        /// How many unique X values there are
        /// </summary>
        private int m_iXValuesCount;

        /// <summary>
        /// The smallest height
        /// </summary>
        private double m_dSmallestScopeHeight = 20;

        /// <summary>
        /// The extent for the whole scope
        /// </summary>
        private Extent m_extent = new Extent();

        /// <summary>
        /// The extents indexed by the y axis grouping column
        /// </summary>
        private SortedList m_lsExtents = new SortedList();

        /// <summary>
        /// The the positions on uniq values on the x axis
        /// </summary>
        private SortedList m_lsXValuePos = new SortedList();

        /// <summary>
        /// The array of X Values
        /// </summary>
        private ArrayList m_alXValues;

        /// <summary>
        /// The indicator to rescan for data
        /// </summary>
        private bool m_bInvalidated = true;

        /// <summary>
        /// The indicator to redraw the whole scope
        /// </summary>
        private bool m_bDrawAllYGroupings;

        /// <summary>
        /// The shadow offset
        /// </summary>
	    private int m_iShadowOffset;

        /// <summary>
        /// The color of the grid
        /// </summary>
        private Color m_clrGridPenColor = Color.DarkGreen;

        /// <summary>
        /// The color of the grid labels
        /// </summary>
        private Color m_clrLabelsColor = Color.Green;

        /// <summary>
        /// The width of the grid pen
        /// </summary>
        private int m_iGridPenWidth = 1;

        /// <summary>
        /// The size of the grid labels
        /// </summary>
        private int m_iGridElementSize = 5;

        /// <summary>
        /// The percentage of labels to draw
        /// </summary>
        private int m_iGridElementSizePercentage = 5;

        /// <summary>
        /// The width of the data pen
        /// </summary>
        private int m_iDataPenWidth = 2;

        /// <summary>
        /// The width of the grouping pen
        /// </summary>
        private int m_iGroupingPenWidth = 6;

        /// <summary>
        /// The hatch style for a bar graph
        /// </summary>
        private HatchStyle m_BarGraphHatchStyle = HatchStyle.SolidDiamond;

        /// <summary>
        /// The data colors for different data columns
        /// </summary>
        private SortedList m_lsDataColors = new SortedList();

        /// <summary>
        /// The data colors for different grouping values
        /// </summary>
        private SortedList m_lsGroupingColors = new SortedList();

        /// <summary>
        /// Limit to specific grouping keys
        /// </summary>
        private SortedList m_lsDrawYGrouping = new SortedList();

        /// <summary>
        /// The area below the grid where the labels are drawn
        /// </summary>
        private int m_iLabelsAreaHeight = -1; // Dynamic sizing

        /// <summary>
        /// The area left of the grid where the labels are drawn
        /// </summary>
        private int m_iLabelsAreaWidth = -1; // Dynamic sizing

        /// <summary>
        /// The distance between the grid and labels
        /// </summary>
        private int m_iLabelsOffsetFromGrid = -1; // Dynamic sizing

        /// <summary>
        /// The amount of blank space about the values
        /// </summary>
        private int m_iMaxDataBuffer = 5;

        /// <summary>
        /// The zone where the user has drawn a rectangle to zoom in
        /// </summary>
        private Rectangle m_rcLastDrawSelection = Rectangle.Empty;

        /// <summary>
        /// Colors to rotate through
        /// </summary>
        private Color[] m_aclrDefaults = new Color[] {Color.Red, Color.Magenta, Color.SeaGreen, Color.DodgerBlue, Color.Magenta, 
                                                          Color.DarkGray, Color.DarkOrange, Color.SlateBlue, Color.Gold, 
                                                          Color.Chartreuse, Color.SpringGreen, Color.FromArgb(0, 192, 192) };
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

        #region Event Argument types
        /// <summary>
        /// Event arguments to indicate point moved and new cursor location
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="ptCursor"></param>
        public delegate void CursorEventHandler(GraphCtrl ctrl, Point ptCursor);

        /// <summary>
        /// Event arguments to indicate button down or up
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="e"></param>
        public delegate void GraphMouseButtonEventHandler(GraphCtrl ctrl, MouseEventArgs e);
        #endregion

        #region Events
        /// <summary>
        /// An event raised when the mouse moves inside the graph control
        /// </summary>
        public event CursorEventHandler GraphCursorMove;

        /// <summary>
        /// Handles raising the cursor move event
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="iY"></param>
        protected virtual void OnGraphCursorMove(int iX, int iY)
        {
            if (GraphCursorMove != null)
            {
                GraphCursorMove(this, new Point(iX, iY));
            }
        }

        /// <summary>
        /// The event that is raised when the mouse click goes down
        /// </summary>
        public event GraphMouseButtonEventHandler GraphMouseButtonDown;
        /// <summary>
        /// Raises the graph mouse button down event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGraphMouseButtonDown(MouseEventArgs e)
        {
            if (GraphMouseButtonDown != null)
            {
                GraphMouseButtonDown(this, e);
            }
        }

        /// <summary>
        /// The event that is raised when the mouse click goes up
        /// </summary>
        public event GraphMouseButtonEventHandler GraphMouseButtonUp;
        /// <summary>
        /// Raises the graph mouse button up event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGraphMouseButtonUp(MouseEventArgs e)
        {
            if (GraphMouseButtonUp != null)
            {
                GraphMouseButtonUp(this, e);
            }
        }
        #endregion
        
        #region Support classes

        /// <summary>
        /// Min/Max extent of a data set
        /// </summary>
        public class Extent
        {
            /// <summary>
            /// The total minimum
            /// </summary>
            public double dMin;

            /// <summary>
            /// The total maximum
            /// </summary>
            public double dMax;
        }

        /// <summary>
        /// A bar that is drawn for a bar graph
        /// </summary>
        private class Bar
        {
            /// <summary>
            /// The rectangle that describes it
            /// </summary>
            public Rectangle rect = Rectangle.Empty;

            /// <summary>
            /// The color of the rectangle
            /// </summary>
            public Color clr = Color.Empty;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The data table used in the graph
        /// </summary>
        public DataTable Table
        {
            get { return m_table; }
            set { m_table = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The name of the x axis column
        /// </summary>
        public string XAxisDataColumn
        {
            get { return m_strXAxisDataColumn; }
            set { m_strXAxisDataColumn = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The title of the X Axis Labels
        /// </summary>
        public string XAxisLabelsTitle
        {
            get
            {
                // If the title has never been set, the X column name is used as the title. An
                // empty string does not fall back.
                if (m_strXAxisLabelsTitle == null)
                {
                    return m_strXAxisDataColumn;
                }
                else
                {
                    return m_strXAxisLabelsTitle;
                }
            }
            set
            {
                m_strXAxisLabelsTitle = value;
                m_bInvalidated = true;
            }
        }

        /// <summary>
        /// The list of data columns used for the y axis
        /// </summary>
        public ArrayList YAxisDataColumns
        {
            get { return m_alYAxisDataColumns; }
            set { m_alYAxisDataColumns = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The y axis grouping column
        /// </summary>
        public string YAxisGroupingColumn
        {
            get { return m_strYAxisGroupingColumn; }
            set { m_strYAxisGroupingColumn = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The list of unique Y Axis Grouping values
        /// </summary>
        public ArrayList YAxisGroups
        {
            get { return m_alYGroups; }
        }

        /// <summary>
        /// The title of the Y Axis Labels
        /// </summary>
        public string YAxisLabelsTitle
        {
            get { return m_strYAxisLabelsTitle; }
            set { m_strYAxisLabelsTitle = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// Whether the chart is singular, i.e. single dimension
        /// </summary>
        public bool IsDataSingular
        {
            // With no X column, or only one distinct X value, the chart is drawn as bars instead
            // of lines.
            get { return (m_strXAxisDataColumn == null) || m_iXValuesCount == 1; }
        }

        /// <summary>
        /// The smallest heigh of a data scope
        /// </summary>
        public double SmallestScopeHeight
        {
            get { return m_dSmallestScopeHeight; }
            set { m_dSmallestScopeHeight = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The background color
        /// </summary>
        public Color GridBackColor
        {
            get { return pnlChart.BackColor; }
            set { pnlChart.BackColor = value; tvKey.BackColor = value; }
        }

        /// <summary>
        /// Whether the control is rendereable
        /// </summary>
        public bool Renderable
        {
            get
            {
                bool bRenderable = false;
                if (m_table != null)
                {
                    // A null grouping column makes Columns.Contains return false, so a grouping
                    // column is required. The X column may be null, which gives a singular chart.
                    bRenderable =  (m_extent != null) &&
                                    ((m_strXAxisDataColumn == null) || m_table.Columns.Contains(m_strXAxisDataColumn)) && 
                                    m_table.Columns.Contains(m_strYAxisGroupingColumn);
                    foreach (string strDataColumn in m_alYAxisDataColumns)
                    {
                        if (!m_table.Columns.Contains(strDataColumn))
                        {
                            bRenderable = false;
                        }
                    }
                }

                return bRenderable;
            }
        }

        /// <summary>
        /// The total min/max for the whole chart
        /// </summary>
        public Extent MinMax
        {
            get
            {
                // This starts at 0/0 and takes only the extents of checked roots, so the result
                // always includes zero. With nothing checked it is 0..0, and GetScaleY then falls
                // back to a scale of 1.
                Extent extent = new Extent();
                //Compute a new max that is only for the selected Y groupings
                foreach (TreeNode tn in tvKey.Nodes)
                {
                    // Root nodes are added in the order of m_alYGroups, so a node's index gives
                    // its grouping value, which is the key stored in m_lsExtents.
                    object oKey = (m_alYGroups != null && tn.Index < m_alYGroups.Count) ? m_alYGroups[tn.Index] : null;
                    if (tn.Checked && oKey != null && m_lsExtents.ContainsKey(oKey))
                    {
                        Extent extentThisGrouping = m_lsExtents[oKey] as Extent;
                        if (extentThisGrouping.dMax > extent.dMax) 
                        { 
                            extent.dMax = extentThisGrouping.dMax;
                        }
                        if (extentThisGrouping.dMin < extent.dMin)
                        {
                            extent.dMin = extentThisGrouping.dMin; 
                        }
                    }
                }
                return extent;
            }
        }
        /// <summary>
        /// The color of the grid pen
        /// </summary>
        public Color GridPenColor
        {
            get { return m_clrGridPenColor; }
            set { m_clrGridPenColor = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The color of the grid labels
        /// </summary>
        public Color LabelsColor
        {
            get { return m_clrLabelsColor; }
            set { m_clrLabelsColor = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The width of the grid pen
        /// </summary>
        public int GridPenWidth
        {
            get { return m_iGridPenWidth; }
            set { m_iGridPenWidth = value; m_bInvalidated = true; }
        }
        /// <summary>
        /// The size of the grid labels
        /// </summary>
        public int GridElementSize
        {
            get { return m_iGridElementSize; }
            set { m_iGridElementSize = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The percentage of labels to draw
        /// </summary>
        public int GridElementSizePercentage
        {
            get { return m_iGridElementSizePercentage; }
            set { m_iGridElementSizePercentage = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The width of the data pen
        /// </summary>
        public int DataPenWidth
        {
            get { return m_iDataPenWidth; }
            set { m_iDataPenWidth = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The width of the grouping pen
        /// </summary>
        public int GroupingPenWidth
        {
            get { return m_iGroupingPenWidth; }
            set { m_iGroupingPenWidth = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The hatch style for a bar graph
        /// </summary>
        public HatchStyle BarGraphHatchStyle
        {
            get { return m_BarGraphHatchStyle; }
            set { m_BarGraphHatchStyle = value; cmbHatchStyle.SelectedItem = m_BarGraphHatchStyle; RedrawData(); }
        }

        /// <summary>
        /// The data colors for different data columns
        /// </summary>
        public SortedList DataColors
        {
            get { return m_lsDataColors; }
        }

        /// <summary>
        /// The data colors for different grouping values
        /// </summary>
        public SortedList GroupingColors
        {
            get { return m_lsGroupingColors; }
        }

        /// <summary>
        /// Limit to specific grouping keys
        /// </summary>
        public SortedList DrawYGrouping
        {
            get { return m_lsDrawYGrouping; }
        }

        /// <summary>
        /// Whether to reset all groupings
        /// </summary>
        public bool DrawAllYGroupings
        {
            get { return m_bDrawAllYGroupings; }
            set { m_bDrawAllYGroupings = value; m_bInvalidated = true; }
        }

        /// <summary>
        /// The area below the grid where the labels are drawn
        /// </summary>
        public int LabelsAreaHeight
        {
            get
            {
                // A negative value means "size from the font" and is computed lazily. Setting -1
                // again restores automatic sizing.
                if (m_iLabelsAreaHeight < 0)
                {
                    m_iLabelsAreaHeight = Font.Height * 3;
                }

                return m_iLabelsAreaHeight;
            }
            set { m_iLabelsAreaHeight = value; }
        }

        /// <summary>
        /// The area left of the grid where the labels are drawn
        /// </summary>
        public int LabelsAreaWidth
        {
            get
            {
                if (m_iLabelsAreaWidth < 0)
                {
                    m_iLabelsAreaWidth = Font.Height * 5;
                }

                return m_iLabelsAreaWidth;
            }
            set { m_iLabelsAreaWidth = value; }
        }

        /// <summary>
        /// The distance between the grid and labels
        /// </summary>
        public int LabelsOffsetFromGrid
        {
            get
            {
                if (m_iLabelsOffsetFromGrid < 0)
                {
                    m_iLabelsOffsetFromGrid = Font.Height;
                }

                return m_iLabelsOffsetFromGrid;
            }
            set { m_iLabelsOffsetFromGrid = value; }
        }

        /// <summary>
        /// The amount of blank space about the values
        /// </summary>
        public int MaxDataBuffer
        {
            get { return m_iMaxDataBuffer; }
            set { m_iMaxDataBuffer = value; }
        }

        /// <summary>
        /// The shadow offset
        /// </summary>
        public int ShadowOffset
        {
            get
            {
                // Zero or negative values are derived lazily from the font as a tenth of its
                // height. For fonts under 10 px this gives 0, so the value is recomputed on every
                // call.
                if (m_iShadowOffset <= 0)
                {
                    m_iShadowOffset = Font.Height/10;
                }
                return m_iShadowOffset;
            }
            set { m_iShadowOffset = value; }
        }

        /// <summary>
        /// Hides the Bar Graph controls just for the Bar Graphs
        /// </summary>
        [Category("Bar Graphs")]
        [Description("Hides the controls that are only used for bar graphs")]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool HideBarGraphControls
        {
	        get 
            { 
                return !cmbHatchStyle.Visible;
            }
	        set 
            { 
                bool bShow = !value;
                cmbHatchStyle.Visible = bShow;
                labelHatchStyle.Visible = bShow;

                if (bShow)
                {
                    // When shown, the chart sits under the combo box and its height is trimmed to
                    // fill the rest of the key's height.
                    pnlChart.Location = new Point(pnlChart.Location.X, cmbHatchStyle.Bounds.Bottom);
                    pnlChart.Size = new Size(pnlChart.Size.Width, 
                        tvKey.Size.Height - (pnlChart.Location.Y - tvKey.Location.Y));
                }
                else
                {
                    pnlChart.Location = new Point(pnlChart.Location.X, tvKey.Location.Y);
                    pnlChart.Size = new Size(pnlChart.Size.Width,tvKey.Size.Height);
                }             
            }
        }
        /// <summary>
        /// The size of the keys area
        /// </summary>
        public Size KeySize
        {
            get { return tvKey.Size; }
            set { tvKey.Size = value; }
        }
        #endregion
        #region support methods
        /// <summary>
        /// Gets the description of the point over X and Y
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="iY"></param>
        /// <returns></returns>
        public string GetGraphDesc(int iX, int iY)
        {
            float fScaleX = GetScaleX(pnlChart, true);
            float fScaleY = GetScaleY(pnlChart);

            float fOffsetX = LabelsAreaWidth;
            float fXResult = -1;
            if (fScaleX != 0)
            {
                // This maps a pixel position to an X offset from the first X value, in
                // ConvertToDouble units. Pixels left of the label area come out negative and are
                // reported as "Nil".
                fXResult = (iX - fOffsetX) / fScaleX;
            }

            float fOffsetY = pnlChart.ClientRectangle.Height;
            fOffsetY -= LabelsAreaHeight;
            float fYResult = -1;

            string strX = "Nil";
            if (fXResult >= 0)
            {
                if (m_alXValues != null && m_alXValues.Count >= 1)
                {
                    // The offset is added to the first X value and converted back to the X
                    // column's type. ConvertFromDouble needs the X column to exist in Table.
                    strX = Convert.ToString(ConvertFromDouble(ConvertToDouble(m_alXValues[0]) + fXResult));
                }
                else
                {
                    strX = fXResult.ToString();
                }
            }

            string strY = "Nil";
            if (iY < fOffsetY)
            {
                if (fScaleY != 0)
                {
                    Extent mm = MinMax;
                    // The pixel height is divided by the scale and dMin is added afterwards, which
                    // matches the plotted value.
                    fYResult = (float)((fOffsetY - iY) / fScaleY + mm.dMin);
                    if (fYResult >= 0)
                    {
                        strY = fYResult.ToString();
                    }
                }
            }

            // The text reads "Y at X".
            return string.Format("{1} at {0}", strX, strY);
        }

        /// <summary>
        /// Draws a little selection rectangle in the chart given an upper left corner and bottom right
        /// </summary>
        /// <param name="rc"></param>
        public void DrawSelection(Rectangle rc)
        {
           // XOR drawing is its own inverse, so redrawing the previous rectangle erases it before
           // the new one is drawn.
           EraseLastSelection();
            DrawSelectionInternal(rc);
            m_rcLastDrawSelection = rc;
        }

        /// <summary>
        /// Draws a selection rectnalge
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="iY"></param>
        /// <param name="iX2"></param>
        /// <param name="iY2"></param>
        public void DrawSelection(int iX, int iY, int iX2, int iY2)
        {
            Rectangle rc = Rectangle.FromLTRB(iX, iY, iX2, iY2);
            DrawSelection(rc);
        }

        /// <summary>
        /// Erases the selection
        /// </summary>
        public void EraseLastSelection()
        {
            // Empty is used to mean "nothing drawn"; a paint clears the panel, and the paint
            // handler resets this field to Empty.
            if (m_rcLastDrawSelection != Rectangle.Empty)
            {
                DrawSelectionInternal(m_rcLastDrawSelection);
                m_rcLastDrawSelection = Rectangle.Empty;
            }
        }

        /// <summary>
        /// Draws the selection with XOR and the current rectangle coordinates
        /// </summary>
        /// <param name="rc"></param>
        private void DrawSelectionInternal(Rectangle rc)
        {
            // This draws straight onto the panel outside of Paint, so anything drawn here lasts
            // only until the next repaint.
            Graphics graphics = Graphics.FromHwnd(pnlChart.Handle);
            GDIRubberBandRect rb = new GDIRubberBandRect();
            rb.PenStyle = PenStyles.PS_DOT;
            rb.DrawXORRectangle(graphics, rc.X, rc.Y, rc.Right, rc.Bottom);
        }

        /// <summary>
        /// Gets the cached key value for the key node associated with this group value
        /// </summary>
        /// <param name="oYVal"></param>
        /// <returns></returns>
        internal string GetGroupingKey(object oYVal)
        {
            string strKey = oYVal as string;
            // An empty-string key gets a sentinel so it is not confused with a missing key. A
            // value that is not a string yields null.
            if (strKey == string.Empty)
            {
                strKey = "@@@Empty@@@";
            }

            return strKey;
        }

        /// <summary>
        /// Gets the cached key value for the key node associated with this group value
        /// </summary>
        /// <param name="oYVal"></param>
        /// <returns></returns>
        internal string GetDataKey(object oYVal, string strCol)
        {
            // The child node key is "<grouping>.<column>". The grouping is formatted with its own
            // ToString, not with GetGroupingKey.
            return string.Format("{0}.{1}", oYVal, strCol);
        }

        /// <summary>
        /// Converts a timespan to a double
        /// </summary>
        /// <param name="ts"></param>
        /// <returns></returns>
        private double TimeSpanToDouble(TimeSpan ts)
        {
            // One tick is 100 ns, so dividing by 10000 gives milliseconds. For example, 1 second
            // is 10,000,000 ticks, which gives 1000.
            return ts.Ticks/10000.0;
        }

        /// <summary>
        /// converts a datetime to a double
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private double DateTimeToDouble(DateTime dt)
        {
            return dt.Ticks;
        }

        private double ConvertToDouble(object oVal)
        {
            if (oVal is TimeSpan)
            {
                return TimeSpanToDouble((TimeSpan)oVal);
            }
            else if (oVal is DateTime)
            {
                return DateTimeToDouble((DateTime)oVal);
            }
            else
            {
                return Convert.ToDouble(oVal);
            }
        }

        /// <summary>
        /// Converts a double to an object
        /// </summary>
        /// <param name="dVal"></param>
        /// <returns></returns>
        private object ConvertFromDouble(double dVal)
        {
            // With no X column the double is returned as is. For a DateTime column the double is
            // treated as ticks, and for a TimeSpan column as milliseconds. Other types go through
            // Convert.ChangeType.
            if (m_strXAxisDataColumn == null)
            {
                return dVal;
            }
            else if (Table.Columns[m_strXAxisDataColumn].DataType == typeof(System.DateTime))
            {
                return new DateTime((long)dVal);
            }
            else if (Table.Columns[m_strXAxisDataColumn].DataType == typeof(System.TimeSpan))
            {
                return new TimeSpan((long)(dVal * 10000.0));
            }
            else
            {
                return Convert.ChangeType(dVal, Table.Columns[m_strXAxisDataColumn].DataType);
            }
        }


        /// <summary>
        /// This method scans the entire data table looking for extremes in the data, as well as uniq values.
        /// </summary>
        public void ScanExtremes()
        {
            if (Renderable)
            {
                try
                {
                    // Checked roots are recorded before the tree is cleared so that
                    // UpdateEnabledGroups can re-check them once the nodes are rebuilt. Unchecked
                    // roots are not recorded and come back unchecked.
                    foreach (TreeNode tn in tvKey.Nodes)
                    {
                        if (tn.Checked)
                        {
                            m_lsDrawYGrouping[tn.Tag] = true;
                        }
                    }

                    //Initialize extents
                    m_extent.dMin = 0;
                    m_extent.dMax = m_dSmallestScopeHeight;
                    m_lsExtents.Clear();

                    m_iXValuesCount = 0;
                    // m_alYGroups and m_alXValues stay null until the scan finishes. DrawData
                    // skips drawing while either is null, so a scan that fails partway leaves an
                    // empty plot.
                    m_alYGroups = null;
                    m_alXValues = null;
                    m_lsXValuePos = new System.Collections.SortedList();

                    //Y axis grouping values
                    SortedList lsUniqGrouping = new SortedList();
                    double dFirstXVal = 0;
                    bool bFirstItem = true;

                    // Each row adds its grouping value to the unique set, gets a grouping color if
                    // it has none, records its X position relative to the first row's X value, and
                    // widens its grouping's min/max. Rows are read in table order, so "first"
                    // means the first row in the table, not the smallest X value.
                    foreach (DataRow dr in m_table.Rows)
                    {
                        //Get the current grouping and store it in the local sorted list
                        object oGroupingVal = dr[m_strYAxisGroupingColumn];
                        // The value stored is a placeholder; only the sorted set of keys is used
                        // later to build m_alYGroups in grouping-value order.
                        lsUniqGrouping[oGroupingVal] = 0;

                        //Set a default color for this group if one doesnt already exist
                        if (!m_lsGroupingColors.Contains(oGroupingVal))
                        {
                            // The color index is the number of groupings already colored, wrapping
                            // around the default palette. With twelve defaults, the thirteenth
                            // grouping gets the same color as the first.
                            int iColor = m_lsGroupingColors.Count;
                            m_lsGroupingColors[oGroupingVal] = m_aclrDefaults[iColor%m_aclrDefaults.Length];
                        }

                        //Xval
                        if (m_strXAxisDataColumn != null)
                        {
                            object oXVal = dr[m_strXAxisDataColumn];
                            double dXVal = ConvertToDouble(oXVal);

                            //Store the actual value - to provide a mapping between index and original values
                            m_lsXValuePos[oXVal] = dXVal-dFirstXVal;

                            // The offset for the first row is stored before dFirstXVal is set, so
                            // that row's position is its raw value rather than 0. All later rows
                            // are offset from the first row's X value.
                            if (bFirstItem)
                            {
                                bFirstItem = false;
                                dFirstXVal = dXVal;
                            }
                        }

                        //Initialize extents
                        Extent cExtents = null;
                        // A fresh Extent starts at 0/0, so each grouping's range always includes
                        // zero. For example, values 5..9 give an extent of 0..9, not 5..9.
                        if (!m_lsExtents.Contains(oGroupingVal))
                        {
                            m_lsExtents.Add(oGroupingVal, new Extent());

                        }

                        cExtents = m_lsExtents[oGroupingVal] as Extent;

                        foreach (string strDataColumn in m_alYAxisDataColumns)
                        {
                            // A null cell has no value to take into the extent.
                            if (dr[strDataColumn] is DBNull) continue;

                            //Compute max/min values
                            double dVal = ConvertToDouble(dr[strDataColumn]);
                            if (cExtents.dMax < dVal)
                            {
                                cExtents.dMax = dVal;
                            }

                            if (cExtents.dMin > dVal)
                            {
                                cExtents.dMin = dVal;
                            }
                        } //for each data column
                    } //for each data row

                    // Clearing the tree is what drops the previous check states; they are restored
                    // afterwards from m_lsDrawYGrouping.
                    tvKey.Nodes.Clear(); ;
                    // The count is of distinct X values, since rows that share an X value share
                    // one key in m_lsXValuePos. IsDataSingular reads this count.
                    m_iXValuesCount = m_lsXValuePos.Count;

                    m_alYGroups = new ArrayList(lsUniqGrouping.Keys);
                    m_alXValues = new ArrayList(m_lsXValuePos.Keys);

                    //Initialize the color for items in the node
                    foreach (string strDataColumn in m_alYAxisDataColumns)
                    {
                        //Set a default color for this group if one doesnt already exist
                        if (!m_lsDataColors.Contains(strDataColumn))
                        {
                            int iColor = m_lsDataColors.Count;
                            m_lsDataColors[strDataColumn] = m_aclrDefaults[iColor % m_aclrDefaults.Length];
                        }
                    }

                    //initialize the tree node
                    foreach (object Key in m_alYGroups)
                    {
                        // The text uses "Key as string", so a grouping value that is not a string
                        // gives a node with null text.
                        TreeNode tnRoot = tvKey.Nodes.Add(Key as string);                        
                        // The Tag holds the lookup key that the draw methods search for by value.
                        // An empty-string grouping value is mapped to a sentinel key.
                        tnRoot.Tag = GetGroupingKey(Key);                        
                        tnRoot.ForeColor = (Color)m_lsGroupingColors[Key];

                        // When there is a single data column, its child node takes the grouping
                        // color, matching the line graph, which then draws only in the grouping
                        // color.
                        bool bSingleDataColumn = m_alYAxisDataColumns.Count == 1;

                        foreach (string strColumn in m_alYAxisDataColumns)
                        {
                            TreeNode tnChild = tnRoot.Nodes.Add(strColumn);
                            tnChild.Tag = GetDataKey(Key, strColumn);

                            //Inherit the root's color
                            if (bSingleDataColumn)
                            {
                                tnChild.ForeColor = tnRoot.ForeColor;
                            }
                            else
                            {
                                tnChild.ForeColor = (Color)m_lsDataColors[strColumn];
                            }
                        }
                    }

                    // This must run after the nodes exist, because it finds nodes by their Tag.
                    UpdateEnabledGroups();
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the range of x either in indicies or in values
        /// </summary>
        /// <param name="bValues"></param>
        /// <returns></returns>
        public float GetRangeX(bool bValues)
        {
            if (Renderable)
            {                
                // The X range is never below 2, which avoids a divide-by-zero in GetScaleX.
                long lRange = 2;

                //if not singular
                if (!IsDataSingular)
                {
                    // In index mode, the range is the number of gaps between X values. In value
                    // mode, it is the span from the first value to the second-to-last one: index
                    // lRange-1 is Count-2.
                    lRange = m_iXValuesCount - 1;

                    if (bValues && lRange > 1)
                    {
                        // The span is in ConvertToDouble units (ticks for DateTime, milliseconds
                        // for TimeSpan) and is truncated to long.
                        lRange = (long) (ConvertToDouble(m_alXValues[(int)lRange - 1]) - ConvertToDouble(m_alXValues[0]));
                    }
                }
                else
                {
                    // Singular data uses the row count, so each bar in DrawBarGraph gets one row's
                    // width.
                    lRange = Table.Rows.Count;
                }

                if (lRange < 2)
                {
                    lRange = 2;
                }

                return lRange;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Gets the x scale
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public float GetScaleX(Control ctrl, bool bValues)
        {
            if (Renderable)
            {
                float lRange = GetRangeX(bValues);

                // The result is pixels per X unit across the area to the right of the Y labels.
                // For example, a 400 px wide panel with 75 px of labels and a range of 10 gives
                // 32.5.
                return (ctrl.ClientRectangle.Width - LabelsAreaWidth) / lRange;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets the y scale
        /// </summary>
        /// <param name="ctrl"></param>
        /// <returns></returns>
        public float GetScaleY(Control ctrl)
        {
            // The Y scale uses only the checked groupings, so unchecking a series rescales the
            // plot.
            Extent ext = MinMax;

            float fRange = (float) (ext.dMax - ext.dMin);

            float fScale =  1;

            if (fRange != 0)
            {
                // The result is pixels per data unit. For example, a height of 240, with 48 px of
                // labels and a 5 px buffer, over a range of 0..100 gives 1.87.
                fScale = (ctrl.ClientRectangle.Height - LabelsAreaHeight - MaxDataBuffer) / fRange;
            }

            return fScale;
        }

        /// <summary>
        /// Redraws the data plot
        /// </summary>
        public void RedrawData()
        {
            if (Renderable)
            {
                pnlChart.Invalidate();
            }
        }

        /// <summary>
        /// Sets the checked state of children
        /// </summary>
        /// <param name="tnParent"></param>
        /// <param name="bChecked"></param>
        internal void SetCheckStateOfChildren(TreeNode tnParent, bool bChecked)
        {
            foreach (TreeNode tn in tnParent.Nodes)
            {
                tn.Checked = bChecked;
            }
        }

        /// <summary>
        /// Finds a node with the given key
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="strKey"></param>
        private TreeNode FindNodeWithKey(TreeNodeCollection nodes, string strKey)
        {
            foreach (TreeNode tn in nodes)
            {
                if (string.Compare(tn.Tag as string, strKey) == 0)
                {
                    return tn;
                }
            }

            return null;
        }

        /// <summary>
        /// Updates the enabled groups
        /// </summary>
        public void UpdateEnabledGroups()
        {
            //Go through the unprocessed list and set the checked values
            while (m_lsDrawYGrouping.Count != 0)
            {
                TreeNode tn = FindNodeWithKey(tvKey.Nodes, m_lsDrawYGrouping.GetKey(0) as string);
                if (tn != null)
                {
                    tn.Checked = (bool)m_lsDrawYGrouping.GetByIndex(0); ;
                }

                m_lsDrawYGrouping.RemoveAt(0);
            }

            // This is a one-shot flag: it checks every root and then resets itself. Checking a
            // root also checks its children through tvKey_AfterCheck.
            if (m_bDrawAllYGroupings)
            {
                foreach (TreeNode tn in tvKey.Nodes)
                {
                    tn.Checked = true;
                }

                m_bDrawAllYGroupings = false;
            }
        }
        /// <summary>
        /// Refreshes the data set
        /// </summary>
        public void RefreshData()
        {
            // A full rescan happens only after a property setter has invalidated the data, or
            // after a scan that threw. Otherwise only pending check requests are applied. If the
            // control is not renderable, the flag stays set.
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
            {
                UpdateEnabledGroups();
            }
        }

        /// <summary>
        /// Draws the scope
        /// </summary>
        /// <param name="ctrl"></param>
        public void DrawScope(Control ctrl, Graphics graphics)
        {
            Extent mm = MinMax;

            float fScaleX = GetScaleX(ctrl, true);
            float fScaleY = GetScaleY(ctrl);

            float fOffsetX = LabelsAreaWidth;

            float width = (ctrl.ClientRectangle.Width - fOffsetX);
            float height = ctrl.ClientRectangle.Height;
            height -= LabelsAreaHeight;

            Pen gridPen = new Pen(GridPenColor, GridPenWidth);
            Brush brushLabels = new SolidBrush(LabelsColor);
            Pen penLabels = new Pen(LabelsColor, GridPenWidth);
            
            //is singular?
            bool bSingular = IsDataSingular;
            
            //Draw x labels and verticals
            float fXVal = 0;
            float fRight = 0;
            float fMaxXVals = GetRangeX(true);
            float fSkipPoints = fOffsetX;
            // The grid step is a percentage of the X range, at least GridElementSize units. It is
            // then widened so that one step is at least one pixel.
            float fIntervalX = fMaxXVals * m_iGridElementSizePercentage/100;
            double dInitialXVal = 0;
            if (m_alXValues != null && m_alXValues.Count > 0)
            {
                dInitialXVal = ConvertToDouble(m_alXValues[0]);
            }

            // For example, a range of 40 at 5% gives a step of 2, which is raised to the minimum
            // step of 5.
            if (fIntervalX <  m_iGridElementSize)
            {
                fIntervalX =  m_iGridElementSize;
            }

            if (fIntervalX * fScaleX < 1)
            {
                fIntervalX = 1 / fScaleX;
            }

            do
            {
                Pen pen = gridPen;
                fRight = fOffsetX + fXVal * fScaleX;

                if (m_alXValues != null)
                {
                    // The label is the X value at this grid line, shown in the X column's type.
                    string strLabel = Convert.ToString(ConvertFromDouble(dInitialXVal + fXVal));
                    SizeF sz = graphics.MeasureString(strLabel, Font, new SizeF(fOffsetX, LabelsAreaHeight));

                    float fWidth = sz.Width + LabelsOffsetFromGrid;
                    float fX = fRight - fWidth / 2;
 
                    // A label is drawn only if it starts past the end of the previous label, so
                    // labels never overlap. Lines that carry a label use the label pen.
                    if (fX > fSkipPoints)
                    {
                        graphics.DrawString(strLabel, Font, brushLabels, 
                            new Rectangle((int)fX, (int)height, 
                                            (int)fWidth, LabelsAreaHeight));
                        fSkipPoints = fX + fWidth;
                        pen = penLabels;
                    }
                }

                //Draw vertical grid
                graphics.DrawLine(pen, fRight, 0, fRight, height);
                fXVal += fIntervalX;
            }while (fRight < (fOffsetX + width) && !bSingular);

            //Draw y labels and horizontals
            float fYTextHeight = Font.Height;
            float fYVal = (float)mm.dMin;
            float fRange = (float)mm.dMax-(float) mm.dMin;
            float fBottom = 0;

            // Y labels are placed upward from the bottom, and one is skipped when it would overlap
            // the label drawn below it.
            float fSkipRectBottom = height + fYTextHeight;
            float fActualIntervalY = fRange * m_iGridElementSizePercentage/100;
            
            if (fActualIntervalY <  m_iGridElementSize)
            {
                fActualIntervalY =  m_iGridElementSize;
            }

            if (fActualIntervalY * fScaleY < 1)
            {
                fActualIntervalY = 1 / fScaleY;
            }
                
            do
            {
                Pen pen = null;

                fBottom = height - (float)(fYVal - mm.dMin) * fScaleY;
                float fYBottom = fBottom - fYTextHeight/2;

                if (fYBottom < fSkipRectBottom-fYTextHeight)
                {
                    string strLabel = fYVal.ToString();
                    SizeF sz = graphics.MeasureString(strLabel, Font, (int)fOffsetX);
                    float fWidth = sz.Width + LabelsOffsetFromGrid;

                    graphics.DrawString(strLabel, Font, brushLabels, 
                            new Rectangle((int)(fOffsetX - fWidth), (int)fYBottom, 
                                            (int)fWidth, (int)fYTextHeight));
                    fSkipRectBottom = fYBottom;
                    pen = penLabels;
                }
                else
                {
                    pen = gridPen;
                }

                //Draw horizontal grid
                graphics.DrawLine(pen, fOffsetX, fBottom, fOffsetX + width, fBottom);
                fYVal += fActualIntervalY;
            }while (fBottom>0);

            // Vertical YAxis label    
            StringFormat fmt = new StringFormat();
            fmt.FormatFlags = StringFormatFlags.DirectionVertical;

            SizeF szYAxisLabelLabel = graphics.MeasureString(YAxisLabelsTitle, Font, (int)fOffsetX, fmt);
            float fYLabelWidth = szYAxisLabelLabel.Height;
            graphics.DrawString(YAxisLabelsTitle, Font, brushLabels, 
                                0, height/2 - fYLabelWidth/2, fmt);

            //Horizontal XAxis label
            SizeF szXLabel = graphics.MeasureString(m_strXAxisDataColumn, Font, (int)fOffsetX);
            float fXLabelWidth = szXLabel.Width;

            graphics.DrawString(XAxisLabelsTitle, Font, brushLabels, 
                fOffsetX + width/2 - fXLabelWidth, ctrl.ClientRectangle.Height-Font.Height);
        }

        /// <summary>
        /// Draws the data
        /// </summary>
        /// <param name="ctrl"></param>
        public void DrawData(Control ctrl, Graphics graphics)
        {
            if (Renderable)
            {
                if (m_alYGroups != null && m_alXValues != null)
                {
                    try
                    {
                        // Bars are drawn when there is one X value or no X column; otherwise lines
                        // are drawn.
                        if (IsDataSingular)
                        {                            
                            DrawBarGraph(ctrl, graphics);
                        }
                        else
                        {
                            DrawLineGraph(ctrl, graphics);
                        }
                    }
                    catch (Exception e)
                    {
                        // Rethrowing resets the stack trace. The paint handler swallows the
                        // exception either way.
                        throw e;
                    }

                }
            }
        }
        
        /// <summary>
        /// Draw a data line graph
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="graphics"></param>
        public void DrawLineGraph(Control ctrl, Graphics graphics)
        {
            Extent mm = MinMax;

            float fScaleX = GetScaleX(ctrl, true);
            float fScaleY = GetScaleY(ctrl);

            double dInitialXVal = 0;
            if (m_alXValues != null && m_alXValues.Count > 0)
            {
                dInitialXVal = ConvertToDouble(m_alXValues[0]);
            }

            float height = ctrl.ClientRectangle.Height-LabelsAreaHeight;
            float fOffsetX = LabelsAreaWidth;

            //Draw data groupings
            foreach (object oKey in m_alYGroups)
            {
                TreeNode tn = FindNodeWithKey(tvKey.Nodes, GetGroupingKey(oKey));
                if (tn != null && tn.Checked)
                {
                    Color clr = m_lsGroupingColors.Contains(oKey) ?
                            (Color)m_lsGroupingColors[oKey] : Color.Yellow;
                    Pen separatorPen = new Pen(clr, GroupingPenWidth);

                    // The grouping value is quoted with single quotes doubled, for use in a
                    // DataView RowFilter. The view is sorted by the X column so the lines run left
                    // to right.
                    string strFilter = string.Format("{0} = '{1}'", m_strYAxisGroupingColumn, Convert.ToString(oKey).Replace("'", "''"));
                    DataView dv = new DataView(m_table, strFilter, m_strXAxisDataColumn, 
                                                DataViewRowState.CurrentRows);

                    bool bDrawWithGroupingColor = m_alYAxisDataColumns.Count == 1;

                    foreach (string strDataCol in m_alYAxisDataColumns)
                    {
                        TreeNode tnChild = FindNodeWithKey(tn.Nodes, GetDataKey(oKey, strDataCol));
                        if (tnChild != null && tnChild.Checked)
                        {
                            float fLast = -1;
                            ArrayList alPoints = new ArrayList();

                            foreach (DataRowView drv in dv)
                            {
                                // A row with a null cell gets no point; the line joins its neighbours.
                                if (drv[strDataCol] is DBNull) continue;

                                float fLeft = (float)((ConvertToDouble(drv[m_strXAxisDataColumn]) - dInitialXVal) * fScaleX);

                                //if the width is smaller than 1 pixel, skip it
                                if (fLeft - fLast < 1) continue;
                                fLast = fLeft;

                                double dDataVal = ConvertToDouble(drv[strDataCol]);
                                PointF pt = new PointF(fOffsetX + fLeft + 0.5f, height - (float)(dDataVal-mm.dMin) * fScaleY);
                                alPoints.Add(pt);
                            }

	                        //Stretch the line beyond
	                        if (alPoints.Count == 1)
	                        {
		                        // A single point is doubled because DrawLines needs at least two
		                        // points.
		                        alPoints.Add(alPoints[0]);
	                        }

                            if (alPoints.Count > 1)
                            {
                                //Stretch the line if there isn't enough data point
                                if (this.m_iXValuesCount == alPoints.Count)
                                {
                                    int index = alPoints.Count - 1;
                                    alPoints[index] = new PointF(ctrl.ClientRectangle.Width, ((PointF)alPoints[index]).Y);
                                }

                                //Drawing time
                                PointF[] points = (PointF[])alPoints.ToArray(typeof(PointF));

                                // The wide grouping-color pen is drawn first. With more than one
                                // data column, a thinner column-color line is drawn on top, so
                                // each line shows the grouping as an outline.
                                graphics.DrawLines(separatorPen, points);

                                if (!bDrawWithGroupingColor)
                                {
                                    Color clrData = m_lsDataColors.Contains(strDataCol) ?
                                        (Color)m_lsDataColors[strDataCol] : Color.Yellow;
                                    Pen dataPen = new Pen(clrData, DataPenWidth);
                                    graphics.DrawLines(dataPen, points);
                                }
                            }
                        }
                    }

                }
            }
        }

        
        /// <summary>
        /// Draw a bar graph - because there is no y grid either the x interval or the singular count must be defaulted here
        /// </summary>
        /// <param name="ctrl"></param>
        public void DrawBarGraph(Control ctrl, Graphics graphics)
        {
            Extent mm = MinMax;

            // The index-based scale gives one slot per row. Bars are right-aligned so that the
            // last slot ends at the panel edge.
            float fUnitWidth = GetScaleX(ctrl, false);
            float fScaleY = GetScaleY(ctrl);

            float height = ctrl.ClientRectangle.Height - LabelsAreaHeight;

            //Calc where to start based on total size of data flat group data
            float left = (ctrl.ClientRectangle.Width - 
                                (fUnitWidth*Table.Rows.Count + 0.5f));

            //Draw data groupings
            int i = 0;
            foreach (object oKey in m_alYGroups)
            {
                TreeNode tn = FindNodeWithKey(tvKey.Nodes, GetGroupingKey(oKey));
                if (tn != null && tn.Checked)
                {
                    Color clr = m_lsGroupingColors.Contains(oKey) ?
                            (Color)m_lsGroupingColors[oKey] : Color.Yellow;
                    
                    string strFilter = string.Format("{0} = '{1}'", m_strYAxisGroupingColumn, Convert.ToString(oKey).Replace("'", "''"));
                    DataView dv = new DataView(m_table, strFilter, m_strXAxisDataColumn, 
                        DataViewRowState.CurrentRows);

                    foreach (DataRowView drv in dv)
                    {
                        SortedList lsBars = new SortedList();
                        foreach (string strDataCol in m_alYAxisDataColumns)
                        {
                            TreeNode tnChild = FindNodeWithKey(tn.Nodes, GetDataKey(oKey, strDataCol));
                            if (tnChild != null && tnChild.Checked && !(drv[strDataCol] is DBNull))
                            {
                                double dDataVal = ConvertToDouble(drv[strDataCol]);
                                // The key is the negated value, so the SortedList orders bars from
                                // tallest to shortest. Taller bars are painted first and shorter
                                // bars stay visible on top. Equal values keep only the first
                                // column.
                                double dDataValInverse = -dDataVal;

                                //Cannot show 2 items of the same value
                                if (!lsBars.ContainsKey(dDataValInverse))
                                {
                                    Bar bar = new Bar();
                                    bar.rect.X = (int) (left + i*fUnitWidth + 0.5f);
                                    bar.rect.Y = (int)(height - (float)(dDataVal - mm.dMin) * fScaleY);
                                    bar.rect.Width = (int) fUnitWidth;
                                    // The bar runs from the value down to the bottom of the plot
                                    // area, so a negative value gives a negative height, which
                                    // FillRectangle does not draw.
                                    bar.rect.Height = (int)height - bar.rect.Y;

                                    bar.clr = m_lsDataColors.Contains(strDataCol) ?
                                        (Color)m_lsDataColors[strDataCol] : Color.Yellow;
                                    lsBars.Add(dDataValInverse, bar);
                                }
                            }
                        }

                        foreach (Bar bar in lsBars.Values)
                        {
                            // The hatch foreground is the grouping color and the background is the
                            // column color.
                            Brush brch = new HatchBrush(BarGraphHatchStyle, clr, bar.clr);
                            graphics.FillRectangle(brch, bar.rect);
                        }

                        //Draw grouping only once
                        if (lsBars.Count > 0)
                        {
                            // Index 0 is the tallest bar. Its slot gets the grouping label under
                            // the plot, drawn a second time in the grid color and offset to give a
                            // shadow.
                            Bar bar = (Bar) lsBars[lsBars.GetKey(0)];
                            Rectangle rcShadow = new Rectangle(bar.rect.X,
                                ctrl.ClientRectangle.Height - LabelsAreaHeight,
                                bar.rect.Width,
                                LabelsAreaHeight);
                            Rectangle rc = new Rectangle(rcShadow.Location, rcShadow.Size);
                            rc.Offset(ShadowOffset,ShadowOffset);
                            graphics.DrawString(oKey as string, Font, 
                                new SolidBrush(GridPenColor), rc);
                            graphics.DrawString(oKey as string, Font, 
                                new SolidBrush(clr),
                                rcShadow);
                        }

                        // The slot index advances once per row of checked groupings, so unchecked
                        // groupings leave no gaps.
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Must update the panel 1 size based on the splitter to allow for repositioning via code
        /// </summary>
        private void UpdatePanelSizeBasedOnSplitter()
        {
            // panel1 does not dock, so its width is set here to stop where the splitter starts.
            panel1.Size = new Size(splitterV.Location.X, panel1.Size.Height);
        }
        #endregion

        #region Events
        private void pnlChart_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                // The data is refreshed before drawing so that invalidated settings trigger a
                // rescan. Any paint failure is swallowed and leaves a partial draw.
                RefreshData();
                DrawScope(pnlChart, e.Graphics);                
                DrawData(pnlChart, e.Graphics);
                // Paint wipes out any XOR selection, so the selection is forgotten to stop the
                // next erase from drawing it again.
                m_rcLastDrawSelection = Rectangle.Empty;
            }
            catch (Exception)
            {
            }
        }

        private void pnlChart_SizeChanged(object sender, System.EventArgs e)
        {
            RedrawData();            
        }

        /// <summary>
        /// Make sure to adjust the panel when the splitter is moved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void splitterV_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
        {
            UpdatePanelSizeBasedOnSplitter();
        }

        private void GraphCtrl_Load(object sender, System.EventArgs e)
        {
            //Position stuff correctly
            UpdatePanelSizeBasedOnSplitter();

            //Fill in hatches
            this.cmbHatchStyle.Items.Clear();
            // The combo is filled with the boxed enum values, so SelectedItem can be cast straight
            // back to HatchStyle.
            foreach (Enum eHatch in Enum.GetValues(typeof(HatchStyle)))
            {
                int index = this.cmbHatchStyle.Items.Add(eHatch);
            }

            cmbHatchStyle.SelectedItem = m_BarGraphHatchStyle;

            // Sample data is filled in only inside the designer, so the control shows a chart
            // there.
            if (DesignMode)
            {
                DataTable table = new DataTable("Sample");
                table.Columns.Add("Name", typeof(string));
                table.Columns.Add("Value", typeof(double));
                table.Columns.Add("Recorded", typeof(DateTime));

                double[] dbOffsets = new double[3];
                Random rd = new Random();
                for (int i = 0; i < 3; i++)
                {
                    dbOffsets[i] = (rd.NextDouble() - 0.5) * 100 / 2;
                }

                for (int j = 0; j < 10; j++)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        object[] o = new object[] {"Series " + i, dbOffsets[i], DateTime.Now - TimeSpan.FromDays(10-j)};
                        dbOffsets[i] += (rd.NextDouble() - 0.5) * 100 / 10;
                        table.Rows.Add(o);
                    }
                }

                Table = table;
                XAxisDataColumn = "Recorded";
                YAxisGroupingColumn = "Name";
                YAxisLabelsTitle ="Values";
                YAxisDataColumns.Add("Value");
                DrawAllYGroupings = true;
            }
        }

        /// <summary>
        /// raised when the hatch drop down selected index changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbHatchStyle_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (cmbHatchStyle.SelectedItem != null)
            {
                m_BarGraphHatchStyle = (HatchStyle) cmbHatchStyle.SelectedItem;
                RedrawData();
            }
        }


        /// <summary>
        /// raised when a object in the control tree is checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvKey_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            //For the parent node check the children with the same value as well
            if (e.Node.Parent == null)
            {
                // Only root nodes push their check state to their children. Setting child.Checked
                // raises AfterCheck again, but a child has a parent, so this does not recurse
                // further.
                SetCheckStateOfChildren(e.Node, e.Node.Checked);
            }

            RedrawData();
        }
        #endregion

        private void GraphCtrl_Resize(object sender, System.EventArgs e)
        {
            pnlChart.Invalidate();
        }

        private void pnlChart_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            OnGraphCursorMove(e.X, e.Y);
        }

        private void pnlChart_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            OnGraphMouseButtonDown(e);
        }

        private void pnlChart_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            OnGraphMouseButtonUp(e);
        }
    }
}
