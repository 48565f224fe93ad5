using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Fax.Configuration;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.Text;

namespace Fax.Applications
{
	/// <summary>
	/// Common methods used by our Windows applications.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Not a good candidate for refactoring.")]
	public class ApplicationHelper
	{
		/// <summary>
		/// Creates and submits a default localization change request, based on <see cref="ApplicationServices.Get{TService}()">ApplicationServices.Get&lt;ILocalizationProvider&gt;()</see>.
		/// </summary>
		/// <param name="log">If any problems are encountered while submitting the requests, will be logged here (instead of re-raising the error).</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SubmitLocalizationChangeRequests(string uniqueId, Log log)
		{
			// NoInlining keeps this frame separate, so the calling assembly is the caller's own
			// and not this helper's.
			var callingAssembly = Assembly.GetCallingAssembly();
			// The caller's assembly version is sent as the build that the requests are made
			// against.
			var build = callingAssembly.GetName().Version;

			// The version from the caller's assembly is passed on unchanged.
			SubmitLocalizationChangeRequests(uniqueId, build, log);
		}

		public static void SubmitLocalizationChangeRequests(string uniqueId, Version build, Log log)
		{
			try
			{
				// Changed and missing entries come from the same registered provider; with the
				// default null provider registered at startup, Get does not throw for a missing
				// registration.
				IList<Localization.ILocalizationData> changedLocalizationData = ApplicationServices.Get<Localization.ILocalizationProvider>().GetChangedData();
				IList<Localization.ILocalizationData> missingLocalizationData = ApplicationServices.Get<Localization.ILocalizationProvider>().GetMissingData();

				var handler = new Localization.XliffLocalizationChangeHandler();
				// Missing entries are passed before changed ones, in the order RequestChanges
				// takes them.
				handler.RequestChanges(uniqueId, build, missingLocalizationData, changedLocalizationData);
			}
			catch (Exception ex)
			{
				// With no log, the failure is swallowed entirely; this method never rethrows.
				if (log != null)	// if a log is provided, just log
				{
					var message = new LocalizedString(typeof(ApplicationHelper), "LocalizationUpdateError", "Unable to submit localization change requests.");
					var ex2 = new InvalidOperationException(message, ex);
					var formattedMessage = ExceptionFormatter.FormatUser(ex2);
					// Only a warning at verbose level, so a failed submission never stops the
					// application.
					log.Warning(LogLevel.Verbose, formattedMessage);
				}
			}
		}
	}
}
