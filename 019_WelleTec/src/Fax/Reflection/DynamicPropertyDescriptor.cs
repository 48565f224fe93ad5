/*
 * Adapts one DynamicPropertyInfo to the PropertyDescriptor API. The name and attributes go to the
 * base constructor, while the read-only flag, component type and value type are read from the
 * info. Getting and setting a value delegate to the info's GetValue and SetValue, and the
 * component must be a DynamicPropertyGenerator, or the cast throws.
 */
using System;
using System.ComponentModel;

namespace Fax.Reflection
{
	/// <summary>
	/// A <see cref="PropertyDescriptor" /> used to represent a dynamically added property.
	/// </summary>
	/// <remarks>
	/// Uses <see cref="DynamicPropertyInfo" /> to describe the property.
	/// </remarks>
	internal class DynamicPropertyDescriptor : PropertyDescriptor, IEquatable<DynamicPropertyDescriptor>
	{
		private DynamicPropertyInfo PropertyInfo { get; set; }

		public DynamicPropertyDescriptor(DynamicPropertyInfo propertyInfo)
			: base(propertyInfo.Name, propertyInfo.Attributes)
		{
			PropertyInfo = propertyInfo;
		}

		public override bool IsReadOnly
		{
			get { return PropertyInfo.ReadOnly; }
		}

		/// <summary>
		/// Reset is not supported: this does nothing, and CanResetValue reports false.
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
			var typedComponent = (DynamicPropertyGenerator)component;
			return PropertyInfo.GetValue(typedComponent);
		}

		public override void SetValue(object component, object value)
		{
			var typedComponent = (DynamicPropertyGenerator)component;
			PropertyInfo.SetValue(typedComponent, value);

			// Listeners are notified only after the info has stored the new value.
			OnValueChanged(component, EventArgs.Empty);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// An exact type check, so an instance of a derived type is never equal to this one.
			if (obj.GetType() != typeof (DynamicPropertyDescriptor)) return false;
			return Equals((DynamicPropertyDescriptor) obj);
		}

		public bool Equals(DynamicPropertyDescriptor other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return base.Equals(other) && Equals(other.PropertyInfo, PropertyInfo);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The 397 multiplier mixes the base hash with the info's hash, and unchecked lets
				// the product wrap on overflow instead of throwing.
				return (base.GetHashCode() * 397) ^ (PropertyInfo != null ? PropertyInfo.GetHashCode() : 0);
			}
		}

	}
}
