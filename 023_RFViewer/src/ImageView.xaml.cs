/*
 * Code-behind that shows a page image inside a ScrollViewer and keeps the scroll position and
 * viewport size in step with an ImageDocumentModel in both directions. When DataContext changes,
 * it moves its PropertyChanged subscription to the new model and registers itself through SetView.
 * Model ViewOffsetX/Y changes scroll the viewer, and the viewer's ScrollChanged writes the offsets
 * and padding-adjusted viewport size back. A left-button drag either pans, when the annotation
 * model is in pan mode, or creates and sizes a new annotation, tracked in drawing between press
 * and release. Ordinary mouse moves report the pointer position in image pixels.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RFViewer.Models;

namespace RFViewer
{
    /// <summary>
    /// Interaction logic for ImageView.xaml
    /// </summary>
    public partial class ImageView : UserControl
    {
        /// <summary>
        /// Set between press and release of a pan drag. The press position and offsets are kept so
        /// each move scrolls relative to the start, not incrementally.
        /// </summary>
        private bool panning;
        private Point panningStartPosition;
        private double offsetStartX;
        private double offsetStartY;

        public ImageView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private ImageDocumentModel Model => (ImageDocumentModel) DataContext;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing the old model stops a replaced model from still driving this view's
            // scrolling.
            if (e.OldValue != null)
            {
                ((ImageDocumentModel) e.OldValue).PropertyChanged -= ModelOnPropertyChanged;
            }
            if (e.NewValue != null)
            {
                ((ImageDocumentModel) e.NewValue).PropertyChanged += ModelOnPropertyChanged;
                ((ImageDocumentModel)e.NewValue).SetView(this);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Model == null) return;

            base.OnMouseMove(e);
            var imagePosition = e.GetPosition(Image);
            // Adding 0.5 before truncation rounds to the nearest pixel: 12.6 gives 13 and 12.4
            // gives 12. Left of or above the image, truncation goes toward zero, so -0.7 gives 0.
            Model.UpdatePosition((int)(imagePosition.X + 0.5), (int)(imagePosition.Y + 0.5));
        }

        private void PanningMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Panning only starts when at least one scroll bar is showing, meaning the content is
            // larger than the viewport.
            if (ScrollView.ComputedHorizontalScrollBarVisibility != Visibility.Visible &&
                ScrollView.ComputedVerticalScrollBarVisibility != Visibility.Visible)
            {
                return;
            }

            panning = true;
            panningStartPosition = e.GetPosition(ScrollView);
            offsetStartX = ScrollView.HorizontalOffset;
            offsetStartY = ScrollView.VerticalOffset;

            var element = (FrameworkElement) sender;
            // The cursor shows which axes can actually scroll.
            if (ScrollView.ComputedHorizontalScrollBarVisibility == Visibility.Visible &&
                ScrollView.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                element.Cursor = Cursors.ScrollAll;
            }
            else if (ScrollView.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                element.Cursor = Cursors.ScrollWE;               
            }
            else
            {
                element.Cursor = Cursors.ScrollNS;      
            }
            // Capture keeps move and up events coming even if the pointer leaves the element
            // mid-drag.
            element.CaptureMouse();
        }

        private void PanningMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            panning = false;
            var element = (FrameworkElement) sender;
            element.Cursor = null;            
            element.ReleaseMouseCapture();
        }

        private void PanningMouseMove(object sender, MouseEventArgs e)
        {
            // The button check drops moves after a release that this element never saw.
            if (!panning || e.LeftButton != MouseButtonState.Pressed) return;

            var position = e.GetPosition(ScrollView);
            // New offset is the start offset minus the drag distance, so content follows the
            // pointer: dragging 30 px right from offset 100 scrolls to 70.
            var deltaX = position.X - panningStartPosition.X;
            var deltaY = position.Y - panningStartPosition.Y;
            ScrollView.ScrollToHorizontalOffset(offsetStartX - deltaX);
            ScrollView.ScrollToVerticalOffset(offsetStartY - deltaY);
        }

        /// <summary>
        /// In pan mode a drag scrolls the page; in a drawing mode it creates an annotation at the press
        /// point and sizes it while the button is held. A new text annotation asks for its text.
        /// </summary>
        private void OnSurfaceMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Model == null) return;
            if (!Model.Annotation.IsNotPanMode)
            {
                PanningMouseLeftButtonDown(sender, e);
                return;
            }
            drawStart = e.GetPosition(ImageAndAnnotations);
            drawing = Model.Annotation.CreateAnnotationItem(drawStart.X, drawStart.Y, Model.Rotation);
            // Null means no item was created for the current mode, so the press does nothing.
            if (drawing == null) return;
            drawing.ResizeStarted();
            ImageAndAnnotations.CaptureMouse();
        }

        private void OnSurfaceMouseMove(object sender, MouseEventArgs e)
        {
            if (drawing == null)
            {
                PanningMouseMove(sender, e);
                return;
            }
            var position = e.GetPosition(ImageAndAnnotations);
            // Resize gets the distance from the press point, which is negative when dragging up or
            // left.
            drawing.Resize(position.X - drawStart.X, position.Y - drawStart.Y);
        }

        private void OnSurfaceMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (drawing == null)
            {
                if (panning) PanningMouseLeftButtonUp(sender, e);
                return;
            }
            var item = drawing;
            // drawing is cleared before the item is finished so later moves go back to the panning
            // path.
            drawing = null;
            ImageAndAnnotations.ReleaseMouseCapture();
            item.ResizeCompleted();
            // A new text annotation is removed again when Edit returns false, so it does not stay
            // without text.
            if (item is AnnotationTextModel && !item.Edit())
            {
                Model.Annotation.RemoveItem(item);
            }
        }

        /// <summary>
        /// Non-null only during an annotation drag; it decides whether surface move and up events
        /// draw or pan.
        /// </summary>
        private AnnotationItemModel drawing;
        private Point drawStart;

        private void ModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Model.ViewOffsetX) :
                    ScrollView.ScrollToHorizontalOffset(Model.ViewOffsetX);
                    break;
                case nameof(Model.ViewOffsetY):
                    ScrollView.ScrollToVerticalOffset(Model.ViewOffsetY);
                    break;
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (Model == null) return;

            Model.ViewOffsetX = e.HorizontalOffset;
            Model.ViewOffsetY = e.VerticalOffset;

            // Viewport size minus PageBoder's padding: an 800 px viewport with 10 px left and
            // right padding gives ViewWidth 780.
            Model.ViewWidth = e.ViewportWidth - (PageBoder.Padding.Left + PageBoder.Padding.Right);
            Model.ViewHeight = e.ViewportHeight - (PageBoder.Padding.Top + PageBoder.Padding.Bottom);
        }
    }
}
