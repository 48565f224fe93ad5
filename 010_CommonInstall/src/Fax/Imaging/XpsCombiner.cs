using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Fax.Localization;

namespace Fax.Imaging
{
    /// <summary> Class that performs an operation of combining a bunch of XPS files into one XPS file. </summary>
    public static class XpsCombiner
    {
        /// <summary>
        /// Combines the given XPS files into one XPS file. Note, this will release any created resource as a side effect!
        /// </summary>
        /// <param name="xpsFiles">the input files (XPS)</param>
        /// <param name="xpsResultFile">the output file (XPS)</param>
        /// <returns>the number of pages in the resulting combined XPS document</returns>
        public static int Combine(IEnumerable<String> xpsFiles, String xpsResultFile)
        {
            // Runs the merge through XpsHelper.WpfInvoker because CombineSta must run on an STA
            // thread; the page count it returns is passed back unchanged.
            return XpsHelper.WpfInvoker(() => CombineSta(xpsFiles, xpsResultFile));
        }

        /// <summary> Needs to be called from an STA thread. </summary>
        private static int CombineSta(IEnumerable<String> xpsFiles, String xpsResultFile)
        {
            var resultSequence = new FixedDocumentSequence();
            int result = 0;
            foreach (String xpsFile in xpsFiles)
            {
                using (XpsDocument doc = new XpsDocument(xpsFile, FileAccess.Read))
                {
                    FixedDocumentSequence sequence = doc.GetFixedDocumentSequence();
                    // An input with no readable sequence stops the whole merge and no output file
                    // is written.
                    if (sequence == null)
                    {
                        throw new InvalidOperationException((string)new LocalizedString(typeof(XpsCombiner), "NoDocumentSequence", "{0} has no document sequence.", new object[] { xpsFile }));
                    }

                    foreach (DocumentReference docRef in sequence.References)
                    {
                        // Passing false loads the document without forcing a reload; the page
                        // resources this holds are released by the loop below.
                        FixedDocument fixedDoc = docRef.GetDocument(false);
                        if (fixedDoc != null)
                        {
                            // References whose document cannot be loaded still go into the output
                            // but add no pages to the count.
                            result += fixedDoc.Pages.Count;
                        }
                        // Copies only the source and base URI so the result sequence references
                        // the same parts rather than reusing a reference already owned by the
                        // source sequence.
                        var newDocRef = new DocumentReference();
                        newDocRef.Source = docRef.Source;
                        ((IUriContext)newDocRef).BaseUri = ((IUriContext)docRef).BaseUri;
                        resultSequence.References.Add(newDocRef);
                    }

                    // Walks every page accumulated so far, not just this file's pages, so earlier
                    // pages are visited again on each input file.
                    for (int i = 0; i < resultSequence.DocumentPaginator.PageCount; i++)
                    {
                        using (DocumentPage page = resultSequence.DocumentPaginator.GetPage(i))
                        {
                            XpsConverter.ReleaseXpsPageResourcesHack(page); // has to happen due to the above "GetDocument(false)" call.
                        }
                    }
                    doc.Close();
                }
            }

            using (XpsDocument newDoc = new XpsDocument(xpsResultFile, FileAccess.Write))
            {
                XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(newDoc);
                writer.Write(resultSequence);
                newDoc.Close();
            }
            return result;
        }
    }
}
