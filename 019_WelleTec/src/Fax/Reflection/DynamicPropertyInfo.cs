/*
 * Describes a named property whose value is held on the description itself, since GetValue and
 * SetValue ignore the instance argument and read or write Value directly. Equality and hashing use
 * only Name, Value and Attributes.
 */
using System;

namespace Fax.Reflection
{
	public class DynamicPropertyInfo : IEquatable<DynamicPropertyInfo>
	{
		public string Name { get; set; }
		public object GetValue(DynamicPropertyGenerator instance)
		{
			return this.Value;
		}

		public void SetValue(DynamicPropertyGenerator instance, object value)
		{
			this.Value = value;
		}

		public object Value { get; set; }

		public Attribute[] Attributes { get; set; }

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

			// Requires an exact type match, so an instance of a derived type never equals this
			// one.
			if (obj.GetType() != typeof(DynamicPropertyInfo))
			{
				return false;
			}

			return this.Equals((DynamicPropertyInfo)obj);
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

			// Attributes arrays compare by reference, so two arrays with equal contents still make
			// the infos unequal.
			return Equals(other.Name, this.Name) && Equals(other.Value, this.Value) && Equals(other.Attributes, this.Attributes);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The hash follows the same three members as Equals, multiplying by 397 between
				// them, and unchecked lets that product overflow without throwing.
				int result = (this.Name != null ? this.Name.GetHashCode() : 0);
				result = (result * 397) ^ (this.Value != null ? this.Value.GetHashCode() : 0);
				result = (result * 397) ^ (this.Attributes != null ? this.Attributes.GetHashCode() : 0);
				return result;
			}
		}
	}
}
