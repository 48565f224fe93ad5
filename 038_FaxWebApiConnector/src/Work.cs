using System;
using System.Threading;
using System.Threading.Tasks;

namespace Fax.WebApi.Connector
{
    /// <summary>
    /// Background work with an id, run on the thread pool; WorkService keeps it so callers can poll
    /// or cancel it.
    /// </summary>
    public abstract class Work : Fax.WebApi.Work
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        protected Work(bool supportsCancellation)
        {
            Id = Guid.NewGuid().ToString("N");
            SupportsCancellation = supportsCancellation;
        }

        public string Id { get; private set; }

        protected CancellationToken CancellationToken
        {
            get { return cancellation.Token; }
        }

        public void RequestCancellation()
        {
            if (!SupportsCancellation || IsCompleted)
                return;
            IsCancellationRequested = true;
            cancellation.Cancel();
        }
    }

    public class Work<TResult> : Work
    {
        public Work(bool supportsCancellation)
            : base(supportsCancellation)
        {
        }

        public TResult Result { get; private set; }

        /// <summary>
        /// Starts the action; its result, cancellation or error is recorded and IsCompleted set last.
        /// </summary>
        public Task Run(Func<CancellationToken, TResult> action)
        {
            return Task.Run(() =>
            {
                try
                {
                    Result = action(CancellationToken);
                }
                catch (OperationCanceledException)
                {
                    IsCanceled = true;
                }
                catch (Exception ex)
                {
                    IsFaulted = true;
                    Error = ex.Message;
                    ErrorType = ex.GetType().Name;
                }
                finally
                {
                    IsCompleted = true;
                }
            });
        }
    }
}
