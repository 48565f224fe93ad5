/*
 * Holds one paged image and its annotation surface, and works out zoom, scroll offsets and status
 * texts from the main model's zoom mode and the size of the view. Every page change goes through
 * SetCurrentPage, which stores the annotations of the page being left in PagedImage and loads
 * those of the new page. The save, dirty-check and rendering paths call StoreAnnotations first, so
 * edits to the shown page count. Rendering for a save makes each page current in the shared
 * ImageView, renders that view, and restores the original page in a finally block. Print and Save
 * end by sending a message to the source process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Fax.IO;
using Fax.Text;
using Microsoft.Win32;
using RFViewer.Properties;

namespace RFViewer.Models
{
    /// <summary>
    /// An image document: the pages of a <see cref="PagedImageModel"/>, the annotations of the current
    /// page, and its zoom and scroll state in the <see cref="ImageView"/> that shows it.
    /// </summary>
    public class ImageDocumentModel : DocumentModel
    {
        /// <summary>
        /// Set by SetView; RenderCurrentPage draws from this view and first makes sure this
        /// document is the one it shows.
        /// </summary>
        private ImageView view;
        /// <summary>
        /// The offsets and view size are in screen units, so page coordinates are multiplied by
        /// Zoom to scroll and divided by it to place items.
        /// </summary>
        private double viewOffsetX, viewOffsetY, viewWidth, viewHeight;
        /// <summary>
        /// Text for StatusInfo3; it stays empty until UpdatePosition is called.
        /// </summary>
        private string position = "";

        public PagedImageModel PagedImage { get; private set; }
        public AnnotationSurfaceModel Annotation { get; private set; }

        /// <summary>
        /// Must run before most other members, which use PagedImage and Annotation without checking
        /// them; the handlers allow for Main being null.
        /// </summary>
        public void Load(PagedImageModel pagedImage)
        {
            PagedImage = pagedImage;
            Annotation = new AnnotationSurfaceModel(this);
            // Edit mode is offered only while the page has annotations.
            Annotation.AnnotationAdded += (sender, e) => Main?.UpdateAnnotationMode();
            Annotation.AnnotationRemoved += (sender, e) => Main?.UpdateAnnotationMode();
        }

        public override string Name
        {
            get
            {
                // The checks run in order: the nil image first, then a missing or "Image" key,
                // then "Enhanced Image", and otherwise the key itself.
                if (PagedImage is NilPagedImageModel) return Resources.NilDocument_Title;
                if (Key == null || Key == "Image") return Resources.ImageDocument_Image_Name;
                return Key == "Enhanced Image" ? Resources.ImageDocument_EnhancedImage_Name : Key;
            }
        }

        public BitmapSource Image => PagedImage.CurrentImage;
        public double HorizontalResolution => Image.DpiX;
        public double VerticalResolution => Image.DpiY;
        public int PixelWidth => Image.PixelWidth;
        public int PixelHeight => Image.PixelHeight;
        public double Rotation => PagedImage.Rotation;

        /// <summary>The scale the page is shown at: the fitted scale in the fit modes, else the main zoom.</summary>
        public double Zoom
        {
            get
            {
                var image = Image;
                if (image == null || Main.ZoomMode == ZoomMode.Custom) return Main.Zoom;
                // A quarter turn swaps the sides. For example, an 800×1000 page in a 600×500 view
                // fits both at min(0.75, 0.5) = 0.5; turned 90 it fits at min(0.6, 0.625) = 0.6. A
                // view side of 0 counts as scale 1.
                var turned = ((int)Rotation) % 180 != 0;
                var width = turned ? image.Height : image.Width;
                var height = turned ? image.Width : image.Height;
                var fitWidth = ViewWidth > 0 ? ViewWidth / width : 1;
                var fitHeight = ViewHeight > 0 ? ViewHeight / height : 1;
                switch (Main.ZoomMode)
                {
                    case ZoomMode.FitWidth: return fitWidth;
                    case ZoomMode.FitHeight: return fitHeight;
                    // FitBoth, and any other mode that is not Custom, takes the smaller scale so
                    // the whole page fits.
                    default: return Math.Min(fitWidth, fitHeight);
                }
            }
        }

        /// <summary>
        /// There is no equality check here, so every set notifies the view.
        /// </summary>
        public double ViewOffsetX { get { return viewOffsetX; } set { viewOffsetX = value; DoPropertyChanged(() => ViewOffsetX); } }
        public double ViewOffsetY { get { return viewOffsetY; } set { viewOffsetY = value; DoPropertyChanged(() => ViewOffsetY); } }

        public double ViewWidth
        {
            get { return viewWidth; }
            // Setting the same size again returns early, so a repeated layout pass does not
            // recompute the zoom.
            set { if (viewWidth == value) return; viewWidth = value; ReevaluateZoomAttributes(); }
        }

        public double ViewHeight
        {
            get { return viewHeight; }
            set { if (viewHeight == value) return; viewHeight = value; ReevaluateZoomAttributes(); }
        }

        public void SetView(ImageView imageView)
        {
            view = imageView;
        }

        /// <summary>Keeps the annotations of the page being left, shows the new page and its annotations.</summary>
        public void SetCurrentPage(int pageIndex)
        {
            // Must run before the page changes, or the annotations drawn on the page being left
            // would be lost.
            StoreAnnotations();
            PagedImage.SetCurrentPage(pageIndex);
            Annotation.Items.Clear();
            foreach (var item in PagedImage.Annotations)
            {
                Annotation.Items.Add(item);
            }
            // Rotation changes chain to Zoom and StatusInfo2, so a new page with another size or
            // turn refits.
            DoPropertyChanged(() => Image);
            ReevaluateRotationAttributes();
            DoPropertyChanged(() => StatusInfo1);
        }

        private void StoreAnnotations()
        {
            // With no pages there is nowhere to store them, so nothing is stored.
            if (PagedImage.PageCount > 0) PagedImage.Annotations = Annotation.Items.ToArray();
        }

        public void ReevaluateRotationAttributes()
        {
            DoPropertyChanged(() => Rotation);
            ReevaluateZoomAttributes();
        }

        /// <summary>
        /// Runs on view size and rotation changes; Zoom is recomputed by its getter. At zoom 2 the
        /// annotation widgets are drawn at 0.5.
        /// </summary>
        public void ReevaluateZoomAttributes()
        {
            DoPropertyChanged(() => Zoom);
            DoPropertyChanged(() => StatusInfo2);
            // Selection borders and handles keep their size on screen whatever the zoom.
            Annotation.WidgetZoom = 1 / Zoom;
        }

        public void UpdatePosition(int x, int y)
        {
            position = string.Format(Resources.Status_Position_Format, x, y);
            DoPropertyChanged(() => StatusInfo3);
        }

        /// <summary>Scrolls so that the point (x, y) of the page, in page units, is at the top left of the view.</summary>
        public void ScrollTo(double x, double y)
        {
            // For example, at zoom 0.5 the page point (400, 200) gives the offsets (200, 100).
            ViewOffsetX = x * Zoom;
            ViewOffsetY = y * Zoom;
        }

        /// <summary>
        /// Returns the first selection rectangle with a positive size; rectangles of zero width or
        /// height are ignored.
        /// </summary>
        private AnnotationSelectionRectangleModel Selection =>
            Annotation.Items.OfType<AnnotationSelectionRectangleModel>().FirstOrDefault(item => item.Width > 0 && item.Height > 0);

        /// <summary>The zoom that fits the selection rectangle into the view, or null without one.</summary>
        public double? ZoomToSelection()
        {
            var selection = Selection;
            if (selection == null) return null;
            // For example, a 600×500 view and a 300×100 selection give min(2, 5) = 2.
            return Math.Min(ViewWidth / selection.Width, ViewHeight / selection.Height);
        }

        public void ScrollToSelection()
        {
            var selection = Selection;
            if (selection != null) ScrollTo(selection.X, selection.Y);
        }

        /// <summary>Places the clipboard's image as an annotation at the top left of the view.</summary>
        public bool PasteImage()
        {
            if (!Clipboard.ContainsImage()) return false;
            var image = Clipboard.GetImage();
            // The view offset divided by Zoom gives the page point at the view's top left.
            var item = new AnnotationImageModel { X = ViewOffsetX / Zoom, Y = ViewOffsetY / Zoom, Width = image.Width, Height = image.Height };
            item.SetImage(image);
            Annotation.AddItem(item, Rotation);
            return true;
        }

        /// <summary>Asks for an image file and places it as an annotation at the top left of the view.</summary>
        public bool PlaceImage()
        {
            // Surface is set before Edit; when Edit returns false, nothing is added.
            var item = new AnnotationImageModel { X = ViewOffsetX / Zoom, Y = ViewOffsetY / Zoom, Surface = Annotation };
            if (!item.Edit()) return false;
            Annotation.AddItem(item, Rotation);
            return true;
        }

        public override bool CanAcceptDraggedFiles => !Main.IsReadOnly;

        /// <summary>Each dropped image file becomes an image annotation where it was dropped; the failures are listed in one message.</summary>
        public override void OnFilesDropped(string[] files, DragEventArgs e)
        {
            if (!CanAcceptDraggedFiles) return;
            // The drop point is taken relative to the view's image element; without a view it is
            // (0, 0). Every file dropped at once lands at the same point.
            var point = view != null ? e.GetPosition(view.Image) : new Point();
            var errors = new List<string>();
            foreach (var file in files)
            {
                var item = new AnnotationImageModel { X = point.X, Y = point.Y };
                // The item is added before its image loads; if loading fails it is removed again
                // and the loop goes on with the next file.
                Annotation.AddItem(item, Rotation);
                try
                {
                    item.SetImage(file);
                }
                catch (Exception ex)
                {
                    Annotation.RemoveItem(item);
                    errors.Add(ex.Message);
                }
            }
            if (errors.Any())
            {
                App.Current.ShowMessage(Resources.Main_DropFiles_ErrorMessage + "\n\n" + string.Join("\n", errors));
            }
        }

        public override bool IsDirty
        {
            get
            {
                // Reading this stores the shown page's annotations, so unsaved edits count as
                // changes; a read-only document is never dirty.
                StoreAnnotations();
                return !Main.IsReadOnly && PagedImage.HasDirtyPages;
            }
        }

        public override string StatusInfo1 => PagedImage.PageDescription;

        public override string StatusInfo2
        {
            get
            {
                switch (Main.ZoomMode)
                {
                    case ZoomMode.FitWidth: return string.Format(Resources.Status_ZoomDescriptionFitWidth_Format, Zoom * 100);
                    case ZoomMode.FitHeight: return string.Format(Resources.Status_ZoomDescriptionFitHeight_Format, Zoom * 100);
                    case ZoomMode.FitBoth: return string.Format(Resources.Status_ZoomDescriptionFitPage_Format, Zoom * 100);
                    default: return string.Format(Resources.Status_ZoomDescription_Format, Zoom * 100);
                }
            }
        }

        public override string StatusInfo3 => position;

        /// <summary>
        /// Printing and saving both need a fax context, and saving also needs write access.
        /// </summary>
        public override bool CanPrint => Main.HaveFaxContext;
        public override bool CanSave => Main.HaveFaxContext && !Main.IsReadOnly;

        protected override async Task OnPrint()
        {
            // The source process does the printing; OnLocalPrint prints here instead.
            await Main.SendMessageToSource("Print");
        }

        protected override Task OnLocalPrint()
        {
            // The main model's document name is used when there is one, and the document's own
            // Name otherwise.
            PagedImage.Print(Main.DocumentName ?? Name);
            return Task.FromResult(0);
        }

        public void Email(string documentName)
        {
            PagedImage.Email(documentName);
        }

        protected override void OnLaunch()
        {
            // Opens the current page's file with whatever program the shell associates with it.
            Process.Start(PagedImage.CurrentFileName);
        }

        protected override void OnDelete()
        {
            PagedImage.Delete();
        }

        /// <summary>
        /// Writes each changed page, annotations drawn in, over its page file as a G3 fax TIFF and tells
        /// the source to store them. A quarter turn cannot be kept in a fax page: the user is asked first.
        /// </summary>
        protected override async Task OnSave()
        {
            // Stores the shown page's annotations first so they appear among ModifiedPages. With
            // no modified pages the source is still told to save.
            StoreAnnotations();
            var pages = PagedImage.ModifiedPages.ToArray();
            if (pages.Any())
            {
                // If the user declines, nothing is written and the source is not told to save.
                if (PagedImage.HasUnsavableRotations &&
                    App.Current.ShowMessage(Resources.Save_CannotSaveRotations_Query, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }
                // Remembered so that finally can show this page again, whether the save succeeds
                // or fails.
                var current = PagedImage.CurrentPageIndex;
                var progress = new ProgressModel
                {
                    Title = Resources.SaveFax_Progress_Title,
                    Work = async report =>
                    {
                        for (var i = 0; i < pages.Length; i++)
                        {
                            report(string.Format(Resources.SaveFax_Progress_Message_Format, i + 1, pages.Length));
                            // Each page is made current so the shared view shows it; yielding at
                            // Background priority lets pending work such as layout run before the
                            // render.
                            SetCurrentPage(pages[i].Index);
                            await System.Windows.Threading.Dispatcher.Yield(System.Windows.Threading.DispatcherPriority.Background);
                            using (var tempFile = FileHelper.GetTempFile())
                            {
                                // Only half and full turns are kept; a quarter turn renders at 0,
                                // so 180 stays 180 and 90 becomes 0.
                                RenderCurrentPage(tempFile, "tiffg3", ((int)Rotation) % 180 == 0 ? Rotation : 0);
                                // Called inside the using block, while the temp file object is
                                // still in scope.
                                pages[i].Saved(tempFile);
                            }
                        }
                    }
                };
                try
                {
                    new ProgressWindow { DataContext = progress, Owner = App.Current.MainWindow }.ShowDialog();
                    // A failure inside Work comes out here and is caught below, so the message is
                    // shown and Save is never sent.
                    progress.ThrowIfFailed();
                }
                catch (Exception ex)
                {
                    App.Current.ShowMessage(string.Format(Resources.SaveFax_Error_Format, ExceptionFormatter.FormatUser(ex)));
                    return;
                }
                finally
                {
                    SetCurrentPage(current);
                }
            }
            await Main.SendMessageToSource("Save");
        }

        /// <summary>Saves the pages, annotations drawn in, as a TIFF (every page) or a PNG/JPEG (the current page).</summary>
        protected override Task OnSaveAs()
        {
            // Listed in the same order as the dialog's filters; FilterIndex starts at 1, so index
            // 1 is tiffg3.
            var formats = new[] { "tiffg3", "tiffg4", "png", "jpeg" };
            var dialog = new SaveFileDialog
            {
                Filter = string.Join("|", Resources.SaveFax_Filter_Tiffg3, Resources.SaveFax_Filter_Tiffg4, Resources.SaveFax_Filter_Png, Resources.SaveFax_Filter_Jpeg)
            };
            // ShowDialog returns a nullable bool, and anything other than true counts as
            // cancelled.
            if (dialog.ShowDialog(App.Current.MainWindow) != true) return Task.FromResult(0);
            var format = formats[dialog.FilterIndex - 1];
            StoreAnnotations();
            var current = PagedImage.CurrentPageIndex;
            try
            {
                // The TIFF formats collect every page as a frame for one file; the other formats
                // write only the current page, after a notice when there are more pages. Unlike
                // OnSave, the rotation is kept as it is.
                if (format.StartsWith("tiff"))
                {
                    var frames = new List<BitmapSource>();
                    foreach (var page in PagedImage.Pages)
                    {
                        SetCurrentPage(page.Index);
                        frames.Add(RenderCurrentPage(null, format, Rotation));
                    }
                    ElementRenderer.SaveFrames(dialog.FileName, frames, ElementRenderer.GetEncoderForFormat(format));
                }
                else
                {
                    if (PagedImage.PageCount > 1) App.Current.ShowMessage(Resources.SaveAs_SingleFrameFormat_Message);
                    RenderCurrentPage(dialog.FileName, format, Rotation);
                }
            }
            catch (Exception ex)
            {
                App.Current.ShowMessage(string.Format(Resources.SaveFax_Error_Format, ExceptionFormatter.FormatUser(ex)));
            }
            finally
            {
                SetCurrentPage(current);
            }
            return Task.FromResult(0);
        }

        /// <summary>Renders the shown page with its annotations at the image's own size and resolution; saves it when a file is given.</summary>
        private BitmapSource RenderCurrentPage(string fileName, string format, double rotation)
        {
            // The tabs share one ImageView: this document is shown in it first.
            if (view == null || view.DataContext != this)
            {
                // Making this the current document rebinds the shared view to it, and laying out
                // the main window applies that change before rendering.
                Main.CurrentDocument = this;
                App.Current.MainWindow.UpdateLayout();
            }
            // Lays out the view so the page just set is measured before it is drawn.
            view.UpdateLayout();
            if (fileName != null)
            {
                // The render uses the image's own pixel size and DPI, not the zoom on screen;
                // nothing is returned when a file is written, while the other branch returns the
                // bitmap for use as a TIFF frame.
                ElementRenderer.SaveUsingEncoder(fileName, view.ImageAndAnnotations, ElementRenderer.GetEncoderForFormat(format), PixelWidth, PixelHeight, HorizontalResolution, VerticalResolution, rotation);
                return null;
            }
            return ElementRenderer.GetBitmapPage(view.ImageAndAnnotations, PixelWidth, PixelHeight, HorizontalResolution, VerticalResolution, rotation);
        }
    }
}
