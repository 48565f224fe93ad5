/*
 * Backs the viewer window for one fax. The constructor decodes each page file fully into memory,
 * wraps each page in a PageViewModel, and gives the list to a ThumbsViewModel whose SelectedItem
 * is the current page. Commands page through the fax, zoom, rotate, print, save, forward and
 * release it. Rotating and saving flatten annotations into new bitmaps by rendering a PageView off
 * screen. Saving writes changed pages as new TIFF files in the temp folder, swaps them into
 * ImageFiles and combines all pages into the chosen file. The finalizer removes page files that
 * lie inside that temp folder.
 */
using Fax.Imaging.Tiff;
using Fax.Localization;
using Fax.XamlTools;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Outlook2010Tools;
using static WelleTec.Api.Common.RFApi32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PrintDialog = System.Windows.Forms.PrintDialog;

namespace OutlookAddInControls.Models
{
    public class SampleFaxViewerModel : FaxViewerModel
    {
        /// <summary>
        /// Builds the viewer on one fixed TIFF path and the shared temp folder, with no mail item,
        /// application or document.
        /// </summary>
        public SampleFaxViewerModel() :
            base(new List<string>() {@"C:\rcs\sampleproject\src\Client\Outlook2010\Outlook2010AddIn\OutlookAddInControls\multipage.tif"}, Path.Combine(Path.GetTempPath(), "Outlook2010Viewer"), null, null, null)
        {}
    }

    public class FaxViewerModel : ModelBase
    {
        /// <summary>
        /// One path per page, in the same order as PageModels; SaveImageToFile swaps entries by
        /// index and PrintPage reads them by index.
        /// </summary>
        public List<string> ImageFiles { get; private set; }
        public ThumbsViewModel ThumbsModel { get; set; }
        public ObservableCollection<PageViewModel> PageModels { get; set; }

        /// <summary>
        /// Only paths under this folder are deleted by the finalizer, and GetRandomFileName places
        /// new page files here.
        /// </summary>
        private readonly string tempFolder;
        /// <summary>
        /// Set by ReleaseFax, after which its CanExecute stays false for the life of this model.
        /// </summary>
        private bool isReleased = false;
        /// <summary>
        /// Static and shared with FaxModel; ForwardThisFax creates its mail item through this, not
        /// through currentApplication.
        /// </summary>
        public static Microsoft.Office.Interop.Outlook.Application CurrentOlApplication;

        /// <summary>
        /// Delegates to the thumbnail selection, so the page commands and the thumbnail list share
        /// one current page.
        /// </summary>
        public PageViewModel CurrentView
        {
            get { return ThumbsModel.SelectedItem; }
            set { ThumbsModel.SelectedItem = value; }
        }

        private PageViewModel lastPage;
        public PageViewModel LastPage
        {
            get { return lastPage; }
            set
            {
                lastPage = value;
                DoPropertyChanged(() => LastPage);
            }
        }

        public static string tempFaxImageFolderPath;
        /// <summary>
        /// ForwardThisFax attaches the files listed here, not this instance's ImageFiles.
        /// </summary>
        public static List<string> faxImageFiles;
        public RelayCommand NextPageCommand { get; private set; }
        public RelayCommand PreviousPage { get; private set; }
        public RelayCommand ZoomIn { get; private set; }
        public RelayCommand ZoomOut { get; private set; }
        public RelayCommand ReleaseFax { get; private set; }
        public RelayCommand ForwardFax { get; private set; }
        public RelayCommand RotateLeft { get; private set; }
        public RelayCommand RotateRight { get; private set; }
        public RelayCommand SaveImage { get; private set; }
        public RelayCommand PrintImage { get; private set; }
        public ZoomStatus ImageZoomStatus { get; set; }

        public bool ToolsAvailable
        {
            get
            {
                // False while the selected page holds any annotation whose IsComplete is false.
                return !ThumbsModel.SelectedItem.CurrentPage.Annotations.Any(a => !a.IsComplete);
            }
        }

        public bool ForwardAvailable
        {
            // Depends only on the mail item passed in; the forward command itself is always
            // enabled.
            get { return currentmailItem != null; }
        }

        private bool isFarwardFax = true;
        public bool IsForwardFax
        {
            get { return isFarwardFax; }
            set { isFarwardFax = value; }
        }

        private ScrollBarVisibility verticleScrollBarVisibilty = ScrollBarVisibility.Hidden;
        public ScrollBarVisibility VerticleScrollBarVisibilty
        {
            get { return verticleScrollBarVisibilty; }
            set
            {
                verticleScrollBarVisibilty = value;
                DoPropertyChanged("VerticleScrollBarVisibilty");
            }
        }

        private ScrollBarVisibility horizontalScrollBarVisibilty = ScrollBarVisibility.Hidden;
        public ScrollBarVisibility HorizontalScrollBarVisibilty
        {
            get { return horizontalScrollBarVisibilty; }
            set
            {
                horizontalScrollBarVisibilty = value;
                DoPropertyChanged("HorizontalScrollBarVisibilty");
            }
        }

        private readonly WelleTec.Api.Client.Document document;
        private MailItem currentmailItem;
        private Microsoft.Office.Interop.Outlook.Application currentApplication;

        /// <summary>
        /// Deletes this model's page files inside its temp folder when the model is finalized;
        /// files that cannot be deleted are left in place.
        /// </summary>
        ~FaxViewerModel()
        {
            // The finalizer may run on an object whose constructor stopped early, so missing state
            // ends it quietly.
            if (ImageFiles == null || string.IsNullOrEmpty(tempFolder))
                return;
            foreach (string faxFilePath in ImageFiles)
            {
                // Prefix test, ignoring case: a page file that does not start with the temp folder
                // path, such as one opened from elsewhere, is never deleted.
                if (faxFilePath == null || !faxFilePath.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase))
                    continue;
                try { File.Delete(faxFilePath); }
                catch (System.Exception) { }
            }
        }

        public FaxViewerModel(List<string> imagePaths, string tempFolder, MailItem mailItem, Microsoft.Office.Interop.Outlook.Application Application, WelleTec.Api.Client.Document doc = null)
        {
            document = doc;
            currentmailItem = mailItem;
            currentApplication = Application;
            this.tempFolder = tempFolder;
            // Starting in ZoomToWidth gives a hidden horizontal and a visible vertical scroll bar.
            ImageZoomStatus = ZoomStatus.ZoomToWidth;
            SetScrollBars();
            InitRelayCommands();
            ImageFiles = imagePaths;
            PageModels = new ObservableCollection<PageViewModel>();
            foreach (string imagePath in ImageFiles)
            {
                BitmapImage currentPage = new BitmapImage();
                // With OnLoad, EndInit copies the pixels before the stream is disposed, so the
                // file is not held open and can be deleted later while the page is still shown.
                using (var stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
                {
                    currentPage.BeginInit();
                    currentPage.StreamSource = stream;
                    currentPage.CacheOption = BitmapCacheOption.OnLoad;
                    currentPage.EndInit();
                }
                PageModels.Add(new PageViewModel(new AnnotationPageModel() { ImagePage = currentPage }));
            }
            ThumbsModel = new ThumbsViewModel(PageModels);
            RegisterPropertyDependency(() => LastPage,ThumbsModel,()=>ThumbsModel.SelectedItem);
        }

        void InitRelayCommands()
        {
            // Uses IndexOf on the current page: with 3 pages, Next is enabled at index 1 and
            // disabled at index 2, and Previous needs an index above 0. With no selection the
            // index is -1, so Next moves to page 0 and Previous stays disabled.
            NextPageCommand = new RelayCommand(delegate(object a) { CurrentView = PageModels[PageModels.IndexOf(CurrentView) + 1]; }, delegate(object a) { return PageModels.IndexOf(CurrentView) < (PageModels.Count - 1); });
            PreviousPage = new RelayCommand(delegate(object a) { CurrentView = PageModels[PageModels.IndexOf(CurrentView) - 1]; }, delegate(object a) { return PageModels.IndexOf(CurrentView) > 0; });
            // Enabled only with a document in WAITING status not yet released by this viewer; it
            // marks the fax RETRIEVED.
            ReleaseFax = new RelayCommand(delegate(object a) { document.Mark(MARKFAX.RETRIEVED); isReleased = true; }, delegate(object a) { return document != null && document.Status == WelleTec.Api.Common.RFApi32.FAXSTAT.WAITING && !isReleased; });
            ForwardFax = new RelayCommand(delegate(object a) { ForwardThisFax(); } ,delegate(object a) { return true; });
            // Each step scales by 1.5, e.g. 1 to 1.5 to 2.25, and zoom out divides back. Both
            // switch to Zoomed, which shows both scroll bars.
            ZoomIn = new RelayCommand(delegate(object a) { ThumbsModel.SelectedItem.UserScale *= 1.5; ImageZoomStatus = ZoomStatus.Zoomed; SetScrollBars(); },delegate(object a){return true;});
            ZoomOut = new RelayCommand(delegate(object a) { ThumbsModel.SelectedItem.UserScale /= 1.5; ImageZoomStatus = ZoomStatus.Zoomed; SetScrollBars(); }, delegate(object a) { return true; });
            SaveImage = new RelayCommand(delegate(object a) { SaveImageToFile(); }, delegate(object a) { return true; });
            PrintImage = new RelayCommand(delegate(object a) { PrintFaxImage(); }, delegate(object a) { return true; });
            RotateLeft = new RelayCommand(delegate(object a) { RotateImage(-90); }, delegate(object a) { return true; });
            RotateRight = new RelayCommand(delegate(object a) { RotateImage(90); }, delegate(object a) { return true; });
            RotateRight = new RelayCommand(delegate(object a) { RotateImage(90); }, delegate(object a) { return true; });
        }

        void SaveImageToFile()
        {   
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.DefaultExt = "*.tif";
            sfd.Filter = "TIFF|*.tif|All Files|*.*";
            // ShowDialog returns a nullable bool, and Cancel yields false, so nothing is written.
            if (sfd.ShowDialog().Value)
            {
                int i = 0;
                foreach (PageViewModel curPageModel in PageModels)
                {
                    BitmapSource editedPage = null;
                    // Annotated pages are flattened at angle 0 to bake in the marks. Pages only
                    // rotated (dirty, no annotations) already hold the rotated bitmap. Untouched
                    // pages keep their original file.
                    if (curPageModel.CurrentPage.Annotations.Count > 0)
                        editedPage = FlattenImage(curPageModel.CurrentPage, 0);
                    else if (curPageModel.IsDirty)
                        editedPage = curPageModel.CurrentPage.ImagePage;
                    if (editedPage != null)
                    {
                        TiffBitmapEncoder encoder = new TiffBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(editedPage));
                        string newImageFileName = GetRandomFileName();
                        using (Stream str = File.Create(newImageFileName))
                        {
                            encoder.Save(str);
                        }
                        // i counts every page, edited or not, so the new path replaces the entry
                        // for the same page.
                        ImageFiles[i] = newImageFileName;
                        curPageModel.IsDirty = false;
                    }
                    i++;
                }
                // All entries in ImageFiles, new and original, go into the chosen file in page
                // order.
                TiffHelper.Combine(ImageFiles, sfd.FileName);
            }
        }

        /// <summary>
        /// Zero-based print cursor and end index, set by PrintFaxImage and advanced by each
        /// PrintPage call.
        /// </summary>
        int currentPageIndex;
        int lastPageIndex;
        void PrintFaxImage()
        {
            PrintDocument ldPrintDocument = new PrintDocument();
            ldPrintDocument.PrintPage += new PrintPageEventHandler(PrintPage);
            PrintDialog print = new PrintDialog
            {
                AllowSomePages = true,
                ShowHelp = true,
                Document = ldPrintDocument
            };
            if (print.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                currentPageIndex = print.PrinterSettings.FromPage;
                if (print.PrinterSettings.PrintRange == PrintRange.AllPages)
                {
                    lastPageIndex = ImageFiles.Count - 1;
                }
                else if ((print.PrinterSettings.PrintRange == PrintRange.SomePages))
                {
                    // The dialog's page numbers are 1-based. For pages 2 to 4 of a 3-page fax, the
                    // indexes become 1 and 3, and the end is clamped to 2. A start outside the
                    // pages resets to 0.
                    currentPageIndex = print.PrinterSettings.FromPage - 1;
                    lastPageIndex = print.PrinterSettings.ToPage - 1;
                    if (currentPageIndex < 0 || currentPageIndex > ImageFiles.Count - 1)
                        currentPageIndex = 0;
                    if (lastPageIndex > ImageFiles.Count - 1)
                        lastPageIndex = ImageFiles.Count - 1;
                }
                ldPrintDocument.Print();
            }
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            // Image.FromFile holds the file until disposed, so the using block releases it right
            // after the page is drawn scaled into the margins.
            using (System.Drawing.Image imgPage = System.Drawing.Image.FromFile(ImageFiles[currentPageIndex]))
            {
                e.Graphics.DrawImage(imgPage, e.MarginBounds);
            }
            currentPageIndex++;
            // With indexes 1 to 2, the first call prints page 1 and leaves the cursor at 2, so
            // more pages follow; the next prints page 2, moves to 3 and stops.
            e.HasMorePages = currentPageIndex <= lastPageIndex && currentPageIndex < PageModels.Count;
        }

        string GetRandomFileName()
        {
            // The folder is created again if it has been removed, since closing a viewer may
            // delete it.
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);
            return Path.Combine(tempFolder, Path.GetRandomFileName());
        }

        void RotateImage(int angle)
        {
            // Rotation and annotations are baked into one bitmap. The annotations are then
            // disposed and cleared, and the angle is reset to 0, since they now live in the pixels
            // and would otherwise be applied twice.
            BitmapSource rotated = FlattenImage(CurrentView.CurrentPage, angle);
            foreach (AnnotationModel annotation in CurrentView.CurrentPage.Annotations)
            {
                annotation.Dispose();
            }
            CurrentView.CurrentPage.Annotations.Clear();
            CurrentView.CurrentPage.RotationAngle = 0;
            CurrentView.CurrentPage.ImagePage = rotated;
            // Marks the page so SaveImageToFile writes the rotated bitmap.
            CurrentView.IsDirty = true;
        }

        BitmapSource FlattenImage(AnnotationPageModel pageModel, int angle)
        {
            BitmapSource original = pageModel.ImagePage;

            int width, height;
            double dpiX, dpiY;
            // Angles of 0 or ±180 keep the size. For ±90, width, height and DPI swap: an 800 by
            // 1000 image at 200 by 100 dpi becomes 1000 by 800 at 100 by 200.
            if (angle % 180 == 0)
            {
                width = original.PixelWidth;
                height = original.PixelHeight;
                dpiX = original.DpiX;
                dpiY = original.DpiY;
            }
            else
            {
                height = original.PixelWidth;
                width = original.PixelHeight;
                dpiY = original.DpiX;
                dpiX = original.DpiY;
            }
            RenderTargetBitmap flattenedImage = new RenderTargetBitmap(width, height, dpiX, dpiY, PixelFormats.Default);
            Grid dv = new Grid();
            OutlookAddInControls.Controls.PageView pEscPageView = new OutlookAddInControls.Controls.PageView();
            dv.Children.Add(pEscPageView);
            // Border, effect and margin are stripped so only the page itself lands in the bitmap.
            pEscPageView.CurrentPageGrid.BorderThickness = new Thickness(0);
            pEscPageView.CurrentPageGrid.BorderBrush = null;
            pEscPageView.CurrentPageGrid.Effect = null;
            pEscPageView.CurrentPageGrid.Margin = new Thickness(0);
            PageViewModel model = new PageViewModel(pageModel);
            model.CurrentPage.RotationAngle = angle;
            dv.DataContext = model;
            dv.Width = width;
            dv.Height = height;
            // Scale is 96 over the image DPI; at 200 dpi that is 0.48.
            pEscPageView.PageScaleY = 96 / original.DpiY;
            pEscPageView.PageScaleX = 96 / original.DpiX;
            // The grid is not in any window, so layout must be run by hand; without it the element
            // has no size and Render draws nothing.
            dv.Measure(new System.Windows.Size(width, height));
            dv.Arrange(new Rect(0, 0, width, height));
            dv.UpdateLayout();
            flattenedImage.Render(dv);
            return flattenedImage;
        }

        /// <summary>
        /// Each zoom status sets both scroll bars; any status not listed leaves them as they were.
        /// </summary>
        public void SetScrollBars()
        {
            switch (ImageZoomStatus)
            {
                case ZoomStatus.Zoomed:
                    HorizontalScrollBarVisibilty = ScrollBarVisibility.Visible;
                    VerticleScrollBarVisibilty = ScrollBarVisibility.Visible;
                    break;
                case ZoomStatus.ZoomToWidth:
                    HorizontalScrollBarVisibilty = ScrollBarVisibility.Hidden;
                    VerticleScrollBarVisibilty = ScrollBarVisibility.Visible;
                    break;
                case ZoomStatus.ZoomBestFit:
                    HorizontalScrollBarVisibilty = ScrollBarVisibility.Hidden;
                    VerticleScrollBarVisibilty = ScrollBarVisibility.Hidden;
                    break;
                case ZoomStatus.FullSize:
                    HorizontalScrollBarVisibilty = ScrollBarVisibility.Visible;
                    VerticleScrollBarVisibilty = ScrollBarVisibility.Visible;
                    break;
            }
        }

        public void ForwardThisFax()
        {
            try
            {
                // Uses the static CurrentOlApplication; if it is null, the exception is caught
                // below and shown to the user.
                MailItem oMailItem = (MailItem)CurrentOlApplication.CreateItem(OlItemType.olMailItem);
                string[] propertyNames = {
                                     "RFState",
                                     "RFBI1",
                                     "RFBI2",
                                     "RFFaxServerName",
                                     "RFSendFCS",
                                     "RFFCSFile",
                                     "RFFromName",
                                     "RFPersonalVoiceNumber",
                                     "RFPersonalFaxNumber",
                                     "RFGeneralFaxNumber",
                                     "RFFaxRes",
                                     "RFLibDocList",
                                     "RFPreviewFax",
                                     "RFSmartResume",
                                     "RFSecureSendID",
                                     "RFRecipientNotifyAddress",
                                     "RFSecureDocsEnabled",
                                     "RFSDCreatePDF",
                                     "RFSDPDFPassword",
                                     "RFSDPDFPrint",
                                     "RFSDPDFChange",
                                     "RFSDPDFCopy",
                                     "RFSDPDFAnnotate",
                                     "RFSDPDFSaveAs",
                                     "RFSDUseCertifiedDelivery",
                                     "RFDelaySend",
                                     "RFDelaySendTime",
                                     "RFFormOverlay",
                                     "RFUseFormOverlay",
                                     "RFPdfAttachType"
                                 };
                UserProperties oUserProperties = oMailItem.UserProperties;
                object missing = System.Reflection.Missing.Value;
                // Each name becomes a text user property holding the registry value of the same
                // name, except RFFaxServerName, which reads ServerName.
                foreach (string p in propertyNames)
                    oUserProperties.Add(p, OlUserPropertyType.olText, missing, missing).Value = OutlookRegistryInfo.ReadRegistryKey(p.Equals("RFFaxServerName") ? "ServerName" : p);
                foreach (string faxImageFilePath in faxImageFiles)
                {
                    // Paths whose files are gone are skipped instead of failing the attach.
                    if (File.Exists(faxImageFilePath))
                        oMailItem.Attachments.Add(faxImageFilePath);
                }
                // Replaces the RFState value read from the registry, so every forwarded draft
                // starts as a new one.
                oMailItem.UserProperties["RFState"].Value = "RF_NEW";
                oMailItem.MessageClass = "IPM.Note.WelleTec.Adv";
                // Display(false) shows the draft without blocking this viewer.
                oMailItem.Display(false);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Exception occured while forwarding fax : \n\n" + ex.ToString());
            }
        }

        public void RegisterAnnotationPropertyDependancy(AnnotationModel currentShape)
        {
            RegisterPropertyDependency(() => ToolsAvailable, currentShape, () => currentShape.IsComplete);
        }

        public override void Dispose()
        {
            // Only the page models are disposed; the page files remain for the close handler and
            // the finalizer to remove.
            foreach(PageViewModel curPageModel in PageModels)
            {
                curPageModel.Dispose();
            }
        }
    }
}
