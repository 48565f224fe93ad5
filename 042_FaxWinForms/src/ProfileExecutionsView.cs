using System.Collections.Generic;
using System.Linq;
using Fax.Metrics.Performance;

namespace Fax.WinForms {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    using Fax.Localization;

    /// <summary>
    /// Renders a functional graph based on a collection of profile executions.
    /// </summary>
    public partial class ProfileExecutionsView: UserControl {
        /// <summary>
        /// The default value for the <see cref="PenSize" /> property.
        /// </summary>
        private const int DefaultPenSize = 3;
        /// <summary>
        /// The default value for the <see cref="MaximumOverlappedExecutions" /> property.
        /// </summary>
        private const int DefaultMaximumOverlappedExecutions = 10;
        /// <summary>
        /// The default value for the <see cref="MinimumOverlappedExecutions" /> property.
        /// </summary>
        private const int DefaultMinimumOverlappedExecutions = 3;

        /// <summary>
        /// The colors used for successive executions.
        /// </summary>
        private static Color[] Colors = new[] {
            Color.DarkBlue,
            Color.Red,
            Color.Green,
            Color.Orange,
            Color.Cyan
        };

        /// <summary>
        /// The last location of the cursor within the control.
        /// </summary>
        private Point lastCursorPos;
        /// <summary>
        /// The number of resolution units between start and end time.
        /// </summary>
        private long range;
        /// <summary>
        /// The executions that fall within the view port.
        /// </summary>
        private List<ProfileExecution> data;
        /// <summary>
        /// The number of nesting levels that are displayed.
        /// </summary>
        private int maxExecutions;
        /// <summary>
        /// The vertical distance (in pixels) between nesting levels.
        /// </summary>
        private int nestedProfileStride;
        /// <summary>
        /// The size of the rendered graph.
        /// </summary>
        private Size graphSize;

        /// <summary>
        /// Constructs the <see cref="ProfileExecutionsView" />.  Sets some reasonable defaults.
        /// </summary>
        public ProfileExecutionsView() {
            InitializeComponent();

            Executions = new List<ProfileExecution>();

            Resolution = TimeSpan.FromMilliseconds( 100 );
            MaximumOverlappedExecutions = DefaultMaximumOverlappedExecutions;
            MinimumOverlappedExecutions = DefaultMinimumOverlappedExecutions;

            // RefreshView is not called here, so the control stays blank until inputs are set and
            // RefreshView runs.
            EndTime = DateTime.Now;
            StartTime = EndTime - TimeSpan.FromMinutes( 1 );

            PenSize = DefaultPenSize;
        }

        /// <summary>
        /// Invoked to populate the control, if it is loaded in the designer.
        /// </summary>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        protected override void OnLoad( EventArgs e ) {
            base.OnLoad( e );

            // Sample data is only generated in the designer, and only when no executions were
            // supplied. The default one-minute window makes the first delay bound 300,000,000
            // ticks.
            if( DesignMode && Executions.Count == 0 ) {
                Random random = new Random();

                long range = EndTime.Ticks - StartTime.Ticks;
                DateTime start = StartTime;
                long delayBound = range / 2;
                long durationBound = range / 4;
                int currLevel = 0;

                for( int i = 0; i < DefaultMaximumOverlappedExecutions; i++ ) {
                    // Random.Next needs a non-negative bound. When halving leaves nothing, fall
                    // back to 100 ticks so the samples keep getting a spread.
                    if( (int)durationBound <= 0 ) {
                        durationBound = 100L;
                    }
                    if( (int)delayBound <= 0 ) {
                        delayBound = 100L;
                    }

                    ProfileExecution execution = new ProfileExecution();
                    // Started never decreases, because the added delay is never negative, so the
                    // samples come out in the Started order that CacheValues relies on.
                    execution.Started = start + TimeSpan.FromTicks( random.Next( (int)delayBound ) );
                    start = execution.Started;
                    range = EndTime.Ticks - start.Ticks;
                    execution.Duration = TimeSpan.FromTicks( random.Next( (int)durationBound ) );
                    execution.Name = "Execution Sample " + i;
                    execution.NestingLevel = currLevel;
                    Executions.Add( execution );

                    if( random.Next( 2 ) == 1 ) {
                        // The child starts within the first half of its parent and lasts less than
                        // half of it, so it always ends before the parent does. For a 1000-tick
                        // parent, the latest start is +499 and the longest duration is 499 ticks,
                        // so it ends by +998.
                        delayBound = execution.Duration.Ticks / 2;
                        durationBound = execution.Duration.Ticks / 2;
                        currLevel++;
                    } else {
                        // A sibling starts one Resolution after the previous execution, which
                        // keeps neighbouring samples apart by at least one pixel.
                        start = execution.Ended + Resolution;
                        delayBound = range / 2;
                        durationBound = range / 4;
                        if( ( --currLevel ) < 0 ) {
                            currLevel = 0;
                        }
                    }
                }

                RefreshView();
            }
        }

        /// <summary>
        /// The collection of profile executions.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public IList<ProfileExecution> Executions { get; set; }
        /// <summary>
        /// The smallest duration that the user is able to view.
        /// </summary>
        public TimeSpan Resolution { get; set; }
        /// <summary>
        /// The hard cap on how many overlapped profile executions are displayed.
        /// </summary>
        [DefaultValue( DefaultMaximumOverlappedExecutions )]
        public int MaximumOverlappedExecutions { get; set; }
        /// <summary>
        /// The minimum number of overlapped profile executions that are displayed to the user.
        /// </summary>
        [DefaultValue( DefaultMinimumOverlappedExecutions )]
        public int MinimumOverlappedExecutions { get; set; }
        /// <summary>
        /// The <see cref="DateTime" /> that marks the beginning (left side) of the view port.
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// The <see cref="DateTime" /> that marks the end (right side) of the view port.
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// The thickness (in pixels) of the line used to display the execution.
        /// </summary>
        [DefaultValue( DefaultPenSize )]
        public int PenSize { get; set; }

        /// <summary>
        /// Forces a refresh of the view state.  This must be called when any
        /// inputs to the view have changed (and are 'ready').
        /// </summary>
        public void RefreshView() {
            // This throws InvalidOperationException for invalid inputs. Painting uses only the
            // values cached here.
            CacheValues();
            PerformLayout();
            if( Parent != null ) {
                Parent.PerformLayout( this, "PreferredSize" );
            }
            Invalidate();
        }

        /// <summary>
        /// Determines all constants for the given inputs.
        /// </summary>
        private void CacheValues() {
            if( Resolution.Ticks < 1 ) {
                throw new InvalidOperationException( new LocalizedString( GetType(), "ResolutionTooSmall", "Resolution of {0} is too small.  Resolution cannot be less than 1 tick.", Resolution ) );
            }
            if( StartTime >= EndTime ) {
                throw new InvalidOperationException( new LocalizedString( GetType(), "NoRange", "Start time cannot be greater than or equal to end time." ) );
            }
            if( PenSize < 1 ) {
                throw new InvalidOperationException( new LocalizedString( GetType(), "PenTooSmall", "Pen size must be at least 1 pixel." ) );
            }

            // Executions must already be ordered by Started. SkipWhile and TakeWhile stop at the
            // first item that fails, so an out-of-order entry cuts the list short. Executions that
            // start before StartTime are left out even if they run into the window.
            data = Executions
                     /* step one, find first execution after start */
                     .SkipWhile( execution => execution.Started < StartTime )
                     /* step two, find all until you pass end of time range */
                     .TakeWhile( execution => execution.Started <= EndTime ).ToList();
            // One pixel per Resolution unit. The defaults give 1 minute / 100 ms = 600,000,000 /
            // 1,000,000 = 600 pixels of width.
            range = ( EndTime.Ticks - StartTime.Ticks ) / Resolution.Ticks;
            // The range becomes an int width in graphSize.
            if( range > Int32.MaxValue ) {
                throw new InvalidOperationException( new LocalizedString( GetType(), "RangeTooGreat", "The range, {0}, is too great to display.", range ) );
            }
            // This happens when the window is shorter than one Resolution.
            if( range <= 0 ) {
                throw new InvalidOperationException( new LocalizedString( GetType(), "RangeTooSmall", "The range, {0}, is too small to display.", range ) );
            }
            if( MinimumOverlappedExecutions < 0 ) {
                throw new InvalidOperationException( new LocalizedString( GetType(), "MinimumOverlappedTooSmall", "The minimum overlapped executions value, {0}, is too small.", MinimumOverlappedExecutions ) );
            }

            int numExecutions = 0;
            if( data.Count > 0 ) {
                numExecutions = data.Max( execution => execution.NestingLevel );
                // The cap is applied before the floor, so if MinimumOverlappedExecutions exceeds
                // MaximumOverlappedExecutions, the minimum wins.
                if( numExecutions > MaximumOverlappedExecutions ) {
                    numExecutions = MaximumOverlappedExecutions;
                }
            }
            if( numExecutions < MinimumOverlappedExecutions ) {
                numExecutions = MinimumOverlappedExecutions;
            }
            // Nesting levels start at zero, so the deepest level 3 needs 4 rows. With the defaults
            // the height is 4 rows * 4 pixels = 16.
            maxExecutions = numExecutions + 1;

            // One empty pixel separates the rows.
            nestedProfileStride = PenSize + 1;
            graphSize = new Size( (int)range, maxExecutions * nestedProfileStride );
        }

        /// <summary>
        /// Renders the analysis view, based on the state populated in <see cref="CacheValues" />.
        /// </summary>
        /// <param name="graphics">
        /// The <see cref="Graphics" /> pane on which to render.
        /// </param>
        private void Render( Graphics graphics ) {
            // graphSize stays empty until RefreshView has run, so nothing is drawn before the
            // first call.
            if( !Cached ) {
                return;
            }

            Pen[] pens = new Pen[Colors.Length];
            // If a Pen constructor throws partway, the slots not yet filled are null, which the
            // cleanup below skips.
            try {
                for( int i = 0; i < pens.Length; i++ ) {
                    pens[i] = new Pen( Colors[i], PenSize );
                }

                long start = StartTime.Ticks;
                float conversion = 1f / Resolution.Ticks;
                // A pen is centred on its line, so shifting every row down by PenSize - 1 keeps
                // the top row's thickness from being cut off at the edge.
                int penOffset = PenSize - 1;
                int i1 = 0;
                foreach( ProfileExecution execution in data ) {
                    long localStart = execution.Started.Ticks - start;
                    long localEnd = localStart + execution.Duration.Ticks;
                    int level = execution.NestingLevel;
                    // Colours cycle by position in data, not by nesting level.
                    Pen pen = pens[i1++ % pens.Length];

                    int yCoord = penOffset + level * nestedProfileStride;
                    float x2 = localEnd * conversion;
                    float x1 = localStart * conversion;
                    int effectiveY = yCoord;
                    // An execution shorter than a pixel would give a zero-length line. The
                    // one-pixel slant leaves a visible mark instead.
                    if( x2 - x1 < 1f ) {
                        effectiveY = yCoord + 1;
                    }
                    graphics.DrawLine( pen, x1, yCoord, x2, effectiveY );
                }
            } finally {
                foreach( Pen pen in pens ) {
                    if( pen != null ) {
                        pen.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the size that the inner contents need to display at a minimum.
        /// </summary>
        /// <param name="proposedSize">
        /// The proposed <see cref="Size" /> for the full control.
        /// </param>
        /// <returns>
        /// The <see cref="Size" /> to which the control must size itself (to fit all inner content and layout).
        /// </returns>
        public override Size GetPreferredSize( Size proposedSize ) {
            if( graphSize != Size.Empty ) {
                // The preferred size is the graph size plus the border (Size - ClientSize) plus
                // the padding. A 600x16 graph with Padding 1 needs 602x18 of client area.
                return graphSize + ( Size - ClientSize ) + Padding.Size;
            } else {
                return base.GetPreferredSize( proposedSize );
            }
        }

        /// <summary>
        /// Gets the <see cref="Rectangle" /> that represents the viewable region.
        /// </summary>
        protected Rectangle ViewPort {
            get {
                Padding padding = Padding;
                return new Rectangle( padding.Left, padding.Top, ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical );
            }
        }

        /// <summary>
        /// Whether the control has any cached state.
        /// </summary>
        protected bool Cached {
            get {
                return graphSize != Size.Empty;
            }
        }

        /// <summary>
        /// Raises the paint event.
        /// </summary>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        protected override void OnPaint( PaintEventArgs e ) {
            base.OnPaint( e );

            Render( e.Graphics );
        }

        /// <summary>
        /// Invoked when the mouse moves around in the control.  Shows a popup
        /// when the mouse is hovering over a profiled execution.
        /// </summary>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        protected override void OnMouseMove( MouseEventArgs e ) {
            base.OnMouseMove( e );

            Rectangle viewport = ViewPort;
             if( Cached && lastCursorPos != e.Location &&
                viewport.Contains( e.Location ) ) {
                // The work is repeated only when the cursor has actually moved within the view
                // port.
                lastCursorPos = e.Location;

                // A pixel is one Resolution unit, matching Render. With 100 ms resolution and
                // baseX 250, the cursor covers Start + 25 s to Start + 25.1 s.
                double conversion = 1;
                int cursorWidth = 1;
                int baseX = e.Location.X - viewport.X;
                int drawX = baseX + cursorWidth;

                double ticksPerPixelX = baseX * conversion;
                double ticksPerPixelDrawX = drawX * conversion;
                long time1Ticks = (long)( ticksPerPixelX * Resolution.Ticks );
                long time2Ticks = (long)( ticksPerPixelDrawX * Resolution.Ticks );

                DateTime timeCursor = StartTime + TimeSpan.FromTicks( time1Ticks );
                DateTime timeDraw = StartTime + TimeSpan.FromTicks( time2Ticks );
                // The lookup returns every execution that overlaps that one-pixel slice. SkipWhile
                // only drops the leading executions that ended before the cursor, and Where
                // applies the same test to the rest.
                List<ProfileExecution> executions = data
                                /* pick up where the first execution it finds a time */
                                .SkipWhile( execution => timeCursor > execution.Ended )
                                .Where( execution => timeDraw >= execution.Started && timeCursor <= execution.Ended ).ToList();
                if( executions.Count > 0 ) {
                    StringBuilder popupInfo = new StringBuilder();

                    // The tooltip lists the outer levels first.
                    foreach( ProfileExecution execution in executions.OrderBy( execution => execution.NestingLevel ) ) {
                        popupInfo.AppendLine( execution.ToString() );
                    }

                    ShowInfo( popupInfo.ToString(), e.Location );
                } else {
                    HideInfo();
                }
            }
        }

        /// <summary>
        /// Invoked when the mouse crosses the viewport boundary.  Hides any
        /// popups that are currently being shown.
        /// </summary>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        protected override void OnMouseLeave( EventArgs e ) {
            base.OnMouseLeave( e );
            HideInfo();
        }

        /// <summary>
        /// Hides the tooltip.
        /// </summary>
        private void HideInfo() {
            tipper.Hide( this );
        }
        /// <summary>
        /// Shows the tooltip with the given message at the given location.
        /// </summary>
        /// <param name="message">
        /// The message to display within the tooltip.
        /// </param>
        /// <param name="location">
        /// The location at which to show the tooltip.
        /// </param>
        private void ShowInfo( String message, Point location ) {
            // The tooltip is offset so it does not sit under the cursor. It stays up for 10000 ms.
            location.Offset( 5, 5 );
            tipper.Show( message, this, location, 10000 );
        }
    }
}
