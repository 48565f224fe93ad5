namespace Fax.Text
{
	using System;
	using Fax.Diagnostics;

	public class PropertyNameMacroDictionary<T> : IMacroDictionary where T : class
	{
		/// <summary>
		/// Creates an instance of <see cref="PropertyNameMacroDictionary{T}"/> given a 
		/// method that gets an instance of a <typeparamref name="T"/>.
		/// </summary>
		public PropertyNameMacroDictionary(Func<T> instanceGetter)
		{
			this.instanceGetter = instanceGetter;
		}

		public virtual string GetMacroValue(string macroName)
		{
			var modInstance = this.instanceGetter();
			// A null instance, an unknown property name or a null value each give null. Lookup is
			// case-sensitive and uses the runtime type, so properties of derived types are found.
			if (modInstance == default(T))
				return null;

			// Get the property on the modification
			var property = modInstance.GetType().GetProperty(macroName);
			if (property == null)
				return null;

			// Get the value 
			var value = property.GetValue(modInstance, null);
			return value == null ? null : value.ToString();
		}

		private readonly Func<T> instanceGetter;
	}
}
