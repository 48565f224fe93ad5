/*
 * Creates named profilers through a replaceable factory and takes their start and result
 * notifications. It raises StartRecording or RecordResult first, then stores results and, when
 * RecordExecutions is on, execution records.
 */
using System;
using System.Runtime.CompilerServices;

namespace Fax.Metrics.Performance
{
  public class ProfilerProvider
  {
    public ProfilerProvider()
    {
      this.Factory = new PerformanceProfilerFactory();
      this.Results = new ProfileResultCollection();
      this.Executions = new ProfileExecutionCollection();
      RecordExecutions = false;
    }

    public IProfiler Record( string name )
    {
      return Factory.CreateProfiler( name, this );
    }

    public ProfileResultCollection Results { get; private set; }

    public bool RecordExecutions { get; set; }

    public ProfileExecutionCollection Executions { get; private set; }

    #region RecordResult
    public event EventHandler<ProfileEventArgs> RecordResult;

    /// <summary>
    /// Handlers run before the result is stored. The offset is raised once more here:
    /// InvokeRecordResult with offset 0 sets CallerStackOffset to 1, and Results.Add receives 2.
    /// </summary>
    protected void OnRecordResult( ProfileEventArgs e )
    {
      // Copying the delegate first stops a handler removed on another thread from turning the
      // checked value into null.
      var handler = RecordResult;
      if( handler != null ) {
        handler( this, e );
      }

      this.Results.Add( e.PerformanceProfiler, e.CallerStackOffset + 1 );
      if( RecordExecutions ) {
        this.Executions.RecordExecution( e.PerformanceProfiler );
      }
    }

    /// <summary>
    /// NoInlining keeps this method as its own stack frame, matching the one it adds to the offset.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal void InvokeRecordResult( PerformanceProfiler profiler, int callerStackOffset )
    {
      ProfileEventArgs e = new ProfileEventArgs();
      e.PerformanceProfiler = profiler;
      e.CallerStackOffset = callerStackOffset + 1;
      OnRecordResult( e );
    }
    #endregion

    #region StartRecording
    public event EventHandler<ProfileEventArgs> StartRecording;

    protected void OnStartRecording( ProfileEventArgs e )
    {
      var handler = StartRecording;
      if( handler != null ) {
        handler( this, e );
      }

      if( RecordExecutions ) {
        this.Executions.StartExecution( e.PerformanceProfiler );
      }
    }

    internal void InvokeStartRecording( PerformanceProfiler profiler )
    {
      ProfileEventArgs e = new ProfileEventArgs();
      e.PerformanceProfiler = profiler;
      OnStartRecording( e );
    }
    #endregion

    /// <summary>
    /// Record uses whatever factory is set here; the constructor supplies a
    /// PerformanceProfilerFactory.
    /// </summary>
    public IProfilerFactory Factory { get; set; }
  }
}
