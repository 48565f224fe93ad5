/*
 * Writes raw values to Windows performance counters and recreates counter categories, reporting
 * failure through a bool return and an error message instead of throwing. UpdateCounter can only
 * write to counters that CreateCategory has already registered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace AlertmonNET
{
    public class AlertmonPerformceCounters
    {
        public bool UpdateCounter(string categoryName, string counterName, string instanceName, long value, out string errorMessage)
        {
            // On success the caller gets "SUCCESS"; the catch replaces it with the exception text.
            errorMessage = "SUCCESS";
            try
            {
                PerformanceCounter counter;
                // A blank or whitespace instance name selects the single-instance constructor; the
                // false argument opens the counter writable.
                if (string.IsNullOrWhiteSpace(instanceName))
                    counter = new PerformanceCounter(categoryName, counterName, false);
                else
                    counter = new PerformanceCounter(categoryName, counterName, instanceName, false);

                // RawValue replaces the counter's value instead of adding to it.
                counter.RawValue = value;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            return true;

        }

        public bool CreateCategory(string categoryName, string description, IEnumerable<MonitorDescription> counters, out string errorMessage)
        {
            try
            {
                errorMessage = null;
                // Deleting first means any counter missing from the new list is dropped.
                if (PerformanceCounterCategory.Exists(categoryName))
                {
                    PerformanceCounterCategory.Delete(categoryName);
                }
                // Every MonitorDescription becomes a NumberOfItems32 counter.
                var counterCreationData = new CounterCreationDataCollection(counters.Select(counter => new CounterCreationData(counter.Name, counter.Description, PerformanceCounterType.NumberOfItems32)).ToArray());

                PerformanceCounterCategory.Create(categoryName, description, PerformanceCounterCategoryType.Unknown, counterCreationData);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            return true;
        }

    }

    /// <summary>
    /// Name and help text for one counter that CreateCategory registers.
    /// </summary>
    public class MonitorDescription
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }

}
