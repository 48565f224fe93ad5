using System;
using System.Collections.Generic;
using System.Reflection;

namespace Fax.Reflection
{
	public class Enumerations
	{
		/// <summary>
		/// Gets all values of an enum, even explicitly-defined bit flag combinations.
		/// </summary>
		public static IEnumerable<T> GetEnumValues<T>()
		{
			var type = typeof(T);

			if (!type.IsEnum)
			{
				throw new Exception(String.Format("{0} is not an enum.", type.FullName));
			}

			// Public static fields of an enum are exactly its declared members, so named flag
			// combinations are returned too, in declaration order.
			FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);

			foreach (var item in fields)
			{
				var value = item.GetValue(null);

				yield return (T)value;
			}
		}
	}
}
