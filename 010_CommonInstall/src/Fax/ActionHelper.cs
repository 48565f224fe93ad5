/*
 * Supplies cached do-nothing delegates and merges two optional actions into one, so callers get an
 * action they can invoke without checking for null.
 */
namespace Fax
{
    using System;

    public static class ActionHelper
    {
        private static Action nothing;

        public static Action Nothing
        {
            get
            {
                // Created on the first read and cached in the static field, so later reads return
                // the same delegate.
                if (nothing == null)
                {
                    nothing = () => { };
                }
                return nothing;
            }
        }

        /// <summary>
        /// Runs action1 then action2 when both are set, returns the only non-null one as is, and
        /// returns Nothing when both are null, so the result is never null.
        /// </summary>
        public static Action Combine(Action action1, Action action2)
        {
            if (action1 != null && action2 != null)
            {
                return () =>
                {
                    action1();
                    action2();
                };
            }
            if (action1 != null)
            {
                return action1;
            }
            if (action2 != null)
            {
                return action2;
            }
            return Nothing;
        }
    }

    public static class ActionHelper<T>
    {
        private static Action<T> nothing;

        public static Action<T> Nothing
        {
            // Each closed type T gets its own cached field, so the delegate for one T is separate
            // from the delegate for another.
            get { return ActionHelper<T>.nothing ?? (ActionHelper<T>.nothing = v => { }); }
        }
    }
}
