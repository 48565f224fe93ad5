/*
 * Tracks the state of a command's work: cancellation support and request, completion, fault and
 * cancel flags with error text, and an optional retention expiry. Work<TResult> adds the typed
 * result.
 */
using System;

namespace Fax.WebApi
{
	public abstract class Work
	{
		protected Work()
		{
			SupportsCancellation = false;
			IsCancellationRequested = false;

			IsCompleted = false;
			IsFaulted = false;
			IsCanceled = false;
		}

		public bool SupportsCancellation { get; set; }
		public bool IsCancellationRequested { get; set; }

		public bool IsCompleted { get; set; }
		public bool IsFaulted { get; set; }
		public bool IsCanceled { get; set; }
		public string Error { get; set; }
		public string ErrorType { get; set; }

		// ReSharper disable once InconsistentNaming - Nullable keyword looks bad
		public DateTime? RententionExpiry { get; set; }

		/// <summary>
		/// MemberwiseClone keeps the runtime type, so cloning a Work&lt;TResult&gt; still yields a
		/// Work&lt;TResult&gt;. Any reference-type Result is shared between the two copies.
		/// </summary>
		public Work Clone()
		{
			return (Work)MemberwiseClone();
		}
	}

	public class Work<TResult> : Work
	{
		public TResult Result { get; set; }
	}
}
