/*
 * Supplies a custom type descriptor for one object whose property list comes from a
 * caller-supplied sequence of DynamicPropertyInfo entries, not from the object's declared members.
 * Component-level queries such as attributes, class name, converter, events and editor are
 * forwarded to TypeDescriptor with the noCustomTypeDesc flag set to true, so they describe the
 * object itself without calling back into a custom descriptor. Property queries wrap each entry in
 * a new DynamicPropertyDescriptor, optionally filtered by attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Fax.Reflection
{
	/// <summary>
	/// Provides runtime generated properties support to a class' <see cref="ICustomTypeDescriptor" />.
	/// </summary>
	public class DynamicPropertiesTypeDescriptor : ICustomTypeDescriptor
	{
		/// <summary>
		/// Create a new <see cref="DynamicPropertiesTypeDescriptor" /> instance.
		/// </summary>
		/// <remarks>
		/// Use <see cref="DynamicPropertyGenerator.GetTypeDescriptor()" /> instead of this constructor.
		/// </remarks>
		public DynamicPropertiesTypeDescriptor(object instance, IEnumerable<DynamicPropertyInfo> properties)
		{
			// Only the reference to the sequence is stored, and it is enumerated again on each
			// GetProperties call, so entries added to the underlying list later still appear.
			this.properties = properties;
			this.instance = instance;
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return instance;
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(instance, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(instance, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(instance, true);
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(instance, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(instance, true);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(instance, true);
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(instance, editorBaseType, true);
		}

		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(instance, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(instance, attributes, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return ((ICustomTypeDescriptor)this).GetProperties(null);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// A null filter becomes an empty array, and an empty filter includes every entry.
			attributes = attributes ?? new Attribute[0];

			PropertyDescriptorCollection col = new PropertyDescriptorCollection(null);
			foreach (var prop in properties)
			{
				bool include = true;
				if (attributes.Length > 0)
				{
					// With a filter, a property is kept as soon as any one filter attribute
					// matches it.
					include = false;
					foreach (var attribute in attributes)
					{
						// try to find exact match
						Attribute isMatch = null;
						if (prop.Attributes != null)
						{
							var filterAttribute = attribute;
							// Attribute.Match decides an exact match against each attribute
							// attached to the property.
							isMatch = prop.Attributes.FirstOrDefault(propertyAttribute => propertyAttribute.Match(filterAttribute));
						}

						include = (isMatch != null);

						// try to find match against default attribute value
						if (!include)
						{
							// A filter attribute equal to its type's default also matches a
							// property that carries no attribute of that type. For example,
							// filtering by BrowsableAttribute.Yes keeps a property that has no
							// Browsable attribute.
							include = attribute.IsDefaultAttribute()
								&& (prop.Attributes == null || !prop.Attributes.Any(propertyAttribute => propertyAttribute.GetType() == attribute.GetType()));
						}

						// found match
						if (include) break;
					}
				}

				if (include)
				{
					col.Add(new DynamicPropertyDescriptor(prop));
				}
			}
			return col;
		}

		private readonly IEnumerable<DynamicPropertyInfo> properties;
		private readonly object instance;
	}
}
