namespace WelleTec.Tools
{
  /// <summary>
  /// Encapsulates work which needs to be done in a simple backgroundworker with both arguments and a result.
  /// </summary>
  public class SimpleWorker<TArgument, TResult> : System.ComponentModel.BackgroundWorker
  {
    public delegate TResult WorkDelegate(TArgument argument);

    private readonly WorkDelegate work;
    private readonly TArgument argument;
    private TResult result;

    public SimpleWorker(WorkDelegate work, TArgument argument)
    {
      this.work = work;
      this.argument = argument;
    }

    public TResult Result
    {
      get { return result; }
    }

    /// <summary>
    /// Runs on the worker thread. Base DoWork handlers run first. The result is then kept in Result
    /// and in e.Result for RunWorkerCompleted.
    /// </summary>
    protected override void OnDoWork(System.ComponentModel.DoWorkEventArgs e)
    {
      base.OnDoWork(e);
      result = work(argument);
      e.Result = result;
    }
  }
}
