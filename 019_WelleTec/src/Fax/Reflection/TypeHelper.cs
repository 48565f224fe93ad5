using System;

namespace Fax.Reflection
{
	/// <summary>
	/// Provides helper methods for types not present in System.Type.
	/// </summary>
	public static class TypeHelper
	{
		/// <summary>
		/// Determines whether the specified type is a subclass of the specified base type, either directly or indirectly.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="baseType">Type of the base.</param>
		/// <param name="includeSelf">If the type and base type check pass, whether to include the self case (ie; type and the base type are the same)?</param>
		/// <returns>
		/// 	<c>true</c> if the specified type is a subclass of the specified base type; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsSubClass(Type type, Type baseType, bool includeSelf)
		{
			// The recursion ends here once the base chain runs past object, whose BaseType is
			// null.
			if (type == null)
			{
				// type is not a subclass of anything
				return false;
			}

			if (type == baseType)
			{
				// type's base class is itself so we're done
				return includeSelf;
			}

			// For an interface base, walk every implemented interface; GetInterfaces already
			// includes inherited ones.
			if (baseType.IsInterface)
			{
				foreach (var interfaceType in type.GetInterfaces())
				{
					if (IsSubClass(interfaceType, baseType, true))
					{
						return true;
					}
				}
			}

			// if base type is not an interface, then it must be a class
			// implementing an interface can only have another "interface" as it's base type, which is why we did the check here

			if (type.IsGenericType && !type.IsGenericTypeDefinition)
			{
				// A closed generic such as List<int> also counts as a subclass of its open
				// definition List<>.
				if (IsSubClass(type.GetGenericTypeDefinition(), baseType, true))
				{
					return true;
				}
			}

			// check the next parent up the base class chain for the same type
			return IsSubClass(type.BaseType, baseType, true);
		}
	}
}
