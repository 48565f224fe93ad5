using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.Threading.Tasks.Schedulers;
using System.Windows.Xps.Packaging;
using System.Threading;
using System.Threading.Tasks;
using Fax.Text;

namespace Fax.Imaging
{
	/// <summary>Contains helper methods for manipulating XPS document files.</summary>
	public static class XpsHelper
	{
		/// <summary>
		/// Gets the number of pages contained within an XPS document within a file.
		/// </summary>
		/// <param name="xpsFileName">An XPS file name.</param>
		/// <returns>The number of pages contained with the XPS file.</returns>
		public static int GetPageCount(string xpsFileName)
		{
			// The document is opened read-only and disposed on every path, including the throw
			// when no reader is available.
			using (XpsDocument xpsDoc = new XpsDocument(xpsFileName, FileAccess.Read))
			{
				IXpsFixedDocumentSequenceReader fdReader = xpsDoc.FixedDocumentSequenceReader;
				if (fdReader == null)
					throw new InvalidOperationException(
						(string)new Localization.LocalizedString(
							typeof(XpsHelper),
							"NoDocumentReader",
							"Could not get fixed document sequence reader for {0}.",
							xpsFileName));
				ReadOnlyCollection<IXpsFixedDocumentReader> fixedDocs = fdReader.FixedDocuments;
				// Pages are summed across every fixed document in the sequence; an empty sequence
				// gives 0.
				int pageCount = fixedDocs.Sum(fixedDoc => fixedDoc.FixedPages.Count);
				xpsDoc.Close();
				return pageCount;
			}
		}

		// Dedicated STA scheduler to run code in a separate thread with no context.
		private static readonly StaTaskScheduler Scheduler = new StaTaskScheduler(numberOfThreads: 3);

		/// <summary>
		/// Invokes a windows presentation foundation action and wait for it to complete.
		/// </summary>
		/// <param name="action">The WPF action to invoke.</param>
		/// <exception cref="Exception">Throws an exception when an underlying WPF error occurs.</exception>
		public static void WpfInvoker(Action action)
		{
			// The action is wrapped as a function returning null so both overloads share one
			// marshalling and error path.
			WpfInvoker<object>(() =>
			{
				action();
				return null;
			});
		}

		/// <summary>
		/// Invokes a function on the WPF thread and waits for the function to return. Returns the function output.
		/// </summary>
		/// <typeparam name="TResult">The function output type.</typeparam>
		/// <param name="func">The function to invoke on an STA thread.</param>
		/// <returns>The function output</returns>
		/// <exception cref="Exception">Throws an exception when an underlying WPF error occurs.</exception>
		public static TResult WpfInvoker<TResult>(Func<TResult> func)
		{
			//Calls from a thread that is not STA are marshalled onto the dedicated STA scheduler.
			if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
			{
				// The task runs on one of the three dedicated STA threads, because WPF and XPS
				// objects require a single-threaded apartment.
				using (Task<TResult> task = new TaskFactory(Scheduler).StartNew(func))
				{
					try
					{
						task.Wait();
					}
					catch (Exception ex)
					{
						//An ugly unwrapping hack to make exceptions as readable as possible.
						var aggEx = ex as AggregateException;
						// Task.Wait wraps failures in an AggregateException; a single inner
						// exception is unwrapped so the message shows the real cause.
						if (aggEx != null && aggEx.InnerExceptions.Count == 1)
							ex = aggEx.InnerExceptions.Single();
						throw new Exception(
							(string)new Localization.LocalizedString(
								typeof(XpsHelper),
								"InvokedImagingError",
								"An imaging error has occurred: {0}",
								ExceptionFormatter.FormatUser(ex)),
							innerException: ex);
					}
					
					// Reached only after Wait succeeded, so reading Result does not block or
					// throw.
					return task.Result;
				}
			}
			// A caller already on an STA thread runs the function inline, which also avoids
			// queuing work behind itself on a busy scheduler.
			return func();
		}
	}
}
