using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.Text;

namespace Fax.Applications
{
    public class ApplicationHelper
    {
        /// <summary>
        ///     Submits localization change requests based on the localization data obtained
        ///     from the currently registered localization provider.
        /// </summary>
        /// <param name="uniqueId">The unique ID of the application.</param>
        /// <param name="log">The log.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SubmitLocalizationChangeRequests(string uniqueId, Log log)
        {
            // GetCallingAssembly reports the caller's assembly only while this method is not
            // inlined, hence the NoInlining attribute above.
            var executingAssembly = Assembly.GetCallingAssembly();
            var buildVersion = executingAssembly.GetName().Version;

            SubmitLocalizationChangeRequests(uniqueId, buildVersion, log);
        }

        /// <summary>
        ///     Submits localization change requests based on the localization data obtained
        ///     from the currently registered localization provider.
        /// </summary>
        /// <param name="uniqueId">The unique ID of the application.</param>
        /// <param name="build">The build.</param>
        /// <param name="log">The log.</param>
        public static void SubmitLocalizationChangeRequests(string uniqueId, Version build, Log log)
        {
            try
            {
                // Changed data is read before missing data from the same registered provider, and
                // both are read before any request is sent.
                var changedData = ApplicationServices.Get<ILocalizationProvider>().GetChangedData();
                var missingData = ApplicationServices.Get<ILocalizationProvider>().GetMissingData();
                var handler = new XliffLocalizationChangeHandler();

                handler.RequestChanges(uniqueId, build, missingData, changedData);
            }
            catch (Exception e)
            {
                // Every failure is swallowed; with a log it is recorded as a verbose warning, and
                // with no log it disappears without a trace.
                if (log != null)
                {
                    var resource = new LocalizedString(typeof(ApplicationHelper), "LocalizationUpdateError", "Unable to submit localization change requests.");
                    var exception = new InvalidOperationException(resource, e);
                    log.Warning(LogLevel.Verbose, ExceptionFormatter.FormatUser(exception));
                }
            }
        }
    }
}
