/*
 * Holds one dynamic property's name, value, attributes, read-only flag, declaring type and value
 * type. GetValue and SetValue keep the value in this object and ignore the instance passed in.
 * Equality and hashing use only the name, the value and the attributes array.
 */
using System;

namespace Fax.Reflection
{
    public class DynamicPropertyInfo : IEquatable<DynamicPropertyInfo>
    {
        public string Name { get; set; }

        public object GetValue(DynamicPropertyGenerator instance)
        {
            // The instance parameter is ignored, so every component sees the same stored value.
            return Value;
        }

        public void SetValue(DynamicPropertyGenerator instance, object value)
        {
            Value = value;
        }

        public object Value { get; set; }
        public Attribute[] Attributes { get; set; }

        /// <summary>
        /// Defaults to false. DynamicPropertyDescriptor reports it as IsReadOnly.
        /// </summary>
        public bool ReadOnly { get; set; }

        public Type DeclaringType { get; set; }

        public Type ValueType { get; set; }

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

            if (obj.GetType() != typeof(DynamicPropertyInfo))
            {
                return false;
            }

            return Equals((DynamicPropertyInfo)obj);
        }

        public bool Equals(DynamicPropertyInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Attributes are compared with object.Equals, which for arrays means the same array
            // reference. Two arrays with identical contents are not equal. ReadOnly, DeclaringType
            // and ValueType are not compared.
            return Equals(other.Name, Name) && Equals(other.Value, Value) && Equals(other.Attributes, Attributes);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = (Name != null ? Name.GetHashCode() : 0);
                result = (result * 397) ^ (Value != null ? Value.GetHashCode() : 0);
                // Array hashing is reference-based, which agrees with the Equals check on
                // Attributes. A null member contributes 0.
                result = (result * 397) ^ (Attributes != null ? Attributes.GetHashCode() : 0);
                return result;
            }
        }
    }
}
