/*
 * Carries the new value of a changed property; InstallerContext raises it for Action, Detail and
 * Ticks.
 */
using System;

namespace Fax.Installation
{
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        private readonly T value;

        public PropertyChangedEventArgs(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
        }
    }
}
