/*
 * Displays a possibly multi-page image in a scrollable picture box, with toolbar commands for
 * paging, rotating, zooming, saving and an image info window. The Image setter resets the page to
 * the first frame, which selects that frame and redraws; zoom is then recomputed from the shared
 * zoomToWindow and zoomFactor fields. Every zoom command (buttons, combo selection, typed text)
 * sets those two fields and then calls UpdateZoom, which sizes the picture box and syncs the
 * combo. A timer turns left-button mouse movement into scroll bar offsets.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Fax.Localization;

namespace Fax.WinForms {
	public partial class ImageViewer : UserControl {
		/// <summary>
		/// Combo box item pairing a factor with its label; ToString returns the label so the combo
		/// shows it.
		/// </summary>
		private class ZoomLevel {
			public ZoomLevel(double zoomFactor, string description) {
				ZoomFactor = zoomFactor;
				Description = description;
			}

			public double ZoomFactor { get; private set; }
			public string Description { get; private set; }

			public override string ToString() {
				return Description;
			}
		}

		/// <summary>
		/// Ascending percentages; after OnLoad, combo index i holds ZoomLevels[i], and
		/// fit-to-window is appended last at index 15.
		/// </summary>
		private static readonly int[] ZoomLevels = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 125, 150, 175, 200, 300 };
		/// <summary>
		/// Screen position seen on the previous timer tick while dragging; Point.Empty means no
		/// drag is in progress.
		/// </summary>
		private Point lastLocation = Point.Empty;
		private double zoomFactor = 1;
		private bool zoomToWindow = true;
		/// <summary>
		/// A factor of 0 is the marker ZoomToolSelectedIndexChanged uses to switch back to
		/// fit-to-window mode.
		/// </summary>
		private readonly ZoomLevel fitToWindowZoomLevel = new ZoomLevel(0, (string)new LocalizedString(typeof(ImageViewer), "ZoomToWindowText", "Window"));
		/// <summary>
		/// Zero-based; the goto text box shows it plus one.
		/// </summary>
		private int currentPage;

		public ImageViewer() {
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// The designer filled the combo with plain strings; they are replaced because the
			// selection handler casts items to ZoomLevel.
			zoomTool.Items.Clear();
			foreach (int i in ZoomLevels) {
				zoomTool.Items.Add(new ZoomLevel(i / 100.0, i + "%"));
			}
			zoomTool.Items.Add(fitToWindowZoomLevel);
			if (!DesignMode) {
				var localizer = new WindowsFormsLocalizer();
				localizer.Localize(this, null, null, null);
			}
		}

		public Image Image {
			get { return pictureBox.Image; }
			set {
				pictureBox.Image = value;
				// Resetting to page 0 selects the first frame and repaints before the zoom is
				// recomputed for the new image.
				CurrentPage = 0;
				UpdateZoom();
				UpdateInfoViewer();
			}
		}

		public void LoadImage(string path) {
			Image = Image.FromFile(path);
		}

		/// <summary>
		/// Clamps to 0..TotalPages-1: with 3 pages, 5 becomes 2 and -1 becomes 0. With no image
		/// TotalPages is 0, so the first clamp gives -1 and the second 0.
		/// </summary>
		private int CurrentPage {
			get { return currentPage; }
			set {
				currentPage = value;
				if (currentPage >= TotalPages) {
					currentPage = TotalPages - 1;
				}
				if (currentPage < 0) {
					currentPage = 0;
				}
				gotoPageTool.Text = (currentPage + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);

				if (Image!=null) {
					Image.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, currentPage);
				}
				// False only repaints, since the picture box already holds this Image object;
				// UpdateZoom then resizes it to the active frame's dimensions.
				UpdateImage(false);
			}
		}
		private void UpdateImage(bool imageBoundsChanged) {
			Redraw(imageBoundsChanged);
			UpdateZoom();
		}

		private int TotalPages {
			get {
				if (Image==null) {
					return 0;
				}
				return Image.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
			}
		} 

		public ToolStrip Tools {
			get { return toolbar; }
		}

		/// <summary>
		/// Clamping in CurrentPage keeps this on the first page when already there; the same holds
		/// for next on the last page.
		/// </summary>
		private void PreviousPageToolClick(object sender, EventArgs e) {
			CurrentPage--;
		}

		private void NextPageToolClick(object sender, EventArgs e) {
			CurrentPage++;
		}

		private void GotoPageToolKeyDown(object sender, KeyEventArgs e) {
			int pageNumber;
			switch (e.KeyCode) {
				case Keys.Return:
					// Only Return acts; non-numeric text is ignored, and the typed number is
					// one-based, so 0 clamps to the first page.
					if (int.TryParse(gotoPageTool.Text, out pageNumber)) {
						CurrentPage = pageNumber - 1;
					}
					break;
			}
		}

		/// <summary>
		/// Runs the action through SafeInteractiveActivity with localized error header and title.
		/// </summary>
		private void ProtectOperation(Action action) {
			new SafeInteractiveActivity {
				ActionFailureMessage = (string)new LocalizedString(GetType(), "GeneralUserCommandErrorHeader", "An error occurred:"),
				ActionFailureTitle = (string)new LocalizedString(GetType(), "GeneralUserCommandErrorTitle", "Error")
			}.Execute(action);
		}

		private void RotateLeft() {
			// Rotate270FlipNone turns the image 90 degrees counter-clockwise; width and height
			// swap, hence Redraw(true).
			Image.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
			Redraw(true);
		}

		private void RotateRight() {
			Image.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
			Redraw(true);
		}

		/// <summary>
		/// When bounds changed, the image is reassigned to the picture box and pushed to the info
		/// viewer; otherwise a plain repaint suffices.
		/// </summary>
		private void Redraw(bool imageBoundsChanged) {
			if (imageBoundsChanged) {
				pictureBox.Image = Image;
				UpdateInfoViewer();
			} else {
				pictureBox.Refresh();
			}
		}

		private void UpdateInfoViewer() {
			// infoViewer stays null until the info tool is first clicked.
			if (infoViewer != null) {
				infoViewer.SourceImage = Image;
			}
		}

		private void RotateLeftToolClick(object sender, EventArgs e) {
			ProtectOperation(RotateLeft);
		}

		private void RotateRightToolClick(object sender, EventArgs e) {
			ProtectOperation(RotateRight);
		}

		private ImageInfoViewer infoViewer;
		private Dialog infoViewerDialog;
		private const double InfoViewerNoFocusOpacity = 0.7;

		private void ImageInfoToolClick(object sender, EventArgs e) {
			// A new dialog is created only if none exists or the last one is hidden, so clicks
			// while it shows do nothing.
			if (infoViewerDialog==null || !infoViewerDialog.Visible) {
				infoViewer = new ImageInfoViewer();
				UpdateInfoViewer();
				infoViewerDialog = new Dialog((string)new LocalizedString(GetType(), "ImageInfoTitle", "Image Info"), infoViewer, null);
				infoViewerDialog.FormBorderStyle = FormBorderStyle.SizableToolWindow;
				infoViewerDialog.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				infoViewerDialog.AutoSize = true;
				infoViewerDialog.Opacity = InfoViewerNoFocusOpacity;
				infoViewerDialog.StartPosition = FormStartPosition.Manual;
				if (TopLevelControl != null) {
					// Places the dialog straddling the right edge of the top-level window, 20
					// pixels below its top.
					infoViewerDialog.Left = TopLevelControl.Bounds.Right - (infoViewerDialog.Width / 2);
					infoViewerDialog.Top = TopLevelControl.Bounds.Top + 20;
				}
				infoViewerDialog.Activated += new EventHandler(InfoViewerDialogActivated);
				infoViewerDialog.Deactivate += new EventHandler(InfoViewerDialogDeactivate);
				infoViewerDialog.Show(TopLevelControl as Form);
			}
		}

		private void InfoViewerDialogDeactivate(object sender, EventArgs e) {
			infoViewerDialog.Opacity = InfoViewerNoFocusOpacity;
		}

		private void InfoViewerDialogActivated(object sender, EventArgs e) {
			infoViewerDialog.Opacity = 1;
		}

		private void PictureBoxMouseMove(object sender, MouseEventArgs e) { }

		private static void ScrollImage(int offset, ScrollProperties scroll) {
			int newPosition = scroll.Value + offset;
			// Keeps the value within the scroll range: value 50 with offset -80 and minimum 0
			// becomes 0.
			newPosition = Math.Max(scroll.Minimum, Math.Min(newPosition, scroll.Maximum));
			scroll.Value = newPosition;
		}

		private void ScrollTimerTick(object sender, EventArgs e) {
			if (MouseButtons == System.Windows.Forms.MouseButtons.Left) {
				Point pos = MousePosition;
				// The first tick of a drag only records the position. Later, moving the mouse 10
				// pixels right gives offset.X -10, scrolling left so the content follows the
				// pointer.
				if (lastLocation != Point.Empty) {
					Point offset = Point.Subtract(lastLocation, new Size(pos));
					ScrollImage(offset.X, scrollPanel.HorizontalScroll);
					ScrollImage(offset.Y, scrollPanel.VerticalScroll);
				}
				lastLocation = pos;
			} else {
				lastLocation = Point.Empty;
			}
		}

		private void UpdateZoom() {
			if (zoomToWindow) {
				pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
				pictureBox.Dock = DockStyle.Fill;
				if (Image != null) {
					// Fit factor is the smaller panel/image ratio: panel 500x400, image 1000x1600
					// gives min(0.5, 0.25) = 0.25, which snaps to 20% (25 is equally far from 20
					// and 30; the lower wins).
					zoomFactor = Math.Min(scrollPanel.ClientSize.Width / (float)Image.Width, scrollPanel.ClientSize.Height / (float)Image.Height);
					int closestLevel = GetClosestZoomLevel();
					zoomFactor = closestLevel / 100.0;
				}
				// Before OnLoad the combo holds only the 6 designer strings, fewer than 15, so
				// selection is skipped until the ZoomLevel items exist.
				if (zoomTool.Items.Count >= ZoomLevels.Length) {
					zoomTool.SelectedItem = fitToWindowZoomLevel;
				}
			} else {
				pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
				pictureBox.Dock = DockStyle.None;
				if (Image != null) {
					// Adding 0.5 before truncating rounds: a 1001-pixel width at 0.5 gives 501.
					pictureBox.ClientSize = new Size((int)(Image.Width * zoomFactor + 0.5), (int)(Image.Height * zoomFactor + 0.5));
				}
				if (zoomTool.Items.Count >= ZoomLevels.Length) {
					// Selects the entry whose percent equals the factor; a typed value such as 33
					// matches none and leaves the selection unchanged.
					for (int i = 0; i < ZoomLevels.Length; i++) {
						if (ZoomLevels[i] == (int)(zoomFactor * 100L)) {
							zoomTool.SelectedIndex = i;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the index nearest the truncated percent; ties keep the lower index because only
		/// a strictly smaller distance replaces it.
		/// </summary>
		private int GetClosestZoomLevelIndex() {
			int minDist = int.MaxValue;
			int zoomLevelTimesHundred = (int)(zoomFactor * 100L);
			int indexOfClosestLevel = 0;
			for (int i = 0; i < ZoomLevels.Length; i++) {
				int zoomLevel = ZoomLevels[i];
				int dist = Math.Abs(zoomLevel - zoomLevelTimesHundred);
				if (dist < minDist) {
					minDist = dist;
					indexOfClosestLevel = i;
				}
			}
			return indexOfClosestLevel;
		}

		/// <summary>
		/// Steps up from the nearest level and stops at 300%; PreviousZoomLevelIndex likewise stops
		/// at 10%.
		/// </summary>
		private int NextZoomLevelIndex() {
			int currentIndex = GetClosestZoomLevelIndex();
			if (currentIndex < ZoomLevels.Length-1) {
				currentIndex++;
			}
			return currentIndex;
		}

		private double NextZoomFactor() {
			int index = NextZoomLevelIndex();
			return ZoomLevels[index] / 100.0;
		}

		private int PreviousZoomLevelIndex() {
			int currentIndex = GetClosestZoomLevelIndex();
			if (currentIndex > 0) {
				currentIndex--;
			}
			return currentIndex;
		}

		private double PreviousZoomFactor() {
			int index = PreviousZoomLevelIndex();
			return ZoomLevels[index] / 100.0;
		}

		private int GetClosestZoomLevel() {
			int currentIndex = GetClosestZoomLevelIndex();
			return ZoomLevels[currentIndex];
		}

		private void ZoomInToolClick(object sender, EventArgs e) {
			zoomToWindow = false;
			// From a snapped fit factor of 0.2, zooming in gives 30%.
			zoomFactor = NextZoomFactor();
			UpdateZoom();
		}

		private void ZoomOutToolClick(object sender, EventArgs e) {
			zoomToWindow = false;
			zoomFactor = PreviousZoomFactor();
			UpdateZoom();
		}

		private void ZoomToolSelectedIndexChanged(object sender, EventArgs e) {
			var selectedZoomLevel = (ZoomLevel)zoomTool.SelectedItem;
			if (selectedZoomLevel != null) {
				if (selectedZoomLevel.ZoomFactor == 0) {
					zoomToWindow = true;
				} else {
					zoomToWindow = false;
					zoomFactor = selectedZoomLevel.ZoomFactor;
				}
				UpdateZoom();
			}
		}

		private void ZoomToolKeyDown(object sender, KeyEventArgs e) {
			switch (e.KeyCode) {
				case Keys.Return:
					ProtectOperation(ParseZoomLevel);
					break;
			}
		}

		private void ParseZoomLevel() {
			string text = zoomTool.Text;
			text = text.Trim();
			// Trims spaces, then the percent sign, then spaces again, so " 150 % " parses as 150
			// and gives 1.5.
			text = text.Trim('%');
			text = text.Trim();
			int zoom;
			if (int.TryParse(text, out zoom)) {
				zoomToWindow = false;
				this.zoomFactor = zoom / 100.0;
			}

			// Runs even when parsing fails, reapplying the current zoom.
			UpdateZoom();
		}

		private void SaveAsToolClick(object sender, EventArgs e) {
			if (saveDialog.ShowDialog(this) == DialogResult.OK) {
				ProtectOperation(() => SaveAs(saveDialog.FileName));
			}
		}

		private void SaveAs(string fileName) {
			ImageFormat format = GetFormat(fileName);
			Image.Save(fileName, format);
		}

		/// <summary>
		/// The format comes from the file extension only; the filter chosen in the dialog is not
		/// consulted.
		/// </summary>
		private static ImageFormat GetFormat(string fileName) {
			return Fax.Imaging.ImageHelper.FormatFromExtension(System.IO.Path.GetExtension(fileName));
		}
	}
}
