using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Defines a control that displays navigation lines, each with its own color and tool tip.
	/// </summary>
	public class NavBar : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Thickness of each drawn line in pixels. GetNavLineAt uses half of it, plus
		/// AdditionalActionArea, as its hit tolerance.
		/// </summary>
		private int navLineThickness = DefLineThickness;
		/// <summary>
		/// This is the number of positions the client height is divided into, not the number of
		/// lines added. A NavLine.Position is read on this scale.
		/// </summary>
		private int numLines = DefNumLines;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;

		/// <summary>
		/// Lines are kept in the order they were added. On a hit-test tie, the earliest-added line
		/// wins.
		/// </summary>
		System.Collections.Generic.List<NavLine> lines = new System.Collections.Generic.List<NavLine>();

		public NavBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		[Category("Appearance")]
		[DefaultValue(NavBar.DefLineThickness)]
		public int NavLineThickness
		{
			get { return navLineThickness; }
			set 
			{
				navLineThickness = value;
			}
		}


		[DefaultValue(NavBar.DefNumLines)]
		[Category("Appearance")]
		public int NumLines
		{
			get
			{
				return numLines;
			}
			set
			{
				numLines = value;
			}
		}

		int additionalActionArea = DefAddtionalActionArea;
		[DefaultValue(NavBar.DefAddtionalActionArea)]
		[Category("Behavior")]
		/// <summary>
		/// Used for determining how wide (or tall) the nav line should be considered potentially actionable for mouse activity (e.g. hot tracking/clicking) or tool tipping.
		/// </summary>
		public int AdditionalActionArea
		{
			get { return additionalActionArea; }
			set { additionalActionArea = value; }
		}

		int navLineMargin = DefNavLineMargin;

		public int NavLineMargin
		{
			get	{ return navLineMargin;	}
			set	{ navLineMargin = value; }
		}



		public void AddLine(NavLine navLine)
		{
			lines.Add(navLine);
		}

		public void ClearLines()
		{
			lines.Clear();
		}

		private const int DefLineThickness = 2;
		private const int DefNumLines = 100;
		private const int DefAddtionalActionArea = 1;
		private const int DefNavLineMargin = 1;
		/// <summary>
		/// Remembers the line the mouse was last over, so the tooltip is shown once per line
		/// entered rather than on every mouse move.
		/// </summary>
		private NavLine lastLineHovered = null;


		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// With zero or fewer positions nothing is drawn, and every pixelPos keeps its last
			// painted value.
			if (numLines > 0)
			{
				// Example: a client height of 347 and NumLines of 100 give 3.47 pixels per
				// position. Position 50 then lands on pixel 173 (173.5 truncated). Hit testing
				// only sees pixel positions set here, so it uses the layout from the last paint.
				float pixelsPerLine = (float)this.ClientSize.Height / numLines;

				// draw lines
				foreach (NavLine navLine in lines)
				{
					// convert nav position into pixel location
					// - Could include interpolated location (e.g. see nav based on lines instead of notches)
					navLine.pixelPos = (int)(pixelsPerLine * navLine.Position);

					// draw nav line
					e.Graphics.DrawLine(
						new Pen(navLine.Color, navLineThickness),
						navLineMargin,
						navLine.pixelPos, 
						ClientSize.Width - navLineMargin,
						navLine.pixelPos);
				}
			}
		}

		/// <summary>
		/// Get line at a point in the scroll list.  Useful for mouse clicks/events.
		/// </summary>
		/// <param name="y"></param>
		/// <returns></returns>
		public NavLine GetNavLineAt(int y)
		{
			// Default tolerance is 2 / 2 + 1 = 2. Because the test is strictly less-than, only
			// pointers within 1 pixel of a line hit it.
			return GetNavLineAt(y, navLineThickness / 2 + additionalActionArea);
		}

		/// <summary>
		/// Get the nav line closest to the point but not more than the max distance from the point
		/// </summary>
		/// <param name="y"></param>
		/// <param name="maxDistance"></param>
		/// <returns></returns>
		public NavLine GetNavLineAt(int y, int maxDistance)
		{
			// A line exactly maxDistance away is not taken, and a maxDistance of 0 never matches.
			// Returns null when no line is close enough.
			int closestDist = maxDistance;
			NavLine closestNav = null;

			foreach (NavLine nav in lines)
			{
				int dist = Math.Abs(y - nav.pixelPos);
				if (dist < closestDist)
				{
					closestNav = nav;
					closestDist = dist;
				}
			}
			return closestNav;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// hot track line under mouse
			NavLine nav = GetNavLineAt(e.Y);
			if (nav != null)
			{
				// The tooltip is shown only when the hovered line changes. A line with null Text
				// gets no tooltip but still gets the hand cursor.
				if ((lastLineHovered != nav) && nav.Text != null)
				{
					string strText = nav.Text;
					// The Popup and Draw handlers read the line from Tag, so it must be set before
					// Show raises them.
					toolTip.Tag = nav;
					// Placed at the right edge of the bar, 2 pixels below the pointer, for 5
					// seconds.
					toolTip.Show(strText, this, this.Bounds.Width, e.Location.Y + 2, 5000);
				}
				Cursor.Current = Cursors.Hand;
			}
			else
			{
				toolTip.Hide(this);
				Cursor.Current = this.DefaultCursor;
			}
			// Becomes null when the pointer leaves every line, so re-entering the same line shows
			// its tooltip again.
			lastLineHovered = nav;
		}


		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			NavLine nav = GetNavLineAt(e.Y);
			if (nav != null)
			{
				InvokeNavigate(nav);
			}
		}

		protected virtual void OnNavigate(NavLine line)
		{
			// Implemented for derived classes.
		}

		public delegate void NavigateEventHandler(NavBar sender, NavigateEventArgs e);
		public event NavigateEventHandler Navigate;


		public class NavigateEventArgs : EventArgs
		{
			NavLine navLine;

			public NavLine NavLine
			{ 
				get { return navLine; }
			}

			public NavigateEventArgs(NavLine navLine)
			{
				this.navLine = navLine;
			}
		}

		/// <summary>
		/// Order: the virtual hook first, then the line's own handlers, then the bar's Navigate
		/// event. All three share one args instance.
		/// </summary>
		private void InvokeNavigate(NavLine line)
		{
			OnNavigate(line);
			NavigateEventArgs args = new NavigateEventArgs(line);
			line.InvokeNavigate(this, args);
			if (Navigate != null)
				Navigate(this, args);
		}

		public class NavLine
		{
			/// <summary>
			/// Stays -1 until the bar first paints, because OnPaint is what sets it.
			/// </summary>
			internal int pixelPos = -1;

			private int position;
			private Color color;

			private object tag;
			private string text;
			private Icon icon;

			/// <summary>
			/// Only this constructor takes a handler. The shorter ones chain to the five-argument
			/// form, which leaves Navigate empty.
			/// </summary>
			public NavLine(int position, Color color, string text, object tag, Icon icon, NavigateEventHandler handler)
			{
				this.position = position;
				this.color = color;
				this.text = text;
				this.tag = tag;
				this.icon = icon;
				if (handler != null) {
					this.navigate += handler;
				}
			}
			




			public NavLine(int position, Color color, string text, object tag, Icon icon)
			{
				this.position = position;
				this.color = color;
				this.text = text;
				this.tag = tag;
				this.icon = icon;
			}
			public NavLine(int position, Color color, string text, object tag)
				: this(position, color, text, tag, null)
			{
			}
			public NavLine(int position, Color color, string text) 
				: this(position, color, text, null)
			{
			}
			public NavLine(int position, Color color)
				: this(position, color, null)
			{
			}

			//---------------------------------------------------------------------
			public int Position
			{
				get { return position; }
			}

			//---------------------------------------------------------------------
			public Color Color
			{
				get { return color; }
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// User can specify some meta-data to pass around when events are fired.
			/// </summary>
			public object Tag
			{
				get { return tag; }
				set { tag = value; }
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// When mouse is hovering over this navigation line located, a tooltip will be displayed with this Text.
			/// </summary>
			public string Text
			{
				get { return text; }
				set { text = value; }
			}

			//---------------------------------------------------------------------
			public Icon Icon
			{
				get { return icon; }
				set { icon = value; }
			}

			//---------------------------------------------------------------------
			internal void InvokeNavigate(NavBar sender, NavigateEventArgs e)
			{
				if (this.navigate != null)
					this.navigate(sender, e);
			}

			//---------------------------------------------------------------------
			event NavigateEventHandler navigate;

			//---------------------------------------------------------------------
			public event NavigateEventHandler Navigate
			{
				add { this.navigate += value; }
				remove { this.navigate -= value; }
			}
		}





		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.toolTip.OwnerDraw = true;
			this.toolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip_Popup);
			this.toolTip.Draw += new System.Windows.Forms.DrawToolTipEventHandler(this.toolTip_Draw);
			// 
			// NavBar
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "NavBar";
			this.Size = new System.Drawing.Size(15, 347);
			this.ResumeLayout(false);

		}
		#endregion

		private void toolTip_Draw(object sender, DrawToolTipEventArgs e)
		{
			// The tooltip is owner-drawn so the line's icon can be drawn beside its text.
			e.DrawBackground();
			e.DrawBorder();
			NavLine nav = toolTip.Tag as NavLine;
			if (nav != null)
			{
				// Without an icon the area is empty, so the text starts at the tooltip's own
				// origin.
				Rectangle iconArea = GetIconArea(nav);
				iconArea.Offset(e.Bounds.Location);
				if (nav.Icon != null)
				{
					e.Graphics.DrawIcon(nav.Icon, iconArea.X, iconArea.Y);
				}
				using (StringFormat sf = new StringFormat())
				{
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Center;
					// Ampersands in line text are drawn literally instead of becoming mnemonic
					// underlines.
					sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
					Rectangle textArea = new Rectangle(
						iconArea.Right, 
						iconArea.Y,
						e.Bounds.Width - iconArea.Right - this.Margin.Right,
						e.Bounds.Height - iconArea.Y + this.Margin.Bottom);
					e.Graphics.DrawString(e.ToolTipText, this.Font, SystemBrushes.ActiveCaptionText, textArea, sf);
				}
			}
		}

		/// <summary>
		/// The area includes the right and bottom margins, so text begins one margin past the icon.
		/// With a 32x32 icon and a Margin of 3 on every side, Right is 3 + 32 + 3 = 38.
		/// </summary>
		private Rectangle GetIconArea(NavLine navLine)
		{
			Rectangle iconArea;
			if (navLine.Icon != null)
			{
				iconArea = new Rectangle(
					this.Margin.Left,
					this.Margin.Top,
					navLine.Icon.Width + this.Margin.Right,
					navLine.Icon.Height + this.Margin.Bottom);
			}
			else
			{
				iconArea = Rectangle.Empty;
			}
			return iconArea;
		}

		private void toolTip_Popup(object sender, PopupEventArgs e)
		{
			NavLine nav = toolTip.Tag as NavLine;
			if (nav != null)
			{
				// Measured with word wrapping inside the size the tooltip proposed.
				Size size = TextRenderer.MeasureText(toolTip.GetToolTip(e.AssociatedControl), this.Font, 
							e.ToolTipSize, TextFormatFlags.WordBreak);

				// Add margin and height of the title
				size = new Size(size.Width + this.Margin.Horizontal,
					size.Height + this.Margin.Vertical + this.Font.Height);

				// Account for the icon if present.
				if (nav.Icon != null)
				{
					// The icon's width and margins are added to the text width. The height becomes
					// whichever is taller, the text or the icon.
					Rectangle iconArea = GetIconArea(nav);
					size = new Size(iconArea.Right + this.Margin.Horizontal + size.Width,
						Math.Max(size.Height + this.Margin.Vertical, iconArea.Height));
				}

				// Replaces the size the tooltip proposed, so the owner-drawn content fits.
				e.ToolTipSize = size;
			}
		}
	}
}
