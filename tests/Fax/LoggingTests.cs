/*
 * Writes log entries to a temporary file through IsolatedStorageLogListener and checks the lines
 * that result. In the first test the Info entry is logged before the listener is added to the
 * Logger, yet it still appears first in the file, ahead of the entries logged afterwards. Other
 * tests cover the 24-hour timestamp format, level and type limits on a listener, and a
 * TraceSourceLog whose traced events reach its own listeners.
 */
using System;
using System.Diagnostics;
using System.IO;
using Fax.Diagnostics;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Logging to a file: a Log on a Logger writes LogEntry lines through an IsolatedStorageLogListener on a file stream.
    /// </summary>
    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// The GUID in the file name keeps parallel runs from sharing a log file.
        /// </summary>
        readonly string file = Path.Combine(Path.GetTempPath(), "FaxLoggingTests-" + Guid.NewGuid().ToString("N") + ".log");

        public void Dispose() { File.Delete(file); }

        [Fact]
        public void WritesEntriesToAFile()
        {
            var logger = new Logger();
            var log = new Log("Sending", "Fax sending.", logger);
            log.Info(LogLevel.Normal, "Queued fax {0}", 42);
            using (var listener = new IsolatedStorageLogListener(File.Create(file)))
            {
                // The '|'-separated format selects the log name, the type and the message, which
                // appear in each line joined by ': '.
                listener.Formatter.DefaultFormat = "log|type|msg";
                logger.Listeners.Add(listener);
                log.Error(LogLevel.Critical, "Fax {0} failed: {1}", 42, "no answer");
                // An exception's text can run over several lines, so only the start of the warning
                // line and the presence of its message are checked.
                log.Warning(LogLevel.Normal, new InvalidOperationException("Line busy"));
            }

            var lines = File.ReadAllLines(file);
            Assert.Equal("Sending: Info: Queued fax 42|Sending: Error: Fax 42 failed: no answer", lines[0] + "|" + lines[1]);
            Assert.StartsWith("Sending: Warning: ", lines[2]);
            Assert.Contains("Line busy", string.Join("\n", lines, 2, lines.Length - 2));
        }

        [Fact]
        public void TimestampsUseA24HourClock()
        {
            var entry = new LogEntry(0, new DateTime(2021, 3, 4, 15, 4, 5, 250), "fax", 1, 2, "Sending", CallerLoggingOptions.None, LogType.Info, LogLevel.Normal, "sent", null);
            // The 15th hour prints as 15, not 03, and the milliseconds follow after a dot.
            Assert.Equal("15:04:05.250: sent", entry.ToString("time|msg"));
        }

        [Fact]
        public void DropsEntriesAboveTheListenersLimits()
        {
            var logger = new Logger();
            var log = new Log("Routing", "Fax routing.", logger);
            // With MaximumLevel Normal and MaximumType Warning, only the Normal warning of the
            // three entries reaches the file.
            using (var listener = new IsolatedStorageLogListener(File.Create(file)) { MaximumLevel = LogLevel.Normal, MaximumType = LogType.Warning })
            {
                logger.Listeners.Add(listener);
                log.Info(LogLevel.Normal, "info entry");
                log.Warning(LogLevel.Diagnostic, "diagnostic warning");
                log.Warning(LogLevel.Normal, "normal warning");
            }

            // Each line containing the message is mapped to that message, so the assertion passes
            // only if the file holds exactly that one line.
            Assert.Equal(new[] { "normal warning" }, Array.ConvertAll(File.ReadAllLines(file), line => line.Contains("normal warning") ? "normal warning" : line));
        }

        [Fact]
        public void TraceSourceLogWritesWhatIsTracedThroughItsSource()
        {
            // A fresh listener collection makes the file listener the only one that receives what
            // the TraceSource emits.
            var log = new TraceSourceLog("FaxTrace", "Fax trace output.") { Listeners = new LogListenerCollection() };
            using (var listener = new IsolatedStorageLogListener(File.Create(file)))
            {
                log.Listeners.Add(listener);
                log.TraceSource.TraceEvent(TraceEventType.Information, 1, "Fax 42 sent");
            }

            Assert.Contains("Fax 42 sent", File.ReadAllText(file));
        }
    }
}
