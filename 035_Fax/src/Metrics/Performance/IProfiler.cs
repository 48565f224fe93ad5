/*
 * Declares a disposable, named profiler that can suspend, resume and record its TimeSpan Duration.
 */
using System;

namespace Fax.Metrics.Performance
{
    public interface IProfiler : IDisposable
    {
        void Suspend();
        void Resume();
        void RecordResult();
        TimeSpan Duration { get; }
        String Name { get; set; }
    }
}
