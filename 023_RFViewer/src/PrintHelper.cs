/*
 * Prints image files through the print dialog. The user's choice of pages is mapped to zero-based
 * file indexes. One fixed page per index is built, sized to the printable area, and the document
 * is sent to the printer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using RFViewer.Models;

namespace RFViewer
{
    /// <summary>Prints page image files on a printer the user picks, each page fitted to the printable area.</summary>
    internal class PrintHelper
    {
        public void PrintImages(IEnumerable<string> fileNames, string documentName, int currentPageIndex)
        {
            var files = fileNames.ToArray();
            // The dialog's page range is one-based and starts as all files.
            var dialog = new PrintDialog { UserPageRangeEnabled = true, CurrentPageEnabled = true, PageRange = new PageRange(1, files.Length) };
            if (dialog.ShowDialog() != true) return;

            IEnumerable<int> indexes;
            switch (dialog.PageRangeSelection)
            {
                case PageRangeSelection.CurrentPage:
                    // currentPageIndex is treated as zero-based, like the other indexes.
                    indexes = new[] { currentPageIndex };
                    break;
                case PageRangeSelection.UserPages:
                    // Converts the one-based range to zero-based indexes: pages 2 to 4 give
                    // Range(1, 3), which is 1, 2 and 3.
                    indexes = Enumerable.Range(dialog.PageRange.PageFrom - 1, dialog.PageRange.PageTo - dialog.PageRange.PageFrom + 1);
                    break;
                default:
                    indexes = Enumerable.Range(0, files.Length);
                    break;
            }

            var size = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
            var document = new FixedDocument();
            // Out-of-range indexes are skipped silently, so an invalid current page prints an
            // empty document.
            foreach (var index in indexes.Where(index => index >= 0 && index < files.Length))
            {
                var page = new FixedPage { Width = size.Width, Height = size.Height };
                // Stretch.Uniform scales the image to fit the printable area while keeping its
                // aspect ratio.
                page.Children.Add(new Image { Source = new PageModel { FileName = files[index] }.GetImage(), Width = size.Width, Height = size.Height, Stretch = Stretch.Uniform });
                document.Pages.Add(new PageContent { Child = page });
            }
            dialog.PrintDocument(document.DocumentPaginator, documentName);
        }
    }
}
