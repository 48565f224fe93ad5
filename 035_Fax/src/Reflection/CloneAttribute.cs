using System;

namespace Fax.Reflection
{
    /// <summary>
    /// Attribute indicatings how cloning should be done explicitly.
    /// </summary>
    /// <remarks>
    /// Properties can specify explicitly attributes in cases where automatic cloning can fail without explicit annotations.
    /// Classes can specify this attribute as a way to avoid multiple annotation overhead. 
    /// To specify properties on the properties of a class, the class can specify property-level annotations to override the class-level attributes.
    /// </remarks>
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class CloneAttribute : Attribute
    {
        /// <summary>
        /// The clone action.
        /// </summary>
        private CloneAction action;

        /// <summary>
        /// The forced value.
        /// </summary>
        private object val;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloneAttribute"/> class.
        /// </summary>
        /// <param name="action">The action.</param>
        public CloneAttribute(CloneAction action)
        {
            // The action is fixed at construction. Cloner applies a field-level attribute ahead of
            // one on the field's type or its base types. It looks through base types itself even
            // though Inherited is false.
            this.action = action;
        }

        /// <summary>
        /// Gets the action.
        /// </summary>
        public CloneAction Action
        {
            get
            {
                return this.action;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object Value
        {
            get
            {
                return val;
            }

            // Used only with CloneAction.ForceValue. The same object is assigned to that field in
            // every clone.
            set
            {
                val = value;
            }
        }
    }
}
