using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace Fax.Imaging
{
    /// <summary>
    /// Allows for the rendering of an image to the PCL (printing) format.
    /// </summary>
    public class PclGenerator
    {
        private int currentPage;
        private readonly List<string> imagePaths;
        private readonly List<Image> images;
        private PaperSize paperSize;
        private readonly PaperKind paperKind;

        /// <summary>
        /// Initializes a new instance of the <see cref="PclGenerator"/> class with a list of Images.
        /// </summary>
        /// <param name="imageList">The images to be rendered to the output file in PCL format.</param>
        /// <param name="paperSize">The paper size of the output file.</param>
        public PclGenerator(List<Image> imageList, PaperKind paperSize)
        {
            this.images = imageList;
            this.paperKind = paperSize;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PclGenerator"/> class with a list of image paths.
        /// </summary>
        /// <param name="imagePaths">The list of images to be rendered to the output file in PCL format.</param>
        /// <param name="paperSize">The paper size of the output file.</param>
        public PclGenerator(List<string> imagePaths, PaperKind paperSize)
        {
            this.imagePaths = imagePaths;
            this.paperKind = paperSize;
        }
        public static PclGenerator Load(string fileName, PaperKind paperSize)
        {
            var fileNames = new List<string> {fileName};
            return new PclGenerator(fileNames, paperSize);
        }

        /// <summary>
        /// Render the image(s), owned by the instance, to printer.
        /// </summary>
        /// <param name="printerName">The name of the printer.</param>
        /// <param name="pclPath">The path that the PCL file will be saved to.</param>
        public void GeneratePcl(String printerName, String pclPath)
        {
            // The page index is reset so that the same instance can be printed more than once.
            currentPage = 0;

            var printDoc = new PrintDocument();
            printDoc.PrinterSettings.PrinterName = printerName;
            printDoc.PrinterSettings.PrintToFile = true;
            printDoc.PrinterSettings.PrintFileName = pclPath;

            printDoc.PrintPage += GeneratePage;

            // If the printer offers no paper of the requested kind, paperSize keeps its earlier
            // value, which is null on the first run.
            for (var i = 0; i < printDoc.PrinterSettings.PaperSizes.Count; i++)
            {
                if (printDoc.PrinterSettings.PaperSizes[i].Kind == paperKind)
                {
                    paperSize = printDoc.PrinterSettings.PaperSizes[i];
                    break;
                }
            }

            // The handler is attached before Print because printing raises QueryPageSettings for
            // each page before PrintPage.
            printDoc.QueryPageSettings += QueryPageSettings;
            printDoc.Print();
        }

        private void QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            e.PageSettings.PaperSize = paperSize;
            e.PageSettings.Margins = new Margins(0, 0, 0, 0);
        }

        private void GeneratePage(object sender, PrintPageEventArgs e)
        {
            // The path list is used only when no image list was supplied. The image-list
            // constructor leaves imagePaths null.
            var useImagePath = images == null;

            int count;

            Image frame;
            if (useImagePath)
            {
                count = imagePaths.Count;
                // A file opened here is disposed right after drawing, while images supplied by the
                // caller are left for the caller to dispose.
                frame = Image.FromFile(imagePaths[currentPage]);
            }
            else
            {
                count = images.Count;
                frame = images[currentPage];
            }

            using (useImagePath ? frame : null)
                e.Graphics.DrawImage(frame, new RectangleF(0, 0, e.PageSettings.PrintableArea.Width, e.PageSettings.PrintableArea.Height), new Rectangle(0, 0, frame.Width, frame.Height), GraphicsUnit.Pixel);

            // The index advances after each page and printing stops once every image has been
            // drawn. An empty list throws on the first page.
            e.HasMorePages = (++currentPage < count);
        }
    }
}
