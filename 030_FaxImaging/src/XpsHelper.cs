/*
 * Runs WPF and XPS work on single-threaded apartment threads and counts the pages in an XPS file.
 * WpfInvoker runs a delegate inline when the caller is already STA. Otherwise it queues the
 * delegate on a shared pool of three STA threads and blocks until it is done. Any failure is
 * rethrown as one wrapped exception with a localized message.
 */
using System;
using System.Linq;
using System.Windows.Xps.Packaging;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks.Schedulers;
using Fax.Localization;
using Fax.Text;

namespace Fax.Imaging
{
    public static class XpsHelper
    {
        private static readonly StaTaskScheduler Scheduler = new StaTaskScheduler(3);

        public static int GetPageCount(string xpsFileName)
        {
            using (XpsDocument source = new XpsDocument(xpsFileName, FileAccess.Read))
            {
                IXpsFixedDocumentSequenceReader docSequenceReader = source.FixedDocumentSequenceReader;

                if (docSequenceReader == null)
                {
                    throw new InvalidOperationException(
                        new LocalizedString(typeof(XpsHelper), "NoDocumentReader", "Could not get fixed document sequence reader for {0}.", xpsFileName));
                }

                // Sums page counts across every fixed document in the sequence, e.g. documents of
                // 2 and 3 pages give 5.
                int count = docSequenceReader.FixedDocuments.Sum(fixedDoc => fixedDoc.FixedPages.Count);
                source.Close();

                return count;
            }
        }
        
        public static void WpfInvoker(Action action)
        {
            WpfInvoker<object>(() =>
            {
                action();
                return null;
            });
        }

        public static TResult WpfInvoker<TResult>(Func<TResult> func)
        {
            // An STA caller, a pool thread included, runs the delegate inline, so nested calls
            // never wait for a free pool thread.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                return func();
            }

            using (Task<TResult> task = new TaskFactory(Scheduler).StartNew(func))
            {
                try
                {
                    task.Wait();
                }
                catch (Exception ex)
                {
                    AggregateException ax = ex as AggregateException;

                    // Wait wraps failures in an AggregateException. A single inner exception is
                    // unwrapped so the message names the real error, while several stay
                    // aggregated.
                    if ((ax != null) && (ax.InnerExceptions.Count == 1))
                    {
                        ex = ax.InnerExceptions.Single();
                    }

                    throw new Exception(
                        new LocalizedString(typeof(XpsHelper), "InvokedImagingError", "An imaging error has occurred: {0}", ExceptionFormatter.FormatUser(ex)),
                        ex);
                }

                return task.Result;
            }
        }
    }
}
