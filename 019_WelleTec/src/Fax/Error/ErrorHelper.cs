/*
 * Runs a delegate and turns any exception it throws into a return value, so callers test for null
 * instead of catching; DebuggerNonUserCode marks these wrappers as non-user code for the debugger.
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
            // On failure the caller gets default(TResult) and finds the exception in error.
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
