/*
 * Plain settable status of a unit of work: id, cancellation flags, completion, cancel and fault
 * outcomes, error text and type, and an optional retention expiry. The generic subclass adds a
 * typed Result.
 */
using System;

namespace Fax.WebApi.Connector
{
    public abstract class WorkState
    {
        public string Id { get; set; }

        public bool SupportsCancellation { get; set; }
        public bool IsCancellationRequested { get; set; }

        public bool IsCompleted { get; set; }
        public bool IsCanceled { get; set; }
        public bool IsFaulted { get; set; }
        public string Error { get; set; }
        public string ErrorType { get; set; }
        public DateTime? RententionExpiry { get; set; }

        /// <summary>
        /// Builds a state that is already completed and holds the result. Id stays null, and the
        /// canceled and faulted flags stay false.
        /// </summary>
        public static WorkState<T> FromResult<T>(T result)
        {
            return new WorkState<T> { IsCompleted = true, Result = result };
        }
    }

    public class WorkState<TResult> : WorkState
    {
        public TResult Result { get; set; }
    }
}
