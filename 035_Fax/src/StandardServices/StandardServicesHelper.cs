using System;
using Fax.Applications;
using Fax.Diagnostics;
using Fax.Metrics.Performance;
using Fax.Text;

namespace Fax.StandardServices
{
    /// <summary>
    /// Registers the services and log listeners that the suite's programs start with.
    /// </summary>
    public static class StandardServicesHelper
    {
        /// <summary>
        /// ApplicationServices registers its defaults (profiler, logger, null localization, OEM info) and applies
        /// ApplicationServices.xml on first use; this brings back the defaults when one has been unregistered.
        /// </summary>
        public static void RegisterStandardServices()
        {
            if (ApplicationServices.TryGet<Logger>() == null || ApplicationServices.TryGet<ProfilerProvider>() == null)
                ApplicationServicesConfig.Default.RegisterDefaults();
        }

        /// <summary>
        /// Writes log entries to the console.
        /// </summary>
        public static void RegisterConsoleListener()
        {
            ApplicationServices.Get<Logger>().Listeners.Add(new ConsoleLogListener());
        }

        /// <summary>
        /// Writes log entries to the event log under the given source (macros such as %ProductName% expanded),
        /// with the given event id.
        /// </summary>
        public static void RegisterEventLogListener(string eventLogSource, int eventId)
        {
            var source = ApplicationServices.Get<IMacroExpander>().ExpandMacros(eventLogSource);
            ApplicationServices.Get<Logger>().Listeners.Add(new EventLogListener(source) { EventID = eventId });
        }

        /// <summary>
        /// As above, creating the source in the named event log first when it is missing; that needs
        /// administrator rights, and a failure is logged and the listener added all the same.
        /// </summary>
        public static void RegisterEventLogListener(string eventLogSource, string eventLogName)
        {
            var logger = ApplicationServices.Get<Logger>();
            var source = ApplicationServices.Get<IMacroExpander>().ExpandMacros(eventLogSource);
            try
            {
                EventLogHelper.CreateSource(source, eventLogName);
            }
            catch (Exception exception)
            {
                logger.General.Warning(LogLevel.Normal, "Unable to create event log source '{0}' in '{1}': {2}", source, eventLogName, exception.Message);
            }
            logger.Listeners.Add(new EventLogListener(source));
        }
    }
}
