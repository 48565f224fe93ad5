/*
 * Tests the performance counter helper against real categories: one test creates a category of two
 * counters, creates it again, counts its counters, then sets one counter and reads it back; the
 * other sets a counter of a category that does not exist. Each category name carries a new GUID,
 * so every run works on a name no earlier run left behind.
 */
using System;
using System.Diagnostics;
using AlertmonNET;
using Xunit;

namespace Fax.Suite.Tests.DM
{
    public class AlertmonTests
    {
        static readonly MonitorDescription[] Counters =
        {
            new MonitorDescription { Name = "Alerts", Description = "Alerts raised" },
            new MonitorDescription { Name = "Faxes", Description = "Faxes waiting" },
        };

        [Fact]
        public void CreatesACategoryAndSetsACounter()
        {
            var counters = new AlertmonPerformceCounters();
            string category = "Alertmon Test " + Guid.NewGuid().ToString("N"), error;
            Assert.True(counters.CreateCategory(category, "Alertmon test counters", Counters, out error), error);
            // An existing category is deleted and created again. (Mono deletes no category once one of
            // its counters has been set, so the category stays until the process ends.)
            Assert.True(counters.CreateCategory(category, "Alertmon test counters", Counters, out error), error);
            // Two counters, one per description, so creating the category again leaves no
            // duplicates.
            Assert.Equal(2, new PerformanceCounterCategory(category).GetCounters().Length);

            Assert.True(counters.UpdateCounter(category, "Alerts", null, 42, out error));
            Assert.Equal("SUCCESS", error);
            // Opened read-only (true), so it reads the raw value that UpdateCounter wrote.
            using (var counter = new PerformanceCounter(category, "Alerts", true))
                Assert.Equal(42, counter.RawValue);
        }

        [Fact]
        public void SettingACounterOfAMissingCategoryReportsTheError()
        {
            string error;
            Assert.False(new AlertmonPerformceCounters().UpdateCounter("Alertmon Missing " + Guid.NewGuid().ToString("N"), "Alerts", "", 1, out error));
            // The out text is "SUCCESS" only on success, and here it must hold an error message.
            Assert.NotEqual("SUCCESS", error);
            Assert.False(string.IsNullOrEmpty(error));
        }
    }
}
