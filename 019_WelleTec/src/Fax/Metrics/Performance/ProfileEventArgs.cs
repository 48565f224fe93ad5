/*
 * Carries a profiler and its extra stack-frame skip count to ProfilerProvider events.
 */
using System;

namespace Fax.Metrics.Performance
{
  public class ProfileEventArgs : EventArgs
  {
    public PerformanceProfiler PerformanceProfiler { get; set; }

    public int CallerStackOffset { get; set; }
  }
}
