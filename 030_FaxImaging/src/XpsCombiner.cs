using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

using Fax.Localization;
using System.Windows.Markup;


namespace Fax.Imaging
{
	public static class XpsCombiner
	{
		public static int Combine(IEnumerable<string> xpsFiles, string xpsResultFile)
		{
			// Runs the merge through the WPF invoker so the XPS and document APIs get the STA
			// thread they require.
			return XpsHelper.WpfInvoker(() => CombineSta(xpsFiles, xpsResultFile));
		}

		// Using this method requires an STA thread, so ensure we've got one.
		static int CombineSta(IEnumerable<string> xpsFiles, string xpsResultFile)
		{
			// Create a fixed document sequence to contain the content of all the XPS files
			FixedDocumentSequence docSequence = new FixedDocumentSequence();

			int resultingPageCount = 0;

			// For each document we encounter, append it to the sequence.
			foreach (string xpsFile in xpsFiles)
			{
				using (XpsDocument doc = new XpsDocument(xpsFile, FileAccess.Read))
				{
					FixedDocumentSequence thisSequence = doc.GetFixedDocumentSequence();

					if (thisSequence == null)
					{
						// A file without a sequence aborts the whole merge and no output is
						// written.
						throw new InvalidOperationException(new LocalizedString(typeof(XpsCombiner), "NoDocumentSequence", "{0} has no document sequence.", xpsFile));
					}

					foreach (DocumentReference r in thisSequence.References)
					{
						// Count how many pages we're adding.
						FixedDocument theDocument = r.GetDocument(false);
						// A reference that yields no document adds nothing to the count but is
						// still appended, so the returned count can be lower than the written page
						// total.
						if (theDocument != null)
						{
							resultingPageCount += theDocument.Pages.Count;
						}

						// Add this to the new document. Unfortunately we can't simply add the "r" object.

						DocumentReference newRef = new DocumentReference();
						// Source and BaseUri are copied into a fresh reference because the
						// original reference stays tied to its own sequence.
						newRef.Source = r.Source;
						((IUriContext) newRef).BaseUri = ((IUriContext) r).BaseUri;

						docSequence.References.Add(newRef);
					}

					// WORKAROUND for apparent WPF or XpsDocument bug: Fonts leak during paging.   
					// 
					// When an XpsDocument is paginated,  the page references continue to point to the XML in the .XPS file, but 
					// also include a cache of the fonts for the page.  That cache remains as long as anyone has a reference to 
					// that FixedPage.  The cache is not shared between pages. 
					// 
					// The workaround is to release the page-level caches of every page before the source document is closed.
					for (int i = 0; i < docSequence.DocumentPaginator.PageCount; i++)
					using (DocumentPage page = docSequence.DocumentPaginator.GetPage(i))
					{
						XpsConverter.ReleaseXpsPageResourcesHack(page);
					}

					doc.Close();
				}
			}

			// Having added all files, create a document to house the sequence.
			using (XpsDocument combinedDocument = new XpsDocument(xpsResultFile, FileAccess.Write))
			{
				XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(combinedDocument);
				writer.Write(docSequence);
				combinedDocument.Close();
			}

			// Return the number of pages in the resulting output.
			return resultingPageCount;
		}
	}
}
