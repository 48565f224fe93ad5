using System;

namespace Fax
{
    /// <summary>
    /// Ready-made no-op and combined delegates, so callers can invoke a callback without a null
    /// check.
    /// </summary>
    public static class ActionHelper
    {
        //
        // Summary:
        //     Gets a System.Action that does nothing.
        public static Action Nothing
        {
            get {
                // An empty body lets the result be invoked directly where a null Action would
                // throw.
                return () => { };
            }
        }
        //
        // Summary:
        //     Combines two System.Action objects (if both are not null; if one or both
        //     are null they are not combined).
        //
        // Parameters:
        //   action1:
        //     The first System.Action to combine.
        //
        //   action2:
        //     The second System.Action to combine.
        //
        // Returns:
        //     A System.Action that combines two System.Action objects (if both are not
        //     null), returns Fax.ActionHelper.Nothing if both are null or one of the two
        //     System.Action objects if the other is null.
        public static Action Combine(Action action1, Action action2)
        {
            // action1 runs first; if it throws, action2 does not run.
            if (action1 != null && action2 != null) {
                return () => {
                    action1();
                    action2();
                };
            }
            else if (action1 != null) {
                // With one side null the other delegate is returned as is, without a wrapper.
                return action1;
            }
            else if (action2 != null) {
                return action2;
            }
            // Both null yields a no-op rather than null.
            return Nothing;
        }
    }
    public static class ActionHelper<T>
    {
        //
        // Summary:
        //     Gets a System.Action that does nothing.
        public static Action<T> Nothing
        {
            get {
                // The argument is accepted and ignored.
                return (T v) => { };
            }
        }
    }
                      
}
