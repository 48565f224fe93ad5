/*
 * Lets the user press on a small picture and drag the pointer across the screen to pick out the
 * window under it. On left-button down the picture is cleared and the cursor becomes a magnifier.
 * While the button is held, every mouse move turns the pointer position into screen coordinates
 * and asks Win32 `WindowFromPoint` for the window handle there. When that handle changes,
 * `CurrentControlChanged` is raised, and `CurrentHandle`, `CurrentLocation` and `CurrentControl`
 * expose the latest result. Releasing the button restores the hand cursor and the saved picture.
 */
namespace WelleTec.Tools.UI
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Lets the user drag over the screen to find the window under the mouse pointer.
    /// </summary>
    public class FindWindowControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Sequential layout of two ints matches the Win32 `POINT` that `WindowFromPoint` takes by
        /// value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int x;
            public int y;

            public POINT(System.Drawing.Point p)
            {
                x = p.X;
                y = p.Y;
            }
        }

        /// <summary>
        /// Zero until the first drag, so `CurrentControl` returns null before then.
        /// </summary>
        private IntPtr currentHandle;
        private System.Drawing.Point currentLocation = System.Drawing.Point.Empty;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox grabber;
        /// <summary>
        /// Holds the grabber picture while it is hidden during a drag, so mouse-up can put it back.
        /// </summary>
        private Image grabberImage;
        private event EventHandler currentControlChanged;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern System.IntPtr WindowFromPoint(POINT Point);

        /// <summary>
        /// Constructor
        /// </summary>
        public FindWindowControl()
            : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        public Control CurrentControl
        {
            get
            {
                // `FromHandle` yields a control only for windows owned by this process's forms, so
                // a window from another application gives null even when `CurrentHandle` is set.
                return (currentHandle != IntPtr.Zero ? FromHandle(currentHandle) : null);
            }
        }

        public IntPtr CurrentHandle
        {
            get
            {
                return this.currentHandle;
            }
        }

        public Point CurrentLocation
        {
            get
            {
                return currentLocation;
            }
        }

        /// <summary>
        /// WinForms captures the mouse on button down, so moves keep arriving here after the
        /// pointer leaves the grabber.
        /// </summary>
        private void grabber_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Bit test: moves count whenever the left button is among those held, and plain
            // hovering is ignored.
            if ((e.Button & System.Windows.Forms.MouseButtons.Left) != 0)
            {
                IntPtr old = currentHandle;

                currentLocation = PointToScreen(e.Location);
                currentHandle = WindowFromPoint(new POINT(currentLocation));

                // Location is refreshed on every move, but the event fires only when the pointer
                // crosses into a different window.
                if (old != currentHandle)
                {
                    FireCurrentControlChanged();
                }
            }
        }

        private void FireCurrentControlChanged()
        {
            // Taking a local copy lets the null check and the call use the same set of handlers.
            EventHandler h = currentControlChanged;

            if (h != null)
            {
                h(this, new EventArgs());
            }
        }

        public event EventHandler CurrentControlChanged
        {
            add
            {
                currentControlChanged += value;
            }
            remove
            {
                currentControlChanged -= value;
            }
        }

        private void grabber_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            grabber.Cursor = new Cursor(this.GetType().Assembly.GetManifestResourceStream("WelleTec.Tools.UI.Art.Magnifier.ico"));
            // If the grabber had no image, this stays null and mouse-up leaves the picture empty.
            grabberImage = grabber.Image;
            grabber.Image = null;
        }

        private void grabber_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            grabber.Cursor = Cursors.Hand;
            if (grabberImage != null)
            {
                grabber.Image = grabberImage;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindWindowControl));
            this.grabber = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.grabber)).BeginInit();
            this.SuspendLayout();
            // 
            // grabber
            // 
            this.grabber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.grabber.Cursor = System.Windows.Forms.Cursors.Hand;
            this.grabber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grabber.Image = ((System.Drawing.Image)(resources.GetObject("grabber.Image")));
            this.grabber.Location = new System.Drawing.Point(0, 0);
            this.grabber.Name = "grabber";
            this.grabber.Size = new System.Drawing.Size(18, 18);
            this.grabber.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.grabber.TabIndex = 0;
            this.grabber.TabStop = false;
            this.grabber.MouseDown += new System.Windows.Forms.MouseEventHandler(this.grabber_MouseDown);
            this.grabber.MouseMove += new System.Windows.Forms.MouseEventHandler(this.grabber_MouseMove);
            this.grabber.MouseUp += new System.Windows.Forms.MouseEventHandler(this.grabber_MouseUp);
            // 
            // FindWindowControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.grabber);
			this.Name = "FindWindowControl";
			this.Size = new System.Drawing.Size(18, 18);
			((System.ComponentModel.ISupportInitialize)(this.grabber)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion
	}
}
