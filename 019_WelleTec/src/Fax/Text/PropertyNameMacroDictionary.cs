/*
 * Turns a macro name into the string value of the public property of that name on the instance
 * returned by the getter, which is called again for each lookup.
 */
using System;
using System.Reflection;

namespace Fax.Text
{
	public class PropertyNameMacroDictionary<T> : IMacroDictionary
		where T : class
	{
		private readonly Func<T> instanceGetter;

		public PropertyNameMacroDictionary(Func<T> instanceGetter)
		{
			this.instanceGetter = instanceGetter;
		}

		public virtual string GetMacroValue(string macroName)
		{
			T instance = instanceGetter();
			// A null instance, no property of that name (matched case-sensitively on the runtime
			// type) or a null value each give null.
			if (instance == default(T)) return null;
			PropertyInfo property = instance.GetType().GetProperty(macroName);
			if (property is PropertyInfo)
			{
				object value = property.GetValue(instance, null);
				return value != null ? value.ToString() : null;
			}
			return null;
		}
	}
}
