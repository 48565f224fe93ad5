using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Fax.Reflection
{
	/// <summary>
	/// Converts the string representation of the name of a <see cref="Type"/> only from the
	/// current executing assemblies and GAC into an actual <see cref="Type"/>.
	/// </summary>
	public class TypeStandardValues : TypeConverter
	{
		/// <summary>
		/// Built on first use and cached, so the assemblies are scanned only once per converter
		/// instance.
		/// </summary>
		private DerivedTypesCollection derivedTypes;

		/// <summary>
		/// Gets the target type of properties that use this converter.
		/// </summary>
		/// <returns></returns>
		public virtual Type GetBaseType()
		{
			return typeof (object);
		}

		/// <summary>
		/// Returns the assemblies to search for types.
		/// </summary>
		/// <returns></returns>
		public virtual IEnumerable<Assembly> GetAssemblies()
		{
			return DerivedTypesCollection.GetAssemblies(GetBaseType());
		}

		private DerivedTypesCollection GetDerivedTypes()
		{
			if (derivedTypes == null)
			{
				// Only non-abstract types are listed. The Base flag lets the base type in only
				// when the base type is itself concrete.
				derivedTypes = new DerivedTypesCollection(GetBaseType(), IncludeDerived.Concrete | IncludeDerived.Base, GetAssemblies());
			}
			return derivedTypes;
		}

		/// <summary>
		/// Gets the standard values.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(GetDerivedTypes());
		}

		/// <summary>
		/// Specifies the standard values are the only supported values.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive values make property grids show a dropdown only, with no free-text entry.
			return true;
		}

		/// <summary>
		/// Specifies which standard values are supporterd.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Determines whether the given value is valid.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override bool IsValid(ITypeDescriptorContext context, object value)
		{
			Type type = value as Type;
			if (value is string)
			{
				foreach (Assembly assembly in GetAssemblies())
				{
					type = assembly.GetType((string) value, false);
					if (type != null)
					{
						break;
					}
				}
			}
			return type != null && type.IsSubclassOf(GetBaseType());
		}

		/// <summary>
		/// Determines whether the <see cref="TypeConverter"/> can convert from
		/// the given <see cref="Type"/>.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="sourceType"></param>
		/// <returns></returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof (string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts from the given type to the type that this converter is registered with
		/// in the <see cref="TypeDescriptor"/>.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// The name must be namespace-qualified. The first assembly in GetAssemblies order
				// that defines it wins, and a miss returns null instead of throwing.
				foreach (Assembly assembly in GetAssemblies())
				{
					Type type = assembly.GetType((string) value, false);
					if (type != null)
					{
						return type;
					}
				}
			}
			// Names that are not found and non-string values fall through to the base converter,
			// which throws NotSupportedException.
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Converts the string representation of the name of a <see cref="Type"/> only from the
	/// current executing assemblies and GAC into an actual <see cref="TypeReference"/>.
	/// </summary>
	public class TypeReferenceStandardValues : TypeStandardValues
	{
		/// <summary>
		/// Gets the standard values.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StandardValuesCollection values = base.GetStandardValues(context);
			var newValues = new List<TypeReference>();
			foreach (Type type in values)
			{
				// Each Type is wrapped through the implicit conversion, so the dropdown holds
				// TypeReference values.
				newValues.Add(type);
			}
			return new StandardValuesCollection(newValues);
		}

		/// <summary>
		/// Converts from the given type to the type that this converter is registered with
		/// in the <see cref="TypeDescriptor"/>.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object result = base.ConvertFrom(context, culture, value);
			if (result is Type)
			{
				// Only a successful lookup is wrapped; any other result passes through unchanged.
				return (TypeReference) (Type) result;
			}
			return result;
		}
	}

	/// <summary>
	/// Converts the string representation of the name of a <see cref="Type"/> only from the
	/// current executing assemblies and GAC into an actual <see cref="TypeReference"/>.
	/// </summary>
	public class TypeReferenceStandardValues<T> : TypeReferenceStandardValues
	{
		/// <summary>
		/// Gets the target type of properties that use this converter.
		/// </summary>
		/// <returns></returns>
		public override Type GetBaseType()
		{
			// Fixes the base type at compile time, so the converter can be named in a
			// TypeConverter attribute.
			return typeof (T);
		}
	}

	/// <summary>
	/// Converts the string representation of the name of a <see cref="Type"/> only from the
	/// current executing assemblies and GAC into an actual <see cref="Type"/>.
	/// </summary>
	public class TypeStandardValues<T> : TypeStandardValues
	{
		/// <summary>
		/// Gets the target type of properties that use this converter.
		/// </summary>
		/// <returns></returns>
		public override Type GetBaseType()
		{
			// Fixes the base type at compile time, so the converter can be named in a
			// TypeConverter attribute.
			return typeof (T);
		}
	}
}
