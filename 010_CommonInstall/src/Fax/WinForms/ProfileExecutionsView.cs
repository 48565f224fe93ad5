/*
 * Draws a WinForms timeline of profile executions: each execution that starts inside the
 * StartTime–EndTime window becomes a horizontal line, one pixel per Resolution step, on a row
 * chosen by its NestingLevel. Hovering shows a tooltip that lists the executions under the
 * cursor's pixel column. Callers set Executions and the window properties, then call RefreshView,
 * which runs CacheValues to check the settings and fill the cached data, range and graphSize, then
 * requests layout and a repaint. Painting, mouse hit-testing and GetPreferredSize all read that
 * cache and fall back or do nothing until it exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Fax.Localization;
using Fax.Metrics.Performance;

namespace Fax.WinForms
{
    public class ProfileExecutionsView : UserControl
    {
        private const int DefaultPenSize = 3;
        private const int DefaultMaximumOverlappedExecutions = 10;
        private const int DefaultMinimumOverlappedExecutions = 3;

        /// <summary>
        /// The defaults give a one-minute window ending now at 100 ms per pixel, so the graph is
        /// 600 pixels wide once RefreshView runs.
        /// </summary>
        public ProfileExecutionsView()
        {
            this.InitializeComponent();
            this.Executions = new List<ProfileExecution>();
            this.Resolution = TimeSpan.FromMilliseconds(100);
            this.MaximumOverlappedExecutions = DefaultMaximumOverlappedExecutions;
            this.MinimumOverlappedExecutions = DefaultMinimumOverlappedExecutions;
            this.EndTime = DateTime.Now;
            this.StartTime = this.EndTime - TimeSpan.FromMinutes(1);
            this.PenSize = DefaultPenSize;
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Sample data is generated only at design time and only when nothing was supplied, so
            // the designer shows a populated control.
            if(this.DesignMode && this.Executions.Count == 0) {
                var rnd = new Random();
                var curEndTime = this.EndTime;
                var curStartTime = this.StartTime;

                var endStartDelta = (curEndTime.Ticks - curStartTime.Ticks);

                var curStart = this.StartTime;
                // Each sample starts a random delay of up to half the remaining window after the
                // previous start and lasts up to a quarter of it; with the default one-minute
                // window that is up to 30 s and 15 s.
                var delayBound = endStartDelta / 2;
                var maxDelta = endStartDelta / 4;
                var nestingLevel = 0;

                for(int i = 0; i < DefaultMaximumOverlappedExecutions; i++) {
                    // rnd.Next throws on a negative bound, so bounds that have shrunk to zero or
                    // below are reset to 100 ticks.
                    if((int)maxDelta <= 0) {
                        maxDelta = 100;
                    }
                    if((int)delayBound <= 0) {
                        delayBound = 100;
                    }

                    var newExecution = new ProfileExecution();
                    newExecution.Started = curStart + TimeSpan.FromTicks(rnd.Next((int)delayBound));
                    curStart = newExecution.Started;
                    // The remaining window is measured from this sample's start, and the else
                    // branch uses it for the next sample's bounds.
                    endStartDelta = this.EndTime.Ticks - curStart.Ticks;
                    newExecution.Duration = TimeSpan.FromTicks(rnd.Next((int)maxDelta));
                    newExecution.Name = "Execution Sample " + i;
                    newExecution.NestingLevel = nestingLevel;
                    this.Executions.Add(newExecution);

                    // A coin flip either nests the next sample inside this one, starting and
                    // lasting within the first half of its duration one level deeper, or places it
                    // one Resolution step after this one's Ended time, one level shallower but
                    // never below 0.
                    if(rnd.Next(2) == 1) {
                        delayBound = newExecution.Duration.Ticks / 2;
                        maxDelta = newExecution.Duration.Ticks / 2;
                        ++nestingLevel;
                    }
                    else {
                        curStart = newExecution.Ended + this.Resolution;
                        delayBound = endStartDelta / 2;;
                        maxDelta = endStartDelta / 4;
                        if(--nestingLevel < 0) {
                            nestingLevel = 0;
                        }
                    }
                }

                this.RefreshView();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] //added to hide this property in the designer's properties panel
        public IList<ProfileExecution> Executions { get; set; }
        public TimeSpan Resolution { get; set; }
        [DefaultValue(DefaultMaximumOverlappedExecutions)]
        public int MaximumOverlappedExecutions { get; set; }
        [DefaultValue(DefaultMinimumOverlappedExecutions)]
        public int MinimumOverlappedExecutions { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        [DefaultValue(DefaultPenSize)]
        public int PenSize { get; set; }

        /// <summary>
        /// Call this after changing Executions or any display property: Render and the tooltip use
        /// only the values CacheValues stores. The parent's layout is rerun for "PreferredSize" so
        /// an auto-sizing parent picks up the new graph size.
        /// </summary>
        public void RefreshView() {
            this.CacheValues();
            this.PerformLayout();
            if(this.Parent != null) {
                this.Parent.PerformLayout(this, "PreferredSize");
            }
            this.Invalidate();
        }

        /// <summary>
        /// Computes information needed in subsequent calculations and pre-caches graphical operations.
        /// </summary>
        private void CacheValues() {
            if(this.Resolution.Ticks < 1) {
                throw new InvalidOperationException(new LocalizedString(this.GetType(), "ResolutionTooSmall", "Resolution of {0} is too small.  Resolution cannot be less than 1 tick.", this.Resolution));
            }

            if(this.StartTime >= this.EndTime) {
                throw new InvalidOperationException(new LocalizedString(this.GetType(), "NoRange", "Start time cannot be greater than or equal to end time."));
            }

            if(this.PenSize < 1) {
                throw new InvalidOperationException(new LocalizedString(this.GetType(), "PenTooSmall", "Pen size must be at least 1 pixel."));
            }

            // SkipWhile and TakeWhile stop at the first execution outside the window, so
            // Executions must be sorted by Started; otherwise executions after an out-of-window
            // one are left out.
            this.data = this.Executions.SkipWhile(execution => execution.Started < this.StartTime)
                                      .TakeWhile(execution => execution.Started <= this.EndTime)
                                      .ToList();

            // The width in pixels is the number of Resolution steps in the window: a 60 s window
            // at 100 ms gives 600,000,000 / 1,000,000 = 600.
            this.range = (this.EndTime.Ticks - this.StartTime.Ticks)/this.Resolution.Ticks;
            if(this.range > Int32.MaxValue) {
                throw new InvalidOperationException(new LocalizedString(this.GetType(), "RangeTooGreat", "The range, {0}, is too great to display.", this.range));
            }

            // A window shorter than one Resolution step divides to 0 and is rejected here.
            if(this.range <= 0) {
                throw new InvalidOperationException(new LocalizedString(this.GetType(), "RangeTooSmall", "The range, {0}, is too small to display.", this.range));
            }

            if(this.MinimumOverlappedExecutions < 0) {
                throw new InvalidOperationException(new LocalizedString(this.GetType(), "MinimumOverlappedTooSmall", "The minimum overlapped executions value, {0}, is too small.", this.MinimumOverlappedExecutions));
            }

            // The number of rows is the deepest nesting level, first capped at
            // MaximumOverlappedExecutions and then raised to MinimumOverlappedExecutions, so the
            // minimum wins if the two conflict. With no data it is just the minimum.
            var calcMax = 0;
            if(this.data.Count > 0) {
                calcMax = this.data.Max((execution) => execution.NestingLevel);
                if(calcMax > this.MaximumOverlappedExecutions) {
                    calcMax = this.MaximumOverlappedExecutions;
                }
            }

            if(calcMax < this.MinimumOverlappedExecutions) {
                calcMax = this.MinimumOverlappedExecutions;
            }

            // Levels run from 0, so one more row than the top level: with the defaults and shallow
            // data, calcMax 3 gives 4 rows.
            this.maxExecutions = calcMax + 1;

            // Each row takes the pen width plus a one-pixel gap; with PenSize 3 the stride is 4
            // and 4 rows make the graph 16 pixels high.
            this.nestedProfileStride = this.PenSize + 1;

            this.graphSize = new Size((int)this.range, this.maxExecutions * this.nestedProfileStride);
        }

        /// <summary>
        /// Colors are assigned in turn by position in the cached list, so neighbouring executions
        /// get different colors.
        /// </summary>
        private static readonly Color[] Colors = new[]
                                               {
                                                   Color.DarkBlue,
                                                   Color.Red,
                                                   Color.Green,
                                                   Color.Orange,
                                                   Color.Cyan
                                               };

        private void Render(Graphics graphics) {
            // Nothing is drawn until CacheValues has succeeded at least once.
            if(this.Cached == false) {
                return;
            }

            // Pens are built for every paint and released in the finally block; the null check
            // covers a failure partway through building them.
            var pens = new Pen[Colors.Length];
            try {
                for(int i = 0; i < pens.Length; i++) {
                    pens[i] = new Pen(Colors[i], this.PenSize);
                }

                var curStartTicks = this.StartTime.Ticks;
                const float GraphWidth = 1;

                // One pixel per Resolution step: at 100 ms (1,000,000 ticks), an execution
                // starting 2.5 s after StartTime gets x1 = 25.
                var widthPerTick = GraphWidth / this.Resolution.Ticks;
                var halfPenSize = this.PenSize - 1;
                int i2 = 0;

                foreach(var profile in this.data) {
                    var start = profile.Started.Ticks - curStartTicks;
                    var end = start + profile.Duration.Ticks;

                    var pen = pens[i2++%pens.Length];

                    // The row's y is PenSize - 1 plus the level times the stride; with PenSize 3,
                    // level 0 draws at y 2 and level 1 at y 6.
                    var nestingStart = halfPenSize + (profile.NestingLevel * this.nestedProfileStride);
                    var x2 = end * widthPerTick;
                    var x1 = start * widthPerTick;

                    var y1 = nestingStart;
                    var y2 = nestingStart;

                    // A line shorter than one pixel ends one pixel lower, so very short executions
                    // still leave a visible mark.
                    if(x2 - x1 < GraphWidth) {
                        y2 = nestingStart + (int)GraphWidth;
                    }

                    graphics.DrawLine(pen, x1, y1, x2, y2);
                }
            }
            finally {
                foreach(var p in pens) {
                    if(p != null) {
                        p.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The preferred size is the cached graph plus the border (Size minus ClientSize) plus
        /// padding. Before the first refresh, the base size is used.
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize) {
            if(this.graphSize != Size.Empty) {
                return this.graphSize + (this.Size - this.ClientSize) + this.Padding.Size;
            }

            return base.GetPreferredSize(proposedSize);
        }

        /// <summary>
        /// The client area with the padding removed; the mouse handler maps this area's left edge
        /// to StartTime.
        /// </summary>
        protected Rectangle ViewPort { get { return new Rectangle(this.Padding.Left, this.Padding.Top, this.ClientSize.Width - this.Padding.Horizontal, this.ClientSize.Height - this.Padding.Vertical); }}

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            this.Render(e.Graphics);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var area = this.ViewPort;

            // Nothing is looked up until the cache exists, and an unchanged position is skipped so
            // the tooltip is not redrawn.
            if(this.Cached == false) { return; }

            if(this.lastCursorPos == e.Location) {
                return;
            }

            // Outside the padded area the current tooltip stays as it is; OnMouseLeave hides it.
            if(!area.Contains(e.Location)) {
                return;
            }

            this.lastCursorPos = e.Location;

            const double scale = 1;
            // Pixel column x covers the time span from x to x+1 Resolution steps after StartTime:
            // x = 25 at 100 ms gives StartTime + 2.5 s to StartTime + 2.6 s.
            var start = (e.Location.X - area.X);
            var end = start + 1;
            var x1 = start * scale;
            var x2 = end * scale;

            var time1Ticks = (long)(x1 * this.Resolution.Ticks);
            var time2Ticks = (long)(x2 * this.Resolution.Ticks);

            var t1 = this.StartTime + TimeSpan.FromTicks(time1Ticks);
            var t2 = this.StartTime + TimeSpan.FromTicks(time2Ticks);

            // SkipWhile drops only the leading executions that ended before the column, and Where
            // then keeps each remaining execution whose span overlaps [t1, t2].
            var hits = this.data.SkipWhile(execution => t1 > execution.Ended)
                                .Where(execution => t2 >= execution.Started && t1 <= execution.Ended)
                                .ToList();

            if(hits.Count > 0) {
                var builder = new StringBuilder();
                // Sorting by nesting level lists the tooltip entries from the outermost row to the
                // innermost.
                foreach(var execution in hits.OrderBy(execution => execution.NestingLevel)) {
                    builder.AppendLine(execution.ToString());
                }

                this.ShowInfo(builder.ToString(), e.Location);
            }
            else {
                this.HideInfo();
            }
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            this.HideInfo();
        }

        private void HideInfo() {
            this.tipper.Hide(this);
        }

        private void ShowInfo(string message, Point location) {
            // The tooltip is shifted 5 pixels right and down so it does not sit under the cursor,
            // and it stays for 10 seconds.
            location.Offset(5, 5);
            this.tipper.Show(message, this, location, 10000);
        }

        /// <summary>
        /// Last hit-tested cursor position, used to skip repeated moves to the same point.
        /// </summary>
        private Point lastCursorPos;

        /// <summary>
        /// Number of Resolution steps in the window, which is also the graph's pixel width.
        /// </summary>
        private long range;
        /// <summary>
        /// The executions that start inside the window, in the same order as Executions.
        /// </summary>
        private List<ProfileExecution> data;
        private int maxExecutions;
        private int nestedProfileStride;
        /// <summary>
        /// Stays Size.Empty until CacheValues succeeds; Cached relies on that.
        /// </summary>
        private Size graphSize;

        protected bool Cached { get { return this.graphSize != Size.Empty; } }

        protected override void Dispose(bool disposing) {
            // The components container owns the tooltip, so disposing it releases the tooltip as
            // well.
            if(disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated setup: creates the tooltip inside the components container and sets
        /// the control's look, cross cursor, padding of 1 and initial size.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.tipper = new System.Windows.Forms.ToolTip( this.components );
            this.SuspendLayout();
            this.tipper.AutoPopDelay = 5000;
            this.tipper.InitialDelay = 50000;
            this.tipper.ReshowDelay = 50000;
            this.tipper.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.tipper.UseAnimation = false;
            this.tipper.UseFading = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Cursor = System.Windows.Forms.Cursors.Cross;
            this.Name = "ProfileExecutionsView";
            this.Padding = new System.Windows.Forms.Padding( 1 );
            this.Size = new System.Drawing.Size( 371, 24 );
            this.ResumeLayout( false );

        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip tipper;
    }
}
