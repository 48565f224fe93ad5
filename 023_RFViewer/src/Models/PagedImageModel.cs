/*
 * Holds a multi-page image as an array of PageModel entries, each with a file name, index,
 * rotation and annotations, and tracks the current page. The constructor resolves one file name
 * into page files. A fax page extension that RFApi32 recognizes is converted into a temporary
 * multi-page TIFF, and a name containing ".000." expands to all sibling files that match ".???.".
 * Missing or empty files cause an error that is shown when some pages remain and thrown when none
 * do. SetCurrentPage loads images through the overridable OnSetCurrentPage, and subclasses can
 * also replace deletion, the page description and HasImage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Fax.Localization;
using Fax.Text;
using Fax.XamlTools;
using RFViewer.Properties;
using WelleTec.Api.Common;

namespace RFViewer.Models
{
    public class PagedImageModel : ModelBase
    {
        public PageModel[] Pages { get; protected set; }

        /// <summary>
        /// Lets subclasses such as the nil image set Pages themselves without touching the file
        /// system.
        /// </summary>
        protected PagedImageModel()
        { }

        public PagedImageModel(string fileName)
        {
            string[] imageFiles;

            // A positive result means RFApi32 recognizes the extension as a fax page.
            var pageExt = RFApi32.RFaxPageExtToInt(Path.GetExtension(fileName));
            if (pageExt > 0)
            {
                short startPage;
                if (pageExt == 1)
                {
                    // Counts consecutive page files upward from the page-1 extension; if files for
                    // pages 1 and 2 exist but not 3, startPage ends at 2.
                    for (startPage = 0; File.Exists(Path.ChangeExtension(fileName, RFApi32.RFaxIntToImageExt((short)(startPage + 1)))); startPage++)
                    { /* find the start page */
                    }
                }
                else
                {
                    startPage = 1;
                }

                // The ".000.tif" ending sends the converted file through the ".000." expansion
                // below.
                var tempTiff = Path.ChangeExtension(Path.GetTempFileName(), ".000.tif");    // make sure there isn't a file with this extension

                // The conversion result is stored in RFApi32.G3ToTiffErrorToEx and not checked
                // here.
                RFApi32.G3ToTiffErrorToEx = (int)RFApi32.RFaxG3ToMFTIFF(fileName,
                    startPage, null, 0, tempTiff, null, null);

                fileName = tempTiff;
            }

            if (fileName.Contains(".000."))
            {
                var dirName = Path.GetDirectoryName(fileName);
                // For example "fax.000.tif" becomes the pattern "fax.???.tif", which matches
                // sibling files in the same directory.
                var pageFileName = Path.GetFileName(fileName).Replace(".000.", ".???.");
                imageFiles = Directory.EnumerateFiles(dirName, pageFileName).ToArray();
            }
            else
            {
                imageFiles = new[] { fileName };
            }

            int pageIndex = 0;
            // Only existing non-empty files become pages. The captured counter numbers them 0, 1,
            // 2… in enumeration order while ToArray runs.
            Pages = imageFiles.Where(item => File.Exists(item) && new FileInfo(item).Length > 0)
                .Select(item => new PageModel { FileName = item, Index = pageIndex++ })
                .ToArray();

            // The checks below run in order and each overwrites errorMessage, so an empty file
            // outranks a missing one, which outranks finding no files.
            string errorMessage = null;

            // were there any imageFiles at all?
            if (!imageFiles.Any())
            {
                errorMessage = Resources.PagedImage_File_NoFileFound;
            }

            // does the file not exist?
            var imageFileDoesntExist = imageFiles.FirstOrDefault(item => !File.Exists(item));
            if (imageFileDoesntExist != null)
            {
                errorMessage = string.Format(Resources.PagedImage_File_DoesNotExist_Format, imageFileDoesntExist);
            }

            // does the file have no length?
            var emptyFiles = imageFiles.Where(item => File.Exists(item) && new FileInfo(item).Length == 0).ToArray();
            var emptyFile = emptyFiles.FirstOrDefault();
            if (emptyFile != null)
            {
                errorMessage = string.Format(Resources.PagedImage_File_Empty_Format, emptyFile);
            }

            // remove empty temporary files
            if (App.Current.Model.DeleteClosedDocuments)
            {
                foreach (var emptyTempFile in emptyFiles)
                {
                    File.Delete(emptyTempFile);
                }
            }

            // With at least one usable page the error is only shown; with none, the exception
            // aborts loading.
            if (errorMessage != null)
            {
                if (Pages.Any())
                {
                    App.Current.ShowMessage(errorMessage);
                }
                else
                {
                    throw new Exception(errorMessage);
                }
            }
        }

        /// <summary>
        /// An empty page list throws. Any failure while loading the page, including an out-of-range
        /// index, is shown to the user and leaves CurrentPageIndex unchanged.
        /// </summary>
        public void SetCurrentPage(int pageIndex)
        {
            if (Pages.Length == 0)
            {
                throw new Exception((string)new LocalizedString(GetType(), "SetCurrentPage.NoPages", "There are no pages to load."));
            }

            try
            {
                this.OnSetCurrentPage(pageIndex);

                CurrentPageIndex = pageIndex;
            }
            catch (Exception ex)
            {
                App.Current.ShowMessage(
                string.Format(Resources.Document_UnableToLoadPage_Format, ExceptionFormatter.FormatUser(ex)));
            }
        }

        protected virtual void OnSetCurrentPage(int pageIndex)
        {
            var page = Pages[pageIndex];

            CurrentImage = page.GetImage();
        }

        public BitmapSource CurrentImage { get; protected set; }
        public int CurrentPageIndex { get; private set; }

        /// <summary>
        /// Rotation, Annotations and CurrentFileName all read through this, so they throw when
        /// Pages is empty.
        /// </summary>
        private PageModel CurrentPage => Pages[CurrentPageIndex];
        public bool HasCoversheet { get; set; }

        public bool CanPreviousPage => CurrentPageIndex > 0;
        public bool CanNextPage => CurrentPageIndex < PageCount - 1;

        public int PageCount => Pages.Length;
        /// <summary>
        /// The cover sheet is left out of body counts: 5 pages with a cover give 4 body pages.
        /// </summary>
        public int BodyPageCount => HasCoversheet ? PageCount - 1 : PageCount;

        /// <summary>
        /// With a cover, index 0 (the cover) gives 0 and index 1 gives body page 1; without a
        /// cover, index 0 gives 1.
        /// </summary>
        public int CurrentBodyPage => HasCoversheet ? CurrentPageIndex : CurrentPageIndex + 1;

        /// <summary>
        /// With a cover and 5 pages, index 0 shows the cover-sheet text and index 2 formats body
        /// page 2 of 4; without a cover, index 2 gives 3 of 5.
        /// </summary>
        public virtual string PageDescription
        {
            get
            {
                var currentBodyPage = this.CurrentPageIndex;
                var pageCount = this.PageCount;
                if (HasCoversheet)
                {
                    if (currentBodyPage == 0)
                    {
                        // coversheet
                        return Resources.PageDescription_Coversheet;
                    }

                    currentBodyPage--;
                    pageCount--;
                }

                return string.Format(Resources.PageDescription_BodyPage_Format, currentBodyPage + 1, pageCount);
            }
        }
        public double Rotation
        {
            get { return CurrentPage.Rotation; }
            set { CurrentPage.Rotation = value; }
        }

        public AnnotationItemModel[] Annotations
        {
            get { return CurrentPage.Annotations; }
            set { CurrentPage.Annotations = value; }
        }

        public string CurrentFileName => CurrentPage.FileName;

        /// <summary>
        /// True when any page's truncated rotation is not a multiple of 180, e.g. 90 or 270; 0, 180
        /// and -180 don't count.
        /// </summary>
        public bool HasUnsavableRotations => Pages.Any(page => ((int)page.Rotation)%180 != 0);

        public bool HasDirtyPages => ModifiedPages.Any();
        public IEnumerable<PageModel> ModifiedPages => Pages.Where(page => page.IsDirty);

        public virtual bool HasImage => Pages.Any();

        public void Delete()
        {
            this.OnDelete();
        }

        protected virtual void OnDelete()
        {
            // Deletion continues past failures, but only the first failure is reported.
            var message = false;
            foreach (var page in this.Pages)
            {
                try
                {
                    System.IO.File.Delete(page.FileName);
                }
                catch (Exception ex)
                {
                    if (!message)
                    {
                        App.Current.ShowMessage(
                            string.Format(Resources.Document_UnableToDeleteFile_Format, page.FileName, ExceptionFormatter.FormatUser(ex)));
                    }
                    message = true;
                }
            }
        }

        /// <summary>
        /// Prints every page, passing the current index along, then asks the source for the updated
        /// history.
        /// </summary>
        public async void Print(string documentName)
        {
            var printHelper = new PrintHelper();
            printHelper.PrintImages(Pages.Select(page => page.FileName), documentName, CurrentPageIndex);

            await App.Current.Model.Main.SendMessageToSource("GetHistory");
        }

        /// <summary>
        /// The source is told about the e-mail and then asked for the updated history. Any failure
        /// in sending or messaging is shown to the user.
        /// </summary>
        public async void Email(string documentName)
        {
            try
            {
                var emailHelper = new EmailHelper();
                emailHelper.SendViaOutlook(Pages.Select(page => page.FileName), documentName, Resources.Document_EmailAttachment_Name);

                await App.Current.Model.SendMessageToSource(new RFViewerMessage {Command = "SendViaEmail"});
                await App.Current.Model.Main.SendMessageToSource("GetHistory");
            }
            catch (Exception ex)
            {
                App.Current.ShowMessage(
                    string.Format(Resources.Document_UnableToSendAsEmail_Format, ExceptionFormatter.FormatUser(ex)));
            }
        }

        /// <summary>
        /// Adds to each page's rotation without wrapping, e.g. 270 + 180 = 450, and 450 % 180 = 90,
        /// so HasUnsavableRotations becomes true.
        /// </summary>
        public void RotateAll(int rotation)
        {
            foreach (var page in this.Pages)
            {
                page.Rotation += rotation;
            }
        }
    }
}
