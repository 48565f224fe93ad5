/*
 * Collects property definitions in a list and exposes them through a
 * DynamicPropertiesTypeDescriptor. That descriptor receives this generator as its owning object
 * and the list itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Fax.Reflection
{
	/// <summary>
	/// Runtime generation of custom properties.
	/// </summary>
	public class DynamicPropertyGenerator
	{
		private readonly List<DynamicPropertyInfo> properties = new List<DynamicPropertyInfo>();

		public void Add(string name, Type type, object value)
		{
			Add(name, type, value, null);
		}

		public void Add(string name, Type type, object value, Attribute[] attributes)
		{
			// DeclaringType is the generator's runtime type, so a derived generator reports itself
			// as the component type.
			properties.Add(new DynamicPropertyInfo
			{
				DeclaringType = GetType(),
				Name = name,
				Value = value,
				ValueType = type,
				Attributes = attributes
			});
		}

		/// <summary>
		/// The property type is the compile-time TValue, not the runtime type of the value.
		/// </summary>
		public void Add<TValue>(string name, TValue value)
		{
			Add(name, typeof (TValue), value);
		}

		public void Add<TValue>(string name, TValue value, Attribute[] attributes)
		{
			Add(name, typeof (TValue), value, attributes);
		}


		public ICustomTypeDescriptor GetTypeDescriptor()
		{
			return new DynamicPropertiesTypeDescriptor(this, properties);
		}
	}
}
