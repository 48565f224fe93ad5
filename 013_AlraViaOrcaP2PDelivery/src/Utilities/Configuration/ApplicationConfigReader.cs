/*
 * Declares a generic retry-check delegate mapping a validation input to a verify result.
 */
using System.Configuration;

namespace AlraVia.Orca.P2PDelivery.Utilities.Configuration
{
    public delegate VerifyRetryResult<TResult> VerifyRetry<TResult>(RetryValidationInput<TResult> result);
}
