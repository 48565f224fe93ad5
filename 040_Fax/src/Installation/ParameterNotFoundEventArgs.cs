/*
 * Carries a lookup request from InstallerContext to ParameterNotFound handlers. Handlers answer by
 * setting Value and Found, and HasDefaultValue tells them whether the caller can do without an
 * answer.
 */
using System;

namespace Fax.Installation
{
    public class ParameterNotFoundEventArgs : EventArgs
    {
        private readonly string name;
        private readonly Type type;
        private readonly bool hasDefaultValue;

        public ParameterNotFoundEventArgs(string name, Type type, bool hasDefaultValue)
        {
            this.name = name;
            this.type = type;
            this.hasDefaultValue = hasDefaultValue;
        }

        public bool HasDefaultValue
        {
            get { return hasDefaultValue; }
        }

        public Type Type
        {
            get { return type; }
        }

        public string Name
        {
            get { return name; }
        }

        public object Value { get; set; }

        /// <summary>
        /// Must be set to true for Value to be used; false means the lookup falls back to the
        /// default or throws.
        /// </summary>
        public bool Found { get; set; }
    }
}
