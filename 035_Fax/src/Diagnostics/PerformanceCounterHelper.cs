/*
 * Builds writable PerformanceCounter objects on the local machine for one category given at
 * construction.
 */
using System.Diagnostics;

namespace Fax.Diagnostics
{
    public class PerformanceCounterHelper
    {
        private readonly string categoryName;

        public PerformanceCounterHelper(string categoryName)
        {
            this.categoryName = categoryName;
        }

        public PerformanceCounter CreatePerformanceCounter(string counterName, string instanceName)
        {
            // "." names the local machine. ReadOnly false allows the caller to change the
            // counter's value, not only read it.
            var counter = new PerformanceCounter
                {
                    InstanceName = instanceName,
                    CategoryName = categoryName,
                    CounterName = counterName,
                    MachineName = ".",
                    ReadOnly = false
                };

            return counter;
        }
    }
}
