/*
 * Shows page images of a document, fits the selected page to the scroll viewer and lets the user
 * draw annotation shapes on it with the mouse. The view model is built once, on first load, from
 * the public properties and fields, so those must be set before the control loads. The zoom
 * buttons set a zoom mode. After that, size changes, layout updates and image loads recompute the
 * page scale. A draw button arms a shape type. Mouse down records the start point and hooks mouse
 * move, the first move creates the shape and adds it to the selected page's annotations, and mouse
 * up finishes the shape and disarms drawing.
 */
using OutlookAddInControls.Models;
using WelleTec.Api.Client;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Office.Interop.Outlook;

namespace OutlookAddInControls.Controls
{
	/// <summary>
	/// Interaction logic for FaxViewer.xaml
	/// </summary>
	public partial class FaxViewer : UserControl, IDisposable
	{
		/// <summary>
		/// These values are read only in UserControlLoaded when the model is built, so changes made
		/// after the first load never reach the model.
		/// </summary>
		public System.Collections.Generic.List<String> ImagePaths { get; set; }
		public WelleTec.Api.Client.Document Document { get; set; }
		public String TempFolder { get; set; }

		public MailItem currentMailitem;
		public Microsoft.Office.Interop.Outlook.Application currentApplication;

		/// <summary>
		/// Stays null until the first load, which SizeImageToWindow and UserControlLoaded check
		/// before using it.
		/// </summary>
		private FaxViewerModel model;

		/// <summary>
		/// The shape being drawn in the current mouse gesture; it is null between gestures and
		/// until the first mouse move creates it.
		/// </summary>
		private AnnotationModel currentShape;
		/// <summary>
		/// Set by the draw buttons and reset to None on mouse up, so each button press draws a
		/// single shape.
		/// </summary>
		private DrawType currentDrawType;
		/// <summary>
		/// Mouse-down position in unscaled page coordinates, used as the new shape's start point.
		/// </summary>
		private Point startPoint;

		public FaxViewer()
		{
			this.InitializeComponent();
		}

		private void UserControlLoaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire more than once; this guard keeps one model and one DataContext.
			if (model == null)
			{
				this.model = new FaxViewerModel(this.ImagePaths, this.TempFolder, this.currentMailitem, this.currentApplication, this.Document);
				this.DataContext = this.model;
			}
		}

		private void ZoomBestFitButtonClick(object sender, RoutedEventArgs e)
		{
			this.model.ImageZoomStatus = ZoomStatus.ZoomBestFit;
			this.model.SetScrollBars();
			this.SizeImageToWindow();
		}

		private void ZoomFitWidthButtonClick(object sender, RoutedEventArgs e)
		{
			this.model.ImageZoomStatus = ZoomStatus.ZoomToWidth;
			this.model.SetScrollBars();
			this.SizeImageToWindow();
		}

		private void ImageWindowSizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.SizeImageToWindow(); 
		}

		private void SizeImageToWindow()
		{
			if (this.model == null)
				return;

			// None and FullSize leave the current scale as it is; only the two fit modes are
			// recomputed here.
			if(this.model.ImageZoomStatus == ZoomStatus.None ||
				this.model.ImageZoomStatus == ZoomStatus.FullSize)
				return;

			AnnotationPageModel currentPage = this.model.ThumbsModel.SelectedItem.CurrentPage;
			double imageWidth;
			double imageHeight;

			// At 90 or 270 degrees the page is shown sideways, so its pixel width and height swap
			// roles.
			if (currentPage.RotationAngle % 180 == 0)
			{
				imageWidth = currentPage.ImagePage.PixelWidth;
				imageHeight = currentPage.ImagePage.PixelHeight;
			}
			else
			{
				imageHeight = currentPage.ImagePage.PixelWidth;
				imageWidth = currentPage.ImagePage.PixelHeight;
			}

			// 30 pixels are kept free on each axis. For example, a viewport of 830 by 630 and a
			// page of 1600 by 2000 give a widthScale of 0.5 and a heightScale of 0.3.
			double widthScale = (this.ImageWindow.ViewportWidth - 30) / imageWidth;
			double heightScale = (this.ImageWindow.ViewportHeight - 30) / imageHeight;

			// Best fit takes the smaller scale so the whole page shows (0.3 in the example). Fit
			// width always uses the width scale (0.5) and lets the height scroll.
			if (this.model.ImageZoomStatus == ZoomStatus.ZoomBestFit)
				this.model.ThumbsModel.SelectedItem.UserScale = widthScale > heightScale ? heightScale : widthScale;
			else
				this.model.ThumbsModel.SelectedItem.UserScale = widthScale;
		}

		private void ImageLoaded(object sender, RoutedEventArgs e)
		{
			this.SizeImageToWindow();
		}

		private void ImageLayoutUpdated(object sender, EventArgs e)
		{
			this.SizeImageToWindow();
		}

		private void ImageMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (this.currentDrawType == DrawType.None)
				return;


			// Dividing by the page scale turns the screen position into page coordinates, so
			// stored points do not depend on zoom. For example, 200 at scale 0.5 becomes 400.
			this.startPoint = Mouse.GetPosition(ImageGrid);
			startPoint.X = startPoint.X / model.ThumbsModel.SelectedItem.UserScaleX;
			startPoint.Y = startPoint.Y / model.ThumbsModel.SelectedItem.UserScaleY;

			// Move tracking is hooked only once a gesture starts; ImageMouseUp unhooks it.
			PageViewer.MouseMove += new System.Windows.Input.MouseEventHandler(this.ImageMouseMove);
		}

		private void ImageMouseMove(object sender, MouseEventArgs e)
		{
			if (this.currentDrawType == DrawType.None)
				PageViewer.MouseMove -= new System.Windows.Input.MouseEventHandler(this.ImageMouseMove);

			this.DrawSelectionShape(e.GetPosition(this.ImageGrid));
		}

		private void ImageMouseUp(object sender, MouseButtonEventArgs e)
		{
			// A text shape goes into editing instead of being marked complete. The cast gives null
			// if no move created a shape.
			if (this.currentDrawType == DrawType.Text)
			{
				TextAnnotationModel textModel = (TextAnnotationModel)this.currentShape;
				if (textModel != null)
				{
					(textModel).IsSelecting = false;
					(textModel).IsEditing = true;
				}
			}
			else if (this.currentShape != null)
				this.currentShape.IsComplete = true;

			this.ImageWindow.Cursor = Cursors.Arrow;
			PageViewer.MouseMove -= new System.Windows.Input.MouseEventHandler(this.ImageMouseMove);
			// Clearing the shape and the draw type ends the gesture, so the next shape needs
			// another draw button press.
			this.currentShape = null;
			this.currentDrawType = DrawType.None;
		}

		private void DrawLineButtonClick(object sender, RoutedEventArgs e)
		{
			this.currentDrawType = DrawType.Line;
			this.ImageWindow.Cursor = Cursors.Cross;
		}

		private void DrawRectButtonClick(object sender, RoutedEventArgs e)
		{
			this.currentDrawType = DrawType.Rect;
			this.ImageWindow.Cursor = Cursors.Cross;
		}

		private void DrawRectFillButtonClick(object sender, RoutedEventArgs e)
		{
			this.currentDrawType = DrawType.FilledRect;
			this.ImageWindow.Cursor = Cursors.Cross;
		}

		private void DrawEllipseButtonClick(object sender, RoutedEventArgs e)
		{
			this.currentDrawType = DrawType.Ellipse;
			this.ImageWindow.Cursor = Cursors.Cross;
		}

		private void DrawEllipseFilledButtonClick(object sender, RoutedEventArgs e)
		{
			this.currentDrawType = DrawType.FillEllipse;
			this.ImageWindow.Cursor = Cursors.Cross;
		}

		private void DrawTextClick(object sender, RoutedEventArgs e)
		{
			this.currentDrawType = DrawType.Text;
			this.ImageWindow.Cursor = Cursors.Cross;
		}

		private void DrawSelectionShape(Point currentPosition)
		{
			currentPosition.X = currentPosition.X / model.ThumbsModel.SelectedItem.UserScaleX;
			currentPosition.Y = currentPosition.Y / model.ThumbsModel.SelectedItem.UserScaleY;

			// The shape is created on the first move, not on mouse down, so a click without
			// movement adds no annotation.
			if (this.currentShape == null)
			{
				switch (this.currentDrawType)
				{
					case DrawType.Line:
						this.currentShape = new LineModel() { BorderBrush = Brushes.Black, BorderThickness = 2 };
						break;
					case DrawType.Rect:
						this.currentShape = new RectangleModel() { BorderBrush = Brushes.Black, BorderThickness = 2 };
						break;
					case DrawType.FilledRect:
						this.currentShape = new RectangleFilledModel() { FillBrush = Brushes.Black};
						break;
					case DrawType.Ellipse:
						this.currentShape = new EllipseModel() { BorderBrush = Brushes.Black, BorderThickness = 2};
						break;
					case DrawType.FillEllipse:
						this.currentShape = new EllipseFilledModel() { FillBrush = Brushes.Black};
						break;
					case DrawType.Text:
						// The font size is divided by the page scale so text appears near size 14
						// on screen. For example, a scale of 0.5 gives 28, truncated by the int
						// cast.
						this.currentShape = new TextAnnotationModel((int)(14d / model.ThumbsModel.SelectedItem.UserScale));
						break;
					default:
						return;
				}

				this.currentShape.StartPoint = this.startPoint;
				// The shape joins the selected page's annotations and is registered with the model
				// before its end point is first set.
				model.ThumbsModel.SelectedItem.CurrentPage.Annotations.Add(this.currentShape);
				model.RegisterAnnotationPropertyDependancy(this.currentShape);

				this.currentShape.IsComplete = false;
			}

			// Each move, the first one included, updates the end point in page coordinates.
			this.currentShape.EndPoint = currentPosition;
		}

        private void ThumbSelectionChanged(object sender, RoutedEventArgs e)
        {
            
        }

		public void Dispose()
		{
			// Only the model holds resources to release; before the first load there is none.
			if (model != null)
				model.Dispose();
		}
    }
}
