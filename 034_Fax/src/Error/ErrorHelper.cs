/*
 * Runs a delegate and hands back any exception it throws as a value instead of letting it
 * propagate; a null result or error means the call completed. The DebuggerNonUserCode attribute
 * keeps the debugger from treating these wrappers as user code.
 */
using System;
using System.Diagnostics;

namespace Fax.Error
{
    public static class ErrorHelper
    {
        [DebuggerNonUserCode]
        public static Exception Try(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// On failure, error holds the exception and the return value is default(TResult).
        /// </summary>
        [DebuggerNonUserCode]
        public static TResult Try<TResult>(Func<TResult> function, out Exception error)
        {
            try
            {
                error = null;
                return function();
            }
            catch (Exception ex)
            {
                error = ex;
                return default(TResult);
            }
        }

        [DebuggerNonUserCode]
        public static Exception Try<TParam>(Action<TParam> action, TParam parameter)
        {
            try
            {
                action(parameter);
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
    }
}
