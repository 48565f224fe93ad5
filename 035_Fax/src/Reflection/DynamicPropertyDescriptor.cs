/*
 * Exposes one DynamicPropertyInfo as a ComponentModel property. Reads and writes go straight to
 * the info's stored value, and writes raise the ValueChanged notification for the component. The
 * component passed in is only cast to DynamicPropertyGenerator. Its state is not used. Equality
 * combines base descriptor equality with equality of the wrapped info.
 */
using System;
using System.ComponentModel;

namespace Fax.Reflection
{
    internal class DynamicPropertyDescriptor : PropertyDescriptor, IEquatable<DynamicPropertyDescriptor>
    {
        private DynamicPropertyInfo PropertyInfo { get; set; }

        /// <summary>
        /// The base descriptor takes the property's name and attributes from the info.
        /// </summary>
        public DynamicPropertyDescriptor(DynamicPropertyInfo propertyInfo) : base(propertyInfo.Name, propertyInfo.Attributes)
        {
            PropertyInfo = propertyInfo;
        }

        public override bool IsReadOnly
        {
            get { return PropertyInfo.ReadOnly; }
        }

        /// <summary>
        /// A no-op, consistent with CanResetValue returning false.
        /// </summary>
        public override void ResetValue(object component)
        {
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override bool ShouldSerializeValue(object component)
        {
            // Always true, so serializers always treat the value as worth saving.
            return true;
        }

        public override Type ComponentType
        {
            get { return PropertyInfo.DeclaringType; }
        }

        public override Type PropertyType
        {
            get { return PropertyInfo.ValueType; }
        }

        public override object GetValue(object component)
        {
            // A component of any other type throws InvalidCastException here. The value itself
            // comes from the info, so every component shares it.
            var instance = (DynamicPropertyGenerator)component;
            return PropertyInfo.GetValue(instance);
        }

        public override void SetValue(object component, object value)
        {
            var instance = (DynamicPropertyGenerator)component;
            PropertyInfo.SetValue(instance, value);
            // Handlers registered for this component through AddValueChanged run after the value
            // is stored.
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type check, so an instance of a subclass is never equal to this one.
            if (obj.GetType() != typeof(DynamicPropertyDescriptor))
            {
                return false;
            }

            return Equals((DynamicPropertyDescriptor)obj);
        }

        public bool Equals(DynamicPropertyDescriptor other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Both the base descriptor comparison and DynamicPropertyInfo.Equals must agree.
            return base.Equals(other) && Equals(other.PropertyInfo, PropertyInfo);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before XOR mixes the two hashes so that swapped inputs tend
                // to differ. Unchecked lets overflow wrap instead of throwing.
                return (base.GetHashCode() * 397) ^ (PropertyInfo != null ? PropertyInfo.GetHashCode() : 0);
            }
        }
    }
}
